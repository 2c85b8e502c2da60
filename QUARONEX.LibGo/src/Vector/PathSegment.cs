/*
 * A line segment between two points. It gives its bounding extent and interpolates x for a given
 * y, or y for a given x. The Cut variants keep an interpolated point only if it lies in that
 * extent.
 */
using System;

namespace QUARONEX.LibGo.Vector
{
    public readonly struct PathSegment
    {
        public readonly DVector2 FromPoint;
        public readonly DVector2 ToPoint;

        public Extent GetExtent()
        {
            return new Extent(Math.Min(FromPoint.X, ToPoint.X), Math.Min(FromPoint.Y, ToPoint.Y),
                Math.Max(FromPoint.X, ToPoint.X), Math.Max(FromPoint.Y, ToPoint.Y));
        }

        public PathSegment(in DVector2 _from, in DVector2 _to)
        {
            FromPoint = _from;
            ToPoint = _to;
        }

        /// <summary>
        /// A horizontal segment yields null. Otherwise the value is linearly extrapolated beyond
        /// the ends, so from (0,0) to (10,10), y=5 gives 5 and y=20 gives 20.
        /// </summary>
        public double? GetXAt(double y)
        {
            if (FromPoint.Y == ToPoint.Y) return null;
            var x = (y - FromPoint.Y) / (ToPoint.Y - FromPoint.Y)
                * (ToPoint.X - FromPoint.X) + FromPoint.X;
            return x;
        }

        public double? GetXCutAt(double y)
        {
            // The bounding-extent check turns the line value into a hit on the segment itself, so
            // y=20 on the segment above gives null.
            var result = GetXAt(y);
            if (result.HasValue)
            {
                Extent ext = GetExtent();
                if (ext.isPointInside(result.Value, y))
                {
                    return result;
                }
            }
            return null;
        }

        public double? GetYAt(double x)
        {
            if (FromPoint.X == ToPoint.X) return null;
            var y = (x - FromPoint.X) / (ToPoint.X - FromPoint.X)
                * (ToPoint.Y - FromPoint.Y) + FromPoint.Y;
            return y;
        }

        public double? GetYCutAt(double x)
        {
            var result = GetYAt(x);
            if (result.HasValue)
            {
                Extent ext = GetExtent();
                if (ext.isPointInside(x, result.Value))
                {
                    return result;
                }
            }
            return null;
        }
    }
}
