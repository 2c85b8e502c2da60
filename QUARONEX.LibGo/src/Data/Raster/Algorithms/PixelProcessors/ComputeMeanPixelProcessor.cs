/*
 * Accumulates the sum and count of the non-no-data values of one band as pixels are visited, so
 * the mean of the visited region can be read afterwards; Reset clears both so the instance can be
 * reused.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class ComputeMeanPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly double noDataVal;

        public long Count { get; private set; }
        public double Sum { get; private set; }

        public ComputeMeanPixelProcessor(IBandPixels band)
        {
            this.band = band;
            this.noDataVal = band.Info.DoubleNoDataValue;

            Reset();
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double value = band.GetDouble(x, y);

            // Pixels equal to the band's no-data value add to neither the sum nor the count.
            if ( value != noDataVal )
            {
                Sum += value;
                Count++;
            }
        }

        /// <summary>
        /// Divides in double arithmetic, so with no valid pixel counted the result is 0/0, which is
        /// NaN.
        /// </summary>
        public double GetMean()
        {
            return Sum / Count;
        }

        public void Reset()
        {
            Sum = 0;
            Count = 0;
        }
    }
}
