/*
 * Supplies the tree's split cursor, built from embedded resource bytes, and a routine that
 * overwrites the alpha channel of a 32-bit ARGB bitmap in place. The cursor is created lazily and
 * cached.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Because the field is thread-static, each thread builds and caches its own cursor on
        /// first access, and a Cursor made on one thread is not reused on another.
        /// </summary>
        [ThreadStatic]
        static Cursor _dVSplitCursor;

        public static Cursor DVSplitCursor
        {
            get
            {
                if (_dVSplitCursor == null)
                {
                    _dVSplitCursor = GetCursor(ResTreeViewAdv.Cursor_DVSplit);
                }
                return _dVSplitCursor;
            }
        }

        /// <summary>
        /// Builds the cursor from the raw resource bytes; the stream is disposed after
        /// construction.
        /// </summary>
        private static Cursor GetCursor(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return new Cursor(stream);
            }
        }

        /// <summary>
        /// Sets the alpha of every pixel to the given value and leaves the colour channels
        /// unchanged; for example, a value of 128 makes the whole image half transparent. A null
        /// image throws ArgumentNullException, and any format other than Format32bppArgb throws
        /// ArgumentException.
        /// </summary>
        public static void SetAlphaChannelValue(Bitmap image, byte value)
        {
            if (image == null)
            {
                throw new System.ArgumentNullException(nameof(image));
            }

            if (image.PixelFormat != PixelFormat.Format32bppArgb)
                throw new System.ArgumentException("Wrong PixelFormat");

            var bitmapData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                unsafe
                {
                    var ptr = (QUARONEX.LibGo.Drawing.ARGB*)bitmapData.Scan0;
                    for (var i = 0; i < bitmapData.Height; i++)
                    {
                        for (var j = 0; j < bitmapData.Width; j++)
                        {
                            ptr->Alpha = value;
                            ptr++;
                        }
                        ptr += bitmapData.Stride - bitmapData.Width * 4;
                    }
                }
            }
            finally
            {
                // Unlocking in finally releases the bitmap even if the pixel loop throws, so the
                // image stays usable.
                image.UnlockBits(bitmapData);
            }
        }
    }
}
