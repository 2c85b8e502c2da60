using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.Settings;

/// <summary>
/// How features are sketched, snapped, traced, cut and measured while editing, and the symbols the
/// editing tools draw with. Each symbol shown in the grid is one part of a symbology the tools use;
/// the combined symbologies join the sketch (or cut) line, fill and vertex symbols.
/// </summary>
public class FeatureEditingSettings : BaseSettings
{
	public const string CategoryKey = "Editing";
	public const string CategoryKeySketch = "Sketch";
	public const string CategoryKeySnapping = "Snapping";
	public const string CategoryKeyTracing = "Tracing";
	public const string CategoryKeyMoving = "Moving";
	public const string CategoryKeySmoothing = "Smoothing";
	public const string CategoryKeyBrush = "Brush";
	public const string CategoryKeyHalo = "Halo";
	public const string CategoryKeyShowAttributes = "Show Attributes";
	public const string CategoryKeyPredefinedAttributes = "Predefined Attributes";

	private readonly AppConfig appConfig;

	public readonly Symbology SketchLineSymbology = Symbology.GetDefaultLineSymbology("Sketch Line", Color.Red, 2);
	public readonly Symbology SketchFillSymbology = Symbology.GetDefaultPolygonSymbology("Sketch Fill", Color.FromArgb(64, Color.Red));
	public readonly Symbology CombinedSketchSymbology = new();
	public readonly Symbology CutLineSymbology = Symbology.GetDefaultLineSymbology("Cut Line", Color.Blue, 2);
	public readonly Symbology CutFillSymbology = Symbology.GetDefaultPolygonSymbology("Cut Fill", Color.FromArgb(64, Color.Blue));
	public readonly Symbology CombinedCutSymbology = new();
	public readonly Symbology VertexSymbology = Symbology.GetDefaultPointSymbology("Vertex", Color.LimeGreen, Color.Black, SimplePointSymbolType.Rectangle, 7);
	public readonly Symbology InsertVertexSymbology = Symbology.GetDefaultPointSymbology("Insert Vertex", Color.Yellow, Color.Black, SimplePointSymbolType.Circle, 9);
	public readonly Symbology DeleteVertexSymbology = Symbology.GetDefaultPointSymbology("Delete Vertex", Color.Red, Color.Red, SimplePointSymbolType.Cross, 11);
	public readonly Symbology VertexSnapSymbology = Symbology.GetDefaultPointSymbology("Vertex Snap", Color.Transparent, Color.Magenta, SimplePointSymbolType.Rectangle, 11);
	public readonly Symbology LineSnapSymbology = Symbology.GetDefaultPointSymbology("Line Snap", Color.Transparent, Color.Magenta, SimplePointSymbolType.Circle, 11);
	public readonly Symbology IntersectionSnapSymbology = Symbology.GetDefaultPointSymbology("Intersection Snap", Color.Magenta, Color.Magenta, SimplePointSymbolType.Cross, 15);
	public readonly Symbology HelpLineSnapSymbology = Symbology.GetDefaultLineSymbology("Help Line Snap", Color.Magenta, 1);
	public readonly Symbology SnapHintLabelSymbology = Symbology.GetDefaultLabelingSymbology("Snap Hint", Color.Magenta);
	public readonly Symbology TracingHintSymbology = Symbology.GetDefaultLabelingSymbology("Tracing Hint", Color.Red);
	public readonly Symbology HaloLineSymbology = Symbology.GetDefaultLineSymbology("Digitizing Halo", Color.Orange, 2);

	public FeatureEditingSettings(AppConfig appConfig)
		: base("FeatureEditing")
	{
		this.appConfig = appConfig;
		// The measurement label of the sketch is drawn with the combined symbology, so it has a
		// shown labeling besides the sketch symbols.
		CombinedSketchSymbology.Labeling = Labeling.Create("Measurement", null, Color.Black);
		CombinedSketchSymbology.ShowLabel = true;
		updateCombinedSymbologies();
		PropBag.addProperties(this, CategoryKey, [new PropGridAttribute()], true, false);
		PropBag.Localize(LocalizedSettingsProperties.Localization);
		UpdatePropBagVisibility();
		SetSaveableCategories(CategoryKey, CategoryKeySketch, CategoryKeySnapping, CategoryKeyTracing, CategoryKeyMoving,
			CategoryKeySmoothing, CategoryKeyBrush, CategoryKeyHalo, CategoryKeyShowAttributes, CategoryKeyPredefinedAttributes);
	}

