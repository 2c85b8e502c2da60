/*
 * Encodes a raster tile as PNG into a caller-supplied byte buffer and returns the number of bytes
 * written through length.
 */
using System.Drawing.Imaging;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Data.Helpers;
using ImageTileEncoder = QUARONEX.LibGo.Data.GDI.ImageTileEncoder;

namespace QUARONEX.LibGo.Drawing.Raster
{
    public class PngImageTileEncoder : ImageTileEncoder
    {
        public override RasterStoredObjectDataFormat Format => RasterStoredObjectDataFormat.Png;

        /// <summary>
        /// Encode passes no quality parameter to the PNG save, so a fixed -1 is reported.
        /// </summary>
        public override float Quality => -1;

        public override int ResultingBandCount => 4;

        public override CompressionType DataCompression => CompressionType.None;

        public override void Encode(System.Drawing.Bitmap bmp, bool hasTransparentPixels, byte[] buffer, out int length)
        {
            // The transparency flag is unused here. The stream over buffer cannot grow, so an
            // oversized PNG makes Save fail.
            using (var ms = new MemoryStream(buffer, true))
            {
                bmp.Save(ms, ImageFormat.Png);
                length = (int)ms.Position;
            }
        }
    }
}
