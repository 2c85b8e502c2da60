/*
 * Pairs a point with a distance and orders such pairs by distance alone, so an ascending sort puts
 * the smallest distance first.
 */
using System;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    public readonly struct IntersectionPoint : IComparable<IntersectionPoint>
    {
        public readonly Point point;
        public readonly double distance;

        public IntersectionPoint(Point point, double distance)
        {
            this.point = point;
            this.distance = distance;
        }

        public int CompareTo(IntersectionPoint other)
        {
            return distance.CompareTo(other.distance);
        }
    }
}
