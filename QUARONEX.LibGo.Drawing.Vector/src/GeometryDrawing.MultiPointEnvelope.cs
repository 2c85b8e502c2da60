using System.Drawing;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public static partial class GeometryDrawing
    {
        public static void DrawMultiPoint(DMultiPoint multiPoint, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            foreach (var point in multiPoint.Points)
                DrawPoint(point, graphics, mapInfo, symb);
        }

        /// <summary>
        /// An envelope is drawn as its rectangle polygon: filled, then outlined.
        /// </summary>
        public static void DrawEnvelope(DEnvelope envelope, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            DrawSinglePolygon(envelope.GetPolygon(), graphics, mapInfo, symb);
        }

        /// <summary>
        /// Draws the path with the line pen; a path much larger than the (pen-widened) full extent
        /// is clipped to it first. <paramref name="transformedPoints"/> are the path's pixel
        /// coordinates where the caller has them already, else null.
        /// </summary>
        static void drawPathClippedIfBeneficial(bool closed, DPath path, PointF[] transformedPoints,
            Extent adjustedFullExtent, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            if (path.Extent.Diag.Length() / adjustedFullExtent.Diag.Length() > clipLinesToExtent)
                drawPathClipped(closed, path, adjustedFullExtent, graphics, mapInfo, symb);
            else
                symb.LinePen.DrawPath(graphics, mapInfo, closed, path, transformedPoints);
        }
    }
}
