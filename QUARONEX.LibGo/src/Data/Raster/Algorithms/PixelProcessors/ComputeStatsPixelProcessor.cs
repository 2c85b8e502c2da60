/*
 * Passes every visited pixel value of one band that is not the no-data value to the inherited
 * StatisticCalculator through AddValue; the optional histogram flag goes straight to that base
 * class.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.Misc;

using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class ComputeStatsPixelProcessor : StatisticCalculator, IPixelProcessor
    {
        readonly IBandPixels band;
        readonly double noDataVal;

        public ComputeStatsPixelProcessor(IBandPixels band, bool hasHistogram = false)
            : base(hasHistogram)
        {
            this.band = band;
            // The no-data value is read once from the underlying band's info and then compared on
            // each pixel.
            noDataVal = band.Band.Info.DoubleNoDataValue;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double value = band.GetDouble(x, y);

            if (value != noDataVal)
            {
                AddValue(value);
            }
        }
    }
}
