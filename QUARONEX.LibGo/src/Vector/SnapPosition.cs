/*
 * An immutable record of one snap candidate: the geometry hit, the segment number and the factor
 * along it, the snapped position, its distance, the kind of snap, the info used for the label, and
 * whether tracing is allowed. The constructor stores the values as passed, with no checks.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public class SnapPosition
    {
        public readonly DGeometry Geometry;
        public readonly bool AllowTracing;
        public readonly int SegmentId;
        public readonly double SegmentFactor;
        public readonly DVector2 Position;
        public readonly double Distance;
        public readonly Snapped Snapped;
        public readonly ISnapInfo SnapInfo;

        public SnapPosition(DGeometry geometry, bool allowTracing, int segmentId, double segmentFactor, DVector2 position,
            double distance, Snapped snapped, ISnapInfo snapInfo)
        {
            this.Geometry = geometry;
            this.AllowTracing = allowTracing;
            this.SegmentId = segmentId;
            this.SegmentFactor = segmentFactor;
            this.Position = position;
            this.Distance = distance;
            this.Snapped = snapped;
            this.SnapInfo = snapInfo;
        }
    }
}
