/*
 * Voids pixels of band whose value exceeds a reference band by at least a threshold. Pixels that
 * are no-data in either band are skipped. A voided pixel is reported to the error updater, set to
 * no-data, marked in the mask raster and, when newVoidMask is given, flagged there with 1.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToNoDataIfThreshProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;
        private readonly IBandPixels? newVoidMask;
        private readonly double noData;

        private readonly PixelErrorUpdater? errorUpdater;
        private readonly IPixelProcessor? maskValSetter;
        private readonly IBandPixels inputBand1;
        private readonly double inputNoData1;
        private readonly double thresh;
        private readonly double inverseFactor;

        public SetToNoDataIfThreshProcessor(IBandPixels band, IBandPixels inputBand1, double thresh, bool inverse, IBandPixels? newVoidMask, RasterPixels? mask,
            int?[]? maskValue, PixelErrorUpdater? errorUpdater)
        {
            this.band = band;
            this.noData = this.band.Info.DoubleNoDataValue;
            this.inputBand1 = inputBand1;
            this.inputNoData1 = inputBand1.Info.DoubleNoDataValue;
            this.thresh = thresh;
            // Inverse flips the comparison: normally band − reference ≥ thresh, and when inverted
            // reference − band ≥ thresh. Example: band 105, reference 100 and thresh 3 void the
            // pixel normally (5 ≥ 3) but not when inverted (−5).
            this.inverseFactor = (inverse ? -1 : 1);
            this.newVoidMask = newVoidMask;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo => band.Info;

        public void ProcessPixel(int x, int y)
        {
            double val = band.GetDouble(x, y);
            if (val == noData)
            {
                return;
            }

            double val1 = inputBand1.GetDouble(x, y);
            if (val1 == inputNoData1)
            {
                return;
            }

            if (((val - val1) * this.inverseFactor) >= this.thresh)
            {
                errorUpdater?.SetToNoData(x, y);
                band.SetToNoData(x, y);
                maskValSetter?.ProcessPixel(x, y);
                newVoidMask?.SetByte(x, y, 1);
            }
        }
    }
}
