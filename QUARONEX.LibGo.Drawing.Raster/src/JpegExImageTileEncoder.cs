/*
 * Encodes raster tiles into a caller-supplied byte buffer and chooses JPEG or a wrapped encoder
 * for each tile. The constructor looks up the JPEG codec and builds the quality parameters once,
 * and every Encode call reuses them. A tile flagged as having transparent pixels goes whole to the
 * wrapped encoder, and any other tile is saved as JPEG.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Data.Helpers;
using ImageTileEncoder = QUARONEX.LibGo.Data.GDI.ImageTileEncoder;
using System.Drawing.Imaging;
using System.IO;

namespace QUARONEX.LibGo.Drawing.Raster
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-us/library/1d0zzxe7(v=VS.90).aspx or http://msdn.microsoft.com/en-us/library/aa480219.aspx
    /// </summary>
    public class JpegExImageTileEncoder : ImageTileEncoder
    {
        private readonly ImageCodecInfo encoder;
        private readonly EncoderParameters encoderParameters;

        /// <summary>
        /// Receives every tile flagged as transparent, so its output format applies to those tiles.
        /// </summary>
        private readonly ImageTileEncoder transparentEncoder;

        public override RasterStoredObjectDataFormat Format => RasterStoredObjectDataFormat.JpegEx;

        public override float Quality { get; }

        public override int ResultingBandCount => 4;

        public override CompressionType DataCompression => CompressionType.None;

        public JpegExImageTileEncoder(int quality, ImageTileEncoder transparentEncoder)
        {
            Quality = quality;
            encoder = BitmapHelpers.GetEncoderInfo("image/jpeg");
            encoderParameters = BitmapHelpers.GetEncoderParameters(quality);
            this.transparentEncoder = transparentEncoder;
        }

        public override void Encode(System.Drawing.Bitmap bmp, bool hasTransparentPixels, byte[] buffer, out int length)
        {
            if (hasTransparentPixels)
            {
                // The same buffer is passed through, so length reports the wrapped encoder's byte
                // count.
                transparentEncoder.Encode(bmp, hasTransparentPixels, buffer, out length);
                return;
            }

            using (var ms = new MemoryStream(buffer, true))
            {
                bmp.Save(ms, encoder, encoderParameters);
                // Position starts at zero, so after Save it equals the number of encoded bytes.
                length = (int)ms.Position;
            }
        }
    }
}
