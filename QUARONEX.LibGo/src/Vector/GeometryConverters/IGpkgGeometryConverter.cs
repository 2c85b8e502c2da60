/*
 * Contract for writing geometries as GeoPackage blobs, either in the machine's byte order or in a
 * chosen one.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public interface IGpkgGeometryConverter
{
    byte[] ToSource(DGeometry geo, ISpatRef spatRef);
    byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian);
}
