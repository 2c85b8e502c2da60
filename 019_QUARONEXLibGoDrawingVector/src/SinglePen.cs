using System.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One layer of a <see cref="MultiPen"/>. Width and pattern length are given at 96 DPI.
    /// </summary>
    public abstract class SinglePen : BaseSymbol
    {
        public readonly Color Color;
        public readonly float Width;
        public readonly float PatternLength;

        protected SinglePen(Color color, float width, float patternLength)
        {
            this.Color = color;
            this.Width = width;
            this.PatternLength = patternLength;
        }

        public abstract GdiSinglePen GetGdiSinglePen(SymbolSettings settings, float transparency);

        /// <summary>
        /// Draws a horizontal line through the middle of the rectangle.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            Symbology.SetPreviewMode(graphics);
            GdiSinglePen pen = GetGdiSinglePen(new SymbolSettings(cacheInstance, dpi), transparency);
            float y = rectangle.Top + rectangle.Height / 2f;
            DPath path = null;
            PointF[] points = { new PointF(rectangle.Left + 4, y), new PointF(rectangle.Right - 4, y) };
            Cached<Region> oldClip = null;
            pen.DrawPath(graphics, null, false, ref path, ref points, ref oldClip);
        }

        /// <summary>
        /// Returns the colour with its alpha reduced by the transparency in percent.
        /// </summary>
        internal static Color ApplyTransparency(Color color, float transparency)
        {
            return Color.FromArgb((int)(color.A * (100f - transparency) / 100f), color);
        }
    }
}
