/*
 * Hit testing and snapping for a single point, all by plain 2D distance to Vec2 with the limit
 * inclusive; the point never contains another point, and only vertex snaps are produced.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DPoint
    {
        /// <summary>A point has no inside.</summary>
        public override bool IsPointInsideSimple(DVector2 point) => false;

        public override bool HitTest(DVector2 point, double tolerance) => (point - Vec2).Length() <= tolerance;

        /// <summary>
        /// snapPos is the point even when it is out of range, and checkLines has no effect.
        /// </summary>
        public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
        {
            snapPos = Vec2;
            snapDist = (pos - Vec2).Length();
            return snapDist <= maxSnapDist;
        }

        public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
        {
            if (Snap(pos, maxSnapDist, false, out DVector2 snapPos, out double snapDist))
                snapPositions.Add(new SnapPosition(this, false, 0, 0, snapPos, snapDist, Snapped.VertexSnap, snapInfo));
        }
    }
}
