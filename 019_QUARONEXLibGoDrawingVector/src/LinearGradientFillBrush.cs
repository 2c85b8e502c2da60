using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Fills with a given GDI+ linear gradient, placed in device coordinates.
    /// </summary>
    public sealed class LinearGradientFillBrush : SingleFillBrush
    {
        public readonly LinearGradientBrush Brush;

        private LinearGradientFillBrush(LinearGradientBrush brush)
        {
            Brush = brush;
        }

        public static LinearGradientFillBrush Create(LinearGradientBrush brush)
        {
            return new LinearGradientFillBrush(brush);
        }

        public override Color GetMainColor()
        {
            return Brush.LinearColors[0];
        }

        public override GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency)
        {
            return new GdiLinearGradientFillBrush(Brush);
        }
    }
}
