/*
 * Represents an area of interest as a rectangle layer framed by a line symbology, and offers map
 * actions bounded by that rectangle: a 3D viewer, terrain rasters, a raster calculator, raster
 * subsets, map export and clipboard snapshots. Which context menu entries appear depends on the
 * application's enabled extensions and on whether the map control is a 2D MapControl. The layer
 * may hold a stored 3D view position. That position is discarded when the geometry moves too far
 * from it or when reprojection fails, and it is written to and read from the layer XML. Both
 * import paths rebuild the layer from the envelope of the imported geometry and then apply the
 * stored layer properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
	/// <summary>
	/// Represents the AoI
	/// </summary>
	public sealed class AoiLayer : RectangleLayer
	{
		#region public

		#region public constructors

		/// <summary>
		/// Creates a new AoI layer.
		/// </summary>
		/// <param name="symbology">Symbology used for the frame. If null a default red frame is used.</param>
		public AoiLayer(MapViewerManager main, string name,
			DEnvelope envelope, Symbology symbology) : base(main, name, envelope)
		{
			// When no symbology is passed, including every XML and KML import, the frame falls
			// back to a default red line symbology. The field is assigned before the icon is
			// updated.
			if (symbology == null)
				symbology = Symbology.GetDefaultLineSymbology("Red", Color.Red);

			this.symbology = symbology;

			UpdateLayerIcon();
		}

		#endregion

		#region public properties

		/// <summary>
		/// Sort index for layers. Layers with a higher sort index are sorted to the bottom of the layers and rendered first.
		/// </summary>
		public override decimal SortIndex => 1;

		///<inheritdoc />
		public override bool CanRotate => false;

		/// <summary>
		/// Active view point used in 3D-Viewer.
		/// </summary>
		public Stored3DViewerPosition View3DPosition;

		#endregion public properties

		#endregion public

		#region protected

		///<inheritdoc />
		protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip,
			IMapControl mapControl)
		{
			// A layer without geometry adds no extra menu entries at all.
			if (Geometry != null)
			{
				if (Main.View3dExtensionEnabled)
				{
					contextmenustrip.Items.Add(new ToolStripSeparator());

					contextmenustrip.Items.Add(ResLibViewerStrings.Start_3D_Viewer,
						ResLibViewerImages.Show3D, OnStart3DViewer);
				}

				// The separator is added only when at least one of the four terrain extensions is
				// enabled; each entry is then added on its own flag.
				if (Main.AppConfig.IsExtensionEnabled("HillshadeCreation") ||
				    Main.AppConfig.IsExtensionEnabled("SlopeRasterCreation") ||
				    Main.AppConfig.IsExtensionEnabled("AspectRasterCreation") ||
				    Main.AppConfig.IsExtensionEnabled("IsolinesCreation"))
				{
					contextmenustrip.Items.Add(new ToolStripSeparator());

					if (Main.AppConfig.IsExtensionEnabled("HillshadeCreation"))
						contextmenustrip.Items.Add(ResLibViewerStrings.Create_Hillshade,
							ResLibViewerImages.Hillshade, OnCreateHillShade);

					if (Main.AppConfig.IsExtensionEnabled("SlopeRasterCreation"))
						contextmenustrip.Items.Add(ResLibViewerStrings.Create_Slope_Raster,
							ResLibViewerImages.slope, OnCreateSlopeRaster);

					if (Main.AppConfig.IsExtensionEnabled("AspectRasterCreation"))
						contextmenustrip.Items.Add(ResLibViewerStrings.Create_Aspect_Raster,
							ResLibViewerImages.aspect, OnCreateAspectRaster);

					if (Main.AppConfig.IsExtensionEnabled("IsolinesCreation"))
						contextmenustrip.Items.Add(ResLibViewerStrings.Create_IsoLines,
							ResLibViewerImages.countours, OnCreateIsoLines);
				}

				if (Main.AppConfig.IsExtensionEnabled("RasterCalculator") ||
					Main.AppConfig.IsExtensionEnabled("DataExport"))
				{
					contextmenustrip.Items.Add(new ToolStripSeparator());

					if (Main.AppConfig.IsExtensionEnabled("RasterCalculator"))
						contextmenustrip.Items.Add(ResLibViewerStrings.Raster_Calculator,
							ResLibViewerImages.calculator, OnRasterCalculator);

					if (Main.AppConfig.IsExtensionEnabled("DataExport"))
						contextmenustrip.Items.Add(ResLibViewerStrings.Create_Raster_Subset,
							ResLibViewerImages.RasterSubset, OnRasterSubset);
				}

				// Export and clipboard entries need a 2D MapControl. The lambdas capture that
				// control, so the handlers act on the viewer the menu was opened from.
				if (mapControl is MapControl map2D)
				{
					contextmenustrip.Items.Add(new ToolStripSeparator());

					contextmenustrip.Items.Add(ResLibViewerStrings.Export_Map,
						ResLibViewerImages.snapshot, (s, e) => OnExportMap(map2D));

					contextmenustrip.Items.Add(ResLibViewerStrings.Copy_to_Clipboard,
						ResLibViewerImages.clipboard, (s, e) => OnCopyToClipboard(map2D));
				}
			}
		}

		///<inheritdoc />
		protected override void UpdatePropertyVisibilityInternal()
		{
			base.UpdatePropertyVisibilityInternal();

			// Set after the base call, so this hidden state is the value left in place.
			propBag["ReferenceScaleRendering"].Browsable = false;
		}

		#endregion

		#region private

		/// <summary>
		/// Copies a bitmap of the map inside the AoI to the clipboard. The tree update and the lock
		/// are always released in finally, even when drawing throws.
		/// </summary>
		private void OnCopyToClipboard(MapControl mapControl)
		{
			if (Envelope == null) return;

			Main.BeginTreeUpdate();
			Main.EnterLock();

			try
			{
				// A null control falls back to the active or first map control. If none exists,
				// only an info box is shown.
				if (mapControl == null)
					mapControl = Main.GetActiveOrFirstMapControl();

				if (mapControl == null)
				{
					MessageBoxEx.Show("A 2D MapViewer is needed.", Text,
						MessageBoxExButtons.OK, MessageBoxExIcon.INFO);
					return;
				}

				// Pixel size is the envelope size divided by the map cell size, rounded. For
				// example, a 5000 x 3000 extent at cell size 2 gives 2500 x 1500 pixels.
				int width = (int)(Envelope.Extent.Width / mapControl.MapInfo.CellSize.X + 0.5);
				int height = (int)(Envelope.Extent.Height / mapControl.MapInfo.CellSize.Y + 0.5);
				double ratio = (double)width / height;

				// The longer side is capped at 2048 and the other side is scaled by the aspect
				// ratio. Continuing the example, width becomes 2048 and height becomes (int)(2048
				// / 1.667 + 0.5) = 1229. Equal sides take the else branch.
				if (width > height)
				{
					if (width > 2048)
					{
						width = 2048;
						height = (int)(width / ratio + 0.5);
					}
				}
				else
				{
					if (height > 2048)
					{
						height = 2048;
						width = (int)(height * ratio + 0.5);
					}
				}

				// One cell size is derived from the width and used for both axes, giving square
				// pixels.
				double cellsize = Envelope.Extent.Width / width;

				// The AoI layer itself is unchecked while drawing, so its frame is not in the
				// image. Its previous state is restored right after.
				var isChecked = mapControl.IsChecked(this);
				mapControl.SetChecked(this, false);

				var settings = DrawMapSettings.CreateDefault(mapControl, true);

				DrawMapInfo options = new DrawMapInfo(width, height,
					Envelope.Extent.Min, new DVector2(cellsize, cellsize),
					Main.SpatialReference,
					mapControl.MapInfo.DPI);

				var rt = DrawMapHelpers.DrawMapToBitmap(settings, options, false,
					mapControl.ViewingSettings.AntiAliasing);

				mapControl.SetChecked(this, isChecked);

				// The drawn bitmap is cast to GDIDrawableBitmap to get a GDI bitmap for the
				// clipboard. The result is disposed only after the image has been set.
				Clipboard.SetImage((rt.Bitmap as GDIDrawableBitmap).Bitmap);

				rt.Dispose();
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				Main.ExitLock();
				Main.EndTreeUpdate();
			}
		}

		private void OnStart3DViewer(object sender, EventArgs args)
		{
			if (Envelope == null)
				return;

			if (Main.View3dExtensionEnabled)
			{
				// Application.DoEvents lets pending UI messages run after the DEM layer set is
				// confirmed, before the viewer starts.
				if (Main.ConfirmDemLayerSet())
				{
					Application.DoEvents(); // const. update of Layerset on form
				}

				Extent ext = Envelope.Extent;

				// An envelope with zero or negative width or height is replaced by an extent
				// computed from the map.
				if (ext.Width <= 0 || ext.Height <= 0)
				{
					ext = RelevantFor3DViewerExtent.GetRelevantMapExtent(Main);
				}

				Main.View3dExtension.Start3DViewer(this, ext, true);
			}
		}

		private void OnRasterSubset(object sender, EventArgs args)
		{
			if (Envelope == null) return;

			Extent extent = Envelope.Extent;

			// The selection tree lists only raster layers whose map extent intersects the AoI
			// extent.
			var layerRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(Main.LayerGroup,
					new PredicateLayerClassifier(l => l is RasterLayer rl && rl.GetMapExtent().Intersects(extent)),
					null);

			var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layerRoot, null);

			// Export starts only on OK with at least one selection, using the selected raster
			// layer and the full AoI envelope.
			if (dlg.ShowDialogEx() == DialogResult.OK && dlg.SelectedObjects.Length > 0)
			{
				(dlg.SelectedObject as RasterLayer).ShowExportRasterDialog(Envelope);
			}
		}

		///<inheritdoc />
		protected override void OnGeometryChanged(DGeometry oldGeometry)
		{
			// A stored 3D position is dropped when the envelope is gone, or when its distance to
			// the new extent exceeds the extent's diagonal. For example, a 300 x 400 extent has
			// diagonal 500, so a point 600 away is dropped and one 450 away is kept.
			if (View3DPosition != null)
			{
				var env = Envelope;
				if (env == null)
				{
					View3DPosition = null;
				}
				else
				{
					DVector2 location = View3DPosition.Location.Vec2;
					double size = env.Extent.getDistanceToPoint(ref location);

					if (size > env.Extent.Diag.Length())
						View3DPosition = null;
				}
			}

			base.OnGeometryChanged(oldGeometry);
		}

		/// <inheritdoc />
		public override void OnSpatRefChanged()
		{
			if (View3DPosition != null)
			{
				try
				{
					// The position is converted to the new spatial reference. Any exception clears
					// it rather than keeping coordinates in the old system.
					View3DPosition.SetSpatRef(Main.SpatialReference);
				}
				catch
				{
					View3DPosition = null;
				}
			}

			base.OnSpatRefChanged();
		}

		/// <summary>
		/// The terrain and calculator handlers below open their forms over the main form for the
		/// geometry's extent. Exceptions, including a null geometry, are only logged.
		/// </summary>
		private void OnCreateIsoLines(object sender, EventArgs args)
		{
			try
			{
				GuiHelpers.ShowOnTopOf(new CreateIsolinesForm(Main, Geometry.Extent), Main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void OnRasterCalculator(object sender, EventArgs args)
		{
			try
			{
				GuiHelpers.ShowOnTopOf(new BasicRasterCalculatorForm(Main, Geometry.Extent), Main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void OnCreateHillShade(object sender, EventArgs args)
		{
			try
			{
				GuiHelpers.ShowOnTopOf(new CreateHillshadeForm(Main, Geometry.Extent), Main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void OnCreateSlopeRaster(object sender, EventArgs args)
		{
			try
			{
				GuiHelpers.ShowOnTopOf(new CreateSlopeForm(Main, Geometry.Extent), Main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void OnCreateAspectRaster(object sender, EventArgs args)
		{
			try
			{
				GuiHelpers.ShowOnTopOf(new CreateAspectForm(Main, Geometry.Extent), Main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		/// <summary>
		/// The null-control fallback and message match the clipboard copy.
		/// </summary>
		private void OnExportMap(MapControl mapControl)
		{
			try
			{
				if (mapControl == null)
					mapControl = Main.GetActiveOrFirstMapControl();

				if (mapControl == null)
				{
					MessageBoxEx.Show("A 2D MapViewer is needed.", Text,
						MessageBoxExButtons.OK, MessageBoxExIcon.INFO);
					return;
				}

				GuiHelpers.ShowOnTopOf(new ExportMapForm(mapControl,
					this, null, "MapExport"), Main.Form);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		#endregion

		#region Import/Export

		///<inheritdoc />
		public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings,
			XmlDocument XmlDoc, int ID)
		{
			var node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

			// The stored 3D position is appended as a child node only when one exists.
			var vnode = View3DPosition?.ExportToXml(exportSettings, XmlDoc, false);
			if (vnode != null) node.AppendChild(vnode);

			return node;
		}

		///<inheritdoc />
		public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings,
			XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			// The placeholder is kept only when the XML has no readable Name attribute.
			string name = ResLibGoStrings.unnamed; // will be overwritten by import

			XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);

			// Only the envelope of the imported geometry is kept, so any shape becomes its
			// bounding rectangle.
			var aoi = KmlImport.ImportGeometry(importSettings, xmlNode,
				errorLogger).GetEnvelope();

			var layer = new AoiLayer(importSettings.Main, name, aoi, null);

			layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

			// The child is read from the "Stored3DViewerLocation" node, which is optional.
			var vip = xmlNode.SelectSingleNode("Stored3DViewerLocation");
			if (vip != null)
				layer.View3DPosition = Stored3DViewerPosition.ImportFromXml(importSettings,
					vip, errorLogger);

			return layer;
		}

		///<inheritdoc />
		protected override string ExportKmlStyle(KmlExport kmlExport)
		{
			// The KML style is exported as a polygon style built from the frame symbology.
			return kmlExport.ExportPolygonStyle(symbology);
		}

		///<inheritdoc />
		public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node,
			ImportErrorLogger errorLogger)
		{
			var name = kmlImport.GetNodeName(node, errorLogger);

			var aoi = KmlImport.ImportGeometry(kmlImport.ImportSettings, node,
				errorLogger).GetEnvelope();

			AoiLayer layer = new AoiLayer(kmlImport.MapViewerManager,
				name, aoi, null);

			layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

			string description = null;
			// Description is set only when the optional value was found.
			if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
				layer.Description = description;

			return layer;
		}

		#endregion
	}
}
