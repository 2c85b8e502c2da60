using System.Drawing;
using System.Drawing.Imaging;

namespace QUARONEX.LibGo.Data.GDI
{
    /// <summary>
    /// GDI+ image encoding helpers.
    /// </summary>
    public static class BitmapHelpers
    {
        /// <summary>
        /// Draws the image with its top left at (x, y) one image pixel per target pixel, whatever the resolutions
        /// of image and target (DrawImageUnscaled scales by their ratio).
        /// </summary>
        public static void DrawImageUnscaledPixels(this Graphics graphics, Image image, int x, int y)
        {
            graphics.DrawImage(image, new Rectangle(x, y, image.Width, image.Height));
        }

        /// <summary>
        /// The installed encoder for a MIME type such as "image/jpeg", or null when there is none.
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(codec => codec.MimeType == mimeType);
        }

        /// <summary>
        /// Encoder parameters holding the JPEG quality (0 to 100).
        /// </summary>
        public static EncoderParameters GetEncoderParameters(long quality)
        {
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
            return parameters;
        }

        /// <summary>
        /// The image as a bitmap of the given pixel format: the image itself when it already is one
        /// (newBitmap false), else a new copy drawn into that format (newBitmap true, the caller owns it).
        /// </summary>
        public static Image ConvertToPixelFormat(Image image, PixelFormat pixelFormat, out bool newBitmap)
        {
            if (image is Bitmap && image.PixelFormat == pixelFormat)
            {
                newBitmap = false;
                return image;
            }

            var bitmap = new Bitmap(image.Width, image.Height, pixelFormat);
            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            newBitmap = true;
            return bitmap;
        }

        /// <summary>
        /// A copy of the image that GDI+ reads from a memory stream of its own (PNG when it has
        /// alpha, else BMP), with a new time stamp; see http://support.microsoft.com/kb/831419.
        /// The stream stays open for the bitmap's lifetime, as GDI+ requires.
        /// </summary>
        public static Bitmap CreateBitmapWithStreamFromImage(Image image, bool hasAlpha)
        {
            var stream = new MemoryStream();
            using (var clone = (Image)image.Clone())
            {
                clone.Save(stream, hasAlpha ? ImageFormat.Png : ImageFormat.Bmp);
            }
            stream.Position = 0;
            return new Bitmap(stream);
        }

        /// <summary>
        /// Draws a small overlay image into a corner of the icon; the overlay keeps its own size
        /// times the DPI scaling, at most the icon's size.
        /// </summary>
        public static void DrawOverlayIcon(this Bitmap icon, Image overlay, OverlayIconPosition position, float dpiScaling)
        {
            int width = Math.Min(icon.Width, (int)Math.Round(overlay.Width * dpiScaling));
            int height = Math.Min(icon.Height, (int)Math.Round(overlay.Height * dpiScaling));
            int x = position is OverlayIconPosition.TopRight or OverlayIconPosition.BottomRight ? icon.Width - width : 0;
            int y = position is OverlayIconPosition.BottomLeft or OverlayIconPosition.BottomRight ? icon.Height - height : 0;
            using (var g = Graphics.FromImage(icon))
            {
                g.DrawImage(overlay, new Rectangle(x, y, width, height));
            }
        }

        /// <summary>
        /// A new bitmap of the given size holding the image stretched to it.
        /// </summary>
        public static Bitmap ResizeImage(Image image, Size size)
        {
            var bitmap = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return bitmap;
        }

        /// <summary>
        /// The ramp as a bitmap one pixel high, one pixel per colour (the ramp stores blue, green, red, alpha
        /// like a 32 bpp ARGB bitmap row).
        /// </summary>
        public static Bitmap toBitmap(this QUARONEX.LibGo.Drawing.ColorRamp ramp)
        {
            var bitmap = new Bitmap(Math.Max(1, ramp.ColorCount), 1, PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, 1), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(ramp.Data, 0, data.Scan0, Math.Min(ramp.Data.Length, 4 * bitmap.Width));
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// The colours of the bitmap's first row as blue, green, red, alpha bytes (the ramp layout).
        /// </summary>
        public static byte[] getBitmapData(this Bitmap bitmap)
        {
            var result = new byte[4 * bitmap.Width];
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, 1), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, result, 0, result.Length);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return result;
        }

        /// <summary>
        /// Loads the image file into a bitmap that does not keep the file open (GDI+ locks a file it
        /// was loaded from until the bitmap is disposed).
        /// </summary>
        public static Bitmap LoadBitmapFromFileWithoutLock(this string filePath)
        {
            using var stream = new MemoryStream(File.ReadAllBytes(filePath));
            using var image = Image.FromStream(stream);
            return new Bitmap(image);
        }
    }
}
