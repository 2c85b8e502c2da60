/*
 * Wraps another point symbol and draws it rotated by a whole number of degrees about the drawing
 * point. The constructor measures the inner symbol's rectangle at (0,0), rotates its four corners
 * and keeps their axis-aligned bounds, so GetDrawRect only has to shift that cached box.
 * DrawSymbol moves the graphics origin to the point, rotates it there, and lets the inner symbol
 * draw at (0,0).
 */
using System;
using System.Drawing.Drawing2D;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class GdiRotatedPointSymbol : GdiPointSymbol
    {
        private readonly GdiPointSymbol inner;
        private readonly int rotation;
        private readonly System.Drawing.RectangleF rect;

        public GdiRotatedPointSymbol(GdiPointSymbol inner, int rotation)
        {
            this.inner = inner;
            this.rotation = rotation;

            //Calculate drawing rectangle
            this.rect = inner.GetDrawRect(0, 0);

            // Matrix.Rotate and Graphics.RotateTransform use the same angle convention, so these
            // bounds match what DrawSymbol paints; e.g. an 8 by 8 box at (-4,-4) rotated 45
            // degrees puts its corners on the axes about 5.66 away, giving bounds
            // (-5.66,-5.66,11.31,11.31).
            Matrix m = new Matrix();
            m.Rotate(rotation);

            System.Drawing.PointF[] points = new System.Drawing.PointF[] {
                new System.Drawing.PointF(rect.X, rect.Y),
                new System.Drawing.PointF(rect.X, rect.Y + rect.Height),
                new System.Drawing.PointF(rect.X + rect.Width, rect.Y),
                new System.Drawing.PointF(rect.X + rect.Width, rect.Y + rect.Height)  };

            m.TransformPoints(points);

            float min_x = float.MaxValue, min_y = float.MaxValue;
            float max_x = float.MinValue, max_y = float.MinValue;

            foreach (System.Drawing.PointF i in points)
            {
                min_x = Math.Min(min_x, i.X);
                max_x = Math.Max(max_x, i.X);
                min_y = Math.Min(min_y, i.Y);
                max_y = Math.Max(max_y, i.Y);
            }

            this.rect = new System.Drawing.RectangleF(min_x, min_y, max_x - min_x, max_y - min_y);
        }

        public override void DrawSymbol(System.Drawing.Graphics graphics, float x, float y)
        {
            // Graphics.Transform returns a copy, and the finally block puts it back even if the
            // inner symbol throws, so the caller's transform is left as it was.
            Matrix transformMatrix = graphics.Transform;

            try
            {
                // Translating before rotating makes the rotation pivot on (x,y), the same point
                // the cached rectangle was computed around.
                graphics.TranslateTransform(x, y);
                graphics.RotateTransform(rotation);

                inner.DrawSymbol(graphics, 0, 0);
            }
            finally
            {
                graphics.Transform = transformMatrix;
            }
        }

        public override System.Drawing.RectangleF GetDrawRect(float x, float y)
        {
            // RectangleF is a struct, so offsetting this local copy leaves the cached field
            // unchanged.
            var rect = this.rect;
            rect.Offset(x, y);
            return rect;
        }
    }
}
