/*
 * Plugs extended WKB into the converter registry. Every read goes to its own plain WKB converter,
 * and every write goes to that converter with the EWkb style; the byte-array overloads first wrap
 * the array in a span.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
namespace QUARONEX.LibGo.Data.GDAL.Vector;
/// <summary>
/// Extended WKB wrapper that hands all work to a plain WKB converter, asking it for
/// WkbStyle.EWkb when writing.
/// </summary>
public class GDALEWkbGeometryConverter : IEWkbGeometryConverter
{
    private readonly GDALWkbGeometryConverter wkbConverter;

    /// <summary>
    /// The priority argument sets only this wrapper's Priority; the inner converter always gets
    /// 1000.
    /// </summary>
    public GDALEWkbGeometryConverter(int priority = 1000) 
    {
        Priority = priority;
        wkbConverter = new GDALWkbGeometryConverter(1000);
    }

    public int Priority { get; }

    /// <summary>
    /// Only byte[] is reported as a possible source type, even though span overloads exist.
    /// </summary>
    public bool IsPossibleSourceType(Type type)
    {
        return (type == typeof(byte[]));
    }

    public DGeometry FromSource(byte[] obj, ISpatRef spatRef) 
    {
        return FromSource(new ReadOnlySpan<byte>(obj), spatRef);
    }
    public DGeometry FromSource(byte[] obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform) 
    {
        return FromSource(new ReadOnlySpan<byte>(obj), sourceSpatRef, targetSpatRef, geometryType, transform);
    }

    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef spatRef)
    {
        return wkbConverter.FromSource(obj, spatRef);
    }
    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType,
        ICoordTransform transform)
    {
        return wkbConverter.FromSource(obj, sourceSpatRef, targetSpatRef, geometryType, transform);
    }

    public DGeometry FromSource(ReadOnlySpan<byte> obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType,
       ICoordTransform transform, out int srid)
    {
        // Same as the overload above, but also returns the SRID that the inner converter reports.
        return wkbConverter.FromSource(obj, sourceSpatRef, targetSpatRef, geometryType, transform, out srid);
    }

    public byte[] ToSource(DGeometry geo, ISpatRef spatRef)
    {
        // Writes in the machine's byte order, so little-endian on x86 and x64.
        return wkbConverter.ToSource(geo, spatRef, WkbStyle.EWkb, BitConverter.IsLittleEndian);
    }
    public byte[] ToSource(DGeometry geo, ISpatRef spatRef, bool littleEndian)
    {
        return wkbConverter.ToSource(geo, spatRef, WkbStyle.EWkb, littleEndian);
    }
}
