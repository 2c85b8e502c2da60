/*
 * Holds the editable settings of one single pen, which can be one of three kinds: a simple
 * GDI+-style pen, a point-symbol pen or a pattern pen. The constructor seeds the settings from an
 * existing pen, and the attributed properties expose them for editing. Every setter that takes
 * effect calls propertiesChanged. That call drops the cached pen and the preview bitmap and
 * notifies the owning MultiPenSettings. GetSinglePen then lazily builds a new pen of the current
 * kind from the fields, and GetPreview draws that pen into a cached bitmap.
 */
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public class SinglePenSettings
    {
        #region fields

        /// <summary>
        /// Owner that is told about every change; it may be null, since propertiesChanged calls it
        /// with "?.".
        /// </summary>
        private readonly MultiPenSettings multiPenSettings;
        /// <summary>
        /// The pen last built, or the one passed to the constructor; null means GetSinglePen must
        /// rebuild it from the fields.
        /// </summary>
        private SinglePen cachedPen;
        /// <summary>
        /// Cached preview bitmap, cleared on every change and replaced when a different size is
        /// asked for.
        /// </summary>
        private Image preview;

        /// <summary>
        /// Fields for all three pen kinds live side by side, so switching SinglePenType keeps the
        /// values already entered for the other kinds.
        /// </summary>
        private SinglePenType singlePenType;
        private Color color;
        private float width;
        private bool[,] linePattern;
        private DashStyle dashStyle;
        private float[] dashPattern;
        private float dashOffset;
        private DashCap dashCap;
        private PenAlignment alignment;
        private LineCap startCap;
        private LineCap endCap;
        private float[] compoundArray;
        private MultiPointSymbol pointSymbol = MultiPointSymbol.Default;
        /// <summary>
        /// These defaults (distance 100, offset 0, clip border 3) apply when the constructor's
        /// source pen is not a point-symbol pen.
        /// </summary>
        private float pointSymbolDistance = 100;
        private bool anchorStart;
        private bool anchorEnd;
        private float pointSymbolOffset = 0;
        private PathDirectionComputationMode rotateSymbolMode;
        private bool clipLine;
        private float clipBorder = 3;

        #endregion

        #region ctor

        public SinglePenSettings(MultiPenSettings multiPenSettings, SinglePen singlePen)
        {
            this.multiPenSettings = multiPenSettings;

            // A null pen is treated as a black simple pen, so the settings always start from a
            // concrete pen.
            if (singlePen == null)
            {
                singlePen = SimpleSinglePen.Create(Color.Black);
            }

            color = singlePen.Color;

            if (singlePen is SimpleSinglePen simpleSinglePen)
            {
                singlePenType = SinglePenType.Simple;
                width = simpleSinglePen.Width;
                dashStyle = simpleSinglePen.DashStyle;
                dashPattern = simpleSinglePen.DashPattern;
                dashOffset = simpleSinglePen.DashOffset;
                alignment = simpleSinglePen.Alignment;
                compoundArray = simpleSinglePen.CompoundArray;
                startCap = SimpleSinglePen.GetValidLineCap(simpleSinglePen.StartCap);
                endCap = SimpleSinglePen.GetValidLineCap(simpleSinglePen.EndCap);
                dashCap = simpleSinglePen.DashCap;
                // A simple pen has no line pattern, so the default pattern is stored; switching to
                // Pattern then has a pattern to draw.
                linePattern = PatternPen.DefaultPattern;
            }
            else if (singlePen is PointSymbolPen pointSymbolPen)
            {
                singlePenType = SinglePenType.PointSymbol;
                // A point-symbol pen has no width of its own here, so width is set to 1; its dash
                // and cap fields keep their defaults.
                width = 1;
                pointSymbol = pointSymbolPen.PointSymbol;
                pointSymbolDistance = pointSymbolPen.PointSymbolDistance;
                pointSymbolOffset = pointSymbolPen.PointSymbolOffset;
                anchorStart = pointSymbolPen.AnchorStart;
                anchorEnd = pointSymbolPen.AnchorEnd;
                rotateSymbolMode = pointSymbolPen.RotateSymbolMode;
                clipLine = pointSymbolPen.ClipLine;
                clipBorder = pointSymbolPen.ClipBorder;
            }
            else 
            {
                singlePenType = SinglePenType.Pattern;
                width = singlePen.Width;
                // Any pen that is neither simple nor point-symbol is cast to PatternPen; a pen of
                // another class makes this cast throw InvalidCastException.
                var patternPen = (PatternPen)singlePen;
                linePattern = patternPen.LinePattern;
                dashStyle = DashStyle.Solid;
                dashPattern = null;
                dashOffset = 0;
                alignment = patternPen.Alignment;
                compoundArray = null;
                startCap = PatternPen.GetValidLineCap(patternPen.StartCap);
                endCap = PatternPen.GetValidLineCap(patternPen.EndCap);
                dashCap = DashCap.Flat;
            }

            // The source pen becomes the cache, so GetSinglePen returns that very instance until
            // some property changes.
            cachedPen = singlePen;
        }

        #endregion

        #region methods

        /// <summary>
        /// Called by every setter that takes effect. It forces the next GetSinglePen and GetPreview
        /// calls to rebuild, and passes the change up to the owner.
        /// </summary>
        private void propertiesChanged()
        {
            cachedPen = null;
            preview = null;
            multiPenSettings?.propertiesChanged();
        }

        /// <summary>
        /// Returns SinglePen settings
        /// </summary>
        /// <returns>SinglePen settings</returns>
        public SinglePen GetSinglePen()
        {
            // Builds a pen only from the fields that belong to the current kind; a point-symbol
            // pen, for example, ignores Color and Width.
            if (cachedPen == null)
            {
                if (singlePenType == SinglePenType.Simple)
                    cachedPen = SimpleSinglePen.Create(
                        Color, Width, DashStyle, DashPattern, DashOffset, Alignment,
                        CompoundArray, StartCap, EndCap, DashCap);
                else if (singlePenType == SinglePenType.PointSymbol)
                    cachedPen = PointSymbolPen.Create(PointSymbol, PointSymbolDistance, PointSymbolOffset, 
                        AnchorStart, AnchorEnd, RotateSymbolMode, ClipLine, ClipBorder);
                else
                    cachedPen = PatternPen.Create(
                        Color, Width, Alignment,
                        StartCap, EndCap, LinePattern);
            }

            return cachedPen;
        }

        #endregion

        #region properties

        /// <summary>
        /// Base size 267 by 37 pixels, scaled for DPI and truncated by the int cast. At a scaling
        /// of 1.5 this gives 400 by 55.
        /// </summary>
        public Image Preview => GetPreview((int)(267 * Symbology.DpiScaling), (int)(37 * Symbology.DpiScaling));

        public Image GetPreview(int previewWidth, int previewHeight)
        {
            // A request for a size other than the cached one replaces the cached bitmap, so
            // alternating sizes redraw each time.
            if (preview == null || preview.Width != previewWidth || preview.Height != previewHeight)
            {
                preview = new Bitmap(previewWidth, previewHeight);
                var g = Graphics.FromImage(preview);
                // A transparent background lets the preview show over any control colour.
                g.Clear(Color.Transparent);
                GetSinglePen().DrawPreview(
                    SymbolCacheInstance.DefaultSymbolCacheInstance,
                    g, new Rectangle(0, 0, previewWidth, previewHeight),
                    Symbology.DisplayDpi,
                    0);
                // Only the Graphics is disposed; the bitmap stays cached and is handed out to
                // callers.
                g.Dispose();
            }

            return preview;
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public SinglePenType SinglePenType
        {
            get => singlePenType;
            set
            {
                if (singlePenType != value)
                {
                    singlePenType = value;

                    // Caps are passed through the new kind's GetValidLineCap, because each kind
                    // may accept a different set of caps. Switching to PointSymbol leaves the caps
                    // as they are.
                    if (singlePenType == SinglePenType.Simple)
                    {
                        startCap = SimpleSinglePen.GetValidLineCap(startCap);
                        endCap = SimpleSinglePen.GetValidLineCap(endCap);
                    }
                    else if (singlePenType == SinglePenType.Pattern)
                    {
                        startCap = PatternPen.GetValidLineCap(startCap);
                        endCap = PatternPen.GetValidLineCap(endCap);
                    }

                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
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

        [PropGridAttribute]
        [Category("Symbology")]
        [NumberEditorInfo(min: 1, max: 20, decimals: 1)]
        public float Width
        {
            get => width;
            set
            {
                if (width != value)
                {
                    width = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        [Editor(typeof(PenPatternEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(PenPatternConverter))]
        public bool[,] LinePattern 
        {
            get => linePattern;
            set
            {
                // This setter has no equality check, so assigning the same array still clears the
                // caches and notifies the owner.
                linePattern = value;
                propertiesChanged();
            }
        }
        
        [PropGridAttribute]
        [Category("Symbology")]
        public DashStyle DashStyle
        {
            get => dashStyle;
            set
            {
                if (dashStyle != value)
                {
                    dashStyle = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        [Editor(typeof(PenDashPatternEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(PenFloatArrayConverter))]
        public float[] DashPattern
        {
            get => dashPattern;
            set
            {
                // validate
                if (value != null)
                {
                    // Assigning the array to a throwaway GDI+ Pen validates it. If GDI+ rejects
                    // the array, the exception escapes before the field changes.
                    var pen = new Pen(Color.Black);
                    try
                    {
                        pen.DashPattern = value;
                    }
                    finally
                    {
                        pen.Dispose();
                    }
                }

                dashPattern = value;
                propertiesChanged();
            }
        }
        
        [PropGridAttribute]
        [Category("Symbology")]
        [NumberEditorInfo(min: 0, max: 100, decimals: 0)]
        public float DashOffset
        {
            get => dashOffset;
            set
            {
                // Always notifies, even when the value is unchanged.
                dashOffset = value;
                propertiesChanged();
            }
        }
        
        [PropGridAttribute]
        [Category("Symbology")]
        public DashCap DashCap
        {
            get => dashCap;
            set
            {
                if (dashCap != value)
                {
                    dashCap = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        [Browsable(false)]
        public PenAlignment Alignment
        {
            get => alignment;
            set
            {
                if (alignment != value)
                {
                    alignment = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public LineCap StartCap
        {
            get => startCap;
            set
            {
                if (startCap != value)
                {
                    startCap = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public LineCap EndCap
        {
            get => endCap;
            set
            {
                if (endCap != value)
                {
                    endCap = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        [Editor(typeof(PenCompoundArrayEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(PenFloatArrayConverter))]
        public float[] CompoundArray
        {
            get => compoundArray;
            set
            {
                // validate
                if (value != null)
                {
                    // The same throwaway-Pen validation as DashPattern; a rejected array throws
                    // before compoundArray is set.
                    new Pen(Color.Black).CompoundArray = value;
                }

                compoundArray = value;
                propertiesChanged();
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        [Editor(typeof(MultiPointSymbolEditor), typeof(UITypeEditor))]
        public MultiPointSymbol PointSymbol
        {
            get => pointSymbol;
            set
            {
                // Null becomes MultiPointSymbol.Empty, so the field is never set to null through
                // this property.
                if (value == null)
                    value = MultiPointSymbol.Empty;

                if (pointSymbol != value)
                {
                    pointSymbol = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public bool AnchorStart
        {
            get => anchorStart;
            set
            {
                if (anchorStart != value)
                {
                    anchorStart = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public bool AnchorEnd
        {
            get => anchorEnd;
            set
            {
                if (anchorEnd != value)
                {
                    anchorEnd = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public float PointSymbolDistance
        {
            get => pointSymbolDistance;
            set
            {
                // Distance is clamped to at least 1; for example, 0.5 is stored as 1.
                if (value < 1)
                    value = 1;
                if (pointSymbolDistance != value)
                {
                    pointSymbolDistance = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public float PointSymbolOffset
        {
            get => pointSymbolOffset;
            set
            {
                if (value < 0)
                    value = 0;
                // The offset is clamped to the range 0 to the current distance; with a distance of
                // 100, a value of 150 is stored as 100. Later changes to PointSymbolDistance do
                // not clamp the offset again.
                if (value > pointSymbolDistance)
                    value = pointSymbolDistance;

                if (pointSymbolOffset != value)
                {
                    pointSymbolOffset = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public PathDirectionComputationMode RotateSymbolMode
        {
            get => rotateSymbolMode;
            set
            {
                if (rotateSymbolMode != value)
                {
                    rotateSymbolMode = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public bool ClipLine
        {
            get => clipLine;
            set
            {
                // Used only when a point-symbol pen is built, like ClipBorder below.
                if(clipLine!=value)
                {
                    clipLine = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Category("Symbology")]
        public float ClipBorder
        {
            get => clipBorder;
            set
            {
                // ClipBorder has no range check; any value, negative included, is stored and
                // passed to PointSymbolPen.Create.
                if(clipBorder!=value)
                {
                    clipBorder = value;
                    propertiesChanged();
                }
            }
        }

        #endregion
    }
}
