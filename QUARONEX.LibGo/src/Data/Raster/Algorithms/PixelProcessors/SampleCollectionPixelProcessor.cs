/*
 * Collects an evenly spaced subset of pixels from a raster as arrays of band values, spaced by an
 * accumulated probability rather than by random draws. A pixel with no-data in any chosen band is
 * skipped, and the next pixel is tried in its place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SampleCollectionPixelProcessor : IPixelProcessor
    {
        readonly RasterPixels raster;
        readonly double probability;
        readonly double noDataVal;
        readonly int[] bands;
        /// <summary>
        /// Starts at 1 so the first fully valid pixel is always taken. With probability 0.25 the
        /// sum goes 1.25 (taken, back to 0.25), then 0.5, 0.75 and 1.0 (taken), so every fourth
        /// pixel is kept; with probability 0 only the first valid pixel is kept.
        /// </summary>
        double probSum = 1;

        public readonly List<double[]> pixels = new List<double[]>();

        public SampleCollectionPixelProcessor(RasterPixels raster, double probability, int[] bands)
        {
            this.raster = raster;
            this.noDataVal = raster.Info.DoubleNoDataValue;
            // Values above 1 are capped, so at most every pixel is taken.
            this.probability = Math.Min(1, probability);

            if (bands == null)
            {
                // A null band list selects every band in order.
                bands = new int[raster.BandCount];

                for (int i = 0; i < bands.Length; i++)
                    bands[i] = i;
            }

            this.bands = bands;
        }

        public RasterInformation RasterInfo { get { return raster.Info; } }

        public void ProcessPixel(int x, int y)
        {
            probSum += probability;

            if (probSum >= 1)
            {
                double val;

                double[] buff = new double[bands.Length];
                bool ok = true;

                for (int i = 0; i < bands.Length; i++)
                {
                    val = raster[bands[i]].GetDouble(x, y);

                    // Every chosen band is compared with the raster's single no-data value.
                    if (val == noDataVal)
                    {
                        ok = false;
                        break;
                    }
                    else
                        buff[i] = val;
                }

                if (!ok)
                {
                    // Taking back this pixel's increment keeps probSum at or above 1 after the
                    // next pixel's increment, so that pixel is tried instead.
                    probSum -= probability;
                    return;
                }

                pixels.Add(buff);

                probSum--;
            }
        }
    }
}
