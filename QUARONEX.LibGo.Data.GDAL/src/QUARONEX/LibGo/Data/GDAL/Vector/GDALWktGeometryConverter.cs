/*
 * Converts between WKT text and DGeometry through OGR. Strings are parsed with
 * Ogr.GeometryCreateFromWkt and handed to GDALGeometryConverter.FromGDAL with polygon organizing
 * skipped. DGeometry is written back through GetGDAL and ExportToWkt. Null or empty input gives
 * null.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

public class GDALWktGeometryConverter : IGeometryConverter<string>
{

	public int Priority { get; }

	public GDALWktGeometryConverter(int priority = 1000)
	{
		Priority = priority;
	}

	public bool IsPossibleSourceType(Type type)
	{
		return typeof(string) == type;
	}

	public DGeometry FromSource(string wkt, ISpatRef spatRef)
	{
		if (string.IsNullOrEmpty(wkt))
		{
			return null;
		}
		var wkbGeometry = Ogr.GeometryCreateFromWkt(wkt);

		try
		{
			var result = GDALGeometryConverter.FromGDAL(wkbGeometry, spatRef, OrganizePolygonMode.Skip);
			return result;
		}
		finally
		{
			wkbGeometry?.Dispose();
		}
	}

	public string ToSource(DGeometry geo, ISpatRef spatRef)
	{
		if (geo == null)
		{
			return null;
		}

		using var geometry0 = GDALGeometryConverter.GetGDAL(geo);

		return geometry0.ExportToWkt();
	}

	/// <summary>
	/// This overload returns null itself when OGR cannot parse the text. Otherwise it passes the
	/// target reference, geometry type and transform on to FromGDAL, and it disposes the native
	/// geometry afterwards.
	/// </summary>
	public DGeometry FromSource(string wkt, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform)
	{
		if(string.IsNullOrEmpty(wkt))
		{
			return null;
		}

		var wkbGeometry = Ogr.GeometryCreateFromWkt(wkt);

		if(wkbGeometry == null)
		{
			return null;
		}

		try
		{
			var result = GDALGeometryConverter.FromGDAL(wkbGeometry, sourceSpatRef, targetSpatRef, OrganizePolygonMode.Skip, true, geometryType, true, true, transform);
			return result;
		}
		finally
		{
			wkbGeometry.Dispose();
		}
	}
}
