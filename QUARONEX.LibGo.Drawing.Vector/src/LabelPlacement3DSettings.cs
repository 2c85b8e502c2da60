/*
 * Keeps an editable copy of a LabelPlacement3D's values for a property grid and builds a
 * LabelPlacement3D from them when one is asked for. Each setter that sees a real change calls
 * propertiesChanged. That drops the cached placement and preview bitmap and, on the first change
 * after loading from a source placement, appends an asterisk to the name. GetLabelPlacement then
 * creates and caches a placement from the current values, and GetPreview draws that placement into
 * a bitmap that is cached per size. The minimum and maximum size restrictions are held as two
 * enums but packed, two bits each, into one flags value when read from or written to a placement.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System.Drawing.Drawing2D;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Values start at the field initialisers below, or are all copied from a source placement by
    /// the second constructor.
    /// </summary>
    public class LabelPlacement3DSettings
    {
        #region Static methods
        /// <summary>
        /// A null placement gives an instance with the initialiser defaults, a null name and
        /// category, and no cached placement, so the first GetLabelPlacement call builds a new one.
        /// </summary>
        public static LabelPlacement3DSettings Create(LabelPlacement3D labelPlacement)
        {
            return labelPlacement == null ? new LabelPlacement3DSettings() : new LabelPlacement3DSettings(labelPlacement);
        }
        #endregion

        #region Private members

        /// <summary>
        /// True only while the values still mirror the source placement; the first change clears it
        /// and marks the name with an asterisk.
        /// </summary>
        private bool isOrigName = false;
        private string name;
        private string category;

        protected LabelType labelType = LabelType.IconAndText;
        /// <summary>
        /// Unlike the property setter, assigning this public field directly does not clear the
        /// cached placement or preview.
        /// </summary>
        public SizeUnit labelOffsetUnit = SizeUnit.Pixel;
        /// <summary>
        /// One offset is kept per unit, and GetLabelPlacement passes all three whatever
        /// LabelOffsetUnit is set to.
        /// </summary>
        protected float labelOffsetMeter = 40f;
        protected float labelOffsetPixel = 15f;
        protected float labelOffsetScene = 10f;
        protected HorizontalAlignment labelAlignment = HorizontalAlignment.Right;
        protected LabelMonitorAlignment labelMonitorAligned;
        protected SizeUnit labelSizeUnit = SizeUnit.Pixel;
        /// <summary>
        /// As with the offsets, one size factor is kept per unit and all three are passed on.
        /// </summary>
        protected float labelSizeMeterFactor = 2f;
        protected float labelSizePixelFactor = 1f;
        protected float labelSizeSceneFactor = 0.5f;
        /// <summary>
        /// Only two bits of each mode survive the round trip through RestrictLabelSizeFlags, as the
        /// constructor and GetLabelPlacement show.
        /// </summary>
        protected RestrictLabelSizeMode restrictMinSize;
        protected RestrictLabelSizeMode restrictMaxSize;
        protected float minPixelFactor = 0.1f;
        protected float maxPixelFactor = 2f;
        protected float minDistanceMeter;
        protected float maxDistanceMeter;
        protected bool labelBoard = true;
        protected Color labelBgColor = Color.White;
        protected Color labelBorderColor = Color.Black;
        protected bool labelHandle = true;
        protected bool depthTest = true;

        /// <summary>
        /// Null means the placement must be rebuilt from the fields; the copying constructor sets
        /// it to the source so unedited settings hand back that same object.
        /// </summary>
        protected LabelPlacement3D cachedLabelPlacement = null;

        /// <summary>
        /// Cleared on every change and rebuilt lazily by GetPreview.
        /// </summary>
        private Image preview;

        #endregion

        #region Public Properties

        /// <summary>
        /// isOrigName is cleared before propertiesChanged runs, so a name the user types is stored
        /// as given and gets no asterisk appended.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Null and empty both become the empty string, so setting null over an empty name
                // counts as no change.
                if (string.IsNullOrEmpty(value)) value = string.Empty;
                if (name != value)
                {
                    isOrigName = false;
                    name = value;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// Unlike Name, this leaves isOrigName set, so the first category change also appends an
        /// asterisk to the name.
        /// </summary>
        public string Category
        {
            get { return category; }
            set
            {
                if (string.IsNullOrEmpty(value)) value = string.Empty;
                if (category != value)
                {
                    category = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public LabelType LabelType
        {
            get => labelType;
            set { if (labelType != value) { labelType = value; propertiesChanged(); } }
        }

        [PropGrid]
        public SizeUnit LabelOffsetUnit
        {
            get { return labelOffsetUnit; }
            set { if (labelOffsetUnit != value) { labelOffsetUnit = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(-1000, 1000, 0)]
        public float LabelOffsetMeter
        {
            get => labelOffsetMeter;
            set { if (labelOffsetMeter != value) { labelOffsetMeter = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(-50, 50, 0)]
        public float LabelOffsetPixel
        {
            get => labelOffsetPixel;
            set { if (labelOffsetPixel != value) { labelOffsetPixel = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(-100, 100, 0)]
        public float LabelOffsetScene
        {
            get => labelOffsetScene;
            set { if (labelOffsetScene != value) { labelOffsetScene = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public HorizontalAlignment LabelAlignment
        {
            get => labelAlignment;
            set { if (labelAlignment != value) { labelAlignment = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public LabelMonitorAlignment LabelMonitorAligned
        {
            get => labelMonitorAligned;
            set { if (labelMonitorAligned != value) { labelMonitorAligned = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public SizeUnit LabelSizeUnit
        {
            get { return labelSizeUnit; }
            set { if (labelSizeUnit != value) { labelSizeUnit = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(0, 100, 2)]
        public float LabelSizeMeterFactor
        {
            get => labelSizeMeterFactor;
            set
            {
                // Values below 0.01 are raised to 0.01, so the factor is never zero or negative
                // even though the editor range starts at 0.
                if (value < 0.01f) value = 0.01f;
                if (labelSizeMeterFactor != value) { labelSizeMeterFactor = value; propertiesChanged(); }
            }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(0, 2, 2)]
        public float LabelSizePixelFactor
        {
            get => labelSizePixelFactor;
            set
            {
                // Clamped to 0.01 through 4, so 5 is stored as 4 and 0 as 0.01; the setter accepts
                // up to 4 although the editor range ends at 2.
                if (value < 0.01f) value = 0.01f;
                else if (value > 4f) value = 4f;
                if (labelSizePixelFactor != value) { labelSizePixelFactor = value; propertiesChanged(); }
            }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(0, 20, 2)]
        public float LabelSizeSceneFactor
        {
            get => labelSizeSceneFactor;
            set
            {
                if (value < 0.01f) value = 0.01f;
                if (labelSizeSceneFactor != value) { labelSizeSceneFactor = value; propertiesChanged(); }
            }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public RestrictLabelSizeMode RestrictMinSize
        {
            get => restrictMinSize;
            set { if (restrictMinSize != value) { restrictMinSize = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(0, 1, 2)]
        public float MinPixelFactor
        {
            // Unlike the size factors, this setter and the other min/max values have no clamping;
            // the editor range is their only limit.
            get => minPixelFactor;
            set { if (minPixelFactor != value) { minPixelFactor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public RestrictLabelSizeMode RestrictMaxSize
        {
            get => restrictMaxSize;
            set { if (restrictMaxSize != value) { restrictMaxSize = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [NumberEditorInfo(1, 4, 2)]
        public float MaxPixelFactor
        {
            get => maxPixelFactor;
            set { if (maxPixelFactor != value) { maxPixelFactor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public float MinDistanceMeter
        {
            get => minDistanceMeter;
            set { if (minDistanceMeter != value) { minDistanceMeter = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public float MaxDistanceMeter
        {
            get => maxDistanceMeter;
            set { if (maxDistanceMeter != value) { maxDistanceMeter = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public bool LabelBoard
        {
            get => labelBoard;
            set { if (labelBoard != value) { labelBoard = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color LabelBgColor
        {
            get => labelBgColor;
            set { if (labelBgColor != value) { labelBgColor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color LabelBorderColor
        {
            get => labelBorderColor;
            set { if (labelBorderColor != value) { labelBorderColor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public bool LabelHandle
        {
            get => labelHandle;
            set { if (labelHandle != value) { labelHandle = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Labeling3D))]
        public bool DepthTest
        {
            get => depthTest;
            set { if (depthTest != value) { depthTest = value; propertiesChanged(); } }
        }

        /// <summary>
        /// Used only for drawing the preview; these are plain auto-properties, so changing them
        /// does not clear a preview that has already been drawn.
        /// </summary>
        public MultiPointSymbol PreviewMultiPointSymbol { get; set; } = MultiPointSymbol.Default;

        public Labeling PreviewLabeling { get; set; } = Labeling.Default;

        #endregion

        #region Constructors
        /// <summary>
        /// The field initialisers supply every default; isOrigName stays false, so no asterisk is
        /// ever appended here.
        /// </summary>
        public LabelPlacement3DSettings() { }

        /// <summary>
        /// The placement is dereferenced at once, so it must not be null; Create handles the null
        /// case.
        /// </summary>
        public LabelPlacement3DSettings(LabelPlacement3D placement)
        {
            name = placement.Name;
            isOrigName = true;
            category = placement.Category;
            labelType = placement.Type;
            labelOffsetUnit = placement.OffsetUnit;
            labelOffsetMeter = placement.OffsetMeter;
            labelOffsetPixel = placement.OffsetPixel;
            labelOffsetScene = placement.OffsetScene;
            labelAlignment = placement.Alignment;
            labelMonitorAligned = placement.MonitorAligned;
            labelSizeUnit = placement.SizeUnit;
            labelSizeMeterFactor = placement.SizeMeterFactor;
            labelSizePixelFactor = placement.SizePixelFactor;
            labelSizeSceneFactor = placement.SizeSceneFactor;
            // The low two bits hold the minimum mode: for RestrictSize 9 (binary 1001), 9 & 3
            // gives 1.
            restrictMinSize = (RestrictLabelSizeMode)(byte)((byte)placement.RestrictSize & 3);
            // Bits two and three hold the maximum mode: for 9, (9 & 12) >> 2 gives 8 >> 2 = 2.
            restrictMaxSize = (RestrictLabelSizeMode)(byte)(((byte)placement.RestrictSize & 12) >> 2);
            minPixelFactor = placement.MinPixelFactor;
            maxPixelFactor = placement.MaxPixelFactor;
            minDistanceMeter = placement.MinDistanceMeter;
            maxDistanceMeter = placement.MaxDistanceMeter;
            labelBoard = placement.ShowBoard;
            labelBorderColor = placement.BorderColor;
            labelBgColor = placement.BgColor;
            labelHandle = placement.ShowHandle;
            depthTest = placement.DepthTest;
            // Set last so GetLabelPlacement returns the source object itself until a property
            // changes.
            cachedLabelPlacement = placement;
        }

        #endregion

        #region Preview

        /// <summary>
        /// Default size is 335 by 67 scaled for DPI and truncated; at a scaling of 1.5 that is 502
        /// by 100.
        /// </summary>
        public Image Preview => GetPreview((int)(Symbology.DpiScaling * 335), (int)(Symbology.DpiScaling * 67));

        public Image GetPreview(int previewWidth, int previewHeight)
        {
            // A new bitmap is drawn only when none is cached or the requested size differs;
            // otherwise the cached one is returned.
            if (preview == null || preview.Width != previewWidth || preview.Height != previewHeight)
            {
                preview = new Bitmap(previewWidth, previewHeight);
                Graphics graphics = Graphics.FromImage(preview);
                // Cleared to transparent so only the drawn label shows over whatever the bitmap is
                // placed on.
                graphics.Clear(Color.Transparent);

                // Goes through the cache, so the preview shows the same placement
                // GetLabelPlacement hands out.
                LabelPlacement3D placement = GetLabelPlacement();
                Rectangle rect = new Rectangle(0, 0, previewWidth, previewHeight);
                placement.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, rect, Symbology.DisplayDpi, 0f, false, PreviewMultiPointSymbol, PreviewLabeling);
                // Overlays the dotted crosshair through the centre that LabelingSettings also uses
                // in its preview.
                LabelingSettings.DrawHotSpotPreview(graphics, rect);

                graphics.Dispose();
            }

            return preview;
        }

        #endregion

        public LabelPlacement3D GetLabelPlacement()
        {
            if (cachedLabelPlacement == null)
            {
                // Reverses the unpacking in the constructor: minimum mode 1 and maximum mode 2
                // give 1 + (2 << 2) = 9.
                RestrictLabelSizeFlags restrictSize = (RestrictLabelSizeFlags)((byte)RestrictMinSize + (((byte)RestrictMaxSize) << 2));
                cachedLabelPlacement = LabelPlacement3D.Create(Name, Category, LabelType, LabelOffsetUnit, LabelOffsetMeter, LabelOffsetPixel, LabelOffsetScene, LabelAlignment, LabelMonitorAligned, LabelSizeUnit, LabelSizeMeterFactor, LabelSizePixelFactor, LabelSizeSceneFactor, restrictSize, MinPixelFactor, MaxPixelFactor, MinDistanceMeter, MaxDistanceMeter, LabelBoard, LabelBorderColor, LabelBgColor, LabelHandle, DepthTest);
            }

            return cachedLabelPlacement;
        }

        /// <summary>
        /// Public, so code outside this class can also force the placement and preview to be
        /// rebuilt.
        /// </summary>
        public void propertiesChanged()
        {
            cachedLabelPlacement = null;
            preview = null;
            if (isOrigName)
            {
                // The asterisk is added at most once, and only to a non-empty name not already
                // ending in one; "Default" becomes "Default*".
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*')) name += "*";
                isOrigName = false;
            }
        }
    }
}
