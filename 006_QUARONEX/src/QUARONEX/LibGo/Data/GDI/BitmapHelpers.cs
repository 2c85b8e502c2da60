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
    }
}
