/*
 * Repairs each child through GetFixed, collecting problems into the shared list. The original
 * collection is returned when every child came back as the same instance. Otherwise a new
 * collection is built from the non-null results, which may be null if none remain.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DGeometry? GetFixed(List<ProblemPosition>? problems)
        => GetFixedGeometryCollection(problems);

    public DGeometryCollection? GetFixedGeometryCollection(List<ProblemPosition>? problems)
    {
        bool geomsAllSame = true;
        var newGeometries = new List<DGeometry>(Geometries.Length);
        foreach (var geometry in Geometries)
        {
            var fixedGeometry = geometry.GetFixed(problems);
            // Once a child differs, the flag stays false for the rest of the loop.
            geomsAllSame &= fixedGeometry == geometry;
            if (fixedGeometry != null)
                newGeometries.Add(fixedGeometry);
        }
        if (geomsAllSame) return this;
        return DGeometryCollection.Create(newGeometries.ToImmutableArray(), this.SpatRef, this.IsZAware);
    }
}
