using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One part of a <see cref="MultiPointSymbol"/>. The hot spot (0..1 of the symbol's width,
    /// and of its height from the bottom) is placed on the map point.
    /// </summary>
    public abstract class PointSymbol : BaseSymbol
    {
        public readonly float HotSpotX;
        public readonly float HotSpotY;
        /// <summary>Clockwise rotation in degrees.</summary>
        public readonly int Rotation;

        protected PointSymbol(float hotSpotX, float hotSpotY, int rotation)
        {
            HotSpotX = hotSpotX;
            HotSpotY = hotSpotY;
            Rotation = rotation;
        }

        public abstract Color GetMainColor();

        protected abstract GdiPointSymbol createGdiPointSymbol(SymbolSettings settings, float transparency);

        /// <summary>
        /// The GDI+ symbol at the settings' DPI, turned about the map point when rotated.
        /// </summary>
        public GdiPointSymbol GetGdiPointSymbol(SymbolSettings settings, float transparency)
        {
            GdiPointSymbol symbol = createGdiPointSymbol(settings, transparency);
            return Rotation % 360 == 0 ? symbol : new GdiRotatedPointSymbol(symbol, Rotation);
        }

        /// <summary>
        /// Draws the symbol with its hot spot in the middle of the rectangle.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            Symbology.SetPreviewMode(graphics);
            GetGdiPointSymbol(new SymbolSettings(cacheInstance, dpi), transparency)
                .DrawSymbol(graphics, rectangle.Left + rectangle.Width / 2f, rectangle.Top + rectangle.Height / 2f);
        }
    }
}
