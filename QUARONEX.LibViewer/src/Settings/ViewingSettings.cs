/*
 * Holds the viewer's display settings: status-bar coordinate options, scalebar look, label
 * placement rules, background, selection and highlight symbols, anaglyph shift and viewshed
 * heights. The constructor first builds default symbols, then registers the properties in PropBag,
 * attaches the shared symbol lists to the symbol-valued entries, lets GraphicsSymbology add its
 * part, localizes, sets visibility and names the categories that are saved. Many public properties
 * are thin views over readonly Symbology fields, so an edit through the property reaches the same
 * object other code reads from the field. Label step size and maximum shift feed a cached shift
 * table that is dropped whenever either value changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibViewer.Settings;

public class ViewingSettings : BaseSettings
{
    /// <summary>
    /// Category keys shared by the Category attributes below and by the saveable-category list
    /// built in the constructor, so a renamed key stays consistent in both places.
    /// </summary>
    public const string CategoryKeyStatusBar = "StatusBar";
    public const string CategoryKeyLighting = "Lighting";
    public const string CategoryKeyViewsheds = "Viewsheds";
    public const string CategoryKeyAnaglyph = "Anaglyph";
    public const string CategoryKeyScalebar = "Scalebar";
    public const string CategoryKeyLabelingSettings = "LabelingSettings";

    private readonly AppConfig appConfig;
    private readonly SymbolLists symbolLists;

    public readonly GraphicsSymbology GraphicsSymbology = new();
    /// <summary>
    /// Fixed demo label: 35 pt bold Arial, centered, in a gray with alpha 128, so it is half
    /// transparent over whatever lies beneath it.
    /// </summary>
    public readonly Symbology DemoTextSymbology = new()
    {
        Labeling = Labeling.Create("DEMO Text", null,
            new Font("Arial", 35, FontStyle.Bold),
            Color.FromArgb(128, 128, 128, 128),
            ContentAlignment.MiddleCenter, 0, 0, TextAlignment.Left,
            false, Color.Empty, Color.Empty, false, false, Color.Empty, 2, 30
        ),
    };

    /// <summary>
    /// Backing state for the two custom spatial reference properties; the string is the stored form
    /// and the object is always rebuilt from it.
    /// </summary>
    private QUARONEX.LibGo.CoordinateSystems.ISpatRef? customSpatRef;
    private string? customSpatialReferenceString;

    public ViewingSettings(AppConfig appConfig, SymbolLists symbolLists) : base("Viewing")
    {
        this.appConfig = appConfig;
        this.symbolLists = symbolLists;

        // Goes through the SelectionColor setter, which builds the selected line pen, hollow fill
        // and point symbol in one step.
        SelectionColor = Color.Cyan;

        // Two stacked pens, a 3 px black one and a 1 px red one, so the cross stays visible on
        // both light and dark backgrounds.
        var multiCursorPen = MultiPen.Create("MultiCursor", null,
            SimpleSinglePen.Create(Color.Black, 3),
            SimpleSinglePen.Create(Color.Red, 1));
        MultiCursorSymbology.PointSymbol = MultiPointSymbol.Create("MultiCursor", null,
            SimplePointSymbol.Create(SimplePointSymbolType.Cross, 14, 14, 3, FillBrush.Hollow, multiCursorPen, 0.5f, 0.5f, 0));

        // Yellow 2 px line overlaid with a black 1 px dashed line (5 on, 5 off); going through the
        // OverviewExtentSymbol setter also builds the overview label in the pen's main color.
        OverviewExtentSymbol = MultiPen.Create("Overview Line", null,
            SimpleSinglePen.Create(Color.Yellow, 2),
            SimpleSinglePen.Create(Color.Black, 1, System.Drawing.Drawing2D.DashStyle.Custom, new float[] { 5, 5 }, 0,
                System.Drawing.Drawing2D.PenAlignment.Center, null,
                System.Drawing.Drawing2D.LineCap.Flat, System.Drawing.Drawing2D.LineCap.Flat, System.Drawing.Drawing2D.DashCap.Flat));

        HighlightLineSymbol = MultiPen.CreateSimplePen("Highlight Line", null, Color.GreenYellow, 3);
        HighlightFillSymbol = FillBrush.CreateHatch("Highlight Fill", null, System.Drawing.Drawing2D.HatchStyle.OutlinedDiamond,
                    Color.GreenYellow, Color.Transparent);

        HighlightPointSymbol = MultiPointSymbol.Create(name: "Highlight Point", category: null,
            SimplePointSymbol.Create(SimplePointSymbolType.Circle, 9, 3, fillColor: Color.GreenYellow, outlineColor: Color.DarkGreen, outlineWidth: 1));

        // Serialized 3D highlight symbol in XML form; it is imported as one unit with its embedded
        // preview image.
        string highlightPointSymbol3DString = """
            <MultiPointSymbol3D SymbolName="Highlight Cross" Category="General" PreviewAzimuth="30" PreviewElevation="28" PreviewDpiScaling="2"><PreviewImage Guid="64b2e535-8b6c-4586-b889-1f054c0777d0" Base64="iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAIdSURBVHhe7ZjhTQQhEIW3CAvwp/9swT7sRX/bgU3YgYm1WMmZl8xLRrLcLjDALPAlmzDnMsx7MNzFbbFYLBaLhStePx5e8Eg4H1+359v0BshwPt6+H9/xSNgH7ECvIlwYgP7rZcLn79OPm/7vsRvu+h8GtDoNWAMnQEI/tDIB+VsYDahJwnNgd2oW2KL/kR/rZK9F52oUWrP/i4VraILlaWCBEpphKlzDxFYmIE8NQ82Fh6BoLCJhNlaFNhOugQmlLVHa/12Ea7BorgksXsIkugsPgQGpJuTMoXDry7gYFMTn7I6kGOBWuAaF0YQzReI9Gd6Fed0K15w1gTsq4S7MdfSeS3Txey2Bv8cMOpp7GShk7zTsGQCxQwgPoRFaMGIZ+vtKqwFNgEjEGE8hPIRG0IxphAPuOA0I74BhCY86xONzmjGsEaFw+fjfBciWGMoEfdS1cAChodhhTNDCY2L2DACce1kTjoSTsB1CMB/vSOgfFJxyfPGuDKOk5uwCizzaUQ3mnBWFnC5NyBFOUgwgOXOqwEsqRzjJnUvTc9ctwkI4gQgZJkMTmp8GLGjhPI2UMBvkcNESqaBoq8KRx+JENsW6YJjg8lsiRkn/x4ChlzDBqv9jsCUk9AcKrL1LyO/2NLS6ud2aUKP/7wED3JhQu/9juDHA1W70YHoDWve/K/hDRcL5WP2/+n/i4w9W/6/+n9gA63+AXA7f/b9tfy+dfVDrMfqZAAAAAElFTkSuQmCC" /><PointSymbol SymbolType="QUARONEX.LibGo.Drawing.Vector.SimplePointSymbol3D, QUARONEX.LibGo.Drawing.Vector" OffsetX="0" OffsetY="0" OffsetZ="0" StretchX="1" StretchY="1" StretchZ="1" RotationX="0" RotationY="0" RotationZ="0" ScaleUnit="Pixel" ScaleMeter="1" SizeScene="1000" SizePixel="50" MinDistanceMeter="0" MaxDistanceMeter="0" Shading="True" CastAndReceiveShadows="True" PointType="Cross" Color="GreenYellow" Roughness="0.35" Metallic="0" /></MultiPointSymbol3D>
            """;
        HighlightPointSymbol3D = MultiPointSymbol3D.ImportFromXmlString(highlightPointSymbol3DString);

        // Reads HighlightSymbology.Labeling.Font; this works because field initializers have
        // already run before the constructor body starts.
        HighlightLabeling = Labeling.Create("Highlight Label", null,
            HighlightSymbology.Labeling.Font, Color.DarkGreen,
            ContentAlignment.TopRight, 0, 0, TextAlignment.Left, false, Color.White, Color.Black, false, true, Color.White, 2, 0);

        SmallCrossSymbol = MultiPointSymbol.Create("Small Cross", null,
            SimplePointSymbol.Create(SimplePointSymbolType.Cross, 14, 14, 4, FillBrush.Hollow,
                MultiPen.CreateSimplePen("Orange", null, Color.Orange, 1), 0.5f, 0.5f, 0));

        BigCrossSymbol = MultiPointSymbol.Create("Big Cross", null,
            SimplePointSymbol.Create(SimplePointSymbolType.Cross, 20, 20, 4, FillBrush.Hollow,
                MultiPen.CreateSimplePen("Red", null, Color.Red, 1), 0.5f, 0.5f, 0));

        // Assigned through ScalebarLabeling, which writes into ScalebarSymbology.Labeling, so the
        // scalebar text starts black and sits 5 px upward at the bottom right.
        ScalebarLabeling = Labeling.Create(CategoryKeyScalebar, null,
            Labeling.Default.Font, Color.Black,
            ContentAlignment.BottomRight, 0, -5, TextAlignment.Left, false, Color.White, Color.Black, false, true, Color.White, 2, 0);

        // Registers the properties on this object, with "General" as the category name passed in;
        // the PropBag lookups that follow depend on this having run first.
        PropBag.addProperties(this, "General", new Attribute[] { new PropGridAttribute() }, true, false);

        // These strings must match property names exactly, because each one is looked up in
        // PropBag by name; renaming a property means updating this list too.
        string[] symbolPropertyNames =
        {
            "MultiCursorSymbol", "DragRectangleSymbol", "OverviewExtentSymbol",
            "HighlightLineSymbol", "HighlightFillSymbol", "HighlightPointSymbol", "HighlightPointSymbol3D", "HighlightLabeling",
            "SmallCrossSymbol", "BigCrossSymbol", "ScalebarLabeling",
        };
        foreach (var propertyName in symbolPropertyNames)
        {
            // Attaches the shared symbolLists to each symbol entry.
            PropBag[propertyName].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists) });
        }

        // Runs after this class's own properties are registered, and passes this PropBag so
        // graphics symbology entries are added to the same bag.
        GraphicsSymbology.InitProperties(this.appConfig, this, PropBag, symbolLists);
        // Localization runs only after every entry has been added and given its attributes.
        PropBag.Localize(LocalizedSettingsProperties.Localization);
        // Visibility is set last, once every entry it indexes by name is present.
        UpdatePropBagVisibility();
        SetSaveableCategories(new[]
        {
            "General", CategoryKeyStatusBar, "Symbology", CategoryKeyLighting,
            CategoryKeyAnaglyph, CategoryKeyViewsheds, CategoryKeyScalebar, "GraphicsSymbology",
        });
    }

    [PropGrid]
    [Category(CategoryKeyStatusBar)]
    public CoordinateDisplayFormat CoordinateDisplayFormat { get; set; }

    /// <summary>
    /// The getter returns the cached object; the setter stores only the WKT text, and the cached
    /// object is then recreated from that text. After a set, the getter therefore returns the
    /// rebuilt object, not the instance passed in.
    /// </summary>
    public ISpatRef? CustomSpatRef
    {
        get => customSpatRef;
        set
        {
            if (value != null)
            {
                CustomSpatialReferenceString = value.GetSpatRefWkt();
            }
            else
            {
                // Null is passed on to the string setter, which also recreates the cached object
                // from that null value.
                CustomSpatialReferenceString = null;
            }
        }
    }

    [PropGrid]
    [Category(CategoryKeyStatusBar)]
    [Editor(typeof(SpatialReferenceSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string? CustomSpatialReferenceString
    {
        get => customSpatialReferenceString;
        set
        {
            customSpatialReferenceString = value;
            // Runs on every assignment, including null and unchanged strings, so the object and
            // the string are always updated together.
            customSpatRef = SpatRefHelpers.CreateFromWkt(customSpatialReferenceString, true);
        }
    }

    [PropGrid]
    [Category(CategoryKeyStatusBar)]
    public bool ShowZCoordinate { get; set; }


    [PropGrid]
    [Category(CategoryKeyScalebar)]
    public bool ScalebarLineStyle { get; set; }


    /// <summary>
    /// One color drives three parts: the line pen, the solid fill and the label color. The getter
    /// reads the fill color, which starts black from the default polygon symbology below.
    /// </summary>
    [PropGrid]
    [Category(CategoryKeyScalebar)]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color ScalebarColor
    {
        get => ScalebarSymbology.FillBrush.GetMainColor();
        set
        {
            ScalebarSymbology.LinePen = MultiPen.CreateSimplePen(null, null, value);
            ScalebarSymbology.FillBrush = FillBrush.CreateSolid(null, null, value);
            // Keeps the existing label and its name and replaces only its color.
            ScalebarLabeling = Labeling.GetWithAdjustedColor(ScalebarLabeling, ScalebarLabeling.Name, value);
        }
    }

    [PropGrid]
    [Category(CategoryKeyScalebar)]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color ScalebarBackgroundColor { get; set; } = Color.Transparent;

    [PropGrid]
    [Category(CategoryKeyScalebar)]
    [Editor(typeof(LabelingEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Labeling ScalebarLabeling
    {
        get => ScalebarSymbology.Labeling;
        set => ScalebarSymbology.Labeling = value;
    }


    /// <summary>
    /// Shared by the scalebar properties above; black line and black fill until ScalebarColor is
    /// set.
    /// </summary>
    public readonly Symbology ScalebarSymbology = Symbology.GetDefaultPolygonSymbology(null, Color.Black, Color.Black);


    [PropGrid]
    public bool AntiAliasing { get; set; } = true;

    /// <summary>
    /// Maps to LabelManagerMode.AllowSpatialIndex in GetLabelManagerMode.
    /// </summary>
    [Category(CategoryKeyLabelingSettings)]
    public bool UseLabelSpatialIndex { get; set; } = true;

    [PropGrid]
    [Category(CategoryKeyLabelingSettings)]
    public bool PreventLabelOverlaps { get; set; } = true;

    [PropGrid]
    [Category(CategoryKeyLabelingSettings)]
    public bool AdjustLabels { get; set; }

    /// <summary>
    /// Clamped to 1..20, so a stored step can never be zero: setting 0 stores 1 and setting 25
    /// stores 20. The cached shift table is cleared only when the clamped value actually differs.
    /// </summary>
    [PropGrid]
    [Category(CategoryKeyLabelingSettings)]
    public int LabelShiftStepSize
    {
        get => labelShiftStepSize;
        set
        {
            value = value.Clamp(1, 20);
            if (labelShiftStepSize != value)
            {
                cachedPossibleLabelSteps = null;
                labelShiftStepSize = value;
            }
        }
    }

    /// <summary>
    /// Clamped to 0..300: setting -10 stores 0 and setting 500 stores 300. A changed value clears
    /// the cached shift table, just as the step size does.
    /// </summary>
    [PropGrid]
    [Category(CategoryKeyLabelingSettings)]
    public int LabelMaxShift
    {
        get => labelMaxShift;
        set
        {
            value = value.Clamp(0, 300);
            if (labelMaxShift != value)
            {
                cachedPossibleLabelSteps = null;
                labelMaxShift = value;
            }
        }
    }

    [Category(CategoryKeyLabelingSettings)]
    public bool SubtractOtherLabels { get; set; }

    /// <summary>
    /// Both start at 0 and are not clamped until a setter runs, which is why GetPossibleLabelShifts
    /// guards the division with Math.Max.
    /// </summary>
    int labelShiftStepSize;
    int labelMaxShift;
    Color backGroundColor = Color.White;

    /// <summary>
    /// The editor hides alpha, and the setter also forces full opacity when the value comes from
    /// code.
    /// </summary>
    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ColorPickerMode(withAlpha: false)]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color BackGroundColor
    {
        get => backGroundColor;
        set
        {
            if (value.A != 255)
                value = Color.FromArgb(255, value);

            backGroundColor = value;
        }
    }


    public readonly Symbology SelectedSymbology = new();

    /// <summary>
    /// The getter reads back the main color of the line pen. The setter rebuilds all three parts of
    /// the symbology, so any custom selected symbol set elsewhere is replaced.
    /// </summary>
    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color SelectionColor
    {
        get => SelectedSymbology.LinePen.GetMainColor();
        set
        {
            SelectedSymbology.LinePen = MultiPen.CreateSimplePen("Selected Line Symbol", null, value, 3);
            SelectedSymbology.FillBrush = FillBrush.Hollow;
            SelectedSymbology.PointSymbol = MultiPointSymbol.Create("Selected Point Symbol", null,
                SimplePointSymbol.Create(SimplePointSymbolType.Circle, 9, 3, value, Color.Black, 1));
        }
    }

    public readonly Symbology MultiCursorSymbology = new();

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPointSymbol MultiCursorSymbol
    {
        get => MultiCursorSymbology.PointSymbol;
        set => MultiCursorSymbology.PointSymbol = value;
    }

    /// <summary>
    /// White solid pen under a black dashed pen (3 on, 2 off), so the drag rectangle stays visible
    /// on any background.
    /// </summary>
    public readonly Symbology DragRectangleSymbology = new()
    {
        FillBrush = FillBrush.Hollow,
        LinePen = MultiPen.Create("Black&White Dashed", null,
            SimpleSinglePen.Create(Color.White),
            SimpleSinglePen.Create(Color.Black, dashPattern: [3, 2])),
    };

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPen DragRectangleSymbol
    {
        get => DragRectangleSymbology.LinePen;
        set => DragRectangleSymbology.LinePen = value;
    }

    public readonly Symbology OverviewExtentSymbology = new()
    {
        ShowLabel = true,
        FillBrush = FillBrush.Hollow,
    };

    /// <summary>
    /// Each set also rebuilds the overview label in the new pen's main color, so a separately
    /// customized overview labeling is overwritten.
    /// </summary>
    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPen OverviewExtentSymbol
    {
        get => OverviewExtentSymbology.LinePen;
        set
        {
            OverviewExtentSymbology.LinePen = value;
            var color = OverviewExtentSymbology.LinePen.GetMainColor();
            OverviewExtentSymbology.Labeling = Labeling.Create("Overview Labeling", null,
                Labeling.Default.Font, color, ContentAlignment.BottomRight, 0, 0, TextAlignment.Left,
                false, Color.White, Color.Black, false, true, Color.White, 2, 0);
        }
    }

    [PropGrid]
    [Category("Symbology")]
    public bool OverviewExtentLabel
    {
        get => OverviewExtentSymbology.ShowLabel;
        set => OverviewExtentSymbology.ShowLabel = value;
    }


    /// <summary>
    /// Created as a SymbologyResourceCache and exposed as Symbology; all five highlight properties
    /// below read and write this one object.
    /// </summary>
    public readonly Symbology HighlightSymbology = new SymbologyResourceCache();

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPointSymbol HighlightPointSymbol
    {
        get => HighlightSymbology.PointSymbol;
        set => HighlightSymbology.PointSymbol = value;
    }

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPointSymbol3DEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPointSymbol3D HighlightPointSymbol3D
    {
        get => HighlightSymbology.PointSymbol3D;
        set => HighlightSymbology.PointSymbol3D = value;
    }

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(FillBrushEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public FillBrush HighlightFillSymbol { get => HighlightSymbology.FillBrush; set => HighlightSymbology.FillBrush = value; }


    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPen HighlightLineSymbol
    {
        get => HighlightSymbology.LinePen;
        set => HighlightSymbology.LinePen = value;
    }

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(LabelingEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Labeling HighlightLabeling
    {
        get => HighlightSymbology.Labeling;
        set => HighlightSymbology.Labeling = value;
    }

    public readonly Symbology SmallCrossSymbology = new();

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPointSymbol SmallCrossSymbol
    {
        get => SmallCrossSymbology.PointSymbol;
        set => SmallCrossSymbology.PointSymbol = value;
    }


    public readonly Symbology BigCrossSymbology = new();

    [PropGrid]
    [Category("Symbology")]
    [Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPointSymbol BigCrossSymbol
    {
        get => BigCrossSymbology.PointSymbol;
        set => BigCrossSymbology.PointSymbol = value;
    }

    [PropGrid]
    [Category(CategoryKeyAnaglyph)]
    public double AnaglyphShift { get; set; } = 30;

    [PropGrid]
    [Category(CategoryKeyAnaglyph)]
    public bool AnaglyphAreaOfView { get; set; }

    [PropGrid]
    [Category(CategoryKeyViewsheds)]
    public float EyeHeight { get; set; } = 1.75f;

    [PropGrid]
    [Category(CategoryKeyViewsheds)]
    public float TargetHeight { get; set; }

    [PropGrid]
    [Category(CategoryKeyViewsheds)]
    public ViewshedQuality ViewshedQuality { get; set; } = ViewshedQuality.Normal;


    [Category(CategoryKeyViewsheds)]
    public bool DebugViewShedLines { get; set; }


    /// <summary>
    /// Suspends change notifications while several entries are toggled and resumes them in finally,
    /// so an exception cannot leave the bag suspended. A null appConfig makes every gated entry
    /// visible.
    /// </summary>
    public override void UpdatePropBagVisibility()
    {
        PropBag.SuspendPropBagChanges();
        try
        {
            // Viewshed heights are shown if either viewshed extension is enabled.
            PropBag["EyeHeight"].Browsable = PropBag["TargetHeight"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("ViewshedCreation") || appConfig.IsExtensionEnabled("ViewshedVisualization");
            // The shift settings are shown under the same condition that makes GetLabelManagerMode
            // include AllowShiftLabels.
            PropBag["LabelShiftStepSize"].Browsable = PropBag["LabelMaxShift"].Browsable = (PreventLabelOverlaps || AdjustLabels);
            PropBag["HighlightPointSymbol3D"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("View3D");
            // The flight line entry needs both View3D and AddData enabled.
            PropBag["FlightLineSymbology"].Browsable = appConfig == null || (appConfig.IsExtensionEnabled("View3D") && appConfig.IsExtensionEnabled("AddData"));
            PropBag["ViewshedPointSymbology"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("ViewshedVisualization");
            PropBag["MultimediaSymbology"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
        }
        finally
        {
            PropBag.ResumePropBagChanges();
        }
    }

    /// <summary>
    /// Builds the mode by OR-ing flags, starting from Nothing. Example: with PreventLabelOverlaps
    /// and AdjustLabels both true, the result is PreventOverlaps | AllowShiftLabels |
    /// AllowClipGeometry, and AllowShiftLabels appears once because OR is idempotent. If every
    /// option is false, Nothing is returned.
    /// </summary>
    public LabelManagerMode GetLabelManagerMode()
    {
        LabelManagerMode result = LabelManagerMode.Nothing;
        if (UseLabelSpatialIndex)
        {
            result |= LabelManagerMode.AllowSpatialIndex;
        }

        if (PreventLabelOverlaps)
        {
            result |= LabelManagerMode.PreventOverlaps | LabelManagerMode.AllowShiftLabels;
        }

        if (AdjustLabels)
        {
            result |= LabelManagerMode.AllowShiftLabels | LabelManagerMode.AllowClipGeometry;
        }

        if (SubtractOtherLabels)
        {
            result |= LabelManagerMode.AllowLabelSubtract;
        }

        return result;
    }

    /// <summary>
    /// Computes the table lazily and reuses it until a shift setter clears it. The step count uses
    /// integer division: a max shift of 30 with a step of 4 gives 7 steps, and a max shift of 0
    /// gives 0 steps.
    /// </summary>
    public Index3[] GetPossibleLabelShifts()
    {
        if (cachedPossibleLabelSteps == null)
        {
            // Math.Max avoids division by zero while labelShiftStepSize still has its initial 0.
            int labelMaxSteps = labelMaxShift / Math.Max(labelShiftStepSize, 1);
            cachedPossibleLabelSteps = LabelManager.CreatePossibleShifts(labelMaxSteps);
        }

        return cachedPossibleLabelSteps;
    }

    /// <summary>
    /// Null means the table must be rebuilt. Only the two shift setters reset it, and
    /// GetPossibleLabelShifts fills it.
    /// </summary>
    Index3[] cachedPossibleLabelSteps;
}
