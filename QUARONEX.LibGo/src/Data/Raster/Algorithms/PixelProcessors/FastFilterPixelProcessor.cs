/*
 * Applies a separable filter that uses one one-dimensional kernel along both axes, reading from an
 * unchanged source band and writing into the target band. A linked list holds one vertical column
 * sum per kernel column. Moving one pixel right along a row drops the leftmost sum and adds one
 * new column instead of rebuilding the whole window. No-data and out-of-range source cells are
 * left out and their weights are not counted, so edges and gaps still get a weighted average.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class FastFilterPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly PixelErrorUpdater errorUpdater;
        readonly int filterRadius;
        readonly double[] kernelLine;
        readonly IBandPixels inputMask;
        readonly double filterMaskValue;
        readonly IPixelProcessor maskValSetter;
        readonly IBandPixels origBand;
        readonly int width;
        readonly int height;
        readonly double inputNoData;

        /// <summary>
        /// Holds 2 * filterRadius + 1 column sums, ordered left to right, for the window around the
        /// last filtered pixel.
        /// </summary>
        readonly LinkedList<WeightedValue> list = new LinkedList<WeightedValue>();

        /// <summary>
        /// Position of the last filtered pixel; -1 means none yet, so the first call always builds
        /// the list from scratch.
        /// </summary>
        int lastX = -1;
        int lastY = -1;

        struct WeightedValue {
            public double Weight;
            public double Value;
        }

        public FastFilterPixelProcessor(IBandPixels band, IBandPixels origBand, 
            double[] kernelLine, IBandPixels inputMask, double filterMaskValue, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.origBand = origBand;
            this.kernelLine = kernelLine;
            this.filterRadius = (kernelLine.Length - 1) / 2;
            
            // Only odd kernel lengths pass: length 5 gives radius 2, while length 4 gives radius
            // 1, and 3 is not 4, so it throws.
            if (2 * filterRadius + 1 != kernelLine.Length)
                throw new Exception("Filter kernel has invalid size!");

            this.inputMask = inputMask;
            this.filterMaskValue = filterMaskValue;
            this.maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

            width = band.Info.Width;
            height = band.Info.Height;
            inputNoData = origBand.Info.DoubleNoDataValue;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            // Pixels outside the filter mask keep their value and leave lastX unchanged, so the
            // next filtered pixel rebuilds its window.
            if (inputMask == null || inputMask.GetDouble(x, y) == filterMaskValue)
            {
                WeightedValue val;

                // Sliding is only valid when the previous filtered pixel was the left neighbour on
                // the same row; any other jump clears and rebuilds the list.
                if (lastY == y && lastX == x - 1)
                {
                    list.RemoveFirst();
                    list.AddLast(getFilteredOfColumn(x + filterRadius, y));

                    lastX = x;
                }
                else
                {
                    list.Clear();

                    for (int xKer = x - filterRadius; xKer <= x + filterRadius; xKer++)
                        list.AddLast(getFilteredOfColumn(xKer, y));

                    lastX = x;
                    lastY = y;
                }

                val = getFilteredOfList();

                // Weight 0 means no valid source cell fell under the kernel, and the pixel is then
                // left unchanged.
                if (val.Weight > 0)
                {
                    double value = val.Value / val.Weight;

                    if (errorUpdater != null)
                    {
                        // The error is measured against the unfiltered source value.
                        double origVal = origBand.GetDouble(x, y);
                        errorUpdater.UpdateError(x, y, origVal, value);
                    }

                    band.SetDouble(x, y, value);

                    if (maskValSetter != null)
                    maskValSetter.ProcessPixel(x, y);
                }
            }
        }

        /// <summary>
        /// Combines the column sums horizontally, scaling the i-th sum's weight and value by
        /// kernelLine[i], so each cell ends up weighted by the product of its row and column kernel
        /// entries.
        /// </summary>
        WeightedValue getFilteredOfList()
        {
            WeightedValue ret = new WeightedValue();

            int i = 0;
            double weight;

            foreach (WeightedValue val in list)
            {
                weight = kernelLine[i];

                ret.Weight += weight * val.Weight;
                ret.Value += weight * val.Value;

                i++;
            }

            return ret;
        }

        /// <summary>
        /// Sums one source column over the kernel height; columns outside the band width return
        /// weight 0 and drop out. For kernel [1,2,1] over cells 4, 6 and no-data, it returns value
        /// 1*4 + 2*6 = 16 and weight 3.
        /// </summary>
        WeightedValue getFilteredOfColumn(int x, int y)
        {
            WeightedValue ret = new WeightedValue();

            if (x >= 0 && x < width)
            {
                int sy = y - filterRadius;
                int kyS = 0;

                // Near the top edge the kernel index skips the cut-off rows: at y = 0 with radius
                // 2, rows 0 to 2 use kernel entries 2 to 4.
                if (sy < 0)
                {
                    kyS = -sy;
                    sy = 0;
                }
                int yEnd = Math.Min(height - 1, y + filterRadius);
                
                double weight;
                double val;

                for (int ky = sy, kernelY = kyS; ky <= yEnd; ky++, kernelY++)
                {
                    val = origBand.GetDouble(x, ky);

                    if ( val != inputNoData)
                    {
                        weight = kernelLine[kernelY];

                        ret.Weight += weight;
                        ret.Value += weight * val;
                    }
                }
            }

            return ret;
        }
    }
}
