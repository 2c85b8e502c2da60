/*
 * Converts geometries to and from EWKB byte arrays by delegating every call to an inner plain WKB
 * converter. Reads pass straight through, the byte-array overloads only wrapping the array as a
 * span; writes always request the EWkb style and differ only in byte order. Priority is stored for
 * callers and never reaches the inner converter.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

/// <summary>
/// Extended WKB converter; reading goes to the plain WKB converter, which already handles an SRID
/// flag.
/// </summary>
public class BasicEWkbGeometryConverter : IEWkbGeometryConverter, IGeometryConverter<byte[]>
{
    private readonly BasicWkbGeometryConverter wkbConverter;

    public BasicEWkbGeometryConverter(int priority = 500)
    {
        Priority = priority;
        // The inner converter always gets priority 500, whatever priority this instance has.
        wkbConverter = new BasicWkbGeometryConverter(500);
    }

    public bool IsPossibleSourceType(Type type)
    {
        return type == typeof(byte[]);
    }

    /// <summary>
    /// AsSpan turns a null array into an empty span, so the inner converter sees empty input rather
    /// than null.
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
        return wkbConverter.FromSource(obj, spatRef);
    }

    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
        GeometryType? geometryType, ICoordTransform transform)
    {
        return wkbConverter.FromSource(obj, sourceSpatRef, targetSpatRef, geometryType, transform);
    }

    /// <summary>
    /// The only read overload that also reports the SRID found in the data, as set by the inner
    /// converter.
    /// </summary>
    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
        GeometryType? geometryType, ICoordTransform transform, out int srid)
    {
        return wkbConverter.FromSource(obj, sourceSpatRef, targetSpatRef, geometryType, transform, out srid);
    }

    /// <summary>
    /// Writes in compatibility EWKB style using the machine's native byte order.
    /// </summary>
    public byte[] ToSource(DGeometry geo, ISpatRef spatRef)
    {
        return wkbConverter.ToSource(geo, spatRef, WkbStyle.EWkb, BitConverter.IsLittleEndian);
    }

    /// <summary>
    /// Same as the two-argument overload, but the caller chooses the byte order.
    /// </summary>
    public byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian)
    {
        return wkbConverter.ToSource(geo, spatRef, WkbStyle.EWkb, littleEndian);
    }

    public int Priority { get; }
}
