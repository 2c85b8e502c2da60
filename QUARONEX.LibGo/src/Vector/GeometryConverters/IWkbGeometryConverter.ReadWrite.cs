/*
 * WKB converter contract with span-based reads and writes that choose between plain and extended
 * style and a byte order.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.GeometryConverters
{
	public interface IWkbGeometryConverter : IGeometryConverter<byte[]>
	{
		DGeometry FromSource(ReadOnlySpan<byte> obj,
			ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform,
			out int srid);

		DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef spatRef);

		DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
			GeometryType? geometryType,
			ICoordTransform transform);

		byte[] ToSource(DGeometry geo, ISpatRef spatRef, WkbStyle wkbStyle, bool littleEndian);
	}

	/// <summary>
	/// Base geometry type codes 1 to 7; in EWKB the EWkbModifier high bits are combined with these.
	/// </summary>
	public enum WkbIdentifier : uint
	{
		Point = 1,
		LineString = 2,
		Polygon = 3,
		MultiPoint = 4,
		MultiLineString = 5,
		MultiPolygon = 6,
		GeometryCollection = 7
	}

	/// <summary>
	/// Chooses plain WKB or EWKB output in ToSource.
	/// </summary>
	public enum WkbStyle : byte
	{
		Normal, EWkb
	}
}
