/*
 * Bridges DGeometry and GEOS geometries by way of WKB in both directions. GetGeos writes the
 * DGeometry with its own WKB writer into a pooled buffer and reads it back with a GeosWKBReader,
 * optionally repairing invalid input. FromGeos asks GEOS for WKB and parses it with
 * BasicWkbGeometryConverter. Native writers and buffers are released in finally blocks.
 */
using OSGeo.GDAL;
using QUARONEX.LibGo.Data.GDAL.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

public static class GeosGeometryConverter
{

	public static GeosGeometry GetGeos(this DGeometry geom, GeoOpCheckModeBase geoOpCheckModeBase)
	{

		if (geom == null)
		{
			// A null geometry becomes an empty GEOS polygon, so callers get a geometry object
			// instead of null.
			return GeosGeometry.CreateEmptyPolygon();
		}

		var wkbStyle = WkbStyle.Normal;
		var srid = 0;

		var wkbsize = geom.GetWkbSize(wkbStyle, srid);

		// The rented array may be longer than requested, so only the first wkbsize bytes are
		// written and read. The array goes back to the pool in the finally block.
		var area = System.Buffers.ArrayPool<byte>.Shared.Rent(wkbsize);

		try
		{
			var span = area.AsSpan(0, wkbsize);

			unsafe
			{
				fixed (byte* ptr = span)
				{
					var IntPtr = new QUARONEX.LibGo.Helpers.WriteBuffer(ptr, wkbsize);
					geom.WriteWkbBytes(IntPtr, wkbStyle, srid);
				}
			}

			using var reader = GeosWKBReader.Create();
			var _geos = reader.Read(span);

			// Repair the geometry if validity checking after transformation is requested.
			if (geoOpCheckModeBase.HasFlag(GeoOpCheckModeBase.InputValidate) && !_geos.IsValid())
			{
				// With InputValidate set, an invalid geometry is replaced by the result of
				// MakeValid and the original is disposed. Otherwise the geometry read is returned
				// unchanged.
				var newgeom = _geos.MakeValid();
				_geos.Dispose();
				return newgeom;
			}
	
			return _geos;
		}
		finally
		{
			System.Buffers.ArrayPool<byte>.Shared.Return(area);
		}
	}

	public static GeosGeometry GetGeos(this DGeometry geom)
	{
		return geom.GetGeos(GeoOpCheckModeBase.Nothing);
	}

	/// <summary>
	/// Reads the GEOS geometry back through WKB. A null input gives null. Repairing the output is
	/// left to the callers (GeosGeometryOperator.validateOutput, GeosPreparedGeometryImpl), which
	/// pass their check mode on.
	/// </summary>
	public static DGeometry FromGeos(this GeosGeometry geos, GeoOpCheckModeBase geoOpCheckModeBase, ISpatRef spatRef)
	{
		if (geos == null)
		{
			return null;
		}

		var context = GeosContext.Get();
		var writer = GeosNativeMethods.GEOSWKBWriter_create_r(context.Handle);
		context.checkNotNull(writer.Ptr);
		try
		{
			var wkb = GeosNativeMethods.GEOSWKBWriter_write_r(context.Handle, writer, geos.Handle, out var size);
			context.checkNotNull(wkb);
			try
			{
				unsafe
				{
					return BasicWkbGeometryConverter.FromReadBuffer(new QUARONEX.LibGo.Helpers.ReadBuffer((byte*)wkb, (int)size), spatRef, out _);
				}
			}
			finally
			{
				// The GEOS-allocated WKB is freed with GEOSFree_r after parsing, and the writer is
				// destroyed after that in the outer finally.
				GeosNativeMethods.GEOSFree_r(context.Handle, wkb);
			}
		}
		finally
		{
			GeosNativeMethods.GEOSWKBWriter_destroy_r(context.Handle, writer);
		}
	}
}
