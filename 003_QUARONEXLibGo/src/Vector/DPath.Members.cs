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
