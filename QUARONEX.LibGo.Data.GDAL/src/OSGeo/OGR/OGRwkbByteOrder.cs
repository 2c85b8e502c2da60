/*
 * Byte order of well-known binary: wkbXDR is big-endian, wkbNDR little-endian.
 */
namespace OSGeo.OGR
{
    public enum OGRwkbByteOrder
    {
        wkbXDR = 0,
        wkbNDR = 1
    }
}
