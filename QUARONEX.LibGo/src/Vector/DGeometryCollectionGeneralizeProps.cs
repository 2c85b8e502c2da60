/*
 * Generalizes every child with the same tolerance and simplifier, dropping null results and
 * rebuilding only when some child changed by reference. When no child changed, the original
 * instance is returned.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DGeometry? CreateGeneralized(double tolerance, IGeometrySimplifier? simplifier)
    {
        bool changed = false;
        var newGeometries = new IntelligentArrayList<DGeometry>(this.Geometries.Length);
        foreach (var geometry in Geometries)
        {
            var newGeometry = geometry.CreateGeneralized(tolerance, simplifier);
            if (newGeometry != geometry) changed = true;
            if (newGeometry != null) newGeometries.Add(newGeometry);
        }
        // If all children generalized to null, Create gets an empty array and returns null.
        if (changed) return DGeometryCollection.Create(newGeometries.MoveOrCopyToImmutable(), this.SpatRef, this.IsZAware);
        return this;
    }
}
