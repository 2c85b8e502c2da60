/*
 * Encodes a raster tile as JPEG into a caller-supplied byte buffer and reports how many bytes were
 * written. The constructor resolves the codec and quality parameters once, and every Encode call
 * reuses them.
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
    public class JpegImageTileEncoder : ImageTileEncoder
    {
        private readonly ImageCodecInfo encoder;
        private readonly EncoderParameters encoderParameters;

        public override RasterStoredObjectDataFormat Format => RasterStoredObjectDataFormat.Jpeg;

        public override float Quality { get; }

        public override int ResultingBandCount => 3;

        public override CompressionType DataCompression => CompressionType.None;

        public JpegImageTileEncoder(int quality)
        {
            Quality = quality;
            encoder = BitmapHelpers.GetEncoderInfo("image/jpeg");
            encoderParameters = BitmapHelpers.GetEncoderParameters(quality);
        }

        public override void Encode(System.Drawing.Bitmap bmp, bool hasTransparentPixels, byte[] buffer, out int length)
        {
            // A stream over an existing array cannot grow, so the buffer must hold the whole
            // encoded tile or Save fails. The transparency flag is not consulted here.
            using (var ms = new MemoryStream(buffer, true))
            {
                bmp.Save(ms, encoder, encoderParameters);
                // Position starts at zero, so after Save it is the encoded byte count.
                length = (int)ms.Position;
            }
        }
    }
}
