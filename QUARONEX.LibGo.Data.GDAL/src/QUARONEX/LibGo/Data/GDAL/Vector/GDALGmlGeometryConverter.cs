/*
 * Converts between GML text and DGeometry. GDAL/OGR parses or writes the GML, and
 * GDALGeometryConverter turns the native geometry into a DGeometry and back. Reading goes through
 * Ogr.GeometryCreateFromGML and then FromGDAL, using the GML polygon-organizing mode from
 * GDALInitializer. Writing goes through GetGDAL and then ExportToGML. Null or empty input gives
 * null in each direction.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

public class GDALGmlGeometryConverter : IGeometryConverter<string>
{

	public int Priority { get; }

	public GDALGmlGeometryConverter(int priority = 1000)
	{
		Priority = priority;
	}

	public bool IsPossibleSourceType(Type type)
	{
		return type == typeof(string);
	}

	public DGeometry FromSource(string gml, ISpatRef spatRef)
	{
		if (string.IsNullOrEmpty(gml))
		{
			return null;
		}

		// The native OGR geometry is disposed when the method ends, after FromGDAL has built the
		// managed result.
		using var wkbGeometry = Ogr.GeometryCreateFromGML(gml);

		return GDALGeometryConverter.FromGDAL(wkbGeometry, spatRef, GDALInitializer.OrganizePolygonModeGml);
	}

	public string ToSource(DGeometry geo, ISpatRef spatRef)
	{
		if (geo == null)
		{
			return null;
		}

		using var geometry = GDALGeometryConverter.GetGDAL(geo);

		return geometry.ExportToGML();
	}

	public DGeometry FromSource(string gml, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform)
	{
		if (string.IsNullOrEmpty(gml))
		{
			return null;
		}

		// Unlike the two-argument overload, this one returns null itself when OGR cannot parse the
		// GML, instead of passing null on to FromGDAL.
		var wkbGeometry = Ogr.GeometryCreateFromGML(gml);

		if (wkbGeometry == null)
		{
			return null;
		}

		try
		{
			var result = GDALGeometryConverter.FromGDAL(wkbGeometry, sourceSpatRef, targetSpatRef, GDALInitializer.OrganizePolygonModeGml, true, geometryType, true, true, transform);
			return result;
		}
		finally
		{
			wkbGeometry.Dispose();
		}
	}
}
