/*
 * Declares the contracts the viewer uses for column helpers, attribute forms, layer check state,
 * clipping, on-screen info and logos, extension loaders and dock restrictions. It also declares
 * the enums for sketch sources, viewer scope, calibration and status bar info. The extension
 * loaders build on one another: the base loader is initialized with the manager and plug-in
 * controls and is shut down, while the derived loaders add project settings import and export or
 * default toolbars. A column helper provider pairs a user control with the column helper it
 * creates for a data column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using WeifenLuo.WinFormsUI.Docking;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibViewer.Helpers {
	public interface IEditHelperCreator {
		IColumnHelper CreateNewEditHelper(DataColumn column);
	}

	public interface IColumnHelperProvider {
		/// <summary>
		/// These help topic keys are plain string constants on the interface, so callers reach them
		/// as IColumnHelperProvider.NotNullHelpTopic and so on.
		/// </summary>
		public const string NotNullHelpTopic = "ColumnHelperNotNullHelpTopic";
		public const string HiddenHelpTopic = "ColumnHelperHiddenHelpTopic";
		public const string ReadOnlyHelpTopic = "ColumnHelperReadOnlyHelpTopic";
		public const string FileBrowseHelpTopic = "ColumnHelperFileBrowseHelpTopic";
		public const string CopyFileHelpTopic = "ColumnHelperCopyFileHelpTopic";

		string Name { get; }

		UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer);

		System.Type ColumnHelperType { get; }

		bool CanCreateNew(DataColumn column, FeatureLayer featureLayer);

		/// <summary>
		/// featureLayer could be null in special usage of constructor, so pass this parameter to those who an featureLayer... (EditHelperBase always has featureLayer)<para />
		/// ueserControl could also be null in special usage of constructor... So you need to work arround usercontrol being 
		/// possibly null too if you can't provide a usercontrol here...<para /> 
		/// for example: FileBrowseColumnHelper always has a userControl
		/// </summary>
		IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl);
	}

	/// <summary>
	/// Values count up from None = 0, so Mixed is 3, the same bits as Viewer2D | Viewer3D;
	/// HasFlag(Viewer2D) is therefore true for Mixed.
	/// </summary>
	[Flags]
	public enum SketchSource {
		None,
		Viewer2D,
		Viewer3D,
		Mixed,
	}

	public interface IFeatureAttributesForm {
		void FillFeature(QUARONEX.LibGo.Data.Feature.FeatureRow feature);

		QUARONEX.LibGo.Data.Feature.FeatureRow Feature { get; }

		void RefreshForm(AttributeWindowRefresh attributeWindowRefresh);
	}

	public interface ILayerCheckStateProvider {

		bool IsChecked(BaseLayer layer);
		bool IsFullyChecked(BaseLayer layer);
		bool IsExpanded(BaseLayer layer);
	}

	public interface IGraphicsClipExtent {
		AppliedRendererClip ApplyClip(DrawMapInfo mapInfo, Renderer renderer);
	}

	public enum RadiometricCalibrationType {
		ConstantOffset,
		LinearAdjustment,
		PseudoInvariantFeatures,
		PseudoInvariantFeaturesAcrossBandCorrel90,
	}

	public interface IOnScreenInfo {
		string GetOnScreenInfo(DrawMapInfo mapInfo);
	}

	public interface IOnScreenLogo {
		ImageResource GetOnScreenLogo();
	}

	public interface ILibViewerExtensionLoader : IExtensionLoader {
		void Initialize(MapViewerManager main, PlugInControls plugInControls);
		void Shutdown();
	}

	public interface ILibViewerExtensionLoaderWithSettings : ILibViewerExtensionLoader {
		/// <summary>
		/// Export takes a layer-to-number map and import takes the inverse number-to-layer map, so
		/// in the settings XML layers are referred to by number rather than by object.
		/// </summary>
		void ExportProjectSettings(LayerExportImportSettings exportSettings, System.Xml.XmlNode extensionsNode, Dictionary<BaseLayer, int> layers);

		void ImportProjectSettings(LayerExportImportSettings importSettings, System.Xml.XmlNode extensionsNode, Dictionary<int, BaseLayer> layers, ImportErrorLogger errorLogger);
	}

	public interface ILibViewerApp {
		MapViewerManager Main { get; set; }
	}

	public interface ILibViewerExtensionLoaderWithToolbars : ILibViewerExtensionLoader {
		void AddDefaultToolbars(HiddenArrangeableRootNode hiddenArrangeableRootNode);
	}

	/// <summary>
	/// Both = 3 is Only2D | Only3D, so HasFlag(Only3D) holds for both Only3D and Both, while
	/// Disabled = 0 sets neither bit.
	/// </summary>
	[Flags]
	public enum ViewerSettingEnum {
		Disabled = 0,
		Only2D = 1,
		Only3D = 2,
		Both = 3
	}

	public enum HeightMapStatsMode {
		NotNeeded,
		AreaOfView,
		TotalDatasets
	}

	public enum OnScreenInfoDisplayMode {
		Used,
		FirstUsed,
		All,
		FirstAll
	}

	public interface IHasRestrictedDockAreas : IDockContent {
		DockAreas RestrictedDockAreas { get; }
	}

	public enum AdditionalStatusBarInfoEnum {
		Disabled,
		GPS,
		SelectedLayersCount,
		SelectedFeatureMeasurement,
	}
}
