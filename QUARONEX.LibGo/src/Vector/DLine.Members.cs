using System.Collections.Immutable;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DLine
    {
        /// <summary>The point halfway along the line.</summary>
        public DVector2 LabelPoint
        {
            get
            {
                if (CachedLabelPoint == null)
                    CachedLabelPoint = new Cached<DVector2>(getPointAtDistance(Length / 2));
                return CachedLabelPoint.Value;
            }
        }

        public bool IsSameLine(DLine other) => isSamePoints(other);

        /// <summary>
        /// The part of the line between the two positions (segment index and factor 0..1 along it). When the end lies
        /// before the start, a closed line is followed through its end point if <paramref name="handleClosedLineAsRing"/>;
        /// otherwise there is no such part (null), nor when both positions are the same.
        /// </summary>
        public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
        {
            int cmp = fromSegmentId != toSegmentId ? fromSegmentId.CompareTo(toSegmentId) : fromSegmentFactor.CompareTo(toSegmentFactor);
            if (cmp == 0)
                return null;
            var points = new List<DVector2>();
            var heights = IsZAware ? new List<double>() : null;
            void add(int seg, double factor)
            {
                DVector2 p = GetPosition(seg, factor);
                if (points.Count > 0 && points[^1] == p)
                    return;
                points.Add(p);
                heights?.Add(GetHeight(seg, factor));
            }
            void addRange(int fromSeg, double fromFactor, int toSeg, double toFactor)
            {
                add(fromSeg, fromFactor);
                for (int i = fromSeg + 1; i <= toSeg; i++)
                    add(i, 0);
                add(toSeg, toFactor);
            }
            if (cmp < 0)
                addRange(fromSegmentId, fromSegmentFactor, toSegmentId, toSegmentFactor);
            else if (handleClosedLineAsRing && StartPoint == EndPoint)
            {
                addRange(fromSegmentId, fromSegmentFactor, Points.Length - 2, 1);
                addRange(0, 0, toSegmentId, toSegmentFactor);
            }
            else
                return null;
            if (points.Count < 2)
                return null;
            return heights == null ? new DLine(points.ToImmutableArray(), SpatRef) : new DLine(points.ToImmutableArray(), heights.ToImmutableArray(), SpatRef);
        }

        private DVector2 getPointAtDistance(double distance)
        {
            for (int i = 0; i < Points.Length - 1; i++)
            {
                double len = (Points[i + 1] - Points[i]).Length();
                if (distance <= len)
                    return GetPosition(i, len > 0 ? distance / len : 0);
                distance -= len;
            }
            return EndPoint;
        }
    }
}
