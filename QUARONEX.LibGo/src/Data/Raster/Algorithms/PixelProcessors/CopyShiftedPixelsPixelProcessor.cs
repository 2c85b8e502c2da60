/*
 * Overwrites one band with values read from a second band at a fixed pixel offset, plus a vertical
 * offset. Valid source values are written and counted, and no-data source values turn the target
 * pixel into no-data. The optional error updater and mask follow every write, so they stay in step
 * with the band.
 */
using System.Diagnostics.Contracts;

using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class CopyShiftedPixelsPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly IBandPixels otherBand;
        readonly double otherBandNoData;
        readonly int pixelOffsetX;
        readonly int pixelOffsetY;
        readonly double verticalOffset;
        readonly PixelErrorUpdater errorUpdater;
        readonly IPixelProcessor maskValSetter;
        readonly IPixelProcessor maskValToNoDataSetter;

        public long AdjustedPixelsCount { get; private set; }

        public CopyShiftedPixelsPixelProcessor(IBandPixels band, IBandPixels otherBand, Index2 pixelOffset, double verticalOffset, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.otherBand = otherBand;
            this.otherBandNoData = this.otherBand.Info.DoubleNoDataValue;
            this.pixelOffsetX = pixelOffset.X;
            this.pixelOffsetY = pixelOffset.Y;
            this.verticalOffset = verticalOffset;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

            // If the mask has its own no-data value, pixels that become no-data are marked with
            // it; otherwise they get the same mask value as written pixels.
            if (mask != null && mask.Info.HasNoDataVal)
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            else
                maskValToNoDataSetter = maskValSetter;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double otherBandVal = otherBand.GetDouble(x + pixelOffsetX, y + pixelOffsetY);

            if (otherBandVal != otherBandNoData)
            {
                // With verticalOffset 2, a source value of 10 is written as 12.
                otherBandVal += verticalOffset;

                // The count covers every valid source pixel, even when the new value equals the
                // old one.
                AdjustedPixelsCount++;

                if ( errorUpdater != null)
                {
                    // The old value is read before SetDouble, so the updater sees both the value
                    // being replaced and its replacement.
                    double origVal = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, origVal, otherBandVal);
                }

                band.SetDouble(x, y, otherBandVal);

                if (maskValSetter != null)
                    maskValSetter.ProcessPixel(x, y);
            }
            else
            {
                // A no-data source clears the updater, the band and the mask at this pixel, so a
                // stale value cannot survive in any of them.
                if (errorUpdater != null)
                    errorUpdater.SetToNoData(x, y);

                band.SetToNoData(x, y);

                if (maskValToNoDataSetter != null)
                    maskValToNoDataSetter.ProcessPixel(x, y);
            }
        }
    }
}
