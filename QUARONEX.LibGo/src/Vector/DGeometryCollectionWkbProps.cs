/*
 * Writes the collection as well-known binary: its header, a 32-bit child count, then each child's
 * own encoding.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override int GetWkbSize(WkbStyle style, int srid)
    {
        // The 4 extra bytes are the Int32 child count written after the header.
        int ret = this.GetWkbHeaderSize(style, srid) + 4;
        foreach (var geometry in this.Geometries)
        {
            // Children are sized with SRID 0, matching how they are written.
            ret += geometry.GetWkbSize(style, 0);
        }
        return ret;
    }

    public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
    {
        WriteWkbHeaderBytes(writeBuffer, style, srid, WkbIdentifier.GeometryCollection);
        writeBuffer.WriteInt32(this.Geometries.Length);
        foreach (var geometry in this.Geometries)
        {
            // Only the outer header receives the SRID; children get 0.
            geometry.WriteWkbBytes(writeBuffer, style, 0);
        }
    }
}
