/*
 * Transforms each child with a 2D or 3D coordinate transform and wraps the results in a new
 * collection. A null transform returns the same instance. The target spatial reference is used
 * only when the transform asks for it, and Z-awareness is kept.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DGeometry? CreateTransformed(ICoordTransform? transform)
        => CreateTransformedGeometryCollection(transform);

    public DGeometryCollection? CreateTransformedGeometryCollection(ICoordTransform? transform)
    {
        if (transform == null) return this;
        var geos = new ImmutableArrayFixedSizeBuilder<DGeometry>(this.Geometries.Length);
        for (int i = 0; i < geos.Length; i++)
            geos[i] = Geometries[i].CreateTransformed(transform)!;
        var spatialRef = this.SpatRef;
        // Without SetSpatRef the collection keeps its old reference even though coordinates
        // changed.
        if (transform.SetSpatRef) spatialRef = transform.TargetSpatRef;
        // A new collection is built even when no child changed.
        return new DGeometryCollection(geos.MoveToImmutable(), spatialRef, this.IsZAware);
    }

    public override DGeometry? CreateTransformed3D(ICoordTransform3D? transform)
        => CreateTransformed3DGeometryCollection(transform);

    public DGeometryCollection? CreateTransformed3DGeometryCollection(ICoordTransform3D? transform)
    {
        if (transform == null) return this;
        var geos = new ImmutableArrayFixedSizeBuilder<DGeometry>(this.Geometries.Length);
        for (int i = 0; i < geos.Length; i++)
            geos[i] = Geometries[i].CreateTransformed3D(transform)!;
        var spatialRef = this.SpatRef;
        if (transform.SetSpatRef) spatialRef = transform.TargetSpatRef;
        return new DGeometryCollection(geos.MoveToImmutable(), spatialRef, this.IsZAware);
    }
}
