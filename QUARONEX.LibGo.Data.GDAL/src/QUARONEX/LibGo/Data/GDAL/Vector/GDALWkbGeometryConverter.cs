/*
 * Converts between WKB or PostGIS-style EWKB byte arrays and DGeometry through OGR. When reading,
 * an EWKB SRID flag makes the code pull out the SRID and rebuild plain WKB in an unmanaged copy;
 * otherwise OGR parses the bytes directly. FromGDAL then builds the DGeometry with polygon
 * organizing skipped. When writing, a positive SRID in EWKB style is spliced in after the type.
 * The simpler overloads funnel into the span overload that returns the SRID.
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

public class GDALWkbGeometryConverter : IWkbGeometryConverter
{
	public int Priority { get; }

	public GDALWkbGeometryConverter(int priority = 1000)
	{
		Priority = priority;
	}

	public bool IsPossibleSourceType(Type type)
	{
		return type == typeof(byte[]);
	}

	public DGeometry FromSource(byte[]? obj, ISpatRef spatRef) => FromSource(new ReadOnlySpan<byte>(obj), spatRef);

	public DGeometry FromSource(ReadOnlySpan<byte> wkb, ISpatRef spatRef) => FromSource(wkb, spatRef, spatRef, null, null, out _);

	public DGeometry FromSource(byte[]? binData, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform) => FromSource(new ReadOnlySpan<byte>(binData), sourceSpatRef, targetSpatRef, geometryType, transform);

	public DGeometry FromSource(ReadOnlySpan<byte> binData, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform) => FromSource(binData, sourceSpatRef, targetSpatRef, geometryType, transform, out _);

	public unsafe DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform, out int srid)
	{
		if(obj.Length == 0)
		{
			srid = 0;
			return null;
		}

		var length = obj.Length;

		// Five bytes are the least that can hold the order marker and the 4-byte type.
		if (length < 5)
		{
			srid = 0;
			return null;
		}

		fixed (byte* pData = &obj.GetPinnableReference())
		{
			// Byte 0 is the byte-order marker: 0 means big-endian and 1 means little-endian.
			var isLittleEndian = *pData != 0;

			// If we received TWKB
			if (*pData > 1)
			{
				srid = 0;
				return null;
			}

			// check for EWKB
			if (length > 9)
			{
				// This branch runs only for input longer than 9 bytes, so the SRID at bytes 5–8
				// exists. The SRID flag 0x20 sits in the type's most significant byte, which is
				// byte 1 for big-endian input and byte 4 for little-endian input.
				if (
					(!isLittleEndian && (pData[1] & 32) != 0)
					| (isLittleEndian && (pData[4] & 32) != 0)
				)
				{
					int iSrid;
					var pSrid = (byte*)&iSrid;

					ByteCopyHelper.Copy4(pData + 5, pSrid, isLittleEndian == BitConverter.IsLittleEndian);

					srid = iSrid;

					var ptrEWkb = Marshal.AllocHGlobal(length);

					try
					{
						var pEwkb = (byte*)ptrEWkb.ToPointer();

						UnsafeDataCopier.CopyBytes(pEwkb, pData, length);

						// Moving the order byte and the type 4 bytes forward overwrites the SRID,
						// and the loop runs downward because source and target overlap. For
						// example, little-endian 01 | 01 00 00 20 | SRID | coords becomes 01 | 01
						// 00 00 20 | coords, starting at index 4.
						for (var i = 4; i >= 0; i--)
						{
							pEwkb[i + 4] = pEwkb[i];
						}

						// With the order byte now at index 4, the type's high byte is at index 5
						// for big-endian and index 8 for little-endian. Clearing the flag there
						// leaves a plain WKB type for OGR.
						if (pEwkb[4] == 0)
						{
							pEwkb[5] &= unchecked((byte) ~0x20);
						}
						else
						{
							pEwkb[8] &= unchecked((byte) ~0x20);
						}

						var wkbGeometry = Ogr.GeometryCreateFromWkb(pEwkb + 4, length - 4);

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
					finally
					{
						Marshal.FreeHGlobal(ptrEWkb);
					}
					
				}
			}

			srid = 0;
			var wkbGeometryWKB = Ogr.GeometryCreateFromWkb(pData, length);

			if (wkbGeometryWKB == null)
			{
				return null;
			}

			try
			{
				var result = GDALGeometryConverter.FromGDAL(wkbGeometryWKB, sourceSpatRef, targetSpatRef, OrganizePolygonMode.Skip, true, geometryType, true, true, transform);
				return result;
			}
			finally
			{
				wkbGeometryWKB.Dispose();
			}
		}
	}

	public byte[]? ToSource(DGeometry geo, ISpatRef spatRef) => ToSource(geo, spatRef, WkbStyle.Normal, BitConverter.IsLittleEndian);

	public unsafe byte[] ToSource(DGeometry geo, ISpatRef spatRef, WkbStyle wkbStyle, bool littleEndian)
	{
		if (geo == null)
		{
			return null;
		}

		var srid = 0;

		if (spatRef != null)
		{
			srid = spatRef.GetEPSG();
		}

		var geom = GDALGeometryConverter.GetGDAL(geo);

		var bufflen = geom.WkbSize();

		// Four extra bytes are reserved only for EWKB with a positive SRID. The export then starts
		// at byte 4, so the header can later be shifted back to the front.
		var srid_added_size = (srid > 0 && wkbStyle == WkbStyle.EWkb) ? 4 : 0;

		var toReturn = new byte[bufflen + srid_added_size];

		fixed (byte* buffer = toReturn)
		{
			if (wkbStyle == WkbStyle.Normal)
			{
				geom.ExportToIsoWkb(littleEndian ? OGRwkbByteOrder.wkbNDR : OGRwkbByteOrder.wkbXDR, buffer+srid_added_size);
			} else if (wkbStyle == WkbStyle.EWkb)
				{
				geom.ExportToWkb(littleEndian ? OGRwkbByteOrder.wkbNDR : OGRwkbByteOrder.wkbXDR, buffer+ srid_added_size);
			}
		}

		geom.Dispose();

		if (srid_added_size > 0)
		{
			// The order byte and the type move back to bytes 0–4, which frees bytes 5–8 for the
			// SRID.
			toReturn[0] = toReturn[4];
			toReturn[1] = toReturn[5];
			toReturn[2] = toReturn[6];
			toReturn[3] = toReturn[7];
			toReturn[4] = toReturn[8];

			var ptrsrid = (byte*)&srid;

			// The SRID flag is set in the type's high byte. The int's in-memory bytes are then
			// written in order for little-endian output and reversed for big-endian output.
			if (littleEndian)
			{
				toReturn[4] |= 0x20;
				toReturn[5] = ptrsrid[0];
				toReturn[6] = ptrsrid[1];
				toReturn[7] = ptrsrid[2];
				toReturn[8] = ptrsrid[3];
			}
			else
			{
				toReturn[1] |= 0x20;
				toReturn[5] = ptrsrid[3];
				toReturn[6] = ptrsrid[2];
				toReturn[7] = ptrsrid[1];
				toReturn[8] = ptrsrid[0];
			}
		}

		return toReturn;
	}
}
