/*
 * Hands out SkiaSharp image decoders for JPEG, PNG, BMP or an unspecified type. It returns null
 * for the TIFF and MRF image formats and for any other declared type. The decoder layout follows
 * the pixel type and band count: byte and unsigned 16-bit data with one to four bands are covered,
 * and every other combination gets null.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using SkiaSharp;
using System;
using QUARONEX.LibGo.Raster;
using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.Skia {
    public class SkiaSharpImageDecoderProvider : ImageDecoderProvider {
        public SkiaSharpImageDecoderProvider(int priority) : base(priority) { }

        public override IImageDecoder GetImageDecoder<TPixelType>(ImageDecoderType? type, int bandCount, string imageFormat)
        {
            // A non-null type must be Jpeg, Png or Bmp; the two format checks apply even when type
            // is null.
            if (type != null && !(type.Value == ImageDecoderType.Jpeg || type.Value == ImageDecoderType.Png || type.Value == ImageDecoderType.Bmp) || "image/tiff".Equals(imageFormat, StringComparison.OrdinalIgnoreCase) || "image/mrf".Equals(imageFormat, StringComparison.OrdinalIgnoreCase)) {
                return null;
            }

            var pixelType = NumericConverters.NumericConverter<TPixelType>.PixelType;

            if (pixelType == RasterPixelType.PT_UCHAR) {
                if (bandCount == 1) {
                    return new SkiaSharpImageDecoder(bandCount, 1, 1, SKColorType.Gray8);
                }
                if (bandCount == 2) {
                    return new SkiaSharpImageDecoder(bandCount, 2, 1, SKColorType.Rg88);
                }
                if (bandCount == 3) {
                    // Three bands are decoded into the same four-channel platform colour type that
                    // is used for four bands.
                    return new SkiaSharpImageDecoder(bandCount, 4, 1, SKImageInfo.PlatformColorType);
                }
                if (bandCount == 4) {
                    return new SkiaSharpImageDecoder(bandCount, 4, 1, SKImageInfo.PlatformColorType);
                }
            }
            else if (pixelType == RasterPixelType.PT_USHORT) {
                if (bandCount == 1) {
                    // Unsigned 16-bit data uses 16-bit Skia colour types, and the third argument
                    // rises from 1 to 2 to match.
                    return new SkiaSharpImageDecoder(bandCount, 1, 2, SKColorType.Alpha16);
                }
                if (bandCount == 2) {
                    return new SkiaSharpImageDecoder(bandCount, 2, 2, SKColorType.Rg1616);
                }
                if (bandCount == 3) {
                    return new SkiaSharpImageDecoder(bandCount, 4, 2, SKColorType.Rgba16161616);
                }
                if (bandCount == 4) {
                    return new SkiaSharpImageDecoder(bandCount, 4, 2, SKColorType.Rgba16161616);
                }
            }

            return null;
        }
    }
}
