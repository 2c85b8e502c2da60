using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One layer of a <see cref="FillBrush"/>.
    /// </summary>
    public abstract class SingleFillBrush : BaseSymbol
    {
        public abstract GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency);

        public abstract Color GetMainColor();

        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            GdiSingleFillBrush brush = GetGdiSingleFillBrush(new SymbolSettings(cacheInstance, dpi), transparency);
            brush.SetRenderingOrigin(graphics, rectangle.X, rectangle.Y);
            brush.FillRectangle(graphics, rectangle);
        }
    }
}
