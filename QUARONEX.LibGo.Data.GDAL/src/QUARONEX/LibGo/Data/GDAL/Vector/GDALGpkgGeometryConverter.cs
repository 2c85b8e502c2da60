/*
 * Reads and writes GeoPackage geometry blobs, which hold an 8-byte header (magic, version, flags
 * byte, 4-byte SRID), an optional envelope, then WKB. Reading takes the byte order and envelope
 * size from the flags byte, extracts the SRID and skips to the WKB. OGR then parses the WKB, and
 * FromGDAL builds the DGeometry with polygon organizing skipped. Writing exports ISO WKB behind an
 * 8-byte gap and then fills in the header. The byte[] and shorter span overloads all funnel into
 * the span overload that returns the SRID.
 */
using System.Runtime.InteropServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

public class GDALGpkgGeometryConverter : IGpkgGeometryConverter
{
	public int Priority { get; }

	public GDALGpkgGeometryConverter(int priority = 1000)
	{
		Priority = priority;
	}

	public bool IsPossibleSourceType(Type type)
	{
		return type == typeof(byte[]);
	}

	public DGeometry FromSource(byte[]? obj, ISpatRef spatRef) => FromSource(new ReadOnlySpan<byte>(obj), spatRef);

	public DGeometry FromSource(byte[]? obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform) => FromSource(new ReadOnlySpan<byte>(obj), sourceSpatRef, targetSpatRef, geometryType, transform);

	public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef spatRef) => FromSource(obj, spatRef, spatRef, null, null, out _);

	public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform) => FromSource(obj, sourceSpatRef, targetSpatRef, geometryType, transform, out _);

	public unsafe DGeometry FromSource(ReadOnlySpan<byte> binData, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform, out int srid)
	{
		var length = binData.Length;

		// Blobs shorter than 8 bytes cannot hold the header, so they give null and SRID 0.
		if (length < 8)
		{
			srid = 0;
			return null;
		}

		fixed (byte* pData = &binData.GetPinnableReference())
		{
			var flags = (GeoPackageGeometryFlag)binData[3];

			var isLittleEndian = (flags & GeoPackageGeometryFlag.LittleEndian) == GeoPackageGeometryFlag.LittleEndian;

			int iSrid;
			var pSrid = (byte*)&iSrid;
			// The last argument is true when the blob's byte order matches the machine's, and it
			// controls how the SRID at bytes 4–7 is copied into the int.
			ByteCopyHelper.Copy4(pData + 4, pSrid, isLittleEndian == BitConverter.IsLittleEndian);

			srid = iSrid;

			var offset = 0;
			// The envelope flags are tested in this order, and the first whose bits are all set
			// decides how many envelope bytes (64, 48 or 32) sit between the header and the WKB.
			// With none set, the WKB starts right at byte 8.
			if ((flags & GeoPackageGeometryFlag.EnvelopeXyz) == GeoPackageGeometryFlag.EnvelopeXyz)
			{
				offset = 64;
			}
			else if ((flags & GeoPackageGeometryFlag.EnvelopeYZ) == GeoPackageGeometryFlag.EnvelopeYZ)
			{
				offset = 48;
			}
			else if ((flags & GeoPackageGeometryFlag.EnvelopeZ) == GeoPackageGeometryFlag.EnvelopeZ)
			{
				offset = 48;
			}
			else if ((flags & GeoPackageGeometryFlag.EnvelopeXy) == GeoPackageGeometryFlag.EnvelopeXy)
			{
				offset = 32;
			}

			var binDataOffset = 8 + offset;

			// A blob that ends at or before the WKB start has no geometry and gives null, although
			// srid is already set. For example, 40 bytes with a 32-byte envelope gives a start of
			// 40, so null.
			if (length <= binDataOffset)
			{
				return null;
			}

			var wkbGeometry = Ogr.GeometryCreateFromWkb(pData + binDataOffset, length - binDataOffset);

			if (wkbGeometry == null)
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

	public byte[]? ToSource(DGeometry geo, ISpatRef spatRef) => ToSource(geo, spatRef, BitConverter.IsLittleEndian);

	public unsafe byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian)
	{
		if (geo == null)
		{
			return null;
		}

		var srid = spatRef?.GetEPSG() ?? 0;

		var geom = GDALGeometryConverter.GetGDAL(geo);

		var bufflen = geom.WkbSize() + 8;

		var toReturn = new byte[bufflen];

		fixed (byte* buffer = toReturn)
		{
			// The WKB is written from byte 8 onward, leaving room for the header filled in below.
			geom.ExportToIsoWkb(OGRwkbByteOrder.wkbNDR, buffer + 8);

			geom.Dispose();
			*buffer = 0x47;
			// Bytes 2 and 3 hold the version and the flags byte, and the flags byte records only
			// the byte-order choice, with no envelope.
			buffer[1] = 0x50;
			buffer[2] = 0x00;
			buffer[3] = (byte)(littleEndian ? 1 : 0);

			byte* ptr = (byte*)&srid;
			// The SRID goes into bytes 4–7 in the order chosen by littleEndian, and it is 0 when
			// spatRef is null.
			ByteCopyHelper.Copy4(ptr, buffer + 4, (littleEndian == BitConverter.IsLittleEndian));
		}

		return toReturn;
	}
}
