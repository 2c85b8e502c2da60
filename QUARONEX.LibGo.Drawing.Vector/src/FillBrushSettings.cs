/*
 * Provides an editable, property-grid-friendly model of a composite fill brush. FillBrushSettings
 * wraps a FillBrush and holds one SingleFillBrushSettings per layer, in the reverse of the brush's
 * layer order. Each side caches its built brush and a preview bitmap. Any change on a layer clears
 * the layer's caches and then the parent's, through the parent's propertiesChanged, which also
 * marks the name with a trailing asterisk once. GetFillBrush and GetSingleFillBrush rebuild lazily
 * from the current fields, so the first read after an edit produces a new brush instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// Edits a whole fill brush: its name, category and ordered list of layer settings, exposed as a
/// bindable list through IListSource.
/// </summary>
public class FillBrushSettings : IListSource
{
    #region Fields

    /// <summary>
    /// True from construction until the first rename or change; while true, propertiesChanged
    /// appends the modified marker to the name.
    /// </summary>
    private bool isOrigName;
    private string name;
    private string category;
    /// <summary>
    /// Seeded with the brush passed to the constructor, so GetFillBrush returns that same instance
    /// until something is edited.
    /// </summary>
    private FillBrush cachedFillBrush;
    /// <summary>
    /// Bitmap for the last requested preview size, cleared on every change.
    /// </summary>
    private Image preview;

    #endregion Fields

    #region Constructor

    public FillBrushSettings(FillBrush fillBrush)
    {
        // A null brush falls back to FillBrush.Default, so the settings always start from some
        // brush.
        if (fillBrush == null)
        {
            fillBrush = FillBrush.Default;
        }

        name = fillBrush.Name;
        isOrigName = true;
        category = fillBrush.Category;

        cachedFillBrush = fillBrush;
        // Walks the layers from last to first, so BrushSettings[0] holds fillBrush[BrushCount -
        // 1]; with 3 layers the list is [layer 2, layer 1, layer 0]. GetFillBrush reverses this
        // again when rebuilding.
        for (var a = fillBrush.BrushCount - 1; a >= 0; a--)
        {
            BrushSettings.Add(SingleFillBrushSettings.Create(this, fillBrush[a]));
        }
    }

    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// Becomes true after an explicit rename or after any call to propertiesChanged.
    /// </summary>
    public bool WasChanged => !isOrigName;

    public string Name
    {
        get => name;
        set
        {
            // Null and empty are both stored as an empty string, so switching between them does
            // not count as a change.
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            if (name != value)
            {
                // Clearing isOrigName before propertiesChanged keeps a name the user typed from
                // getting the asterisk appended.
                isOrigName = false;
                name = value;
                propertiesChanged();
            }
        }
    }

    public string Category
    {
        get => category;
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            // Unlike Name, this leaves isOrigName alone, so the first category change still
            // appends the asterisk to the original name.
            if (category != value)
            {
                category = value;
                propertiesChanged();
            }
        }
    }

    public List<SingleFillBrushSettings> BrushSettings { get; } = [];

    #endregion Public Properties

    #region Public Methods

    public void AddBrush()
    {
        // Index 0 maps to the last layer of the rebuilt brush, so the new solid blue layer becomes
        // the final entry in FillBrush's order.
        BrushSettings.Insert(0, new SingleFillBrushSettings(this, SolidFillBrush.Create(Color.Blue)));
        propertiesChanged();
    }

    public void RemoveBrush(int idx)
    {
        // List.RemoveAt throws ArgumentOutOfRangeException for an index outside the list, in which
        // case propertiesChanged is not reached.
        BrushSettings.RemoveAt(idx);
        propertiesChanged();
    }

    public void RemoveBrush(SingleFillBrushSettings singleBrush)
    {
        // List.Remove ignores an item that is not in the list, but propertiesChanged still runs
        // and clears the caches.
        BrushSettings.Remove(singleBrush);
        propertiesChanged();
    }

    /// <summary>
    /// Moves a layer one step toward the end (down) or the start of the list and returns its new
    /// index, or -1 when the step would leave the list. With 3 entries, moving index 2 down gives 3
    /// and returns -1 unchanged; moving index 1 up gives 0.
    /// </summary>
    public int MoveBrush(SingleFillBrushSettings brush, bool down)
    {
        var idx = BrushSettings.IndexOf(brush);

        if (down)
        {
            idx++;
        }
        else
        {
            idx--;
        }

        if (idx >= BrushSettings.Count || idx < 0)
        {
            return -1;
        }

        // Removing first and then inserting at the neighbour's index swaps the two entries,
        // because the target index stays in range after the removal.
        BrushSettings.Remove(brush);
        BrushSettings.Insert(idx, brush);

        propertiesChanged();

        return idx;
    }

    /// <summary>
    /// Returns the cached brush or builds a new one from every layer's current settings.
    /// </summary>
    public FillBrush GetFillBrush()
    {
        if (cachedFillBrush == null)
        {
            var brushes = new SingleFillBrush[BrushSettings.Count];

            for (var a = 0; a < brushes.Length; a++)
            {
                // Reverses the list back into brush order: with 3 entries, brushes[0] comes from
                // BrushSettings[2] and brushes[2] from BrushSettings[0].
                brushes[a] = BrushSettings[brushes.Length - 1 - a].GetSingleFillBrush();
            }

            // Uses the current name, which by now may carry the appended asterisk.
            cachedFillBrush = FillBrush.Create(name, category, brushes);
        }

        return cachedFillBrush;
    }

    /// <summary>
    /// Base size of 335 by 67 pixels scaled for DPI; at a scaling of 1.5 this gives 502 by 100,
    /// because the int cast truncates 502.5 and 100.5.
    /// </summary>
    public Image Preview => GetPreview((int)(Symbology.DpiScaling * 335), (int)(Symbology.DpiScaling * 67));

    public Image GetPreview(int previewWidth, int previewHeight)
    {
        // Rebuilds the bitmap when the cache was cleared or a different size is requested, so
        // alternating sizes redraw every time.
        if (preview == null || preview.Width != previewWidth || preview.Height != previewHeight)
        {
            preview = new Bitmap(previewWidth, previewHeight);
            var gPreview = Graphics.FromImage(preview);
            // Clearing to transparent lets the brush preview show over whatever background the
            // caller uses.
            gPreview.Clear(Color.Transparent);
            GetFillBrush().DrawPreview(
                SymbolCacheInstance.DefaultSymbolCacheInstance,
                gPreview,
                new Rectangle(0, 0, previewWidth, previewHeight),
                Symbology.DisplayDpi,
                0f);
            gPreview.Dispose();
        }

        return preview;
    }

    /// <summary>
    /// Public so each layer can report its changes here. Drops both caches, so the next
    /// GetFillBrush or preview rebuilds.
    /// </summary>
    public void propertiesChanged()
    {
        cachedFillBrush = null;
        preview = null;

        if (isOrigName)
        {
            // On the first change an original name gets a trailing asterisk, e.g. "Forest" becomes
            // "Forest*"; empty names and names already ending in '*' are left as they are.
            if (!string.IsNullOrEmpty(name) && !name.EndsWith('*'))
            {
                name += "*";
            }

            // Cleared here so the asterisk is added only once, however many further changes
            // follow.
            isOrigName = false;
        }
    }

    #endregion Public Methods

    #region IListSource Members

    public bool ContainsListCollection => true;

    /// <summary>
    /// Hands out the live BrushSettings list, so binding code edits the same list the methods above
    /// work on.
    /// </summary>
    public IList GetList() => BrushSettings;

    #endregion IListSource Members
}

/// <summary>
/// Settings for one layer of a fill brush. It keeps the fields for all four layer kinds at once,
/// and fillBrushType picks which of them are used when the layer is built.
/// </summary>
public class SingleFillBrushSettings
{
    #region Fields

    private Image preview;
    /// <summary>
    /// May be null; propertiesChanged only forwards to the parent when one is set.
    /// </summary>
    private readonly FillBrushSettings parentSettings;
    private SingleFillBrush cachedFillBrush;

    private FillBrushType fillBrushType;
    /// <summary>
    /// These defaults stay in effect for fields the constructor did not copy, and they show up when
    /// FillBrushType is switched to another kind.
    /// </summary>
    private MultiPointSymbol pointSymbol = Symbology.GetDefaultPointSymbology("Point", Color.Red, 7f).PointSymbol;
    private float margin;
    private Color color = Color.Coral;
    private HatchStyle hatchStyle = HatchStyle.DiagonalCross;
    private Color backColor = Color.Transparent;
    /// <summary>
    /// The default texture is a file under the program folder's Textures directory.
    /// </summary>
    private ImageResource image = ImageResource.Create(Path.Combine(MiscHelpers.ProgramFolder, "Textures", "Grassland.png"));

    private WrapMode wrapMode;
    /// <summary>
    /// Holds 96 until a constructor copies a value or the Image setter derives one from the image's
    /// resolution.
    /// </summary>
    private float imageDPI = 96;
    private bool replaceColors;
    private Color replaceColor1 = Color.Black;
    private Color newColor1 = Color.Black;
    private Color replaceColor2 = Color.Magenta;
    private Color newColor2 = Color.Magenta;

    private int rotation;

    #endregion Fields

    #region Factory

    /// <summary>
    /// Dispatches on the brush's runtime type to the matching constructor; for any other
    /// SingleFillBrush subtype it returns null.
    /// </summary>
    public static SingleFillBrushSettings Create(FillBrushSettings parentSettings, SingleFillBrush fillBrush)
    {
        if (fillBrush is SolidFillBrush)
        {
            var solidFillBrush = fillBrush as SolidFillBrush;
            return new SingleFillBrushSettings(parentSettings, solidFillBrush);
        }

        if (fillBrush is HatchFillBrush)
        {
            var hatchFillBrush = fillBrush as HatchFillBrush;
            return new SingleFillBrushSettings(parentSettings, hatchFillBrush);
        }

        if (fillBrush is TextureFillBrush)
        {
            var textureFillBrush = fillBrush as TextureFillBrush;
            return new SingleFillBrushSettings(parentSettings, textureFillBrush);
        }

        if (fillBrush is PointSymbolTextureFillBrush)
        {
            var pointSymbolTextureFillBrush = fillBrush as PointSymbolTextureFillBrush;
            return new SingleFillBrushSettings(parentSettings, pointSymbolTextureFillBrush);
        }

        return null;
    }

    #endregion Factory

    #region Public Properties

    /// <summary>
    /// Layer previews use a base size of 263 by 27 pixels, scaled by DpiScaling and truncated like
    /// the parent's preview.
    /// </summary>
    public Image Preview => GetPreview((int)(Symbology.DpiScaling * 263), (int)(Symbology.DpiScaling * 27));

    public Image GetPreview(int previewWidth, int previewHeight)
    {
        if (preview == null || preview.Width != previewWidth || preview.Height != previewHeight)
        {
            preview = new Bitmap(previewWidth, previewHeight);
            var gPreview = Graphics.FromImage(preview);
            gPreview.Clear(Color.Transparent);

            GetSingleFillBrush().DrawPreview(
                SymbolCacheInstance.DefaultSymbolCacheInstance,
                gPreview,
                new Rectangle(0, 0, previewWidth, previewHeight),
                Symbology.DisplayDpi,
                0f);

            gPreview.Dispose();
        }

        return preview;
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Clears this layer's caches and then the parent's, so the parent rebuilds its composite brush
    /// with the changed layer.
    /// </summary>
    private void propertiesChanged()
    {
        cachedFillBrush = null;
        preview = null;
        parentSettings?.propertiesChanged();
    }

    /// <summary>
    /// Lazily builds the layer brush from the current fields and caches it until the next change.
    /// </summary>
    public SingleFillBrush GetSingleFillBrush()
    {
        if (cachedFillBrush == null)
        {
            cachedFillBrush = createSingleFillBrush();
        }

        return cachedFillBrush;
    }

    #endregion Public Methods

    #region Constructor

    /// <summary>
    /// Each constructor copies only the fields its brush kind has and seeds the cache with the
    /// given brush, so an unedited layer returns the original instance.
    /// </summary>
    public SingleFillBrushSettings(FillBrushSettings parentSettings, HatchFillBrush fillBrush)
    {
        this.parentSettings = parentSettings;
        fillBrushType = FillBrushType.HatchFillBrush;

        hatchStyle = fillBrush.HatchStyle;
        color = fillBrush.ForeColor;
        backColor = fillBrush.BackColor;

        rotation = fillBrush.Rotation;

        cachedFillBrush = fillBrush;
    }

    public SingleFillBrushSettings(FillBrushSettings parentSettings, SolidFillBrush fillBrush)
    {
        this.parentSettings = parentSettings;
        fillBrushType = FillBrushType.SolidFillBrush;

        color = fillBrush.Color;

        cachedFillBrush = fillBrush;
    }

    public SingleFillBrushSettings(FillBrushSettings parentSettings, TextureFillBrush fillBrush)
    {
        this.parentSettings = parentSettings;
        fillBrushType = FillBrushType.TextureFillBrush;

        image = fillBrush.Image;
        wrapMode = fillBrush.WrapMode;
        imageDPI = fillBrush.ImageDPI;

        replaceColors = fillBrush.ReplaceColors;
        replaceColor1 = fillBrush.ReplaceColor1;
        newColor1 = fillBrush.NewColor1;
        replaceColor2 = fillBrush.ReplaceColor2;
        newColor2 = fillBrush.NewColor2;

        rotation = fillBrush.Rotation;

        cachedFillBrush = fillBrush;
    }

    public SingleFillBrushSettings(FillBrushSettings parentSettings, PointSymbolTextureFillBrush fillBrush)
    {
        this.parentSettings = parentSettings;
        fillBrushType = FillBrushType.PointSymbolFillBrush;

        wrapMode = fillBrush.WrapMode;
        pointSymbol = fillBrush.PointSymbol;
        margin = fillBrush.Margin;
        backColor = fillBrush.BackColor;

        rotation = fillBrush.Rotation;

        cachedFillBrush = fillBrush;
    }

    #endregion

    #region Helper Methods

    private SingleFillBrush createSingleFillBrush()
    {
        switch (fillBrushType)
        {
            case FillBrushType.HatchFillBrush:
                // ForeColor and Color read the same field, so a hatch fore color and a solid color
                // carry over when the type is switched.
                return HatchFillBrush.Create(HatchStyle, ForeColor, BackColor, Rotation);

            case FillBrushType.TextureFillBrush:
                return TextureFillBrush.Create(Image, WrapMode, ImageDPI,
                    ReplaceColors, ReplaceColor1, NewColor1, ReplaceColor2, NewColor2, Rotation);

            case FillBrushType.PointSymbolFillBrush:
                return PointSymbolTextureFillBrush.Create(PointSymbol, WrapMode, Margin, BackColor, Rotation);

            case FillBrushType.SolidFillBrush:
            // Any unmatched enum value also builds a solid brush.
            default:
                return SolidFillBrush.Create(Color);
        }
    }

    #endregion

    #region Properties in Property grid

    #region Shared Properties

    /// <summary>
    /// Changing the type clears the cache, so the next build uses the new kind with whatever fields
    /// the layer currently holds.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology")]
    public FillBrushType FillBrushType
    {
        get => fillBrushType;
        set
        {
            if (fillBrushType != value)
            {
                fillBrushType = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(MultiPointSymbolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public MultiPointSymbol PointSymbol
    {
        get => pointSymbol;
        set
        {
            if (pointSymbol != value)
            {
                pointSymbol = value;
                propertiesChanged();
            }
        }
    }

    /// <summary>
    /// Only the point-symbol brush passes this on when it is built.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology")]
    public float Margin
    {
        get => margin;
        set
        {
            if (margin != value)
            {
                margin = value;
                propertiesChanged();
            }
        }
    }

    #endregion Shared Properties

    #region Solid

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color Color
    {
        get => color;
        set
        {
            if (color != value)
            {
                color = value;
                propertiesChanged();
            }
        }
    }

    #endregion Solid

    #region Hatch

    [PropGridAttribute]
    [Category("Symbology")]
    public HatchStyle HatchStyle
    {
        get => hatchStyle;
        set
        {
            if (hatchStyle != value)
            {
                hatchStyle = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color ForeColor
    {
        // Shares the color field with the Color property; setting either one changes both.
        get => color;
        set
        {
            if (color != value)
            {
                color = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color BackColor
    {
        get => backColor;
        set
        {
            if (backColor != value)
            {
                backColor = value;
                propertiesChanged();
            }
        }
    }

    #endregion Hatch

    #region Texture

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ImageResourceSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public ImageResource Image
    {
        get => image;
        set
        {
            if (image != value)
            {
                image = value;

                // When the new resource has a loaded bitmap, ImageDPI is replaced by its rounded
                // horizontal resolution, e.g. 71.99 becomes 72. Set ImageDPI after Image to
                // override it; a null image keeps the previous DPI.
                if (image?.Image != null)
                {
                    imageDPI = (float)Math.Round(image.Image.HorizontalResolution);
                }

                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    public float ImageDPI
    {
        get => imageDPI;
        set
        {
            if (imageDPI != value)
            {
                imageDPI = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    public WrapMode WrapMode
    {
        get => wrapMode;
        set
        {
            if (wrapMode != value)
            {
                wrapMode = value;
                propertiesChanged();
            }
        }
    }

    /// <summary>
    /// Only the texture brush receives this flag and the two color pairs below.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology")]
    public bool ReplaceColors
    {
        get => replaceColors;
        set
        {
            if (replaceColors != value)
            {
                replaceColors = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color ReplaceColor1
    {
        get => replaceColor1;
        set
        {
            if (replaceColor1 != value)
            {
                replaceColor1 = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color NewColor1
    {
        get => newColor1;
        set
        {
            if (newColor1 != value)
            {
                newColor1 = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color ReplaceColor2
    {
        get => replaceColor2;
        set
        {
            if (replaceColor2 != value)
            {
                replaceColor2 = value;
                propertiesChanged();
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology")]
    [Editor(typeof(ColorPickerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorPickerConverter))]
    public Color NewColor2
    {
        get => newColor2;
        set
        {
            if (newColor2 != value)
            {
                newColor2 = value;
                propertiesChanged();
            }
        }
    }

    /// <summary>
    /// The 0 to 360 range comes from the editor attribute; the setter itself stores any int.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology")]
    [NumberEditorInfo(0, 360, 0)]
    public int Rotation
    {
        get => rotation;
        set
        {
            if (rotation != value)
            {
                rotation = value;
                propertiesChanged();
            }
        }
    }

    #endregion Texture

    #endregion Properties in Property grid
}
