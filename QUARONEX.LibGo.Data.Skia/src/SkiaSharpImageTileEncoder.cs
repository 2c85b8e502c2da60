/*
 * Turns a BGRA pixel buffer into encoded tile bytes through Skia. The abstract base stores the
 * format, quality, result band count and compression it reports to callers. It wraps the raw
 * pixels in a temporary pixmap whose alpha type follows hasTransparentPixels, then passes that
 * pixmap to a subclass's Encode overload. The SKData that comes back is wrapped so it can be
 * disposed. The subclasses differ only in the Skia encoder options they build once in their
 * constructors: WebP, PNG, JPEG, or a mix of JPEG and WebP chosen per tile by alpha type.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Skia;

public abstract class SkiaSharpImageTileEncoder : ImageTileEncoder
{
    public override RasterStoredObjectDataFormat Format { get; }

    public override float Quality { get; }

    public override int ResultingBandCount { get; }

    public override CompressionType DataCompression { get; }

    protected SkiaSharpImageTileEncoder(RasterStoredObjectDataFormat format, float quality, int resultingBandCount, CompressionType dataCompression)
    {
        Format = format;
        Quality = quality;
        ResultingBandCount = resultingBandCount;
        DataCompression = dataCompression;
    }

    protected abstract SKData Encode(SKPixmap pixmap);

    /// <summary>
    /// The pixmap is disposed when this method returns, but the encoded SKData outlives it.
    /// Unpremul tells Skia that the colors are not premultiplied by alpha.
    /// </summary>
    public sealed override unsafe IEncodedImageData Encode(ARGB* pixels, int width, int height, bool hasTransparentPixels)
    {
        using SKPixmap pixmap = new SKPixmap(new SKImageInfo(width, height, SKColorType.Bgra8888, hasTransparentPixels ? SKAlphaType.Unpremul : SKAlphaType.Opaque), (nint)pixels);

        return new SkiaSharpEncodedImageData(Encode(pixmap));
    }
}


public class SkiaSharpWebPImageTileEncoder : SkiaSharpImageTileEncoder
{
    private readonly SKWebpEncoderOptions options;

    /// <summary>
    /// withAlpha only sets ResultingBandCount to 4 or 3; the WebP options are the same either way.
    /// </summary>
    public SkiaSharpWebPImageTileEncoder
    (
        bool lossless,
        float quality,
        bool withAlpha
    ) : base(RasterStoredObjectDataFormat.WebP, quality, withAlpha ? 4 : 3, CompressionType.None)
    {
        this.options = new SKWebpEncoderOptions
        (
            lossless ? SKWebpEncoderCompression.Lossless : SKWebpEncoderCompression.Lossy,
            quality
        );
    }

    protected override SKData Encode(SKPixmap pixmap)
    {
        return pixmap.Encode(options);
    }
}



public class SkiaSharpPngImageTileEncoder : SkiaSharpImageTileEncoder
{
    private readonly SKPngEncoderOptions options;

    /// <summary>
    /// Quality is reported as -1 and is not passed to the PNG options.
    /// </summary>
    public SkiaSharpPngImageTileEncoder() : base(RasterStoredObjectDataFormat.Png, -1.0f, 4, CompressionType.None)
    {
        options = SKPngEncoderOptions.Default;
    }

    protected override SKData Encode(SKPixmap pixmap)
    {
        return pixmap.Encode(options);
    }
}


public class SkiaSharpJpegImageTileEncoder : SkiaSharpImageTileEncoder
{
    private readonly SKJpegEncoderOptions options;

    public SkiaSharpJpegImageTileEncoder(int quality) : base(RasterStoredObjectDataFormat.Jpeg, quality, 3, CompressionType.None)
    {
        options = new SKJpegEncoderOptions(quality, SKJpegEncoderDownsample.Downsample420, SKJpegEncoderAlphaOption.Ignore);
    }

    protected override SKData Encode(SKPixmap pixmap)
    {
        return pixmap.Encode(options);
    }
}

public class SkiaSharpJpegExImageTileEncoder : SkiaSharpImageTileEncoder
{
    private readonly SKJpegEncoderOptions jpegOptions;
    private readonly SKWebpEncoderOptions webpOptions;

    /// <summary>
    /// The JPEG quality is truncated, so 85.7 becomes 85, while WebP receives 85.7 unchanged.
    /// </summary>
    public SkiaSharpJpegExImageTileEncoder(float quality) : base(RasterStoredObjectDataFormat.JpegEx, quality, 4, CompressionType.None)
    {
        jpegOptions = new SKJpegEncoderOptions((int)quality, SKJpegEncoderDownsample.Downsample420, SKJpegEncoderAlphaOption.Ignore);
        webpOptions = new SKWebpEncoderOptions(SKWebpEncoderCompression.Lossy, quality);
    }

    protected override SKData Encode(SKPixmap pixmap)
    {
        // Opaque comes from hasTransparentPixels being false, so tiles without transparency become
        // JPEG and all other tiles become lossy WebP.
        if (pixmap.AlphaType == SKAlphaType.Opaque)
            return pixmap.Encode(jpegOptions);
        else
            return pixmap.Encode(webpOptions);
    }
}
