using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace QUARONEX.LibGo.Vector;

public sealed partial class DGeometryCollection : DGeometry
{
    /// <summary>
    /// Children in insertion order, never default or empty; every constructor rejects or avoids an
    /// empty array.
    /// </summary>
    public readonly ImmutableArray<DGeometry> Geometries;
    /// <summary>
    /// Null until validity is first computed. Once set, holds either this instance (already valid)
    /// or the repaired collection, which may itself be null.
    /// </summary>
    private Cached<DGeometryCollection>? cachedValidGeometryCollection;
    private Cached<Extent>? cachedExtent;

    public Cached<Extent>? CachedExtent => cachedExtent;

    // Factory methods allow nulls as parameters and propagate them as return values.
    // This makes it easier to chain operations, especially extracting parts from geometry collections.
    // Any method in DGeometryCollection that returns DGeometryCollection or IEnumerable<DGeometry>
    // and receives nullable input geometry/geometries should use these factory methods to create its return type.
    // DGeometryCollection constructors always throw on empty input.

    public static DGeometryCollection? Create(ImmutableArray<DGeometry> geometries)
    {
        if (geometries.IsDefaultOrEmpty) return null;
        // The first child supplies the spatial reference and Z awareness; later children are not
        // consulted.
        return new DGeometryCollection(geometries, geometries[0].SpatRef, geometries[0].IsZAware);
    }

    public static DGeometryCollection? Create(ImmutableArray<DGeometry> geometries, ISpatRef? spatRef, bool zAware)
    {
        if (geometries.IsDefaultOrEmpty) return null;
        // Unlike the constructor, an empty or default array returns null here instead of throwing,
        // so callers can chain on filtered results.
        return new DGeometryCollection(geometries, spatRef, zAware);
    }

    // DGeometryCollection constructors take ownership of the provided ImmutableArray.
    #region constructor

    public DGeometryCollection(DGeometry geometry) : base(geometry.SpatRef, geometry.IsZAware)
    {
        // A single child always gives a non-empty array, so this constructor needs no emptiness
        // check.
        Geometries = ImmutableArray.Create(geometry);
    }

    public DGeometryCollection(ImmutableArray<DGeometry> geometries, ISpatRef? spatRef, bool zAware) : base(spatRef, zAware)
    {
        // A default array is rejected along with an empty one, so Geometries.Length and
        // Geometries[0] can be used without a guard elsewhere.
        if (geometries.IsDefaultOrEmpty) throw new Exception("Cannot create empty GeometryCollection.");
        this.Geometries = geometries;
    }

    #endregion
}
