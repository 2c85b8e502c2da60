/*
 * Rebuilds the collection for a new spatial reference and Z-awareness by asking each child for its
 * adjusted version. When every child comes back as the same instance and the settings already
 * match, the original object is returned unchanged.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DGeometry? CreateAdjusted(ISpatRef? spatRef, bool zAware)
        => CreateAdjustedGeometryCollection(spatRef, zAware);

    public DGeometryCollection? CreateAdjustedGeometryCollection(ISpatRef? spatRef, bool zAware)
    {
        // Starts true only when both settings already match, so any differing setting forces a new
        // collection.
        bool same = spatRef == this.SpatRef && zAware == this.IsZAware;
        var geos = new ImmutableArrayFixedSizeBuilder<DGeometry>(this.Geometries.Length);
        for (int i = 0; i < geos.Length; i++)
        {
            geos[i] = Geometries[i].CreateAdjusted(spatRef, zAware);
            // Reference comparison, so a child that returns itself keeps the result equal to this.
            same &= geos[i] == Geometries[i];
        }
        if (same) return this;
        return new DGeometryCollection(geos.MoveToImmutable(), spatRef, zAware);
    }
}
