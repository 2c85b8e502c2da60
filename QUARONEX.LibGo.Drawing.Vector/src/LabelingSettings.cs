/*
 * Keeps an editable copy of a Labeling's text style for a property grid and rebuilds a Labeling
 * from it when one is asked for. Instances come only from Create, which falls back to
 * Labeling.Default for null, so every instance starts as a copy of an existing labeling whose
 * object is held as the cache. Any real change through a setter goes to propertiesChanged, which
 * drops the cached labeling and preview and marks the name with an asterisk the first time.
 * GetLabeling rebuilds and caches the labeling, and GetPreview draws it into a bitmap cached per
 * size. The static DrawHotSpotPreview adds the centre crosshair drawn over this preview and over
 * the 3D placement preview.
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
    public sealed class LabelingSettings
    {
        #region Private variables
        /// <summary>
        /// Each thread lazily creates its own pen on its first draw, so one GDI+ Pen is never used
        /// from two threads at once.
        /// </summary>
        [ThreadStatic]
        static Pen hotSpotPen = null;

        private Image preview;

        /// <summary>
        /// Holds the source labeling until the first change, then null until GetLabeling rebuilds
        /// it.
        /// </summary>
        private Labeling cachedLabeling = null;
        private bool isOrigName = false;
        private string name;
        private string category;

        private Font font;
        private Color fontColor;
        private bool useHalo;
        private Color haloColor;
        private float haloWidth;
        private ContentAlignment alignment;
        private float offsetX;
        private float offsetY;
        private TextAlignment textAlignment;
        private bool useBox;
        private Color boxColor;
        private Color boxBorderColor;
        private bool useHandle;
        private float rotation;
        #endregion

        #region Public methods

        /// <summary>
        /// Marks the centre of rect with a full-width horizontal line and a full-height vertical
        /// line; integer division puts the centre of a 335 by 67 rect at (167, 33).
        /// </summary>
        public static void DrawHotSpotPreview(Graphics graphics, Rectangle rect)
        {
            int cx = rect.X + rect.Width / 2;
            int cy = rect.Y + rect.Height / 2;

            // The dash pattern draws 1 unit on and 3 units off, giving the dotted look.
            if (hotSpotPen == null) hotSpotPen = new Pen(Color.Red) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot, DashPattern = new float[] { 1, 3 } };
            graphics.DrawLine(hotSpotPen, cx, rect.Y, cx, rect.Y + rect.Height);
            graphics.DrawLine(hotSpotPen, rect.X, cy, rect.X + rect.Width, cy);
        }

        #endregion

        #region Static methods
        /// <summary>
        /// Null falls back to Labeling.Default, so the private constructor always receives a
        /// labeling to copy.
        /// </summary>
        public static LabelingSettings Create(Labeling labeling)
        {
            if (labeling == null) labeling = Labeling.Default;
            return new LabelingSettings(labeling);
        }
        #endregion

        #region Label

        /// <summary>
        /// Private, so Create is the only way in; the labeling must not be null because it is
        /// dereferenced at once.
        /// </summary>
        private LabelingSettings(Labeling labeling)
        {
            name = labeling.Name;
            isOrigName = true;
            category = labeling.Category;
            // Caching the source means GetLabeling returns that very object until something is
            // edited.
            cachedLabeling = labeling;
            font = labeling.Font;
            fontColor = labeling.FontColor;
            alignment = labeling.Alignment;
            offsetX = labeling.OffsetX;
            offsetY = labeling.OffsetY;
            textAlignment = labeling.TextAlignment;
            useBox = labeling.UseBox;
            boxColor = labeling.BoxColor;
            boxBorderColor = labeling.BoxBorderColor;
            useHandle = labeling.UseHandle;
            useHalo = labeling.UseHalo;
            haloColor = labeling.HaloColor;
            haloWidth = labeling.HaloWidth;
            rotation = labeling.Rotation;
        }
        #endregion

        #region Preview

        /// <summary>
        /// Same DPI-scaled default size as the other settings previews: 335 by 67 times
        /// Symbology.DpiScaling, truncated.
        /// </summary>
        public Image Preview => GetPreview((int)(Symbology.DpiScaling * 335), (int)(Symbology.DpiScaling * 67));

        public Image GetPreview(int previewWidth, int previewHeight)
        {
            // The bitmap is reused when present and the same size, so a resize or any property
            // change triggers a redraw.
            if (preview == null || preview.Width != previewWidth || preview.Height != previewHeight)
            {
                preview = new Bitmap(previewWidth, previewHeight);
                Graphics graphics = Graphics.FromImage(preview);
                graphics.Clear(Color.Transparent);

                // Drawn from the cached or rebuilt labeling, so the preview matches what
                // GetLabeling returns.
                Labeling labeling = GetLabeling();
                Rectangle rect = new Rectangle(0, 0, previewWidth, previewHeight);
                labeling.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, rect, Symbology.DisplayDpi, 0f, false, false);
                LabelingSettings.DrawHotSpotPreview(graphics, rect);

                graphics.Dispose();
            }

            return preview;
        }

        #endregion

        /// <summary>
        /// Private here, so only the setters of this class can clear the cache and preview.
        /// </summary>
        private void propertiesChanged()
        {
            cachedLabeling = null;
            preview = null;
            if (isOrigName)
            {
                // Appends the asterisk once, only to a non-empty name without one already, and
                // only while isOrigName is still true.
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*')) name += "*";
                isOrigName = false;
            }
        }

        #region Public properties

        /// <summary>
        /// Rebuilds from the property values only when the cache was cleared by a change; otherwise
        /// returns the cached labeling.
        /// </summary>
        public Labeling GetLabeling()
        {
            if (cachedLabeling == null)
            {
                cachedLabeling = Labeling.Create(Name, Category, Font, FontColor, Alignment, OffsetX, OffsetY, TextAlignment, UseBox, BoxColor, BoxBorderColor, UseHandle, UseHalo, HaloColor, HaloWidth, Rotation);
            }

            return cachedLabeling;
        }


        /// <summary>
        /// Clearing isOrigName first stops propertiesChanged from appending an asterisk to a name
        /// the user chose.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Null is stored as the empty string, so reading Name after setting null gives ""
                // and no asterisk can be added.
                if (string.IsNullOrEmpty(value)) value = string.Empty;
                if (name != value)
                {
                    isOrigName = false;
                    name = value;
                    propertiesChanged();
                }
            }
        }

        public string Category
        {
            get { return category; }
            set
            {
                // A category change keeps isOrigName, so the first one marks the name with an
                // asterisk.
                if (string.IsNullOrEmpty(value)) value = string.Empty;
                if (category != value)
                {
                    category = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public Font Font
        {
            get { return font; }
            set { if (font != value) { font = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color FontColor
        {
            get { return fontColor; }
            set { if (fontColor != value) { fontColor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public bool UseHalo
        {
            get { return useHalo; }
            set { if (useHalo != value) { useHalo = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color HaloColor
        {
            get { return haloColor; }
            set { if (haloColor != value) { haloColor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public float HaloWidth
        {
            get { return haloWidth; }
            // Values of zero or below are ignored without any error: setting 0 keeps the old width
            // and does not invalidate the cache.
            set { if (haloWidth != value && value > 0) { haloWidth = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public ContentAlignment Alignment
        {
            get { return alignment; }
            set { if (alignment != value) { alignment = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public float OffsetX
        {
            get { return offsetX; }
            set { if (offsetX != value) { offsetX = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public float OffsetY
        {
            get { return offsetY; }
            set { if (offsetY != value) { offsetY = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public TextAlignment TextAlignment
        {
            get { return textAlignment; }
            set { if (textAlignment != value) { textAlignment = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public bool UseBox
        {
            get { return useBox; }
            set { if (useBox != value) { useBox = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color BoxColor
        {
            get { return boxColor; }
            set { if (boxColor != value) { boxColor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color BoxBorderColor
        {
            get { return boxBorderColor; }
            set { if (boxBorderColor != value) { boxBorderColor = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        public bool UseHandle
        {
            get { return useHandle; }
            set { if (useHandle != value) { useHandle = value; propertiesChanged(); } }
        }

        [PropGrid]
        [Category(nameof(Category3D.Symbology))]
        [NumberEditorInfo(0, 360, 0)]
        public float Rotation
        {
            get { return rotation; }
            // No clamping is done; the 0 to 360 range comes only from the editor.
            set { if (rotation != value) { rotation = value; propertiesChanged(); } }
        }

        #endregion
    }
}
