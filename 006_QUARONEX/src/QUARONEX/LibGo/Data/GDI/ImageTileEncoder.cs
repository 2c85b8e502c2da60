using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Concurrent;

namespace QUARONEX.LibGo.Data.GDI
{
    /// <summary>
    /// Common shape of encoders that turn a tile bitmap into stored bytes of a given format,
    /// quality and compression.
    /// </summary>
    public abstract class ImageTileEncoder
    {
        public abstract RasterStoredObjectDataFormat Format { get; }
        public abstract float Quality { get; }

        /// <summary>
        /// Number of color channels. 4 for alpha support.
        /// </summary>
        public abstract int ResultingBandCount { get; }
        public abstract CompressionType DataCompression { get; }
        /// <summary>
        /// Writes the encoded bytes into the caller's buffer and reports how many were written
        /// through length.
        /// </summary>
        public abstract void Encode(Bitmap bmp, bool hasTransparentPixels, byte[] buffer, out int length);
    }
}
