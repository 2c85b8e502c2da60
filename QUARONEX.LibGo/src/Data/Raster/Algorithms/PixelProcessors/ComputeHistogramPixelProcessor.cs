/*
 * Gathers statistics over a byte band, one pixel per call. It keeps a 256-bin histogram of every
 * value read, plus the count, sum, sum of squares, minimum and maximum of the values that differ
 * from the band's no-data value. GetMean and GetStdDev are derived from those sums, and Reset
 * clears everything so the same instance can scan again.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class ComputeHistogramPixelProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;
        private readonly double noDataVal;


        public ComputeHistogramPixelProcessor(IBandPixels band)
        {
            // Only byte bands are accepted because each value indexes the 256-entry histogram
            // directly.
            if (band.Band.GetPixelType() != typeof(byte))
            {
                throw new Exception("PixelType not supported.");
            }
            this.band = band;
            this.noDataVal = band.Info.DoubleNoDataValue;

            Reset();
        }

        public RasterInformation RasterInfo
        {
            get
            {
                return band.Info;
            }
        }

        public long Count { get; private set; }
        public double Max { get; private set; } = double.MinValue;
        public double Min { get; private set; } = double.MaxValue;
        public double SqSum { get; private set; } = 0.0;
        public double Sum { get; private set; } = 0.0;
        public long[] Histogram { get; private set; }

        public void ProcessPixel(int x, int y)
        {
            var val = band.GetByte(x, y);

            if (val != noDataVal)
            {
                Sum += val;
                if (val < Min)
                {
                    Min = val;
                }
                if (val > Max)
                {
                    Max = val;
                }
                SqSum += val * val;
                ++Count;
            }
            // The bin is incremented for every pixel, including pixels equal to the no-data value,
            // which the other statistics skip.
            ++Histogram[val];
        }

        public double GetMean()
        {
            // With Count zero this is 0.0 / 0, which gives NaN.
            return Sum / Count;
        }
        public double GetStdDev()
        {
            // Computes the variance as the mean of squares minus the squared mean. For example,
            // values 2 and 4 give 20 / 2 - 3 * 3 = 1, so the standard deviation is 1.
            return MiscHelpers.SqrtSafe(SqSum / Count - GetMean() * GetMean());
        }

        public void Reset()
        {
            Sum = 0;
            Count = 0;
            Min = double.MaxValue;
            Max = double.MinValue;
            SqSum = 0.0;
            Histogram = new long[256];
        }
    }
}
