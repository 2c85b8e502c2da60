namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Copies a 4-byte value between buffers, keeping or swapping its byte order (the WKB, EWKB and
/// GeoPackage headers the GDAL geometry converters read and write).
/// </summary>
public static class ByteCopyHelper
{
    /// <summary>
    /// Copies 4 bytes from source to target; when sameByteOrder is false they are written in
    /// reverse order.
    /// </summary>
    public static unsafe void Copy4(byte* source, byte* target, bool sameByteOrder)
    {
        if (sameByteOrder)
        {
            target[0] = source[0];
            target[1] = source[1];
            target[2] = source[2];
            target[3] = source[3];
        }
        else
        {
            target[0] = source[3];
            target[1] = source[2];
            target[2] = source[1];
            target[3] = source[0];
        }
    }
}
