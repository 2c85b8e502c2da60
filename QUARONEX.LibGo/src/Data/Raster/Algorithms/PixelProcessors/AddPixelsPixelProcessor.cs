/*
 * Adds another band's values into a band in place, pixel by pixel, with the two rasters lined up
 * through their map coordinates. ProcessPixel writes the sum when both inputs hold data and
 * otherwise sets the pixel to no-data. Each write is also passed to the optional error updater and
 * to a mask raster. On a sum the mask gets the mask value; on a no-data write it gets no-data, or
 * the same mask value when the mask has no no-data value. AdjustedPixelsCount counts the sums
 * written.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class AddPixelsPixelProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;
        private readonly IBandPixels otherBand;

        private readonly double bandNoData;
        private readonly double otherBandNoData;

        private readonly int pixelOffsetX;
        private readonly int pixelOffsetY;

        private readonly PixelErrorUpdater errorUpdater;

        private readonly IPixelProcessor maskValSetter;
        private readonly IPixelProcessor maskValToNoDataSetter;
        public long AdjustedPixelsCount { get; private set; }

        public AddPixelsPixelProcessor(IBandPixels band, IBandPixels otherBand, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.otherBand = otherBand;

            bandNoData = this.band.Info.DoubleNoDataValue;
            otherBandNoData = this.otherBand.Info.DoubleNoDataValue;

            // Maps this band's pixel (0,0) to map coordinates and then into the other band's pixel
            // grid, which gives a fixed index shift. For example, if it lands on other pixel
            // (3,2), pixel (5,5) here reads other pixel (8,7).
            var offset = otherBand.Info.MapToPixel(band.Info.PixelToMap(0,0));

            pixelOffsetX = offset.X;
            pixelOffsetY = offset.Y;

            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);

            this.errorUpdater = errorUpdater;

            // Without a no-data value on the mask there is nothing to mark no-data with, so
            // no-data writes reuse the mask-value setter.
            if (mask != null && mask.Info.HasNoDataVal)
            {
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            }
            else
            {
                maskValToNoDataSetter = maskValSetter;
            }
        }

        public RasterInformation RasterInfo
        {
            get
            {
                return band.Info;
            }
        }

        public void ProcessPixel(int x, int y)
        {
            bool valSet = false;

            var otherVal = otherBand.GetDouble(x + pixelOffsetX, y + pixelOffsetY);
            // A zero addend leaves the sum unchanged, so the pixel is skipped entirely: there is
            // no no-data check, no error or mask update and no count.
            if (otherVal == 0)
            {
                return;
            }
            if (otherVal != otherBandNoData)
            {
                var rasterVal = band.GetDouble(x, y);
                if (rasterVal != bandNoData)
                {
                    valSet = true;
                    otherVal += rasterVal;

                    ++AdjustedPixelsCount;

                    errorUpdater?.UpdateError(x, y, rasterVal, otherVal);
                    band.SetDouble(x, y, otherVal);
                    maskValSetter?.ProcessPixel(x, y);
                }
            }

            // Reached when either input is no-data, so the result becomes no-data in the band, the
            // error updater and the mask.
            if (!valSet)
            {
                errorUpdater?.SetToNoData(x, y);
                band.SetToNoData(x, y);
                maskValToNoDataSetter?.ProcessPixel(x, y);
            }
        }
    }
}
