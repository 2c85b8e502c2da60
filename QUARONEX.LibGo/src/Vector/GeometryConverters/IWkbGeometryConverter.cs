/*
 * Contract for writing a geometry as WKB bytes under a spatial reference.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public interface IWkbGeometryConverter
{
    byte[] ToSource(DGeometry geo, ISpatRef spatRef);
}
