/*
 * Decodes WKB into DGeometry objects and encodes it back. Decoding handles the ISO 1000/2000/3000
 * dimension offsets and the high-bit Z, M and SRID flags. Every public overload reaches the static
 * FromReadBuffer, which reads one byte-order byte and one type word, then dispatches on the base
 * type. Multi-geometries and collections recurse into it once per child, so each child is read
 * with its own byte order and type header. The wider FromReadBuffer overload then applies an
 * optional type change, an optional transform and an adjustment to the target reference, in that
 * order. Empty input yields null.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public partial class BasicWkbGeometryConverter : IWkbGeometryConverter, IGeometryConverter<byte[]>
{
    public BasicWkbGeometryConverter(int priority = 500)
    {
        Priority = priority;
    }

    /// <summary>
    /// Only the exact byte[] type is accepted.
    /// </summary>
    public bool IsPossibleSourceType(Type type)
    {
        return type == typeof(byte[]);
    }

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
        if (obj.Length == 0) return null;

        unsafe
        {
            // The ReadBuffer holds a raw pointer into the pinned span, so it is only valid inside
            // this fixed block.
            fixed (byte* pointer = &MemoryMarshal.GetReference(obj))
            {
                var readBuffer = new ReadBuffer(pointer, obj.Length);
                return FromReadBuffer(readBuffer, spatRef, out _);
            }
        }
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
            fixed (byte* pointer = &MemoryMarshal.GetReference(obj))
            {
                var readBuffer = new ReadBuffer(pointer, obj.Length);
                return FromReadBuffer(readBuffer, sourceSpatRef, targetSpatRef, geometryType, transform, out srid);
            }
        }
    }

    /// <summary>
    /// The order of steps matters: the type change sees untransformed coordinates, and the target
    /// check compares the transformed geometry's reference. ReferenceEquals means that an equal but
    /// distinct reference instance still triggers CreateAdjusted.
    /// </summary>
    public static DGeometry FromReadBuffer(ReadBuffer readBuffer, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
        GeometryType? geometryType, ICoordTransform transform, out int srid)
    {
        var geometry = FromReadBuffer(readBuffer, sourceSpatRef, out srid);
        if (geometryType.HasValue) geometry = DGeometry.ToGeometryType(geometryType.Value, geometry, true, true);

        if (transform is not null) geometry = geometry?.CreateTransformed(transform);

        // A null geometry skips both the transform and the adjustment.
        if (geometry is not null && !ReferenceEquals(targetSpatRef, geometry.SpatRef))
            geometry = geometry.CreateAdjusted(targetSpatRef, geometry.IsZAware);

        return geometry;
    }

    public static DGeometry FromReadBuffer(ReadBuffer readBuffer, ISpatRef spatRef, out int srid)
    {
        // Any nonzero byte selects little-endian. Each nested geometry sets the order again from
        // its own first byte.
        var isLittleEndian = readBuffer.ReadByte() != 0;
        readBuffer.IsLittleEndian = isLittleEndian;
        uint wkbType = readBuffer.ReadUInt32();
        // The top three bits are EWKB-style flags for Z, M and an embedded SRID. For example,
        // 0xA0000001 is a point with Z and an SRID.
        bool hasSRID = (wkbType & WkbGeomType3DMask_SRID) > 0;
        bool hasZ = (wkbType & WkbGeomType3DMask_Z) > 0;
        bool hasM = (wkbType & WkbGeomType3DMask_M) > 0;
        // After masking, ISO codes remain: 1000 adds Z, 2000 adds M and 3000 adds both. So 3003
        // becomes a polygon with Z and M, and codes of 4000 and above are rejected.
        wkbType &= WkbGeomTypeMask;
        if (wkbType >= 4000) throw new NotSupportedException($"WkbType {wkbType} not supported.");
        if (wkbType >= 3000)
        {
            hasZ = true;
            hasM = true;
            wkbType -= 3000;
        }
        else if (wkbType >= 2000)
        {
            hasM = true;
            wkbType -= 2000;
        }
        else if (wkbType >= 1000)
        {
            hasZ = true;
            wkbType -= 1000;
        }

        srid = 0;

        // When flagged, the SRID sits right after the type word and before any coordinates.
        if (hasSRID) srid = readBuffer.ReadInt32();

        switch (wkbType)
        {
            case WkbGeomTypePoint:
            {
                var point = new DVector3
                {
                    X = readBuffer.ReadDouble(),
                    Y = readBuffer.ReadDouble(),
                    Z = hasZ ? readBuffer.ReadDouble() : 0.0
                };
                // M is read only to keep the read position right; its value is dropped.
                if (hasM) readBuffer.ReadDouble();

                // NaN or double.MinValue in X or Y is treated as an empty point and returned as
                // null.
                if (point.X == double.MinValue || point.Y == double.MinValue || double.IsNaN(point.X) ||
                    double.IsNaN(point.Y))
                    return null;

                return new DPoint(point, spatRef, hasZ);
            }
            case WkbGeomTypeLineString:
            {
                // Line strings are kept as read; only rings get a closing point added.
                readPoints(readBuffer, hasZ, hasM, false, out var points, out var heights);
                return DLine.Create(points, heights, spatRef);
            }
            case WkbGeomTypePolygon:
            {
                var numRings = readBuffer.ReadInt32();
                // A polygon with no rings, or whose exterior ring cannot be built, yields null;
                // later rings are then read and discarded.
                if (numRings > 0)
                {
                    readPoints(readBuffer, hasZ, hasM, true, out var points, out var heights);
                    var exRing = DRing.Create(points, heights, spatRef);
                    if (exRing is not null)
                    {
                        ImmutableArray<DRing> inRings;
                        if (numRings > 1)
                        {
                            var inRings_ = ImmutableArray.CreateBuilder<DRing>();
                            for (int i = 1; i < numRings; i++)
                            {
                                readPoints(readBuffer, hasZ, hasM, true, out points, out heights);
                                var inRing = DRing.Create(points, heights, spatRef);
                                // Interior rings that fail to build are dropped instead of failing
                                // the whole polygon.
                                if (inRing is not null) inRings_.Add(inRing);
                            }

                            inRings = inRings_.ToImmutable();
                        }
                        else
                            inRings = [];

                        return new DSinglePolygon(exRing, inRings);
                    }

                    // The remaining rings are still consumed so the buffer stays aligned for any
                    // geometry that follows inside an enclosing multi-geometry or collection.
                    for (int i = 1; i < numRings; i++)
                        readPoints(readBuffer, hasZ, hasM, true, out points, out heights);
                }

                return null;
            }
            case WkbGeomTypeMultiPoint:
            {
                // A count of zero or less yields null.
                int noG = readBuffer.ReadInt32();
                if (noG > 0)
                {
                    var readPointsList = new List<DPoint>();
                    for (int i = 0; i < noG; i++)
                    {
                        // Each child is a full WKB point with its own header. Null (empty) points
                        // are skipped, and the builder is sized to the points that remain.
                        var geom = (DPoint)FromReadBuffer(readBuffer, spatRef, out _);
                        if (geom is not null) readPointsList.Add(geom);
                    }

                    var points = new DMultiPointBuilder(spatRef, hasZ, readPointsList.Count);
                    foreach (var geom in readPointsList)
                        if (hasZ)
                            points.Add(geom.Vec3);
                        else
                            points.Add(geom.Vec2);

                    return points.BuildMultiPoint();
                }

                return null;
            }
            case WkbGeomTypeMultiLineString:
            {
                int noG = readBuffer.ReadInt32();
                // A single line is wrapped directly; if that line is null, the case falls through
                // to return null.
                if (noG == 1)
                {
                    var geom = (DLine)FromReadBuffer(readBuffer, spatRef, out _);
                    if (geom is not null)
                        return new DPolyline(geom);
                }
                else if (noG > 0)
                {
                    var lines = ImmutableArray.CreateBuilder<DLine>();
                    for (int i = 0; i < noG; i++)
                    {
                        var geom = (DLine)FromReadBuffer(readBuffer, spatRef, out _);
                        if (geom is not null)
                            lines.Add(geom);
                    }

                    // With several children, null ones are dropped before DPolyline.Create, which
                    // can leave it an empty array.
                    return DPolyline.Create(lines.ToImmutable());
                }

                return null;
            }
            case WkbGeomTypeMultiPolygon:
            {
                int noG = readBuffer.ReadInt32();
                // Same shape as the line-string case: one child is wrapped directly, while several
                // go through DMultiPolygon.Create after nulls are dropped.
                if (noG == 1)
                {
                    var geom = (DSinglePolygon)FromReadBuffer(readBuffer, spatRef, out _);
                    if (geom is not null)
                        return new DMultiPolygon(geom);
                }
                else if (noG > 0)
                {
                    var polys = ImmutableArray.CreateBuilder<DSinglePolygon>();
                    for (int i = 0; i < noG; i++)
                    {
                        var geom = (DSinglePolygon)FromReadBuffer(readBuffer, spatRef, out _);
                        if (geom is not null)
                            polys.Add(geom);
                    }

                    return DMultiPolygon.Create(polys.ToImmutable());
                }

                return null;
            }
            case WkbGeomTypeGeometryCollection:
            {
                // Unlike the multi types, a count of zero still reaches DGeometryCollection.Create
                // with an empty array. Children may be of any type, including nested collections.
                int noG = readBuffer.ReadInt32();
                var geoms = ImmutableArray.CreateBuilder<DGeometry>();
                for (int i = 0; i < noG; i++)
                {
                    var geom = FromReadBuffer(readBuffer, spatRef, out _);
                    if (geom is not null) geoms.Add(geom);
                }

                return DGeometryCollection.Create(geoms.ToImmutable());
            }
        }

        // Reached for base types outside 1 to 7, such as 0 or any code from 8 to 999.
        throw new NotSupportedException($"WkbType {wkbType} not supported.");
    }

    /// <summary>
    /// Reads a count and then that many points, keeping X and Y apart from the optional Z heights
    /// and skipping M. When there is no Z, heights is the default ImmutableArray, not an empty one.
    /// </summary>
    private static void readPoints(ReadBuffer readBuffer, bool hasZDim, bool hasMDim, bool closeIfNotClosed,
        out ImmutableArray<DVector2> points, out ImmutableArray<double> heights)
    {
        int cnt = readBuffer.ReadInt32();
        bool addClosingPoint = false;
        if (closeIfNotClosed && cnt > 0)
        {
            // dims is the byte size of one point; an XYZ point gives 8 * 3 = 24.
            int dims = 8 * (2 + (hasZDim ? 1 : 0) + (hasMDim ? 1 : 0));
            // Before any point is read, the last point's bytes, dims * (cnt - 1) ahead, are
            // checked against the first point's. For a ring of 5 XY points that is offset 64 with
            // length 16, and any byte difference makes the ring count as open.
            addClosingPoint = !readBuffer.CompareBytes((uint)(dims * (cnt - 1)), (uint)dims);
        }

        var points_ = ImmutableArray.CreateBuilder<DVector2>();
        var heights_ = hasZDim ? ImmutableArray.CreateBuilder<double>() : null;

        for (int i = 0; i < cnt; i++)
        {
            points_.Add(new DVector2(readBuffer.ReadDouble(), readBuffer.ReadDouble()));
            if (hasZDim) heights_.Add(readBuffer.ReadDouble());
            if (hasMDim) readBuffer.ReadDouble();
        }

        if (addClosingPoint && points_.Count > 0)
        {
            // The closing point copies the first point, and its height when Z is present, so rings
            // that were read as open come back closed.
            points_.Add(points_[0]);
            if (hasZDim) heights_.Add(heights_[0]);
        }

        points = points_.ToImmutable();
        heights = !hasZDim ? default : heights_.ToImmutable();
    }

    public byte[] ToSource(DGeometry geo, ISpatRef spatRef)
    {
        // Encodes with the normal WKB style in the machine's byte order.
        return ToSource(geo, spatRef, WkbStyle.Normal, BitConverter.IsLittleEndian);
    }

    #region WKBGeometryTypes

    /// <summary>
    /// High-bit flags. WkbGeomTypeMask clears all three, leaving the type code together with any
    /// ISO dimension offset.
    /// </summary>
    private const uint WkbGeomType3DMask_Z = 0x80000000;
    private const uint WkbGeomType3DMask_M = 0x40000000;
    private const uint WkbGeomType3DMask_SRID = 0x20000000;
    private const uint WkbGeomTypeMask = 0x1FFFFFFF;
    private const uint WkbGeomTypePoint = 1;
    private const uint WkbGeomTypeLineString = 2;
    private const uint WkbGeomTypePolygon = 3;
    private const uint WkbGeomTypeMultiPoint = 4;
    private const uint WkbGeomTypeMultiLineString = 5;
    private const uint WkbGeomTypeMultiPolygon = 6;
    private const uint WkbGeomTypeGeometryCollection = 7;

    #endregion

    /// <summary>
    /// Fixed at construction; it is 500 unless the caller passes another value.
    /// </summary>
    public int Priority { get; }
}
