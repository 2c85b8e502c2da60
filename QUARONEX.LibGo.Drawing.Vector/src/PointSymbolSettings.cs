/*
 * Base class for the editable layers of a MultiPointSymbolSettings. Create maps image, font and
 * simple point symbols to their settings subclass. This class holds the hot spot and rotation
 * shared by all layers, plus two caches: the built symbol and a preview bitmap. Every setter that
 * changes a value calls propertiesChanged. That clears both caches and forwards to the owning
 * MultiPointSymbolSettings, so its composite symbol and preview are rebuilt too. The next
 * GetPointSymbol or GetPreview calls the subclass createPointSymbol.
 */
using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public abstract class PointSymbolSettings
    {
        /// <summary>
        /// May be null, which is why propertiesChanged calls it with a null-conditional.
        /// </summary>
        private readonly MultiPointSymbolSettings multiSymbolSettings;

        private PointSymbol cachedSymbol;
        private System.Drawing.Image preview;

        private float hotSpotX;
        private float hotSpotY;
        private int rotation;

        protected abstract PointSymbol createPointSymbol();

        #region Constructor

        public static PointSymbolSettings Create(
            MultiPointSymbolSettings multiPointSymbolSettings, PointSymbol pointSymbol)
        {
            // Image, font and simple symbols are recognised; any other symbol type yields null.
            if (pointSymbol is ImagePointSymbol imageSymbol)
                return new ImagePointSymbolSettings(multiPointSymbolSettings, imageSymbol);

            if (pointSymbol is FontPointSymbol fontSymbol)
                return new FontPointSymbolSettings(multiPointSymbolSettings, fontSymbol);

            if (pointSymbol is SimplePointSymbol simpleSymbol)
                return new SimplePointSymbolSettings(multiPointSymbolSettings, simpleSymbol);

            return null;
        }

        protected PointSymbolSettings(MultiPointSymbolSettings multiSymbolSettings,
            PointSymbol pointSymbol)
        {
            this.multiSymbolSettings = multiSymbolSettings;
            hotSpotX = pointSymbol.HotSpotX;
            hotSpotY = pointSymbol.HotSpotY;
            rotation = pointSymbol.Rotation;
            // Seeding the cache lets GetPointSymbol return the original symbol until the first
            // edit.
            cachedSymbol = pointSymbol;
        }

        #endregion

        protected void propertiesChanged()
        {
            // Both caches must be cleared, otherwise GetPreview would keep showing the old look
            // after an edit.
            cachedSymbol = null;

            preview = null;
            multiSymbolSettings?.propertiesChanged();
        }

        public PointSymbol GetPointSymbol()
        {
            if (cachedSymbol == null)
                cachedSymbol = createPointSymbol();

            return cachedSymbol;
        }

        /// <summary>
        /// The logical size is 65x33, scaled by the display DPI factor.
        /// </summary>
        public Image Preview => GetPreview((int) (Symbology.DpiScaling * 65), (int) (Symbology.DpiScaling * 33));

        public Image GetPreview(int previewWidth, int previewHeight)
        {
            // Only one bitmap is kept. It is redrawn after a change or when a different size is
            // asked for.
            if (preview == null || preview.Width != previewWidth ||
                preview.Height != previewHeight)
            {
                preview = new Bitmap(previewWidth, previewHeight);
                var g = Graphics.FromImage(preview);
                g.Clear(Color.Transparent);
                // Goes through GetPointSymbol so the preview reuses the cached symbol or forces a
                // lazy rebuild.
                var s = GetPointSymbol();
                s.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, g,
                    new Rectangle(0, 0, previewWidth, previewHeight),
                    Symbology.DisplayDpi, 0);
                g.Dispose();
            }

            return preview;
        }

        #region Symbology

        /// <summary>
        /// The editor offers 0 to 1, but the setter stores any value without clamping.
        /// </summary>
        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(0, 1, 2)]
        public float HotSpotX
        {
            get => hotSpotX;
            set
            {
                if (hotSpotX != value)
                {
                    hotSpotX = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(0f, 1f, 2)]
        public float HotSpotY
        {
            get => hotSpotY;
            set
            {
                if (hotSpotY != value)
                {
                    hotSpotY = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(0, 360, 0)]
        public int Rotation
        {
            get => rotation;
            set
            {
                // Rotation is not normalised. For example, 400 is stored as 400.
                if (rotation != value)
                {
                    rotation = value;
                    propertiesChanged();
                }
            }
        }

        #endregion
    }
}
