/*
 * Hit testing for a point set: a cheap extent check within tolerance comes first, then a
 * nearest-vertex search; the set never counts as containing a point.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DMultiPoint
    {
        /// <summary>Points have no inside.</summary>
        public override bool IsPointInsideSimple(DVector2 point) => false;

        public override bool HitTest(DVector2 point, double tolerance)
            => Extent.isPointInsideWithTolerance(point, tolerance) && getNearestVertex(point, tolerance, out _, out _) != null;

        public bool IsSameMultiPoint(DMultiPoint other) => isSamePoints(other);
    }
}
