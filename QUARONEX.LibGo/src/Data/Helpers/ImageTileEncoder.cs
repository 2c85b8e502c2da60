using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Encodes a tile of ARGB pixels into the stored bytes of a raster tile (PNG, JPEG, WebP ...).
/// </summary>
public abstract class ImageTileEncoder
{
    public abstract RasterStoredObjectDataFormat Format { get; }

    public abstract float Quality { get; }

    /// <summary>
    /// Number of colour channels of the stored tiles, 4 with alpha.
    /// </summary>
    public abstract int ResultingBandCount { get; }

    public abstract CompressionType DataCompression { get; }

    /// <summary>
    /// Encodes width x height pixels stored row by row without padding; the result is disposed by the caller.
    /// </summary>
    public abstract unsafe IEncodedImageData Encode(ARGB* pixels, int width, int height, bool hasTransparentPixels);
}
