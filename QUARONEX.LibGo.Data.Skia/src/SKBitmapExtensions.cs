using System;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Skia {
    public static class SKBitmapExtensions {
        /// <summary>
        /// Returns a 2D span to the bitmap pixels.
        /// </summary>
        /// <typeparam name="T">Type of the pixel array. Has to have the size as bitmap.BytesPerPixel.</typeparam>
        public static unsafe PinnedSpan2D<T> GetSpan2D<T>(this SKBitmap bitmap) where T : unmanaged
        {
            // The pixel struct must match the bitmap's bytes per pixel, or the span would misread
            // channels.
            if (sizeof(T) != bitmap.BytesPerPixel) {
                throw new Exception($"Specified type {typeof(T).Name} does not match BytesPerPixel {bitmap.BytesPerPixel}.");
            }
            var handle = bitmap.GetPixels(out var length);

            // Stride is counted in pixels, so row padding has to be a whole number of pixels;
            // otherwise the row start could not be expressed.
            var stride = new LongIndex2(1, bitmap.RowBytes / bitmap.BytesPerPixel);
            if (stride.Y * bitmap.BytesPerPixel != bitmap.RowBytes) {
                throw new Exception($"Bitmap RowBytes {bitmap.RowBytes} is not a multiple of BytesPerPixel {bitmap.BytesPerPixel}.");
            }
            return new PinnedSpan2D<T>((T*)handle.ToPointer(), new Index2(bitmap.Width, bitmap.Height), stride);
        }
    }
}
