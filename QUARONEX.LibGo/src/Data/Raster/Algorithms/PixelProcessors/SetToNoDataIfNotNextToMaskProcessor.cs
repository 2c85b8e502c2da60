/*
 * Clears pixels to no-data unless they touch a temporary mask value. A pixel survives if any of
 * its four edge neighbours in tmpMaskBand equals tmpMaskVal; its own mask value and its diagonal
 * neighbours are not checked. Cleared pixels are reported to the optional error updater and marked
 * in the mask raster.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToNoDataIfNotNextToMaskProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;
        private readonly double noData;

        private readonly PixelErrorUpdater? errorUpdater;
        private readonly IPixelProcessor? maskValSetter;
        private readonly IBandPixels tmpMaskBand;
        private readonly int tmpMaskVal;

        public SetToNoDataIfNotNextToMaskProcessor(IBandPixels band, IBandPixels tmpMaskBand, int tmpMaskVal, RasterPixels? mask,
            int?[]? maskValue, PixelErrorUpdater? errorUpdater)
        {
            this.band = band;
            this.tmpMaskBand = tmpMaskBand;
            this.tmpMaskVal = tmpMaskVal;

            this.noData = band.Info.DoubleNoDataValue;

            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

        }

        public RasterInformation RasterInfo => band.Info;

        public void ProcessPixel(int x, int y)
        {
            // Pixels that are already no-data are left alone, so they are neither reported nor
            // marked again.
            if (band.GetDouble(x,y) == noData)
            {
                return; //already nodata
            }

            // At the raster edges a neighbour may lie outside the raster, and these reads go
            // through GetDoubleSafe. Each check exits as soon as one neighbour matches.
            if (tmpMaskBand.GetDoubleSafe(x - 1, y) == tmpMaskVal)
            {
                return;
            }
            if (tmpMaskBand.GetDoubleSafe(x + 1, y) == tmpMaskVal)
            {
                return;
            }
            if (tmpMaskBand.GetDoubleSafe(x, y - 1) == tmpMaskVal)
            {
                return;
            }
            if (tmpMaskBand.GetDoubleSafe(x, y + 1) == tmpMaskVal)
            {
                return;
            }

            errorUpdater?.SetToNoData(x, y);
            band.SetToNoData(x, y);
            maskValSetter?.ProcessPixel(x, y);
        }
    }
}