	/// <summary>
	/// The combined symbologies take the current sketch and cut symbols; called whenever one of
	/// those symbols is set.
	/// </summary>
	private void updateCombinedSymbologies()
	{
		CombinedSketchSymbology.LinePen = SketchLineSymbology.LinePen;
		CombinedSketchSymbology.FillBrush = SketchFillSymbology.FillBrush;
		CombinedSketchSymbology.PointSymbol = VertexSymbology.PointSymbol;
		CombinedCutSymbology.LinePen = CutLineSymbology.LinePen;
		CombinedCutSymbology.FillBrush = CutFillSymbology.FillBrush;
		CombinedCutSymbology.PointSymbol = VertexSymbology.PointSymbol;
	}

	#region Editing

	/// <summary>Layer renderers are rebuilt when an edit changes a rendered value.</summary>
	[PropGrid]
	public bool AutoUpdateRenderer { get; set; } = true;

	/// <summary>A layer reloads its data before an edit session starts.</summary>
	[PropGrid]
	public bool ReloadBeforeStartEditing { get; set; }

	public bool ReloadBeforeStartEditingActivated => ReloadBeforeStartEditing;

	/// <summary>Minutes of editing after which the user is reminded to save; 0 or less switches
	/// the reminder off.</summary>
	[PropGrid]
	public int SaveEditsReminder { get; set; } = 30;

	[PropGrid]
	public bool ShowCopyFeaturesDialog { get; set; } = true;

	/// <summary>Height given to new vertices where no DEM height is found.</summary>
	[PropGrid]
	public double DefaultHeight { get; set; }

	/// <summary>Vertex heights of sketched and moved features are taken from the DEM.</summary>
	[PropGrid]
	public bool SetHeightsToDem { get; set; }

	[PropGrid]
	public ClearSelectionBeforeSketch ClearSelectionBeforeSketchingNewFeature { get; set; } = ClearSelectionBeforeSketch.EditedLayer;

	[PropGrid]
	public SelectionAfterCut SelectionAfterCut { get; set; } = SelectionAfterCut.KeepAll;

	[PropGrid]
	public SelectionAfterExplodeDissolveRemoveInnerRings SelectionAfterExplodeDissolveRemoveInnerRings { get; set; } = SelectionAfterExplodeDissolveRemoveInnerRings.KeepAll;

	#endregion

	#region Sketch

	[PropGrid]
	[Category(CategoryKeySketch)]
	public bool ShowMeasurement { get; set; } = true;

	[PropGrid]
	[Category(CategoryKeySketch)]
	public bool ShowCutMeasurement { get; set; } = true;

	[PropGrid]
	[Category(CategoryKeySketch)]
	public MetricLengthUnit LengthUnit { get; set; }

	[PropGrid]
	[Category(CategoryKeySketch)]
	public MetricAreaUnit AreaUnit { get; set; }

	/// <summary>With Control pressed the cut tool cuts with an area instead of a line; this
	/// setting swaps the two.</summary>
	[PropGrid]
	[Category(CategoryKeySketch)]
	public bool ControlKeyCutsArea { get; set; }

