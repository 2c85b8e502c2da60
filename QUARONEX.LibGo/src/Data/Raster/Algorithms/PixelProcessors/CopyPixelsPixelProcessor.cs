/*
 * Copies values from a second band into the matching pixels of a first band, with both grids
 * aligned by a whole-pixel offset computed once from the first band's origin. Only pixels whose
 * value changes are written and counted, and each such change can be logged for undo.
 */
using System.IO;

using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class CopyPixelsPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly IBandPixels otherBand;
        readonly int pixelOffsetX;
        readonly int pixelOffsetY;
        readonly BinaryWriter undoInfoStreamWriter;

        public long AdjustedPixelsCount { get; private set; }

        public CopyPixelsPixelProcessor(IBandPixels band, IBandPixels otherBand, BinaryWriter undoInfoStreamWriter)
        {
            this.band = band;
            this.otherBand = otherBand;
            this.undoInfoStreamWriter = undoInfoStreamWriter;

            Index2 index = otherBand.Info.MapToPixel(band.Info.PixelToMap(0, 0));
            pixelOffsetX = index.X;
            pixelOffsetY = index.Y;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double oldValue = band.GetDouble(x, y);
            double newValue = otherBand.GetDouble(x + pixelOffsetX, y + pixelOffsetY);

            // No no-data check is made, so a no-data value in the source is copied like any other
            // value.
            if ( newValue != oldValue )
            {
                band.SetDouble(x, y, newValue);

                AdjustedPixelsCount++;

                // Each undo record is x and y as 4-byte ints followed by the old value as an
                // 8-byte double, which makes 16 bytes per changed pixel.
                if ( undoInfoStreamWriter != null)
                {
                    undoInfoStreamWriter.Write(x);
                    undoInfoStreamWriter.Write(y);
                    undoInfoStreamWriter.Write(oldValue);
                }
            }
        }
    }
}
