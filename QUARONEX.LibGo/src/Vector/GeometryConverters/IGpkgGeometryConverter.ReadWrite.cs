/*
 * Converter contract for GeoPackage-named blobs: span reads, an optional transform, SRID output,
 * and a byte-order choice on write.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public interface IGpkgGeometryConverter : IGeometryConverter<byte[]>
{
	DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef spatRef);

	DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
		GeometryType? geometryType, ICoordTransform transform);

	/// <summary>
	/// Adds the SRID found in the blob as an out value.
	/// </summary>
	DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
		GeometryType? geometryType, ICoordTransform transform, out int srid);

	byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian);
}
