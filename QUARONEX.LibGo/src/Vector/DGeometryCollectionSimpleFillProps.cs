/*
 * Reports a point inside when any child says so, checking children in order.
 */
namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override bool IsPointInsideSimple(DVector2 point)
    {
        foreach (var geometry in Geometries)
            if (geometry.IsPointInsideSimple(point)) return true;
        return false;
    }
}
