/*
 * Densifies each child with the same maximum distance and rebuilds the collection only if some
 * child changed. Children that densify to null are dropped; if all are dropped, Create returns
 * null.
 */
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DGeometry? CreateDensified(double maxDist)
    {
        bool changed = false;
        var newGeometries = new IntelligentArrayList<DGeometry>(this.Geometries.Length);
        foreach (var geometry in Geometries)
        {
            var newGeometry = geometry.CreateDensified(maxDist);
            // Reference comparison; a null result also counts as a change, so dropping a child
            // forces a rebuild.
            if (newGeometry != geometry) changed = true;
            if (newGeometry != null) newGeometries.Add(newGeometry);
        }
        if (changed) return DGeometryCollection.Create(newGeometries.MoveOrCopyToImmutable(), this.SpatRef, this.IsZAware);
        return this;
    }
}
