using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public static partial class CenterLine
    {
        /// <summary>
        /// The centre line through a ring (e.g. a road or river polygon) from start to end: the ring is cut at its
        /// points nearest to start and end into two sides, both running from start to end, and the line runs through
        /// the middles of the width segments from one side across to the other (one per vertex of the side densified
        /// to maxL). Null when start and end meet the ring at the same point.
        /// </summary>
        public static DLine? Create(DRing ring, DVector2 start, DVector2 end, double maxL)
        {
            ImmutableArray<DVector2> points = ring.Points;
            int n = points.Length - 1;
            int si = ring.getNearestSegment(start, double.MaxValue, out DVector2 s, out _, out double sf).Value;
            int ei = ring.getNearestSegment(end, double.MaxValue, out DVector2 e, out _, out double ef).Value;
            double ps = si + sf, pe = ei + ef;
            if (s == e)
                return null;

            var forward = new List<DVector2> { s };
            for (int i = (int)Math.Floor(ps) + 1; i < (pe > ps ? pe : pe + n); i++)
                forward.Add(points[i % n]);
            forward.Add(e);
            var backward = new List<DVector2> { s };
            for (int i = (int)Math.Ceiling(ps) - 1; i > (pe < ps ? pe : pe - n); i--)
                backward.Add(points[(i % n + n) % n]);
            backward.Add(e);

            var centre = new List<DVector2> { start };
            foreach (DLine seg in getWidthSegments(new DLine(forward.ToImmutableArray(), ring.SpatRef), new DLine(backward.ToImmutableArray(), ring.SpatRef), ring, maxL))
                centre.Add((seg.StartPoint + seg.EndPoint) * 0.5);
            centre.Add(end);
            return new DLine(centre.ToImmutableArray(), ring.SpatRef);
        }

        /// <summary>
        /// From each vertex of usedline, densified to maxL, the segment to the nearest point of otherline, where it
        /// runs inside the ring (across the polygon, not around outside it) and does not end at an end of otherline
        /// (the vertices at the ends of the polygon are nearest to those).
        /// </summary>
        private static List<DLine> getWidthSegments(DLine usedline, DLine otherline, DRing ring, double maxL)
        {
            var segs = new List<DLine>();
            foreach (DVector2 p in usedline.CreateDensifiedLine(maxL).Points)
            {
                otherline.getNearestSegment(p, out DVector2 q, out _);
                if (p != q && q != otherline.StartPoint && q != otherline.EndPoint && ring.IsInsideSimple((p + q) * 0.5))
                    segs.Add(new DLine(ImmutableArray.Create(p, q), ring.SpatRef));
            }
            return segs;
        }
    }
}
