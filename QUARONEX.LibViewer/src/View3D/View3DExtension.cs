/*
 * Connects the main map viewer to one optional 3D viewer session and keeps the 3D state that
 * outlives it: 3D and texture layer check states, scene and surface properties, and the last
 * extent and camera position. A session is built by CreateSession inside the dockable form,
 * retuned by SetSessionState, and torn down through Viewer3dWasClosed, which saves the position
 * for the next session. Project files are written by ExportAdditionalView3dStuff and read by
 * ImportAdditionalView3dStuff. SetOldDemSettings must run before that import, because it only
 * stores a legacy node that the import applies and then clears.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Exceptions;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.UserInput;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.View3D
{
	/// <summary>
	/// Owns the content loader and the DeviceCreator, so Dispose must be called once the map viewer
	/// shuts down.
	/// </summary>
	public sealed class View3DExtension : IDisposable
	{
		public readonly KeyControls KeyControls;

		/// <summary>
		/// Null whenever no 3D viewer is open; set by CreateSession and cleared on creation failure
		/// and in Viewer3dWasClosed.
		/// </summary>
		private View3DSession session;
		/// <summary>
		/// Cached form; the FormClosed handler sets it back to null so the next
		/// GetOrCreateDockableView3DForm builds a fresh one.
		/// </summary>
		private DockableView3DForm dockableView3DForm;
		/// <summary>
		/// Created lazily on the first CreateSession and reused by every later session; it is
		/// closed only in Dispose.
		/// </summary>
		private ContentLoaderControl contentLoader;
		/// <summary>
		/// Saved by SetSessionState and Viewer3dWasClosed, handed to Set3DViewerExtent on the next
		/// session, and exported when no live session exists.
		/// </summary>
		private Stored3DViewerExtentAndPosition lastExtentAndPosition;

		public View3DSession Session
		{
			get { return session; }
		}

		public Layer3DNodeStates Layer3DNodeStates { get; private set; }

		public LayerTextureStates LayerTextureStates { get; private set; }

		public SceneProps SceneProps { get; private set; }

		public SurfaceProps DemProps { get; private set; }

		public readonly View3DSessionConfig Config;
		public readonly DeviceCreator DeviceCreator;

		private readonly MapViewerManager main;
		private bool link3DViewer;

		/// <summary>
		/// Legacy node stored by SetOldDemSettings, read at the end of ImportAdditionalView3dStuff
		/// and then reset to null.
		/// </summary>
		private XmlNode demSettingsNode;

		/// <summary>
		/// ResetLayerStates runs after main is assigned because it reads the root and group layers
		/// from it. The DeviceCreator reports messages through main.ShowMessage with a 2000 value.
		/// It becomes the 3D symbol preview provider only if the View3D extension is configured and
		/// no provider is registered yet.
		/// </summary>
		public View3DExtension(MapViewerManager main)
		{
			this.main = main;
			this.View3DElement = new View3DElement(this.main.ViewingSettings.OverviewExtentSymbology);
			this.KeyControls = new KeyControls(this.main);
			this.ResetLayerStates();
			DeviceLocker.IsMainThread = true;
			this.Config = new View3DSessionConfig(this.main.AppConfig.LocalUserFolderPath, main.AppConfig.UserFolderPath, main.AppConfig.IsDemo);
			this.DeviceCreator = new DeviceCreator(this.Config, delegate (string msg)
			{
				main.ShowMessage(msg, 2000);
			});
			
			if (this.main.AppConfig.ContainsExtension("View3D"))
			{
				if (MultiPointSymbol3DPreviewerProvider.Instance == null)
				{
					MultiPointSymbol3DPreviewerProvider.Instance = this.DeviceCreator;
				}
			}
			
			this.SceneProps = new SceneProps(main, this.Config);
			this.DemProps = new SurfaceProps(this.Config, false);
		}

		public View3DElement View3DElement { get; }

		/// <summary>
		/// Returns null when the 3D extension is disabled and no form exists yet, so callers must
		/// check; ImportAdditionalView3dStuff does.
		/// </summary>
		public DockableView3DForm GetOrCreateDockableView3DForm()
		{
			if (this.dockableView3DForm == null)
			{
				if (this.main.View3dExtensionEnabled)
				{
					this.dockableView3DForm = new DockableView3DForm(this.main);
					this.dockableView3DForm.FormClosed += delegate (object sender, FormClosedEventArgs args) 
					{ 
						this.dockableView3DForm = null; 
					};
				}
			}
			return this.dockableView3DForm;
		}

		/// <summary>
		/// Drawing of the main viewer stays suspended for the whole build and resumes in finally.
		/// Any exception is logged as an error, the partly built session is disposed and session is
		/// set to null; nothing is rethrown, so callers learn of failure only through a null
		/// Session.
		/// </summary>
		public void CreateSession(AoiLayer aoiLayer, Extent extent, bool clipWithLoadedExtent, bool setFormSize)
		{
			this.main.SuspendDrawing();
			try
			{
				// The loader thread starts once and is shared with the main viewer's lock object.
				this.contentLoader ??= ContentLoaderControl.StartLoaderInNewThread(this.main.LockObject);
				this.session = new View3DSession(this.main, this.contentLoader, this.GetOrCreateDockableView3DForm());
				// Relies on the form created by GetOrCreateDockableView3DForm on the line above,
				// stored in the field.
				this.dockableView3DForm.SetUserControl(this.session.View3DForm, setFormSize);
				this.main.AddMapControl(this.session.Viewer);
				this.main.GraphicElements.Add(this.View3DElement);
				this.main.OnSettingsChanged(MapRefresh.Graphics);
				this.session.Prop.SelectedColor = this.main.ViewingSettings.SelectionColor.ToColor3();
				// The final true marks a new session; SetSessionState passes false for an existing
				// one. The saved lastExtentAndPosition lets a reopened viewer start where the last
				// one stopped.
				this.session.View3DForm.Set3DViewerExtent(aoiLayer, extent, clipWithLoadedExtent, this.lastExtentAndPosition, true);
				this.session.Prop.SetLightDir();
				// Painting is re-enabled only after extent, colour and light direction are set.
				this.session.Viewer.paintSuspended = null;
			}
			catch (HardwareException ex) 
			{
				GlobalLog.LogError(ex);
				try 
				{ 
					MiscHelpers.Dispose(ref this.session); 
				}
				catch (Exception ex2) 
				{ 
					GlobalLog.LogWarning(ex2); 
				}
				this.session = null;
			}
			catch (Exception ex3) 
			{
				GlobalLog.LogError(ex3);
				try 
				{ 
					MiscHelpers.Dispose(ref this.session); 
				}
				catch (Exception ex2) 
				{ 
					GlobalLog.LogWarning(ex2); 
				}
				this.session = null;
			}
            finally
            {
				this.main.ResumeDrawing();
            }

        }

		/// <summary>
		/// Needs a live session, since it reads session.View3DForm without a null check. The
		/// current extent and position are captured first and then passed back with the new extent,
		/// so the camera survives the change.
		/// </summary>
		public void SetSessionState(AoiLayer aoiLayer, Extent extent, bool clipWithLoadedExtent)
		{
			this.main.SuspendDrawing();
			try
			{
				this.lastExtentAndPosition = this.session.View3DForm.Get3DViewerExtentAndPosition();
				this.session.Prop.SelectedColor = this.main.ViewingSettings.SelectionColor.ToColor3();
				this.session.View3DForm.Set3DViewerExtent(aoiLayer, extent, clipWithLoadedExtent, this.lastExtentAndPosition, false);
				this.session.Prop.SetLightDir();
			}
			finally
			{
				this.main.ResumeDrawing();
			}
		}

		/// <summary>
		/// SetState is called before Show so the form already has its extent when it appears docked
		/// in the main DockPanel; the viewer is focused only if a session exists.
		/// </summary>
		public void Start3DViewer(AoiLayer aoiLayer, Extent extent, bool clipWithLoadedExtent)
		{
			DockableView3DForm form = this.GetOrCreateDockableView3DForm();
			form.SetState(aoiLayer, extent, clipWithLoadedExtent);
			form.Show(this.main.DockPanel, this.main.Form);
			session?.Viewer.Focus();
		}

		/// <summary>
		/// Does nothing when no session is open; otherwise brings the 3D form forward before
		/// starting the animation.
		/// </summary>
		public void StartAnimation(BaseLayer layer)
		{
			if (this.session != null)
			{
				this.session.DockableView3DForm.ActivateEx();
				this.session.StartAnimation(layer);
			}
		}



		/// <summary>
		/// Session must still be set here because its form is read to save the last extent and
		/// position. Only resources of SceneProps and DemProps are freed; the objects stay, so
		/// their settings carry over to the next session.
		/// </summary>
		internal void Viewer3dWasClosed()
		{
			this.SceneProps.DisposeResources();
			this.DemProps.DisposeResources();
			this.lastExtentAndPosition = this.session.View3DForm.Get3DViewerExtentAndPosition();
			this.main.GraphicElements.Remove(this.View3DElement);
			this.main.ProjectWasChanged();
			this.session = null;
		}

		/// <summary>
		/// The provider slot is cleared only if it still holds this instance's DeviceCreator, so a
		/// provider registered elsewhere is left alone.
		/// </summary>
		public void Dispose()
		{
			this.contentLoader?.CloseLoader();
			if (MultiPointSymbol3DPreviewerProvider.Instance == this.DeviceCreator)
			{
				MultiPointSymbol3DPreviewerProvider.Instance = null;
			}
			this.DeviceCreator.Dispose();
		}

		/// <summary>
		/// Setting true refreshes the eye element of a live session at once; setting false only
		/// stores the flag.
		/// </summary>
		public bool Link3DViewer 
		{
			get
			{ return this.link3DViewer; }
			set 
			{
				this.link3DViewer = value;
				if (this.link3DViewer)
				{
					this.session?.Views.updateEyeElement();
				}
			}
		}

		/// <summary>
		/// Called when the 3D view history changes, so the next and last extent commands can update
		/// their enabled state.
		/// </summary>
		public void Viewer3dViewQueueChanged()
		{
			this.main.NextExtentCommand?.UpdateStatus();
			this.main.LastExtentCommand?.UpdateStatus();
		}

		/// <summary>
		/// Writes a View3DForm node holding, in order, the viewer position, DemProperties,
		/// TreeNodeStates3D and TreeNodeStatesTexture. With a live, undisposed form it writes the
		/// current position plus LoadedExtent and ClipWithLoadedExtent; without one it writes
		/// lastExtentAndPosition if there is one.
		/// </summary>
		public void ExportAdditionalView3dStuff(LayerExportImportSettings exportSettings, XmlNode projectNode, Dictionary<BaseLayer, int> layers)
		{
			XmlDocument doc = projectNode.OwnerDocument;

			var view3DFormNode = XmlHelper.createNode(doc, projectNode, "View3DForm");
			XmlNode stored3DViewerExtentNode = null;
			if (this.session?.View3DForm != null && !this.session.View3DForm.IsDisposed)
			{
				stored3DViewerExtentNode = session.View3DForm.Get3DViewerPosition().ExportToXml(exportSettings, doc, false);
				XmlHelper.exportDEnvelope(exportSettings, doc, view3DFormNode, "LoadedExtent", new DEnvelope(this.session.Transform.LoadedWorldExtent, null));
				XmlHelper.exportValue(exportSettings, doc, view3DFormNode, "ClipWithLoadedExtent", this.session.Transform.ClipWithLoadedWorldExtent);
				if (this.session.View3DForm.LoadedAoiLayer != null)
				{
					var guid = this.session.View3DForm.LoadedAoiLayer.GetOrCreateGuid();
					// The GUID is written in "D" form, the form the import parses with
					// Guid.ParseExact.
					XmlHelper.exportAttribute(exportSettings, doc, stored3DViewerExtentNode, "AoiLayerGUID", guid.ToString("D"));
				}
			}
			else
			{
				var storedExtent3DViewerNode = this.lastExtentAndPosition?.ExportToXml(exportSettings, doc, false);
				if (storedExtent3DViewerNode != null)
				{
					view3DFormNode.AppendChild(storedExtent3DViewerNode);
				}
			}
			// Appended after LoadedExtent and ClipWithLoadedExtent, so those values come before
			// the position node.
			if (stored3DViewerExtentNode != null)
			{
				view3DFormNode.AppendChild(stored3DViewerExtentNode);
			}

			var node = XmlHelper.createNode(doc, view3DFormNode, "DemProperties");
			var otherProps = new PropBag();
			otherProps.addProperties(this.DemProps, null, null, new Attribute[] { new PropGridAttribute() }, false, false);
			otherProps.ExportPropertiesToXml(exportSettings, doc, node, true);

			var node3D = XmlHelper.createNode(doc, view3DFormNode, "TreeNodeStates3D");
			// The 3D states serve as both state sets; the texture export below passes null for the
			// second one.
			Project.BaseProject.ExportLayerStates(exportSettings, this.Layer3DNodeStates, this.Layer3DNodeStates, layers, node3D, doc);

			var nodeTexture = XmlHelper.createNode(doc, view3DFormNode, "TreeNodeStatesTexture");
			Project.BaseProject.ExportLayerStates(exportSettings, this.LayerTextureStates, null, layers, nodeTexture, doc);
		}

		/// <summary>
		/// Legacy DEM settings are read through a SurfacePropsOld wrapper around DemProps. Its flag
		/// is true only for LayerExportImportSettings with Version 1.8 or later; version 1.7, a
		/// null version or plain ExportImportSettings give false. The local value is copied back
		/// only for ConstantColor and LocalColorRamp modes.
		/// </summary>
		public void SetOldDemSettings(ExportImportSettings importSettings, XmlNode settings3DNode, ImportErrorLogger errorLogger)
		{
			var propBagOld = new PropBag();
			var surfacePropsOld = new SurfacePropsOld(this.DemProps, importSettings is LayerExportImportSettings exportSettings && exportSettings.Version != null && exportSettings.Version >= new Version(1, 8));
			propBagOld.addProperties(surfacePropsOld, null, null, new Attribute[] { new PropGridAttribute() }, false, false);
			propBagOld.ImportPropertiesFromXml(importSettings, settings3DNode, errorLogger, true);
			if (surfacePropsOld.ColorMode == DrawableColorMode.ConstantColor || surfacePropsOld.ColorMode == DrawableColorMode.LocalColorRamp)
			{
				surfacePropsOld.CopyLocalValueToSurfaceProps();
			}
			this.demSettingsNode = settings3DNode;
		}

		/// <summary>
		/// Restores layer states and properties, then either opens a session at the stored location
		/// or only keeps the stored extent. It also fills a preview for the 3D point symbol if
		/// missing and applies any pending legacy DEM node. The returned settings carry the window
		/// state and percent placement read from attributes.
		/// </summary>
		public FallBackMapControlSettings ImportAdditionalView3dStuff(
			LayerExportImportSettings importSettings,
			XmlNode projectNode, ImportErrorLogger errorLogger,
			Dictionary<int, BaseLayer> layerIds)
		{
			var mapControlSettings = new FallBackMapControlSettings();

			XmlNode view3DFormNode = projectNode.SelectSingleNode("View3DForm");

			if (view3DFormNode != null)
			{
				XmlNode nodeStates3DNode = view3DFormNode.SelectSingleNode("TreeNodeStates3D");
				if (nodeStates3DNode != null)
				{
					// With a live session the viewer supplies the check states; without one the
					// stored Layer3DNodeStates are used.
					INodeExpandStateProvider viewerProvider = this.session?.Viewer;
					INodeExpandStateProvider check3DProvider = viewerProvider ?? this.Layer3DNodeStates;
					Project.BaseProject.ImportLayerStates(importSettings, this.Layer3DNodeStates, check3DProvider, nodeStates3DNode, layerIds, errorLogger);
				}
				XmlNode nodeStatesTextureNode = view3DFormNode.SelectSingleNode("TreeNodeStatesTexture");
				if (nodeStatesTextureNode != null)
				{
					Project.BaseProject.ImportLayerStates(importSettings, this.LayerTextureStates, null, nodeStatesTextureNode, layerIds, errorLogger);
				}
				XmlNode settingsNode = view3DFormNode.SelectSingleNode("Properties");
				if (settingsNode != null)
				{
					this.main.RootLayer.GetPropBag()?.ImportPropertiesFromXml(importSettings, settingsNode, errorLogger);
                    (this.main.RootLayer as MapLayer)?.UpdatePropertyVisibility(false);
				}
				XmlNode demSettingsNode = view3DFormNode.SelectSingleNode("DemProperties");
				if (demSettingsNode != null)
				{
					PropBag otherProps = new PropBag();
					otherProps.addProperties(this.DemProps, null, null, new Attribute[] { new PropGridAttribute() }, false, false);
					otherProps.ImportPropertiesFromXml(importSettings, demSettingsNode, errorLogger, true);
				}

				// An IsMaximized attribute wins; if it is absent, maximized follows
				// FormWindowState, so FormWindowState="Maximized" alone gives true.
				FormWindowState formWindowState = FormWindowState.Normal;
				XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "FormWindowState", ref formWindowState, errorLogger);

				bool isMaximized = false;
				if (!XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "IsMaximized", ref isMaximized, errorLogger))
				{
					isMaximized = formWindowState == FormWindowState.Maximized;
				}
				mapControlSettings.maximized = isMaximized;

				// Each percentage keeps its FallBackMapControlSettings default when its attribute
				// is absent.
				XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "WindowLeftPercent", ref mapControlSettings.left, errorLogger);
				XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "WindowTopPercent", ref mapControlSettings.top, errorLogger);
				XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "WindowWidthPercent", ref mapControlSettings.width, errorLogger);
				XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "WindowHeightPercent", ref mapControlSettings.height, errorLogger);

				var form3D = this.GetOrCreateDockableView3DForm();
				if (form3D != null)
				{
					var tocVisible = true;
					// The defaults of true and 325 are only placeholders; the form fields change
					// only when the attribute is present.
					var tocSize = 325;
					if (XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "TOCVisible", ref tocVisible, errorLogger))
					{
						form3D.tocVisible = tocVisible;
					}
					if (XmlHelper.importOptionalAttribute(importSettings, view3DFormNode, "TOCSize", ref tocSize, errorLogger))
					{
						form3D.tocSize = tocSize;
					}
				}

				var storedViewNode = view3DFormNode.SelectSingleNode("Stored3DViewerLocation");
				// A stored location opens a new session only if the extension is enabled;
				// otherwise only the extent and position are kept for a later session.
				if (storedViewNode != null && this.main.View3dExtensionEnabled)
				{
					Extent extent = Extent.Empty;
					var loadedExtent = view3DFormNode.SelectSingleNode("LoadedExtent");
					if (loadedExtent != null)
					{
						var env = XmlHelper.importDEnvelope(importSettings, loadedExtent, errorLogger);
						if (env != null)
						{
							extent = env.Extent;
						}
					}
					bool clipWithLoadedExtent2 = true;
					XmlHelper.importOptionalValue(importSettings, view3DFormNode, "ClipWithLoadedExtent", ref clipWithLoadedExtent2, errorLogger);

					AoiLayer matchedAoiLayer = null;
					string oldAoiPathName = null;
					if (XmlHelper.importOptionalAttribute(importSettings, storedViewNode, "AoiLayerGUID", ref oldAoiPathName, errorLogger))
					{
						// A GUID not in hyphenated "D" form makes ParseExact throw; an unknown
						// GUID leaves matchedAoiLayer null.
						var aoiLayerGuid = Guid.ParseExact(oldAoiPathName, "D");
						matchedAoiLayer = importSettings.Main.GetFirstLayer<AoiLayer>(aoiLayerGuid);
					}						
					{
						// A missing or degenerate loaded extent, such as Extent.Empty or a width
						// of 0, is replaced by the relevant extent of the current map.
						if (extent.Width <= 0 || extent.Height <= 0)
						{
							extent = RelevantFor3DViewerExtent.GetRelevantMapExtent(importSettings.Main, false);
						}
					}
					if (XmlHelper.importOptionalAttribute(importSettings, storedViewNode, "AoiLayerGUID", ref oldAoiPathName, errorLogger))
					{
						var aoiLayerGuid = Guid.ParseExact(oldAoiPathName, "D");
						matchedAoiLayer = importSettings.Main.GetFirstLayer<AoiLayer>(aoiLayerGuid);
					}

					// CreateSession may leave session null, so the following lines use null
					// checks.
					this.main.View3dExtension.CreateSession(matchedAoiLayer, extent, clipWithLoadedExtent2, false);
					this.session?.Viewer.TreeViewAdv.BeginUpdate(); // not nice, but changing nodes here causes problems for unknown reasons. Need to stop drawing.
					// The camera position is applied after the session exists, since only a live
					// View3DForm can take it.
					var stored3DViewerPosition = Stored3DViewerPosition.ImportFromXml(importSettings, storedViewNode, errorLogger);
					if (stored3DViewerPosition != null && this.session != null)
					{
						this.session.View3DForm.Set3DViewerPosition(stored3DViewerPosition);
					}
				}
				else
				{
					XmlNode stored3DViewerExtentAndPosition = view3DFormNode.SelectSingleNode("Stored3DViewerExtentAndPosition");
					if (stored3DViewerExtentAndPosition != null)
					{
						this.lastExtentAndPosition = Stored3DViewerExtentAndPosition.ImportFromXml(importSettings, stored3DViewerExtentAndPosition, errorLogger);
					}
				}

			}

			// Runs whether or not a View3DForm node was found.
			if (this.main.GraphicsSymbology.PointSymbology.Symbology.PointSymbol3D.Preview == null)
			{
				// without a Direct3D device the symbol keeps no preview and the rest of the project loads
				try
				{
					this.DeviceCreator.GeneratePreview(this.main.GraphicsSymbology.PointSymbology.Symbology.PointSymbol3D);
				}
				catch (HardwareException ex)
				{
					GlobalLog.LogWarning(ex);
				}
			}

			// For each MapViewerTexture whose Settings3D has Checked set to true, the texture
			// check states are copied from the map control whose MapControlIndex equals the ID
			// attribute, and the optional SymbolScale and DrawSelections values go to DemProps.
			if (this.demSettingsNode != null)
			{
				foreach (XmlNode mapViewerDemNode in this.demSettingsNode.SelectNodes("MapViewerTexture"))
				{
					XmlNode settings3DNode = mapViewerDemNode.SelectSingleNode("Settings3D");
					bool settings3DChecked = false;
					if (settings3DNode != null && XmlHelper.importOptionalAttribute(importSettings, settings3DNode, "Checked", ref settings3DChecked, errorLogger) && settings3DChecked)
					{
						int mapViewerID = 0;
						if (XmlHelper.importOptionalAttribute(importSettings, mapViewerDemNode, "ID", ref mapViewerID, errorLogger))
						{
							MapControl mapControl = this.main.MapControls.OfType<MapControl>().FirstOrDefault(m => m.MapControlIndex == mapViewerID);

							foreach (BaseLayer layer in this.main.RootLayer.NodeAndSubNodes)
							{
								if (layer.UseCheckBox)
								{
									this.LayerTextureStates.SetChecked(layer, mapControl.LayerNodeStates.IsChecked(layer));
								}
							}
						}
						XmlNode settings3DPropertiesNode = settings3DNode.SelectSingleNode("Properties");
						if (settings3DPropertiesNode != null)
						{
							float demSymbolsScale = 1f;
							if (XmlHelper.importOptionalValue(importSettings, settings3DPropertiesNode, "SymbolScale", ref demSymbolsScale, errorLogger))
							{
								this.DemProps.SymbolScale = demSymbolsScale;
							}

							bool demDrawSelections = false;
							if (XmlHelper.importOptionalValue(importSettings, settings3DPropertiesNode, "DrawSelections", ref demDrawSelections, errorLogger))
							{
								this.DemProps.DrawSelections = demDrawSelections;
							}
						}
					}
				}
                // RasterTexture entries are matched to the first raster layer with the same name;
                // bias and IsTopRpc change only when present in the file.
                foreach (XmlNode rasterTextureNode in this.demSettingsNode.SelectNodes("RasterTexture"))
                {
                    XmlNode settings3DNode = rasterTextureNode.SelectSingleNode("Settings3D");
                    bool settings3DChecked = false;
                    if (settings3DNode != null && XmlHelper.importOptionalAttribute(importSettings, settings3DNode, "Checked", ref settings3DChecked, errorLogger) && settings3DChecked)
                    {
                        string layerName = null;
                        if (XmlHelper.importOptionalAttribute(importSettings, rasterTextureNode, "LayerName", ref layerName, errorLogger))
                        {
                            RasterLayer rasterLayer = this.main.RasterLayers.FirstOrDefault(l => l.Name == layerName);
							if (rasterLayer != null)
							{
								XmlNode settings3DPropertiesNode = settings3DNode.SelectSingleNode("Properties");

								if (settings3DPropertiesNode != null)
								{
									float rpcTextureBias = 0;
									if (XmlHelper.importOptionalValue(importSettings, settings3DPropertiesNode, "RpcTextureBias", ref rpcTextureBias, errorLogger))
									{
										rasterLayer.RpcTextureBias = rpcTextureBias;
									}

									bool isTopRpc = true;
									if (XmlHelper.importOptionalValue(importSettings, settings3DPropertiesNode, "IsTopRpc", ref isTopRpc, errorLogger))
									{
										rasterLayer.SetIsTopRpc(isTopRpc);
									}
								}

								// The raster layer and every ancestor up to the root are checked
								// so the texture is not hidden by an unchecked parent.
								for (var imageryLayerIter = (BaseLayer)rasterLayer; imageryLayerIter != null; imageryLayerIter = imageryLayerIter.ParentNode)
								{
									this.LayerTextureStates.SetChecked(imageryLayerIter, true);
								}
							}
						}
                    }
                }
				// Cleared so a later import does not apply the legacy settings a second time.
				this.demSettingsNode = null;
            }

			return mapControlSettings;
		}

		/// <summary>
		/// Returns null when no session or viewer exists.
		/// </summary>
		public FlightPoint GetCurrentCockpit(double time = 0)
		{
			return this.session?.Viewer?.GetCurrentCockpit(time);
		}

		public void UpdateSupportedStereoTechniques()
		{
			this.SceneProps.UpdateSupportedStereoTechniques(this.main.RootLayer.GetPropBag());
		}

		public void OnScenePropsChanged()
		{
			this.main.RootLayer.UpdatePropertyVisibility(true);
		}

		/// <summary>
		/// DEM layers are notified only while a session is open.
		/// </summary>
		public void OnDemPropsChanged()
		{
			if (this.session != null)
			{
				foreach (var demLayer in this.main.DemLayers)
				{
					demLayer.GetPropBag().OnPropBagChanged();
				}
			}
		}

		/// <summary>
		/// Replaces both objects without disposing the old ones.
		/// </summary>
		public void ResetProperties()
		{
			this.DemProps = new SurfaceProps(this.Config, false);
			this.SceneProps = new SceneProps(this.main, this.Config);
		}

		/// <summary>
		/// Every layer starts unchecked in both state sets; the group layers are optional and are
		/// checked only when present.
		/// </summary>
		public void ResetLayerStates()
		{
			this.Layer3DNodeStates = new Layer3DNodeStates(CheckState.Unchecked);
			this.LayerTextureStates = new LayerTextureStates(CheckState.Unchecked);

			// View3DElements are always visible, so I have to enforce it here
			this.Layer3DNodeStates.SetChecked(this.main.HiddenRootLayer, true);
			this.LayerTextureStates.SetChecked(this.main.HiddenRootLayer, true);
			this.Layer3DNodeStates.SetChecked(this.main.RootLayer, true);
			this.LayerTextureStates.SetChecked(this.main.RootLayer, true);
			if (this.main.LayerGroup != null)
			{
				this.Layer3DNodeStates.SetChecked(this.main.LayerGroup, true);
				this.LayerTextureStates.SetChecked(this.main.LayerGroup, true);
			}
			if (this.main.GraphicsGroup != null)
			{
				this.Layer3DNodeStates.SetChecked(this.main.GraphicsGroup, true);
				this.LayerTextureStates.SetChecked(this.main.GraphicsGroup, true);
			}
		}

		/// <summary>
		/// Only SceneProps is updated here; a live session's colour is set in CreateSession and
		/// SetSessionState.
		/// </summary>
		public void OnMainSettingsChanged()
		{
			this.SceneProps.SelectedColor = this.main.ViewingSettings.SelectionColor.ToColor3();
		}
	}
}
