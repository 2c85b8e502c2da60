/*
 * Overwrites one band with values resampled from a second band through a pixel-to-pixel transform,
 * plus a vertical offset. Valid samples are written and counted, and no-data samples turn the
 * target pixel into no-data. The optional error updater and mask follow each write, so they stay
 * in step with the band.
 */
using System.Diagnostics.Contracts;

using QUARONEX.LibGo.Vector;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class CopyTransformedPixelsPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly IBandPixels otherBand;
        readonly double otherBandNoData;
        readonly ICoordTransform transform;
        readonly double verticalOffset;
        readonly PixelErrorUpdater errorUpdater;
        readonly IPixelProcessor maskValSetter;
        readonly IPixelProcessor maskValToNoDataSetter;

        public long AdjustedPixelsCount { get; private set; }

        public CopyTransformedPixelsPixelProcessor(IBandPixels band, IBandPixels otherBand, ICoordTransform transform, double verticalOffset, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.otherBand = otherBand;
            this.otherBandNoData = this.otherBand.Info.DoubleNoDataValue;
            this.transform = transform;
            this.verticalOffset = verticalOffset;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

            // If the mask has its own no-data value, pixels that become no-data are marked with
            // it; otherwise they get the normal mask value.
            if (mask != null && mask.Info.HasNoDataVal)
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            else
                maskValToNoDataSetter = maskValSetter;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            // The transform maps target pixel indices straight to fractional pixel positions in
            // the other band, which is sampled bilinearly there; no map coordinates are involved.
            DVector2 posInOtherRaster = transform.Transform(new DVector2(x, y));
            double otherBandVal = otherBand.GetBilinear(posInOtherRaster.X, posInOtherRaster.Y);

            if (otherBandVal != otherBandNoData)
            {
                otherBandVal += verticalOffset;

                // The count covers every valid sample, even one equal to the old value.
                AdjustedPixelsCount++;

                if (errorUpdater != null)
                {
                    // The old value is read before SetDouble, so the updater sees the change that
                    // is about to be written.
                    double origVal = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, origVal, otherBandVal);
                }

                band.SetDouble(x, y, otherBandVal);

                if (maskValSetter != null)
                    maskValSetter.ProcessPixel(x, y);
            }
            else
            {
                // A no-data sample clears the updater, the band and the mask at this pixel
                // together.
                if (errorUpdater != null)
                    errorUpdater.SetToNoData(x, y);

                band.SetToNoData(x, y);

                if (maskValToNoDataSetter != null)
                    maskValToNoDataSetter.ProcessPixel(x, y);
            }
        }
    }
}
