using System;
using System.Drawing;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed partial class GdiPointSymbolPen
    {
        /// <summary>
        /// Number of straight segments the ellipse outline is split into.
        /// </summary>
        private const int EllipseSegments = 36;

        /// <summary>
        /// Places the point symbols along the ellipse inside the rectangle, built like
        /// <see cref="DrawRectangle"/> as a closed ring in map coordinates.
        /// </summary>
        public override void DrawEllipse(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h, ref DPath path,
            ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            if (path == null)
            {
                var points = new ImmutableArrayFixedSizeBuilder<DVector2>(EllipseSegments + 1);
                float cx = x + w / 2f, cy = y + h / 2f;
                for (int i = 0; i < EllipseSegments; i++)
                {
                    double angle = 2 * Math.PI * i / EllipseSegments;
                    points[i] = GeometryDrawing.getMapCoordinate(
                        new PointF(cx + (float)(w / 2d * Math.Cos(angle)), cy + (float)(h / 2d * Math.Sin(angle))), mapInfo);
                }
                points[EllipseSegments] = points[0];
                path = new DRing(points.MoveToImmutable(), mapInfo?.SpatRef);
            }

            DrawPath(graphics, mapInfo, true, ref path, ref transformedPoints, ref oldClip);
        }
    }
}
