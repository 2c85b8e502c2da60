/*
 * Base for layers drawn from a data source. Each layer's settings live in one PropBag that export
 * and import share. Export writes that bag to XML as layer files, .prop and .sym files, or a
 * string, and a category filter keeps only symbology-related specs. Import reads the same shapes
 * back. When an undo group is given, it first records the writable property values and then adds
 * undo operations only for the values the import actually changed. Property grid visibility is
 * worked out again after extension state changes and after every edited property. IsInScaleRange
 * checks a map scale against MinScale and MaxScale.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.View3D.Controls;
using System.Diagnostics;

namespace QUARONEX.LibViewer.Layer
{
	/// <summary>
	/// DataLayer:
	/// There are different layer formats. Among others there is
	/// - GridLayer displaying raster data
	/// - FeatureLayer displaying vector data
	/// - MeshLayer displaying a 3d mesh
	/// - etc.
	/// For each format subclasses of DataLayer have to be created (MeshLayer etc.)
	/// DataLayer derives from NotifyPropertyChanged. Properties and Visibility
	/// of properties in property grid are managed by DynamicTypeDescriptor
	/// </summary>
	public abstract class DataLayer : BaseLayer, IOnScreenInfo, IOnScreenLogo
	{
		/// <summary>
		/// Name of the root element written by CreateLayerFile, and one of the roots LoadProperties
		/// looks for.
		/// </summary>
		public const string LayerFileRootNodeName = "LayerFile";

		public const string CategoryKeySource = "Source";
		public const string CategoryKeyExtent = "Extent";
		public const string CategoryKeyBandMapping = "BandMapping";
		public const string CategoryKey3DHeightMode = "3D Height Mode";
		public const string CategoryKeyShadowsViewObstruction = "Shadows/View Obstruction";
		public const string CategoryKey3DSurface = "3D Surface";
		public const string CategoryKeySurfaceSettings = "Surface Settings";
		public const string CategoryKeyCommonDEMSettings = "Common DEM Settings";

		/// <summary>
		/// The one property store for the layer. It is created in the constructor, returned by
		/// GetPropBag, and used by every export, import and visibility update here.
		/// </summary>
		protected readonly PropBag propbag;
		protected IMetaDataProvider metaDataProvider;
		private ImageResource onScreenLogo;
		/// <summary>
		/// Written as DisallowNodeRemoval only when false, and set again from that attribute on
		/// import.
		/// </summary>
		private bool isNodeRemoveAllowed = true;

		#region Properties

		public abstract string FilePath { get; }
		public abstract string DataSource { get; }

		public override bool ExpandByDefault
		{
			get { return false; }
		}
                
		protected override bool HasRealSubNodes
		{
			get
			{
				return false;
			}
		}

		public override bool IsNodeLabelEditAllowed
		{
			get
			{
				return IsLayerAdjustable;
			}
		}

		public override bool IsNodeDragDropAllowed
		{
			get
			{
				return IsLayerAdjustable;
			}
		}

		public override bool IsNodeRemoveAllowed
		{
			get
			{
				// Removal needs both this flag and IsLayerAdjustable.
				return isNodeRemoveAllowed && IsLayerAdjustable;
			}
		}

		public void SetIsNodeRemoveAllowed(bool isNodeRemoveAllowed)
		{
			this.isNodeRemoveAllowed = isNodeRemoveAllowed;
		}

		public virtual bool CanDuplicateLayer
		{
			get { return false; }
		}

		/// <summary>
		/// Throws NotSupportedException unless overridden. The matching CanDuplicateLayer returns
		/// false here.
		/// </summary>
		public virtual DataLayer DuplicateLayer()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region MaxScale Property Grid Entry (1/2)

		/// <summary>
		/// Defaults to 1e9, so with the scale range on only scales above that are cut off until a
		/// user changes it.
		/// </summary>
		[PropGrid, Category("ScaleRange")]
		public double MaxScale { get; set; } = 1e9;

		#endregion

		protected DataLayer(MapViewerManager main, string name, bool isGroupLayer)
			: base(main, name, isGroupLayer)
		{
			propbag = new PropBag();
		}

		#region Context Menu stuff

		/// <summary>
		/// Opens Explorer with the item selected when FilePath is an existing file or directory, or
		/// when it resolves to an existing archive path, in which case path is replaced by the
		/// resolved value. Any exception is logged and not rethrown.
		/// </summary>
		protected void OpenContainingFolder(object sender, EventArgs e)
		{
			try
			{
				string path = FilePath;
				if (FS.IsExistingNormalFile(path) ||
					FS.IsExistingNormalDirectory(path) ||
					FS.TryDetermineExistingArchivePath(path, out path, out _))
				{
					Process.Start("explorer.exe", "/select, \"" + path + "\"");
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		protected virtual void OnExportLayerFile(object sender, EventArgs e)
		{
			string defaultFolder;
			string strSubFolder = null;
			// Uses the data file's own folder when FilePath is a valid rooted path. Otherwise it
			// uses the default data directory with a "LayerFiles" subfolder.
			if (FilePath != null && PathEx.IsPathRootedValidNormal(FilePath))
			{
				defaultFolder = Path.GetDirectoryName(FilePath);
			}
			else
			{
				defaultFolder = Main.OtherSettings.DefaultDataDirectory;
				strSubFolder = "LayerFiles";
			}

			string pathFormatLayerExportFile = BrowseHelpers.BrowseSaveFile(
				"Layer (*.layer)|*.layer",
				"layer",
				defaultFolder,
				strSubFolder,
				null, new BaseLayer[] { this });

			// Nothing is written when the dialog gives back no path.
			if (!string.IsNullOrEmpty(pathFormatLayerExportFile))
				CreateLayerFile(pathFormatLayerExportFile);
		}

		/// <summary>
		/// Writes a document whose LayerFile root holds application and version information
		/// followed by this layer exported with ID 0. Both spatial references are cleared on the
		/// settings before export.
		/// </summary>
		public virtual void CreateLayerFile(string filepath)
		{
			XmlDocument doc = XmlHelper.CreateEmptyDoc();
			LayerExportImportSettings settings = new LayerExportImportSettings(Main, Path.GetDirectoryName(filepath), true, true, false);
			settings.DefaultSpatRef = null;
			settings.TargetSpatRef = null;

			XmlNode root = XmlHelper.createNode(doc, doc, DataLayer.LayerFileRootNodeName);

			settings.ExportApplicationAndVersion(doc, root);

			XmlNode exportAsLayer = ExportLayerToXml(settings, doc, 0);
			root.AppendChild(exportAsLayer);
			doc.Save(filepath);
		}

		#endregion

		#region Packandgo

		/// <summary>
		/// returns the number of bytes the layer will need in the pack and go folder
		/// </summary>
		/// <returns></returns>
		public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
		{
			long lSize = base.GetPackSize(packAndGoLayerSettings, packedFiles);

			// Adds the pack size reported by the property bag to the base layer's size, passing
			// packedFiles through.
			return lSize + GetPropBag()?.GetPackSize(packedFiles) ?? 0;
		}
		#endregion Packandgo

		#region Export and Import as XML

		/// <summary>
		/// Exports the actual LayerObject as XmlNode
		/// this node can be then saved as xml or added to a configuration
		/// </summary>
		/// <returns>returns an xml node containing the layer</returns>
		public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
		{
			XmlNode retNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

			// The attribute is only written when removal is disallowed, so a file without it
			// leaves the flag unchanged on import.
			if (!isNodeRemoveAllowed)
				exportSettings.exportAttribute(XmlDoc, retNode, "DisallowNodeRemoval", true);

			ExportLayerPropertiesToXml(exportSettings, XmlDoc, retNode);

			return retNode;
		}

		/// <summary>
		/// The filter lets callers limit which specs are written, as CreateSymbologyXmlNode does by
		/// category.
		/// </summary>
		protected virtual void ExportLayerPropertiesToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode xmlNode, Predicate<PropBag.APropSpec> filter = null)
		{
			propbag.ExportPropertiesToXml(exportSettings, XmlDoc, xmlNode, true, filter);
		}

		protected virtual void OnExportProperties(object sender, EventArgs e)
		{
			string propFile = UserBrowseSavePropertyFile();
			if (propFile != null)
				ExportProperties(propFile);
		}

		/// <summary>
		/// Picks the same default folder as layer export. The file name comes from FilePath, or
		/// from the cleaned layer name with a "LayerSymbologies" subfolder. Callers treat null as
		/// no file chosen.
		/// </summary>
		protected string UserBrowseSavePropertyFile()
		{
			string defaultFolder;
			string defaultFileName;
			string strSubFolder = null;
			if (FilePath != null && PathEx.IsPathRootedValidNormal(FilePath))
			{
				defaultFolder = Path.GetDirectoryName(FilePath);
				defaultFileName = Path.GetFileNameWithoutExtension(FilePath);
			}
			else
			{
				defaultFolder = Main.OtherSettings.DefaultDataDirectory;
				defaultFileName = FileHelpers.CleanFileName(Name, false);
				strSubFolder = "LayerSymbologies";
			}

			return GuiHelpers.BrowseSaveFile(
				ResLibViewerStrings.Properties + " (*.prop)|*.prop", "prop",
				defaultFolder,
				strSubFolder,
				defaultFileName
				);
		}

		/// <summary>
		/// Same folder and file-name choice as UserBrowseSavePropertyFile, but offers .sym files
		/// and exports through the symbology filter.
		/// </summary>
		protected void OnExportSymbology(object sender, EventArgs e)
		{
			string defaultFolder;
			string defaultFileName;
			string strSubFolder = null;
			if (FilePath != null && PathEx.IsPathRootedValidNormal(FilePath))
			{
				defaultFolder = Path.GetDirectoryName(FilePath);
				defaultFileName = Path.GetFileNameWithoutExtension(FilePath);
			}
			else
			{
				defaultFolder = Main.OtherSettings.DefaultDataDirectory;
				defaultFileName = FileHelpers.CleanFileName(Name, false);
				strSubFolder = "LayerSymbologies";
			}

			string symFile = GuiHelpers.BrowseSaveFile(
				ResLibViewerStrings.Symbology_file + " (*.sym)|*.sym", "sym",
				defaultFolder,
				strSubFolder,
				defaultFileName
				);

			if (symFile != null)
				ExportSymbology(symFile);
		}

		public void ExportProperties(string file)
		{
			LayerExportImportSettings exportSettings = new LayerExportImportSettings(Main, Path.GetDirectoryName(file), true, true, true);
			XmlNode xmlNode = CreatePropertiesXmlNode(exportSettings);
			xmlNode.OwnerDocument.Save(file);
		}

		/// <summary>
		/// Each call makes a new document with a "LayerProperties" root. ExportProperties saves the
		/// returned node's OwnerDocument.
		/// </summary>
		public XmlNode CreatePropertiesXmlNode(LayerExportImportSettings exportSettings, Predicate<PropBag.APropSpec> filter = null)
		{
			XmlDocument doc = XmlHelper.CreateEmptyDoc();
			XmlNode xmlNode = XmlHelper.createNode(doc, doc, "LayerProperties");

			ExportLayerPropertiesToXml(exportSettings, doc, xmlNode, filter);

			return xmlNode;
		}

		public void ExportSymbology(string file)
		{
			XmlNode xmlNode = CreateSymbologyXmlNode();
			XmlDocument doc = xmlNode.OwnerDocument;
			doc.Save(file);
		}

		public virtual XmlNode CreateSymbologyXmlNode()
		{
			// Path.GetDirectoryName(null) returns null, so these settings carry no base directory.
			LayerExportImportSettings exportSettings = new LayerExportImportSettings(Main, Path.GetDirectoryName(null), true, true, true);
			XmlDocument doc = XmlHelper.CreateEmptyDoc();
			XmlNode xmlNode = XmlHelper.createNode(doc, doc, "Symbology");

			var exportCatKeys = GetSymbologyCategoryKeys();

			// Only specs whose category key is in the symbology list are written.
			ExportLayerPropertiesToXml(exportSettings, doc, xmlNode, spec => exportCatKeys.Contains(spec.CategoryKey));

			return xmlNode;
		}

		protected UniqueList<string> GetSymbologyCategoryKeys()
		{
			// Comparison ignores case, and each name goes through ToCategoryKey so it matches
			// spec.CategoryKey.
			var exportCatKeys = new UniqueList<string>(StringComparer.OrdinalIgnoreCase);
			exportCatKeys.AddRange(new List<string> {
				"Symbology", CategoryKeyScaleRange, CategoryKeyBandMapping, "Labeling",
				CategoryKey3DHeightMode, "Symbology3D", "Labeling3D", CategoryKeyShadowsViewObstruction,
				CategoryKey3DSurface, CategoryKeySurfaceSettings}.Select(PropBag.APropSpec.ToCategoryKey));
			return exportCatKeys;
		}

		/// <summary>
		/// Returns only the children of the "Symbology" element. LoadSymbologyFromString wraps the
		/// string in a new "Symbology" element again.
		/// </summary>
		public string ExportSymbologyAsString()
		{
			XmlNode xmlNode = CreateSymbologyXmlNode();
			return xmlNode.InnerXml;
		}

		/// <summary>
		/// Errors go to the logger and are reported once in finally, so no exception leaves this
		/// method. No undo is recorded.
		/// </summary>
		public void LoadSymbologyFromString(string symXmlString)
		{
			var errorLogger = new ImportErrorLogger();
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlNode xmlNode = XmlHelper.createNode(doc, doc, "Symbology");
				xmlNode.InnerXml = symXmlString;
				LayerExportImportSettings settings = new LayerExportImportSettings(Main, null, false, true, true);

				ImportLayerPropertiesFromXml(settings, xmlNode, errorLogger);
			}
			catch (Exception ex)
			{
				errorLogger.LogException(ex);
			}
			finally
			{
				errorLogger.GlobalLogErrorIfAny();
			}
		}

		protected void OnImportSymbology(object sender, EventArgs e)
		{
			ImportProperties(ResLibViewerStrings.Symbology_file + " (*.sym)|*.sym");
		}

		protected void OnImportProperties(object sender, EventArgs e)
		{
			ImportProperties(ResLibViewerStrings.Properties + " (*.prop)|*.prop|"
				+ ResLibViewerStrings.Layer + "(*.layer) | *.layer");
		}

		/// <summary>
		/// The chosen file is loaded with an undo group that is added to the manager only if the
		/// import changed something. Exceptions are logged.
		/// </summary>
		protected void ImportProperties(string fileFilter)
		{
			string directory;
			if (FilePath != null && PathEx.IsPathRootedValidNormal(FilePath))
				directory = Path.GetDirectoryName(FilePath);
			else
				directory = Main.OtherSettings.DefaultDataDirectory;

			string symFile = GuiHelpers.BrowseFile(fileFilter, 1,
				directory, "LayerSymbologies");

			if (symFile != null)
			{
				try
				{
					var undoGroup = new UndoRedoOperationGroup();

					LoadProperties(symFile, undoGroup, true);

					if (undoGroup.Count > 0)
						Main.UndoRedoManager.AddUndo(undoGroup);
				}
				catch (Exception ex)
				{
					GlobalLog.LogError(ex);
				}
			}
		}

		/// <summary>
		/// Tries the roots in order: Symbology, LayerProperties, LayerFile/Layer, LayerFile, then
		/// LayerNodeName, so .sym, .prop and .layer files are all accepted. Errors are collected
		/// and shown only when showError is true.
		/// </summary>
		public void LoadProperties(string file, UndoRedoOperationGroup undoGroup = null, bool showError = false)
		{
			var errorLogger = new ImportErrorLogger();
			try
			{
				XmlDocument document = XmlHelper.LoadFromFile(file);
				LayerExportImportSettings settings = new LayerExportImportSettings(Main, Path.GetDirectoryName(file), false, true, true);
				XmlNode xmlNode = document.SelectSingleNode("Symbology");
				if (xmlNode == null)
					xmlNode = document.SelectSingleNode("LayerProperties");
				if (xmlNode == null)
					xmlNode = document.SelectSingleNode($"{LayerFileRootNodeName}/Layer");
				if (xmlNode == null)
					xmlNode = document.SelectSingleNode(LayerFileRootNodeName);
				if (xmlNode == null)
					xmlNode = document.SelectSingleNode(LayerNodeName); // older format

				ApplyPropertiesFrom(settings, xmlNode, errorLogger, undoGroup);
			}
			catch (Exception ex)
			{
				errorLogger.LogException(ex);
			}
			finally
			{
				if (showError)
					errorLogger.GlobalLogErrorIfAny();
			}
		}

		protected void ApplyPropertiesFrom(LayerExportImportSettings importSettings,
			XmlNode xmlNode, ImportErrorLogger errorLogger, UndoRedoOperationGroup undoGroup)
		{
			// A snapshot of every writable spec value is taken before the import, so changed
			// values can be found afterwards.
			var undos = new List<PropertyChangeOperation>();
			if (undoGroup != null)
			{
				foreach (var spec in propbag.PropSpecs.Values.Where(s => !s.IsReadOnly))
					undos.Add(new PropertyChangeOperation(this, spec.Name, spec.DisplayName, spec.Value));
			}
			ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
			if (undoGroup != null)
			{
				// Walks the snapshot backwards and adds an undo only where the value changed.
				for (int i = undos.Count - 1; i >= 0; i--)
				{
					var undo = undos[i];
					var spec = propbag.PropSpecs[undo.PropertyName];
					if (!object.Equals(spec.Value, undo.PropertyValue))
					{
						// special treatment for lists
						bool identical = false;
						// Lists are compared element by element, so a newly imported list holding
						// the same elements as before adds no undo even when Equals is false.
						if (spec.Value is IList value)
						{
							if (undo.PropertyValue is IList propertyValue && value.Count == propertyValue.Count)
							{
								identical = true;
								for (int j = 0; j < value.Count; j++)
								{
									identical &= object.Equals(value[j], propertyValue[j]);
									if (!identical)
										break;
								}
							}
						}

						if (!identical)
							undoGroup.Add(undo);
					}
				}
			}
		}

		/// <summary>
		/// Order: base import, then the removal flag, the property bag, any old Settings3D child,
		/// and finally PropValueEdited(null). That last call also runs UpdatePropertyVisibility
		/// through the override below.
		/// </summary>
		public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

			bool bTmp = false;
			if (importSettings.importOptionalAttribute(xmlNode, "DisallowNodeRemoval", ref bTmp, errorLogger))
				SetIsNodeRemoveAllowed(!bTmp);

			propbag.ImportPropertiesFromXml(importSettings, xmlNode, errorLogger);

			XmlNode settings3d = xmlNode.SelectSingleNode("Settings3D");
			if (settings3d != null)
				ImportOld3DViewerProperties(importSettings, settings3d, errorLogger);

			PropValueEdited(null); // signal that symbology was edited to close caches etc.
		}

		/// <summary>
		/// Old 3D settings are read into the same property bag as the main properties.
		/// </summary>
		protected virtual void ImportOld3DViewerProperties(ExportImportSettings importSettings, XmlNode settings3dNode, ImportErrorLogger errorLogger)
		{
			propbag.ImportPropertiesFromXml(importSettings, settings3dNode, errorLogger);
		}

		/// <summary>
		/// Lets the user pick target leaf layers and applies the same XML to each. Every selected
		/// object must be a DataLayer, or the Cast throws while the loop runs.
		/// </summary>
		protected void ApplyPropertiesTo(IWrappedNodeClassifier nodeClassifier,
			XmlNode xmlNode, LayerExportImportSettings importSettings, ImportErrorLogger errorLogger)
		{
			var wrappedLayers = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(Main.LayerGroup, nodeClassifier);

			var layerSelector = new SelectFromTreeForm(ResLibViewerStrings.Select_target_Layers, wrappedLayers, SelectFromTreeMode.MultiSelectOnlyLeafs);
			if (layerSelector.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
			{
				if (layerSelector.SelectedObjects.Length > 0)
				{
					// Drawing is suspended while the layers are updated and resumed in finally
					// even on error. One undo group covers all the layers.
					Main.SuspendDrawing();
					try
					{
						var undoGroup = new UndoRedoOperationGroup();
						var layers = layerSelector.SelectedObjects.Cast<DataLayer>();
						foreach (var layer in layers)
							layer.ApplyPropertiesFrom(importSettings, xmlNode, errorLogger, undoGroup);

						if (undoGroup.Count > 0)
							Main.UndoRedoManager.AddUndo(undoGroup);
					}
					finally
					{
						Main.ResumeDrawing();
					}
				}
			}
		}

		#endregion

		#region MaxScale Property Grid Entry (2/2)

		/// <summary>
		/// test if the actual map scale is in the
		/// scale range define by MinScale and MaxScale
		/// of the layer
		/// </summary>
		public bool IsInScaleRange(double scale)
		{
			// Always true when UseScaleRange is off. The scale is rounded first. With MinScale
			// 1000 and MaxScale 50000, a scale of 999.6 rounds to 1000 and counts as in range,
			// while 50000.6 rounds to 50001 and does not.
			if (UseScaleRange && (Math.Round(scale, 0) < this.MinScale || Math.Round(scale) > this.MaxScale))
				return false;
			else
				return true;
		}

		#endregion

		#region IPropDataBag_Members

		public override bool SupportsPropBag
		{
			get { return true; }
		}

		public override PropBag GetPropBag()
		{
			return propbag;
		}

		#endregion

		#region Property Visibility

		public override void ExtensionStatesChanged()
		{
			base.ExtensionStatesChanged();

			UpdatePropertyVisibility();
		}

		public virtual void UpdatePropertyVisibility()
		{
			// Changes are suspended while several Browsable flags change and resumed in finally.
			propbag.SuspendPropBagChanges();
			try
			{
				propbag["UseScaleRange"].Browsable = Main.HasProperMapScale;
				propbag["MinScale"].Browsable = UseScaleRange;
				propbag["MaxScale"].Browsable = UseScaleRange;
				// Both on-screen entries need the "OnScreenInfo" extension, a proper map scale and
				// a checkbox on the node.
				propbag["OnScreenInfo"].Browsable = propbag["OnScreenLogo"].Browsable = Main.AppConfig.IsExtensionEnabled("OnScreenInfo")
					&& Main.HasProperMapScale && UseCheckBox;
			}
			finally
			{
				propbag.ResumePropBagChanges();
			}
		}

		#endregion

		#region Source Properties

		/// <summary>
		/// Read-only view of SpatialReference for the property grid.
		/// </summary>
		[PropGrid, Category(CategoryKeySource), Editor(typeof(SpatRefTypeEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(SpatRefStringConverter)), NotCombineable]
		public ISpatRef SpatialReferenceString
		{
			get { return SpatialReference; }
		}

		[PropGrid, Category(CategoryKeySource), Editor(typeof(MetaDataTypeEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(MetaDataStringConverter)), NotCombineable]
		public IMetaDataProvider MetaDataString
		{
			get { return metaDataProvider; }
		}

		[PropGrid, Category(CategoryKeySource)]
		[Editor(typeof(TextTypeEditor), typeof(UITypeEditor))]
		public string LayerInfo { get; set; }

		protected void OnLayerProperties(object sender, EventArgs e)
		{
			Main.ShowLayerProperties(this);
		}

		#endregion Source Properties

		#region Scale range properties

		[PropGrid, Category("ScaleRange")]
		public bool UseScaleRange { get; set; }

		[PropGrid, Category("ScaleRange")]
		public double MinScale { get; set; }

		#endregion Scale range properties

		#region Onscreen Info Properties

		[PropGrid, Category("OnScreenInfo")]
		public string OnScreenInfo { get; set; }

		public virtual string GetOnScreenInfo(DrawMapInfo mapInfo)
		{
			return OnScreenInfo;
		}

		[PropGrid, Category("OnScreenInfo"), DefaultValue(null),
			Editor(typeof(ImageResourceSelectorTypeEditor), typeof(UITypeEditor))]
		public ImageResource OnScreenLogo
		{
			get
			{
				return onScreenLogo;
			}
			set
			{
				// Assigns only on change. No notification is raised here.
				if (onScreenLogo != value)
				{
					onScreenLogo = value;
				}
			}
		}

		public virtual ImageResource GetOnScreenLogo()
		{
			return OnScreenLogo;
		}

		#endregion

		#region PropValueEdited

		/// <summary>
		/// Visibility is worked out again after every edit, so for example switching UseScaleRange
		/// shows or hides MinScale and MaxScale at once.
		/// </summary>
		public override void PropValueEdited(PropBag.APropSpec spec)
		{
			base.PropValueEdited(spec);

			UpdatePropertyVisibility();
		}

		#endregion
	}
}
