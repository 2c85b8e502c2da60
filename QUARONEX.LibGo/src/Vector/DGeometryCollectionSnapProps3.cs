/*
 * Returns null for any segment ids and factors.
 */
namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DLine? TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
    {
        return null;
    }
}
