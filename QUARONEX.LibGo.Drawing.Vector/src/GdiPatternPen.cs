/*
 * Draws one shape several times, once with each pen of RowPens, so the strokes lie on top of each
 * other in array order. Every method forwards its arguments unchanged, including the ref path,
 * point buffer and cached clip, so whatever one row pen stores in them is what the next pen
 * receives.
 */
using System.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Draws a <see cref="PatternPen"/>: the row pens one after the other over the same line.
    /// </summary>
    public sealed class GdiPatternPen : GdiSinglePen
    {
        /// <summary>
        /// Array order is drawing order: the last pen paints over the others. An empty array draws
        /// nothing; a null array makes every draw method throw NullReferenceException.
        /// </summary>
        public readonly GdiSimplePen[] RowPens;

        public GdiPatternPen(GdiSimplePen[] rowPens)
        {
            RowPens = rowPens;
        }

        public override void DrawPath(Graphics graphics, DrawMapInfo mapInfo, bool closed, ref DPath path,
            ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            foreach (var pen in RowPens)
                pen.DrawPath(graphics, mapInfo, closed, ref path, ref transformedPoints, ref oldClip);
        }

        public override void DrawRectangle(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h,
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            foreach (var pen in RowPens)
                pen.DrawRectangle(graphics, mapInfo, x, y, w, h, ref path, ref transformedPoints, ref oldClip);
        }

        public override void DrawEllipse(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h,
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            foreach (var pen in RowPens)
                pen.DrawEllipse(graphics, mapInfo, x, y, w, h, ref path, ref transformedPoints, ref oldClip);
        }

        public override void DrawLine(Graphics graphics, DrawMapInfo mapInfo, int x1, int y1, int x2, int y2,
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            foreach (var pen in RowPens)
                pen.DrawLine(graphics, mapInfo, x1, y1, x2, y2, ref path, ref transformedPoints, ref oldClip);
        }

        /// <summary>
        /// This overload passes the float coordinates on without rounding.
        /// </summary>
        public override void DrawLine(Graphics graphics, DrawMapInfo mapInfo, float x1, float y1, float x2, float y2,
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            foreach (var pen in RowPens)
                pen.DrawLine(graphics, mapInfo, x1, y1, x2, y2, ref path, ref transformedPoints, ref oldClip);
        }
    }
}
