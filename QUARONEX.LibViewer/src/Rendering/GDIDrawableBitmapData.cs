/*
 * Locks a whole bitmap in its own pixel format on construction and exposes the locked memory until
 * Dispose unlocks it.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed class GDIDrawableBitmapData : IDrawableBitmapData
    {
        private readonly Bitmap bmp;
        private readonly BitmapData data;

        public GDIDrawableBitmapData(Bitmap bmp, ImageLockMode lockMode)
        {
            this.bmp = bmp;
            data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), lockMode, bmp.PixelFormat);
        }

        /// <summary>
        /// Valid only until Dispose; Stride is a byte count per row.
        /// </summary>
        public unsafe byte* DataPointer => (byte*)data.Scan0.ToPointer();
        public int Width => data.Width;
        public int Height => data.Height;
        public int Stride => data.Stride;

        public void Dispose() => bmp.UnlockBits(data);
    }
}
