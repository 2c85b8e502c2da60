using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

public partial class BasicWkbGeometryConverter
{
    /// <summary>
    /// WKB of the geometry in the given byte order; in the EWkb style with the EPSG code of <paramref name="spatRef"/>
    /// as SRID (0 when there is none).
    /// </summary>
    public unsafe byte[] ToSource(DGeometry geo, ISpatRef spatRef, WkbStyle wkbStyle, bool littleEndian)
    {
        if (geo is null) return null;
        int srid = spatRef is null ? 0 : spatRef.GetEPSG();
        byte[] buffer = new byte[geo.GetWkbSize(wkbStyle, srid)];
        fixed (byte* ptr = buffer)
        {
            var writeBuffer = new WriteBuffer(ptr, buffer.Length) { IsLittleEndian = littleEndian };
            geo.WriteWkbBytes(writeBuffer, wkbStyle, srid);
        }
        return buffer;
    }
}
