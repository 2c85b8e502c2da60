/*
 * Decodes an encoded image held in memory into a newly allocated native pixel buffer and wraps
 * that buffer in an ImageData with the decoder's band layout. The buffer goes to the returned
 * ImageData on success and is freed here on any failure.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Skia
{
    public partial class SkiaSharpImageDecoder
    {
        /// <summary>
        /// Decodes an encoded image (PNG, JPEG, BMP ...) into DataBandCount interleaved bands of
        /// ColorType, unpremultiplied, at the size stored in the image.
        /// </summary>
        public unsafe ImageData LoadImageDataFromBytes(Memory<byte> bytes, int width, int height)
        {
            // The memory stays pinned while Skia reads it through the raw pointer; the using
            // declarations release data, image and pin when the method exits.
            using var pin = bytes.Pin();
            using var data = SKData.Create((IntPtr)pin.Pointer, bytes.Length);
            using var image = SKImage.FromEncodedData(data) ?? throw new Exception("The image could not be decoded.");
            var info = new SKImageInfo(image.Width, image.Height, ColorType, SKAlphaType.Unpremul);
            // Cast to long so RowBytes times Height cannot overflow int.
            var pinnedData = new NativeData((long)info.RowBytes * info.Height, false, true);
            try
            {
                if (!image.ReadPixels(info, pinnedData.Pointer, info.RowBytes, 0, 0))
                    throw new Exception("The image could not be converted to " + ColorType + ".");
                var pixelStride = new LongIndex2(DataBandCount, info.RowBytes / BytesPerPixelPerBand);
                return new ImageData(DataBandCount, BytesPerPixelPerBand, bandMapping, new Index2(info.Width, info.Height), pixelStride, 1, pinnedData);
            }
            catch
            {
                pinnedData.Dispose();
                throw;
            }
        }
    }
}
