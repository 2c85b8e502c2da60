using System.Collections.Immutable;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public abstract partial class DPath
    {
        /// <summary>
        /// The position at <paramref name="segmentFactor"/> (0..1) along segment <paramref name="segmentId"/>.
        /// </summary>
        public DVector2 GetPosition(int segmentId, double segmentFactor)
        {
            if (segmentFactor == 0.0)
                return Points[segmentId];
            if (segmentFactor == 1.0)
                return Points[segmentId + 1];
            return Points[segmentId] + (Points[segmentId + 1] - Points[segmentId]) * segmentFactor;
        }

        private SegmentPosition createSegmentPosition(int segmentId, double segmentFactor)
            => new SegmentPosition { SegmentId = segmentId, SegmentFactor = segmentFactor, Position = GetPosition(segmentId, segmentFactor) };

        /// <summary>
        /// Length of the path from its start to vertex <paramref name="index"/>.
        /// </summary>
        private double getDistToIndex(int index)
        {
            double dist = 0;
            for (int i = 1; i <= index && i < Points.Length; i++)
                dist += (Points[i] - Points[i - 1]).Length();
            return dist;
        }

        /// <summary>
        /// Whether a further point was placed after the first one (the last placed point differs from it).
        /// </summary>
        private static bool created(DVector2 lastPoint, DVector2 firstPoint) => lastPoint != firstPoint;

        /// <summary>
        /// A vertex lies in the extent, or a segment crosses it.
        /// </summary>
        public override bool HitTest(Extent hitExtent)
        {
            if (!Extent.Intersects(Extent, hitExtent))
                return false;
            for (int i = 0; i < Points.Length; i++)
                if (hitExtent.isPointInside(Points[i]))
                    return true;
            Span<DVector2> corners = stackalloc DVector2[4];
            hitExtent.getCorners(corners);
            var precision = Precision;
            for (int i = 1; i < Points.Length; i++)
                for (int c = 0; c < 4; c++)
                    if (GeometryHelpers.LineSegmentIntersect(Points[i - 1], Points[i], corners[c], corners[(c + 1) % 4], precision, out _))
                        return true;
            return false;
        }

        /// <summary>
        /// Index of the shortest segment (its length in <paramref name="minLength"/>, MaxValue when there is none);
        /// every segment shorter than <paramref name="getAllShorter"/> is added to <paramref name="shortSegments"/>.
        /// </summary>
        public int getShortestSegment(List<PathSegment> shortSegments, double getAllShorter, out double minLength)
        {
            int shortest = -1;
            minLength = double.MaxValue;
            for (int i = 0; i < Points.Length - 1; i++)
            {
                double len = (Points[i + 1] - Points[i]).Length();
                if (len < getAllShorter)
                    shortSegments?.Add(getSegment(i));
                if (len < minLength)
                {
                    minLength = len;
                    shortest = i;
                }
            }
            return shortest;
        }
    }
}

namespace QUARONEX.LibGo.Vector
{
    public abstract partial class DPath
    {
        /// <summary>
        /// The pieces of the path inside <paramref name="clipExtent"/> as lines (the path itself when it lies wholly
        /// inside). With a <paramref name="patternLength"/> above 0 each piece starts earlier, at the last multiple of
        /// it along the path, so that a line pattern keeps its phase.
        /// </summary>
        public IEnumerable<DPath> EnumerateClippedPaths(Extent clipExtent, double patternLength)
        {
            if (clipExtent.Contains(Extent))
            {
                yield return this;
                yield break;
            }
            var intervals = new List<(double from, double to)>();
            double dist = 0;
            for (int i = 0; i < Points.Length - 1; i++)
            {
                double len = (Points[i + 1] - Points[i]).Length();
                if (clipSegment(clipExtent, Points[i], Points[i + 1], out double t0, out double t1))
                {
                    double from = dist + t0 * len, to = dist + t1 * len;
                    if (intervals.Count > 0 && intervals[^1].to >= from)
                        intervals[^1] = (intervals[^1].from, to);
                    else
                        intervals.Add((from, to));
                }
                dist += len;
            }
            foreach (var (from, to) in intervals)
            {
                double start = patternLength > 0 ? Math.Floor(from / patternLength) * patternLength : from;
                DLine piece = getLineBetweenDistances(start, to);
                if (piece != null)
                    yield return piece;
            }
        }

        /// <summary>Liang-Barsky: the parameter range of a-b inside the extent.</summary>
        private static bool clipSegment(Extent extent, DVector2 a, DVector2 b, out double t0, out double t1)
        {
            t0 = 0;
            t1 = 1;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { a.X - extent.Min.X, extent.Max.X - a.X, a.Y - extent.Min.Y, extent.Max.Y - a.Y };
            for (int k = 0; k < 4; k++)
            {
                if (p[k] == 0)
                {
                    if (q[k] < 0)
                        return false;
                }
                else
                {
                    double r = q[k] / p[k];
                    if (p[k] < 0) t0 = Math.Max(t0, r);
                    else t1 = Math.Min(t1, r);
                }
            }
            return t0 <= t1;
        }

        private DLine getLineBetweenDistances(double from, double to)
        {
            var points = new List<DVector2>();
            var heights = IsZAware ? new List<double>() : null;
            double dist = 0;
            for (int i = 0; i < Points.Length - 1 && dist <= to; i++)
            {
                double len = (Points[i + 1] - Points[i]).Length();
                double segEnd = dist + len;
                if (segEnd >= from && len > 0)
                {
                    double f0 = Math.Clamp((from - dist) / len, 0, 1), f1 = Math.Clamp((to - dist) / len, 0, 1);
                    foreach (double f in points.Count == 0 ? new[] { f0, f1 } : new[] { f1 })
                    {
                        DVector2 p = GetPosition(i, f);
                        if (points.Count > 0 && points[^1] == p)
                            continue;
                        points.Add(p);
                        heights?.Add(GetHeight(i, f));
                    }
                }
                dist = segEnd;
            }
            if (points.Count < 2)
                return null;
            return heights == null ? new DLine(points.ToImmutableArray(), SpatRef) : new DLine(points.ToImmutableArray(), heights.ToImmutableArray(), SpatRef);
        }
    }
}
