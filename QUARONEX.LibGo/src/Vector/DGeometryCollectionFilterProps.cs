/*
 * Applies a vertex filter to each child, sharing one problem list, and rebuilds the collection
 * only when some child result differs by reference. Children filtered down to null are dropped; an
 * empty result makes Create return null. Otherwise the original instance is returned.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector.Helpers;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DGeometry? CreateFiltered(IVertexFilter? filter, List<ProblemPosition>? problems)
        => CreateFilteredGeometryCollection(filter, problems);

    public DGeometryCollection? CreateFilteredGeometryCollection(IVertexFilter? filter, List<ProblemPosition>? problems)
    {
        bool changed = false;
        var newGeometries = new IntelligentArrayList<DGeometry>(this.Geometries.Length);
        foreach (var geometry in Geometries)
        {
            var newGeometry = geometry.CreateFiltered(filter, problems);
            // A null result also differs from the child, so removing a child marks the collection
            // as changed.
            if (newGeometry != geometry) changed = true;
            if (newGeometry != null) newGeometries.Add(newGeometry);
        }
        // Spatial reference and Z-awareness carry over from this collection, not from the filtered
        // children.
        if (changed) return DGeometryCollection.Create(newGeometries.MoveOrCopyToImmutable(), this.SpatRef, this.IsZAware);
        return this;
    }
}
