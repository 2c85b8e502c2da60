/*
 * Decides whether a Skia based decoder handles a request: only WebP input decoded to three or four
 * bands of byte pixels gets one, every other request gets null.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Skia;
using QUARONEX.LibGo.Raster;
using SkiaSharp;
using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.WebP
{
    /// <summary>
    /// Decodes WebP images (decoder type WebP or format "image/webp") into 3 or 4 byte bands with
    /// Skia's WebP codec.
    /// </summary>
    public class WebPImageDecoderProvider : ImageDecoderProvider
    {
        public WebPImageDecoderProvider(int priority = 91) : base(priority) { }

        public override IImageDecoder GetImageDecoder<TPixelType>(ImageDecoderType? type, int bandCount, string imageFormat)
        {
            // An explicit decoder type wins; the format string is compared, ignoring case, only
            // when type is null, so any other type given with image/webp is refused.
            bool isWebP = type == ImageDecoderType.WebP || (type == null && "image/webp".Equals(imageFormat, StringComparison.OrdinalIgnoreCase));
            if (!isWebP || NumericConverters.NumericConverter<TPixelType>.PixelType != RasterPixelType.PT_UCHAR || (bandCount != 3 && bandCount != 4))
                return null;

            return new SkiaSharpImageDecoder(bandCount, 4, 1, SKImageInfo.PlatformColorType);
        }
    }
}
