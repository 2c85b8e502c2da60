/*
 * Wraps an SKData buffer of encoded image bytes, exposes them as a read-only span, and disposes
 * that buffer when the wrapper is disposed.
 */
using SkiaSharp;
using System;

namespace QUARONEX.LibGo.Data.Skia
{
    public class SkiaSharpEncodedImageData : Helpers.IEncodedImageData, IDisposable
    {
        public readonly SKData Data;

        public ReadOnlySpan<byte> Span => Data.AsSpan();

        public SkiaSharpEncodedImageData(SKData data)
        {
            this.Data = data;
        }

        public void Dispose()
        {
            this.Data.Dispose();
        }
    }
}
