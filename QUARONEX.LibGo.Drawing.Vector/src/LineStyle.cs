/*
 * Turns a path into the polylines of a line pattern repeated along it. Each pattern point's X is a
 * distance along the path in units of StyleLengthScale, and its Y is an offset along the path
 * normal in units of StyleWidthScale; PathHelper turns each pair into a position.
 */
using System.Collections.Generic;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed partial class LineStyle
    {
        public readonly float StyleLengthScale;
        public readonly float StyleWidthScale;

        public readonly PointF[][] Points;

        public LineStyle(float styleLengthScale, float styleWidthScale, params PointF[][] points)
        {
            this.StyleLengthScale = styleLengthScale;
            this.StyleWidthScale = styleWidthScale;

            this.Points = points;
        }

        public PointF[][] CreateStyledLine(PointF[] path)
        {
            var res = new List<PointF[]>();

            if (path.Length > 1)
            {
                var h = new PathHelper(path);
                var s = 0f;
                PointF styleXY = new PointF(-1, -1);
                var w = new List<PointF>();
                float width;
                PointF pos, ortho;
                var end = true;
                do
                {
                    foreach (var styleLine in Points)
                    {
                        // A style line whose first point equals the last point written continues
                        // the current polyline; otherwise the collected polyline is flushed, and
                        // it is kept only if it has two or more points.
                        if (styleLine[0] != styleXY)
                        {
                            if (w.Count > 1)
                                res.Add(w.ToArray());
                            w.Clear();
                        }

                        foreach (var styleXPos in styleLine)
                        {
                            styleXY = styleXPos;
                            var hs = styleXPos.X * StyleLengthScale + s;
                            end = h.GetDataForS(hs, out pos, out ortho);
                            width = styleXPos.Y * StyleWidthScale;
                            pos.X += width * ortho.X;
                            pos.Y += width * ortho.Y;
                            w.Add(pos);
                            // True means this point fell beyond the path end and was clamped to
                            // the last path point, so the whole pattern stops here.
                            if (end)
                                break;
                        }

                        if (end)
                            break;
                    }

                    s += StyleLengthScale;
                    // Moving the last point back one pattern length lets a style line that ends at
                    // X=1 join one that starts at X=0 in the next repetition.
                    styleXY.X -= 1;
                } while (!end);

                if (w.Count > 1)
                    res.Add(w.ToArray());
                w.Clear();
            }

            return res.ToArray();
        }
    }
}
