/*
 * Sets each pixel to the largest valid input value in a square window centred on it, reading from
 * inputBand, writing to band and ignoring input no-data. The window is held as a list of
 * per-column maxima. When the next call is for the pixel directly to the right on the same row,
 * one column is dropped and one added instead of rescanning the window, so left-to-right row scans
 * are cheapest. Pixels whose window holds no valid input are left unchanged.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToMaxValueInFilterPixelprocessor : IPixelProcessor
    {
        private readonly IBandPixels band;

        private readonly PixelErrorUpdater? errorUpdater;
        private readonly int halfKernelSize;
        private readonly IPixelProcessor? maskValSetter;
        private readonly IBandPixels inputBand;

        private readonly int width;
        private readonly int height;

        private readonly double inputNoData;

        /// <summary>
        /// Holds the column maxima of the current window, leftmost first. lastX and lastY record
        /// the pixel the list belongs to, and -1 forces a full rebuild on the first call.
        /// </summary>
        private readonly LinkedList<double> list = new LinkedList<double>();
        private int lastX = -1;
        private int lastY = -1;

        public SetToMaxValueInFilterPixelprocessor(IBandPixels band, IBandPixels inputBand, int filterSize, RasterPixels? mask,
            int?[]? maskValue, PixelErrorUpdater? errorUpdater)
        {
            this.band = band;
            this.inputBand = inputBand;

            this.width = band.Info.Width;
            this.height = band.Info.Height;

            this.inputNoData = inputBand.Info.DoubleNoDataValue;

            // Integer halving: filterSize 5 gives half 2 and a 5×5 window, and an even size 4 also
            // gives 2, so that window is 5 wide too.
            halfKernelSize = filterSize / 2;

            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo => band.Info;

        public void ProcessPixel(int x, int y)
        {
            if (lastY == y && lastX == (x - 1))
            {
                // Sliding step: the list always holds 2·half+1 entries, including sentinels for
                // columns outside the raster, so dropping the first and adding the column half to
                // the right keeps it aligned with x.
                list.RemoveFirst();
                list.AddLast(getMaxOfColumn(x + halfKernelSize, y));
                lastX = x;
            }
            else
            {
                list.Clear();
                for (int xx = x - halfKernelSize; xx <= (x + halfKernelSize); xx++)
                {
                    list.AddLast(getMaxOfColumn(xx, y));
                }
                lastX = x;
                lastY = y;
            }

            double newVal = getMaxOfList();
            // MinValue is the sentinel for a window with no valid input; the pixel is then left as
            // is.
            if (newVal != double.MinValue)
            {
                if (errorUpdater != null)
                {
                    double val = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, val, newVal);
                }
                this.band.SetDouble(x, y, newVal);
                maskValSetter?.ProcessPixel(x, y);
            }
        }

        private double getMaxOfList()
        {
            double maxVal = double.MinValue;
            foreach (double val in this.list)
            {
                if (val > maxVal)
                {
                    maxVal = val;
                }
            }
            return maxVal;
        }

        private double getMaxOfColumn(int x, int y)
        {
            double maxVal = double.MinValue;
            // Columns outside the output band's width return the sentinel, which never wins the
            // maximum.
            if (x < 0 || x >= this.width)
            {
                return maxVal;
            }
            int minYpos = Math.Max(0, y - halfKernelSize);
            int maxYpos = Math.Min(this.height - 1, y + halfKernelSize);
            double curVal;

            for (int yy = minYpos; yy <= maxYpos; yy++)
            {
                curVal = inputBand.GetDouble(x, yy);
                if (curVal != inputNoData)
                {
                    if (curVal > maxVal)
                    {
                        maxVal = curVal;
                    }
                }
            }

            return maxVal;
        }
    }
}
