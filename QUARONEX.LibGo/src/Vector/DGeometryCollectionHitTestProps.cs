/*
 * Hit-tests each child in order and stops at the first child that reports a hit.
 */
namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override bool HitTest(DVector2 pos, double tolerance)
    {
        foreach (var geometry in Geometries)
            if (geometry.HitTest(pos, tolerance)) return true;
        return false;
    }

    public override bool HitTest(Extent hitExtent)
    {
        foreach (var geometry in Geometries)
            if (geometry.HitTest(hitExtent)) return true;
        return false;
    }
}
