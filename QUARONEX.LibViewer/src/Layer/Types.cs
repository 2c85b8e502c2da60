using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Modules;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;

namespace QUARONEX.LibViewer.Layer {
	/// <summary>
	/// used by FeatureRendererManager and AttributeWindow
	/// </summary>
	[Flags]
	public enum FeatureLayerChangeFlags {
		/// <summary>
		/// not changed
		/// </summary>
		Nothing = 0,
		EditingStarted = 1 << 0,
		EditingStopped = 1 << 1,
		/// <summary>
		/// Bits 2, 6, 9, 13 and 14 are unused, so a new flag can take one of them without shifting
		/// existing values.
		/// </summary>
		DestSpatRefChanged = 1 << 3,
		ColumnDefinitionChanged = 1 << 4,
		ColumnHelperChanged = 1 << 5,
		AttributeChanged = 1 << 7,
		/// <summary>
		/// Moved,
		/// Resized,
		/// standard parameter
		/// </summary>
		GeometryChanged = 1 << 8,
		/// <summary>
		/// a feature has been deleted
		/// </summary>
		FeatureRowDeleted = 1 << 10,
		/// <summary>
		/// a new feature has been created; standard parameter for new features
		/// </summary>
		FeatureRowCreated = 1 << 11,
		/// <summary>
		/// a new or old feature has been reloaded
		/// </summary>
		FeatureRowReCreated = 1 << 12,
		SelectionChanged = 1 << 15,
		FilterChanged = 1 << 16,
		FilteredEntriesChanged = 1 << 17,
		CompleteReload = 1 << 30,

		//combined
		EntriesChanged = (CompleteReload | FilteredEntriesChanged | FilterChanged | FeatureRowReCreated | FeatureRowCreated |
						FeatureRowDeleted | ColumnHelperChanged | ColumnDefinitionChanged),
		/// <summary>
		/// Differs from EntriesChanged: it includes GeometryChanged and AttributeChanged and leaves
		/// out FilterChanged.
		/// </summary>
		PartOfCompleteReload = (CompleteReload | FilteredEntriesChanged | FeatureRowReCreated | FeatureRowCreated |
						FeatureRowDeleted | GeometryChanged | AttributeChanged | ColumnHelperChanged | ColumnDefinitionChanged),
	}

	/// <summary>
	/// The values nest like masks: 1, 3 = 1|2, 7 = 1|2|4, so ReloadFeatures includes
	/// RefreshSelection, which includes RefreshContent.
	/// </summary>
	[Flags]
	public enum AttributeWindowRefresh {
		Nothing = 0,
		RefreshContent = 1,
		RefreshSelection = 3,
		ReloadFeatures = 7,
	}

	public enum HeightConversion {
		None,
		ToEllipsoidal,
		ToGeoidal
	}

	public interface IFeature {
		IFeatureKey Key { get; }

		DGeometry Geometry { get; }

		/// <summary>
		/// The 3D box of the feature's geometry; empty without geometry.
		/// </summary>
		DBoundingBox WorldBBox { get; }

		object this[IFeatureColumn column] { get; }
	}

	public interface IFeatureColumn {
		string Name { get; }

		System.Type Type { get; }
	}

	public interface IReloadData {
		void ReloadData();

		bool AllowReloadData { get; }
	}

	public interface IWorkingUnitLayer {
		/// <summary>
		/// The out parameter returns the working unit's name together with its polygon.
		/// </summary>
		DMultiPolygon GetWorkingUnitPolygon(out string wuName);
	}

	public interface ILayerWithSubLayers {
		void ReCreateSubLayersInternal();
	}

	/// <summary>
	/// Ordered from coarsest to finest step, so comparing ordinals compares step sizes.
	/// </summary>
	public enum TimeAxisStepSize {
		ThousandYears,
		HundredYears,
		TenYears,
		Year,
		Month,
		Day,
		ThreeHours,
		Hour,
		TenMinutes,
		Minute,
		TenSeconds,
		Second
	}

	public interface ISnappingLayer : QUARONEX.LibGo.Vector.Helpers.ISnapInfo {
		string NameInTOC { get; }
		bool Snapping { get; set; }
		bool SnapLines { get; set; }
		bool Tracing { get; set; }
	}

	/// <summary>
	/// Rotation and Scaled are obsolete but keep their slots, so the ordinals of ShiftVector and
	/// Ellipse do not change.
	/// </summary>
	public enum FeatureRendererType {
		Normal,
		UniqueValue,
		ClassBreaks,
		[Obsolete]
		Rotation,
		[Obsolete]
		Scaled,
		ShiftVector,
		Ellipse
	}

	public enum TimeStampType {
		Attribute,
		Layer,
	}

	public enum RasterTimeStampType {
		Layer,
		Band,
		Source,
	}

	/// <summary>
	/// Unset is handled like Z; OldProject marks configurations imported from older projects.
	/// </summary>
	public enum ModelUpAxis {
		/// <summary>
		/// Not yet set, treated as Z
		/// </summary>
		Unset,
		X,
		Y,
		Z,
		/// <summary>
		/// Config created by an older Viewer version and then imported
		/// </summary>
		OldProject
	}

	public enum AdditionalScalingType {
		Off,
		AbsoluteSize,
		RelativeScaling,
		DefinedScaling,
	}

	public delegate void RasterLayerEventHandler(RasterLayer layer);
}
