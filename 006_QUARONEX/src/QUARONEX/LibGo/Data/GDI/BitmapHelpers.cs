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
    }
}
