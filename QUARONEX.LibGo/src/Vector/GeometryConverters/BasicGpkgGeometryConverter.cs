/*
 * Reads and writes GeoPackage geometry blobs. Each blob is a short header followed by a WKB body.
 * The header holds two magic bytes, a version byte, a flags byte, a four-byte srs id and an
 * optional envelope. Every byte[] and span overload funnels into the span overload with an out
 * srid. That overload pins the span, steps past the header and envelope, and hands the same
 * ReadBuffer to BasicWkbGeometryConverter.FromReadBuffer, so the WKB parse starts right where the
 * header ends. Writing reverses this with an eight-byte header and no envelope.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public class BasicGpkgGeometryConverter : IGpkgGeometryConverter, IGeometryConverter<byte[]>
{
    public BasicGpkgGeometryConverter(int priority = 500)
    {
        Priority = priority;
    }

    public bool IsPossibleSourceType(Type type)
    {
        return type == typeof(byte[]);
    }

    /// <summary>
    /// A null array becomes an empty span through AsSpan, so it yields null just like an empty
    /// blob.
    /// </summary>
    public DGeometry FromSource(byte[] obj, ISpatRef spatRef)
    {
        return FromSource(obj.AsSpan(), spatRef);
    }

    public DGeometry FromSource(byte[] obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
        GeometryType? geometryType, ICoordTransform transform)
    {
        return FromSource(obj.AsSpan(), sourceSpatRef, targetSpatRef, geometryType, transform);
    }

    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef spatRef)
    {
        // The same reference is used as both source and target, and no type change or transform is
        // requested.
        return FromSource(obj, spatRef, spatRef, null, null, out _);
    }

    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
        GeometryType? geometryType, ICoordTransform transform)
    {
        return FromSource(obj, sourceSpatRef, targetSpatRef, geometryType, transform, out _);
    }

    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
        GeometryType? geometryType, ICoordTransform transform, out int srid)
    {
        if (obj.Length == 0)
        {
            srid = 0;
            return null;
        }

        unsafe
        {
            // Pinning keeps the span's memory in place while ReadBuffer reads through a raw
            // pointer, so the buffer is only valid inside this block.
            fixed (byte* ptr = &MemoryMarshal.GetReference(obj))
            {
                var readBuffer = new ReadBuffer(ptr, obj.Length);
                readBuffer.ReadByte(); // G
                readBuffer.ReadByte(); // P
                readBuffer.ReadByte(); // version
                var flags = (GeoPackageGeometryFlag)readBuffer.ReadByte(); // flag
                // The header's flag sets the byte order for the srs id and the envelope; the WKB
                // body then sets its own order from its first byte.
                readBuffer.IsLittleEndian = (flags & GeoPackageGeometryFlag.LittleEndian) ==
                                            GeoPackageGeometryFlag.LittleEndian;
                // The header srs id is reported as srid.
                var headerSrid = readBuffer.ReadInt32();
                int envInDimensions;
                // The envelope is read only to skip past it, and its length in doubles comes from
                // the flags. An XY envelope is 4 doubles, so the WKB body begins at byte 8 + 32 =
                // 40.
                if ((flags & GeoPackageGeometryFlag.EnvelopeXYZM) == GeoPackageGeometryFlag.EnvelopeXYZM)
                    envInDimensions = 8;
                else if ((flags & GeoPackageGeometryFlag.EnvelopeXYM) == GeoPackageGeometryFlag.EnvelopeXYM)
                    envInDimensions = 6;
                else if ((flags & GeoPackageGeometryFlag.EnvelopeXYZ) == GeoPackageGeometryFlag.EnvelopeXYZ)
                    envInDimensions = 6;
                else if ((flags & GeoPackageGeometryFlag.EnvelopeXY) == GeoPackageGeometryFlag.EnvelopeXY)
                    envInDimensions = 4;
                else
                    envInDimensions = 0;

                if (envInDimensions > 0)
                {
                    var envBuffer = stackalloc double[envInDimensions];
                    for (var i = 0; i < envInDimensions; i++) envBuffer[i] = readBuffer.ReadDouble();
                }

                // Any srid stored inside the WKB is discarded; callers get the header srs id
                // instead.
                var geometry = BasicWkbGeometryConverter.FromReadBuffer(readBuffer, sourceSpatRef, targetSpatRef, geometryType,
                    transform, out _);
                srid = headerSrid;
                return geometry;
            }
        }
    }

    public byte[] ToSource(DGeometry geo, ISpatRef spatRef)
    {
        if (geo is null) return null;
        // Uses the machine's byte order.
        return ToSource(geo, spatRef, BitConverter.IsLittleEndian);
    }

    public unsafe byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian)
    {
        if (geo is null) return null;

        int epsgOfSpatRef = 0;
        // Without a spatial reference the header srs id is written as 0.
        if (spatRef is not null) epsgOfSpatRef = spatRef.GetEPSG();

        // The eight extra bytes hold the header: two magic bytes, the version, the flags and the
        // four-byte srs id.
        byte[] buffer = new byte[geo.GetWkbSize(WkbStyle.Normal, epsgOfSpatRef) + 8];
        fixed (byte* ptr = buffer)
        {
            var writeBuffer = new WriteBuffer(ptr, buffer.Length) { IsLittleEndian = littleEndian };
            writeBuffer.WriteByte((byte)'G');
            writeBuffer.WriteByte((byte)'P');
            writeBuffer.WriteByte(0);
            // The flags byte carries only the byte order, 1 for little-endian and 0 otherwise. No
            // envelope is written, so the WKB follows the srs id directly.
            writeBuffer.WriteByte(writeBuffer.IsLittleEndian ? (byte)1 : (byte)0);
            writeBuffer.WriteInt32(epsgOfSpatRef);
            geo.WriteWkbBytes(writeBuffer, WkbStyle.Normal, epsgOfSpatRef);
        }

        return buffer;
    }

    /// <summary>
    /// Fixed at construction; it is 500 unless the caller passes another value.
    /// </summary>
    public int Priority { get; }
}
