/*
 * Converts between ESRI shape binary records and DGeometry through OGR. The bytes are pinned and
 * parsed with Ogr.GeometryCreateFromShapeBin. GDALGeometryConverter.FromGDAL then builds the
 * result, using the shape-bin polygon-organizing mode from GDALInitializer. Writing goes the other
 * way through GetGDAL and ExportToShapeBin. Null input, or bytes OGR cannot parse, give null.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

public class GDALShapeGeometryConverter : IGeometryConverter<byte[]>
{

	public int Priority { get; }

	public GDALShapeGeometryConverter(int priority = 1000)
	{
		Priority = priority;
	}

	public bool IsPossibleSourceType(Type type)
	{
		return type == typeof(byte[]);
	}

	public unsafe DGeometry FromSource(byte[] binData, ISpatRef spatRef)
	{
		if(binData == null)
		{
			return null;
		}

		Geometry wkbGeometry;
		// The array is pinned only for the parse call, and the native geometry is disposed once
		// FromGDAL has finished with it.
		fixed(byte* pData = binData)
		{
			wkbGeometry = Ogr.GeometryCreateFromShapeBin(pData, binData.Length);
		}

		if (wkbGeometry == null)
		{
			return null;
		}

		try
		{
			var result = GDALGeometryConverter.FromGDAL(wkbGeometry, spatRef, GDALInitializer.OrganizePolygonModeShapeBin);
			return result;
		}
		finally
		{
			wkbGeometry.Dispose();
		}
	}

	public byte[] ToSource(DGeometry geo, ISpatRef spatRef)
	{
		if (geo != null)
		{
			// The geometry is replaced by the result of GetWindingOrderChecked before export, so
			// the ring order written is the one that call yields, not necessarily the caller's.
			geo = geo.GetWindingOrderChecked();

			byte[] binData;

			using (var geometry0 = GDALGeometryConverter.GetGDAL(geo))
			{
				binData = geometry0.ExportToShapeBin();
			}

			return binData;
		}
		else
		{
			return null;
		}
	}

	public unsafe DGeometry FromSource(byte[] binData, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform)
	{
		if (binData == null)
		{
			return null;
		}

		Geometry wkbGeometry;
		fixed (byte* pData = binData)
		{
			wkbGeometry = Ogr.GeometryCreateFromShapeBin(pData, binData.Length);
		}

		if (wkbGeometry == null)
		{
			return null;
		}

		try
		{
			var result = GDALGeometryConverter.FromGDAL(wkbGeometry, sourceSpatRef, targetSpatRef, GDALInitializer.OrganizePolygonModeShapeBin, true, geometryType, true, true, transform);
			return result;
		}
		finally
		{
			wkbGeometry.Dispose();
		}
	}
}
