/*
 * Typed wrappers for raw GEOS pointers, and enums whose numbering mirrors GEOS geometry types and
 * buffer styles.
 */
using System;
using OSGeo.OGR;
using OSGeo.OSR;

namespace OSGeo.GDAL
{
#pragma warning disable IDE0079, CA1401

	public readonly struct GeosContextHandle(nint ptr)
	{
#pragma warning disable CA1051
		public readonly nint Ptr = ptr;
#pragma warning restore CA1051
	}

	public readonly struct GeosGeometryHandle(nint ptr)
	{
		public readonly nint Ptr = ptr;
	}

	public readonly struct GeosCoordSequenceHandle(nint ptr)
	{
		public readonly nint Ptr = ptr;
	}

	/// <summary>
	/// Implicit numbering starts GEOS_POINT at 0, so reordering members shifts every value passed
	/// to native code.
	/// </summary>
	public enum GeosGeomTypes
	{
		GEOS_POINT,
		GEOS_LINESTRING,
		GEOS_LINEARRING,
		GEOS_POLYGON,

		GEOS_MULTIPOINT,
		GEOS_MULTILINESTRING,
		GEOS_MULTIPOLYGON,
		GEOS_GEOMETRYCOLLECTION,

		// Non-standard geometry types
		GEOS_CIRCULARSTRING,
		GEOS_COMPOUNDCURVE,
		GEOS_CURVEPOLYGON,
		GEOS_MULTICURVE,
		GEOS_MULTISURFACE,
	}

	/// <summary>
	/// Explicit values start at 1, so default(GeosBufferCapStyle) is 0 and matches no member.
	/// </summary>
	public enum GeosBufferCapStyle
	{
		GEOSBUF_CAP_ROUND = 1,
		GEOSBUF_CAP_FLAT = 2,
		GEOSBUF_CAP_SQUARE = 3,
	};

	public enum GeosBufferJoinStyle
	{
		GEOSBUF_JOIN_ROUND = 1,
		GEOSBUF_JOIN_MITRE = 2,
		GEOSBUF_JOIN_BEVEL = 3
	};

#pragma warning restore IDE0079, CA1401
}