	/// <summary>A sketched polygon cuts the existing features it overlaps when Shift is pressed;
	/// this setting inverts the key.</summary>
	[PropGrid]
	[Category(CategoryKeySketch)]
	public bool InvertShiftKeyCutExisting { get; set; }

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPen SketchLineSymbol
	{
		get => SketchLineSymbology.LinePen;
		set { SketchLineSymbology.LinePen = value; updateCombinedSymbologies(); }
	}

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(FillBrushEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public FillBrush SketchFillSymbol
	{
		get => SketchFillSymbology.FillBrush;
		set { SketchFillSymbology.FillBrush = value; updateCombinedSymbologies(); }
	}

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPen CutLineSymbol
	{
		get => CutLineSymbology.LinePen;
		set { CutLineSymbology.LinePen = value; updateCombinedSymbologies(); }
	}

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(FillBrushEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public FillBrush CutFillSymbol
	{
		get => CutFillSymbology.FillBrush;
		set { CutFillSymbology.FillBrush = value; updateCombinedSymbologies(); }
	}

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPointSymbol VertexSymbol
	{
		get => VertexSymbology.PointSymbol;
		set { VertexSymbology.PointSymbol = value; updateCombinedSymbologies(); }
	}

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPointSymbol InsertVertexSymbol
	{
		get => InsertVertexSymbology.PointSymbol;
		set => InsertVertexSymbology.PointSymbol = value;
	}

	[PropGrid]
	[Category(CategoryKeySketch)]
	[Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPointSymbol DeleteVertexSymbol
	{
		get => DeleteVertexSymbology.PointSymbol;
		set => DeleteVertexSymbology.PointSymbol = value;
	}

	#endregion

	#region Snapping

	/// <summary>Snap and hit distance in screen pixels.</summary>
	[PropGrid]
	[Category(CategoryKeySnapping)]
	public int SnapDistPixel { get; set; } = 10;

	/// <summary>The sketch's own vertices are snapped to as well.</summary>
	[PropGrid]
	[Category(CategoryKeySnapping)]
	public bool SnapSketch { get; set; } = true;

	[PropGrid]
	[Category(CategoryKeySnapping)]
	public bool ShowSnapHintLabel { get; set; } = true;

	[PropGrid]
	[Category(CategoryKeySnapping)]
	[Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPointSymbol VertexSnapSymbol
	{
		get => VertexSnapSymbology.PointSymbol;
		set => VertexSnapSymbology.PointSymbol = value;
	}

	[PropGrid]
	[Category(CategoryKeySnapping)]
	[Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPointSymbol LineSnapSymbol
	{
		get => LineSnapSymbology.PointSymbol;
		set => LineSnapSymbology.PointSymbol = value;
	}

	[PropGrid]
	[Category(CategoryKeySnapping)]
	[Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPointSymbol IntersectionSnapSymbol
	{
		get => IntersectionSnapSymbology.PointSymbol;
		set => IntersectionSnapSymbology.PointSymbol = value;
	}

	[PropGrid]
	[Category(CategoryKeySnapping)]
	[Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPen HelpLineSnapSymbol
	{
		get => HelpLineSnapSymbology.LinePen;
		set => HelpLineSnapSymbology.LinePen = value;
	}

	[PropGrid]
	[Category(CategoryKeySnapping)]
	[Editor(typeof(LabelingEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public Labeling SnapHintLabeling
	{
		get => SnapHintLabelSymbology.Labeling;
		set => SnapHintLabelSymbology.Labeling = value;
	}

	#endregion

	#region Tracing

	/// <summary>Tracing is switched on and off for all sketch tools at once instead of per tool.</summary>
	[PropGrid]
	[Category(CategoryKeyTracing)]
	public bool ToggleTracingForAllTools { get; set; } = true;

	/// <summary>Most lines a trace may follow; 0 or less switches tracing off.</summary>
	[PropGrid]
	[Category(CategoryKeyTracing)]
	public int TracingMaxLineCount { get; set; } = 1000;

	[PropGrid]
	[Category(CategoryKeyTracing)]
	[Editor(typeof(LabelingEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public Labeling TracingHintLabeling
	{
		get => TracingHintSymbology.Labeling;
		set => TracingHintSymbology.Labeling = value;
	}

	#endregion

	#region Moving, Smoothing, Brush, Halo

	/// <summary>A moved vertex stays at its start until the cursor is this many pixels away.</summary>
	[PropGrid]
	[Category(CategoryKeyMoving)]
	public int StickyMoveTolerance { get; set; } = 5;

	[PropGrid]
	[Category(CategoryKeySmoothing)]
	public bool AutoSmooth { get; set; }

	/// <summary>Smoothing tolerance in map units.</summary>
	[PropGrid]
	[Category(CategoryKeySmoothing)]
	public double AutoSmoothTolerance { get; set; } = 1;

	/// <summary>The brush size is in metres instead of screen pixels.</summary>
	[PropGrid]
	[Category(CategoryKeyBrush)]
	public bool AbsoluteBrushSize { get; set; }

	/// <summary>Brushed polygons are simplified with a tolerance in metres instead of one screen
	/// cell.</summary>
	[PropGrid]
	[Category(CategoryKeyBrush)]
	public bool AbsoluteBrushSimplify { get; set; }

	[PropGrid]
	[Category(CategoryKeyBrush)]
	public double AbsoluteBrushSimplifyTolerance { get; set; } = 0.1;

	[PropGrid]
	[Category(CategoryKeyHalo)]
	[Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public MultiPen HaloLineSymbol
	{
		get => HaloLineSymbology.LinePen;
		set => HaloLineSymbology.LinePen = value;
	}

	#endregion

	#region Attributes

	/// <summary>The attributes form opens for a newly created feature (as with Alt pressed).</summary>
	[PropGrid]
	[Category(CategoryKeyShowAttributes)]
	public bool OpenFeatureAttributes { get; set; }

	/// <summary>The attributes form follows the feature selection.</summary>
	[PropGrid]
	[Category(CategoryKeyShowAttributes)]
	public bool SwitchFeatureAttributesToSelection { get; set; } = true;

	[PropGrid]
	[Category(CategoryKeyPredefinedAttributes)]
	public bool AutoSortPredefinedAttributes { get; set; } = true;

	/// <summary>Width at 96 dpi; it is scaled with the display.</summary>
	[PropGrid]
	[Category(CategoryKeyPredefinedAttributes)]
	public int PredefinedAttributesComboboxWidth { get; set; } = 200;

	#endregion
}
