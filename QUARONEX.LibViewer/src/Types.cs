/*
 * Declares the event delegates that receive the map viewer manager, the contract of a map control,
 * and the MapRefresh flags that say which parts of a map to redraw. MapRefresh holds lightweight
 * bits 0 to 4 and heavy bits 5 to 8, and the named aliases below them map caller intents onto
 * those bits. LinkType and LayerAdjustable are plain choices for view linking and layer
 * adjustment.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer {
	public delegate void LayerSelectionChangedEventHandler(MapViewerManager manager, LayerSelection selection);
	public delegate void TreeChangedEventHandler(MapViewerManager manager);
	public delegate void ActiveToolChangedEventHandler(MapViewerManager manager);
	public delegate void NodesChangedEventHandler(MapViewerManager manager);
	public delegate void SettingsChangedEventHandler(MapViewerManager manager);
	public delegate void MapControlClosedEventHandler(MapViewerManager manager, IMapControl mapControl);
	public delegate void AllMapControlsClosedEventHandler(MapViewerManager manager);
	public delegate void EditedFeatureLayerChangedEventHandler(MapViewerManager manager);
	public delegate void StatusUpdatedEventHandler(MapViewerManager manager);
	public delegate void MapKeyDownEventHandler(MapViewerManager manager, System.Windows.Forms.KeyEventArgs e);
	public delegate void ExtentQueueChangedEventHandler(MapViewerManager manager);
	public delegate void SpatialReferenceChangedEventHandler(MapViewerManager manager, ISpatRef newSpatRef);
	public delegate void FeatureSelectionChangedEventHandler(MapViewerManager manager, BaseLayer[] featureLayers);
	public delegate void FeatureGeometryChangedEventHandler(MapViewerManager manager, FeatureLayer featureLayer, QUARONEX.LibGo.Data.Feature.FeatureRow feature);
	public delegate void FeatureLayerEditingChangedEventHandler(MapViewerManager manager, FeatureLayer[] featureLayers);
	public delegate void DemsChangedEventHandler(MapViewerManager manager);

	public interface IMapControl : QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.INodeExpandStateProvider {
		void SetChecked(BaseLayer layer, bool setChecked);
		bool IsChecked(BaseLayer layer);
		Cursor Cursor { get; set; }
		QUARONEX.LibGo.Collections.OrderedUniqueLinkedList<BaseElement> GraphicElements { get; }
		bool CanBeClosed { get; }
		LayerNodeStates LayerNodeStates { get; }
		string MapViewerName { get; }
		int MapControlIndex { get; }
		MapViewerManager Main { get; }
		TreeViewAdv TreeViewAdv { get; }
		Form FindForm();
		bool IsInitialized { get; }
		bool IsDisposed { get; }
		void UpdateMapVierName();
		void OnSpatRefChanged();
		void RefreshMap(MapRefresh mapRefresh);
		void RefreshMapIfNeeded(BaseLayer layer, MapRefresh mapRefresh);
		void UnLoadInternal();
		bool Focus();
	}

	[Flags]
	public enum MapRefresh {
		// lightweight
		Nothing = 0,
		Graphics = 1 << 0,
		PostProcessing = 1 << 1,
		Selection = 1 << 2,
		Labels = 1 << 3,
		Foreground = 1 << 4,

		// heavy
		Background = 1 << 5,
		HeightBuffer = 1 << 6,
		MapExtent = 1 << 7,
		MapComposition = 1 << 8,

		/// <summary>
		/// Bits 0 to 8 together make 511; DelayedDrawing (bit 9, value 512) is left out, so
		/// Everything and Full never include it and it must be OR'd in separately.
		/// </summary>
		Everything = Graphics | Selection | Labels | Foreground | Background | HeightBuffer | MapExtent | MapComposition | PostProcessing,
		DelayedDrawing = 1 << 9,

		// names callers use
		None = Nothing,
		Full = Everything,
		Minimal = Graphics,
		TrackersOnly = Graphics,
		GraphicElements = Graphics,
		GraphicElementListChanged = Graphics,
		SelectionChanged = Selection,
		SelectionLayers = Selection,
		/// <summary>
		/// Labels | Foreground | Background | HeightBuffer = 8 + 16 + 32 + 64 = 120, with no
		/// Graphics, Selection or MapExtent bit.
		/// </summary>
		LayerListChanged = Labels | Foreground | Background | HeightBuffer,
		/// <summary>
		/// All of Everything except Selection, MapExtent and MapComposition: 1 + 2 + 8 + 16 + 32 +
		/// 64 = 123.
		/// </summary>
		WithoutSelection = Graphics | PostProcessing | Labels | Foreground | Background | HeightBuffer,
		/// <summary>
		/// These aliases are all 0, so x.HasFlag on any of them is true for every x, and only x ==
		/// Nothing picks them out.
		/// </summary>
		UnknownNothing = Nothing,
		EditSymbolizationNothing = Nothing,
		JustNavigating = Nothing,
		RenderingValuesChanged = Nothing,
		/// <summary>
		/// Recomposes the map; a map control whose size changed redraws all its layers then.
		/// </summary>
		CheckLayerCacheState = MapComposition,
	}

	/// <summary>
	/// The sender is the concrete MapControl, not IMapControl.
	/// </summary>
	public delegate void MapRefreshedEventHandler(MapControl sender, MapRefresh mapRefresh);
	/// <summary>
	/// Reports a refresh at manager level together with the extents it concerns.
	/// </summary>
	public delegate void GlobalMapRefreshEventHandler(MapViewerManager manager, MapRefresh mapRefresh, QUARONEX.LibGo.Vector.Extent[] extents);

	public enum LinkType {
		Extent,
		Center,
	}

	public enum LayerAdjustable {
		Adjustable,
		NotAdjustable,
		AdjustableWithPermission,
	}
}
