using System;
using System.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// The GDI+ form of a <see cref="MultiPen"/> at one DPI: the pens in drawing order, sharing
    /// the converted pixel points and the saved clip between them.
    /// </summary>
    public sealed class GdiMultiPen
    {
        public static readonly GdiMultiPen Empty = new GdiMultiPen(Array.Empty<GdiSinglePen>(), 0, 0);

        public readonly GdiSinglePen[] Pens;
        /// <summary>Width of the widest pen in pixels.</summary>
        public readonly float Width;
        /// <summary>Length of the longest pattern repeat in pixels; 0 when all pens are solid.</summary>
        public readonly float PatternLength;

        public GdiMultiPen(GdiSinglePen[] pens, float width, float patternLength)
        {
            Pens = pens;
            Width = width;
            PatternLength = patternLength;
        }

        public void DrawPath(Graphics graphics, DrawMapInfo mapInfo, bool closed, DPath path, PointF[] transformedPoints)
        {
            Cached<Region> oldClip = null;
            foreach (GdiSinglePen pen in Pens)
                pen.DrawPath(graphics, mapInfo, closed, ref path, ref transformedPoints, ref oldClip);
        }

        /// <summary>
        /// Draws a closed ring through points already in pixels.
        /// </summary>
        public void DrawRing(Graphics graphics, DrawMapInfo mapInfo, PointF[] points)
        {
            DrawPath(graphics, mapInfo, true, null, points);
        }

        public void DrawLine(Graphics graphics, DrawMapInfo mapInfo, int x1, int y1, int x2, int y2)
        {
            DPath path = null;
            PointF[] points = null;
            Cached<Region> oldClip = null;
            foreach (GdiSinglePen pen in Pens)
                pen.DrawLine(graphics, mapInfo, x1, y1, x2, y2, ref path, ref points, ref oldClip);
        }

        public void DrawLine(Graphics graphics, DrawMapInfo mapInfo, float x1, float y1, float x2, float y2)
        {
            DPath path = null;
            PointF[] points = null;
            Cached<Region> oldClip = null;
            foreach (GdiSinglePen pen in Pens)
                pen.DrawLine(graphics, mapInfo, x1, y1, x2, y2, ref path, ref points, ref oldClip);
        }

        public void DrawRectangle(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h)
        {
            DPath path = null;
            PointF[] points = null;
            Cached<Region> oldClip = null;
            foreach (GdiSinglePen pen in Pens)
                pen.DrawRectangle(graphics, mapInfo, x, y, w, h, ref path, ref points, ref oldClip);
        }

        public void DrawEllipse(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h)
        {
            DPath path = null;
            PointF[] points = null;
            Cached<Region> oldClip = null;
            foreach (GdiSinglePen pen in Pens)
                pen.DrawEllipse(graphics, mapInfo, x, y, w, h, ref path, ref points, ref oldClip);
        }
    }
}
