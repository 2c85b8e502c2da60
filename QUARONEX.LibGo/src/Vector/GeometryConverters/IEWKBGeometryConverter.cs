/*
 * Byte-array geometry converter that also reads from spans, optionally transforming points, and
 * writes with a chosen byte order.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public interface IEWkbGeometryConverter : IGeometryConverter<byte[]>
{
	DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef spatRef);

	DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef,
		ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform);

	/// <summary>
	/// Like the transforming overload, but also returns the SRID read from the input.
	/// </summary>
	DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef,
		ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform, out int srid);

	byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian);
}
