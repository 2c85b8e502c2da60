/*
 * Connects GDI+ encoders to the tile encoder base. The sealed pointer-based Encode wraps raw ARGB
 * pixels in a Bitmap and passes it, with a scratch buffer, to the subclass's abstract Encode. The
 * subclass writes the encoded bytes and reports how many it wrote, and the result is returned as a
 * view limited to that count.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Concurrent;

namespace QUARONEX.LibGo.Data.GDI
{
    public abstract class ImageTileEncoder : Helpers.ImageTileEncoder
    {
        public abstract void Encode(Bitmap bmp, bool hasTransparentPixels, byte[] buffer, out int length);

        /// <summary>
        /// Wraps the pixels in a bitmap and encodes it into a buffer of twice the raw size, which
        /// holds even incompressible PNG tiles.
        /// </summary>
        public sealed override unsafe IEncodedImageData Encode(ARGB* pixels, int width, int height, bool hasTransparentPixels)
        {
            // The stride of width * 4 means the rows are tightly packed 32-bit ARGB, and the
            // bitmap reads the caller's pixel memory directly.
            using var bmp = new Bitmap(width, height, width * 4, PixelFormat.Format32bppArgb, (IntPtr) pixels);
            // For a 256x256 tile the buffer is 256 * 256 * 8 + 4096 = 528384 bytes.
            var buffer = new byte[width * height * 8 + 4096];
            Encode(bmp, hasTransparentPixels, buffer, out var length);
            return new EncodedBytes(buffer, length);
        }

        private sealed class EncodedBytes : IEncodedImageData
        {
            private readonly byte[] buffer;
            private readonly int length;

            public EncodedBytes(byte[] buffer, int length)
            {
                this.buffer = buffer;
                this.length = length;
            }

            /// <summary>
            /// Bytes past length are scratch space and stay hidden.
            /// </summary>
            public ReadOnlySpan<byte> Span => buffer.AsSpan(0, length);

            /// <summary>
            /// The buffer is a managed array, so there is nothing to release.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
