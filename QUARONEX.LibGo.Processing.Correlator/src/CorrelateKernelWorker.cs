using System;
using System.Collections.Concurrent;
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Processing.Correlator.ComputeDevice;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// A provider for <see cref="CorrelateKernelWorker"/>.
    /// </summary>
    public abstract class CorrelateKernelWorkerProvider : IDisposable
    {
        /// <summary>
        /// Creates a worker for correlation.
        /// </summary>
        /// <param name="filtersize">The size of the filtersize. Use 0 to disable.</param>
        /// <param name="searchsizex">The search in x dimension.</param>
        /// <param name="searchsizey">The search in y dimension.</param>
        /// <param name="maxNoDataPerc">The maximum no data percentage is filteresize is used.</param>
        /// <returns>
        /// An approbiate <see cref="CorrelateKernelWorker" />.
        /// </returns>
        public abstract CorrelateKernelWorker CreateWorker(int filtersize, int searchsizex, int searchsizey, double maxNoDataPerc);

        /// <summary>
        /// Creates an instance of <see cref="CorrelateKernelWorkerProvider" />.
        /// </summary>
        /// <returns>The created instance.</returns>
        public static CorrelateKernelWorkerProvider CreateProvider()
        {
            // A preferred compute device takes priority; the basic provider is only used when none
            // is registered.
            var computeDevice = DeviceRegistration.GetPreferredDevice();
            if (computeDevice != null)
                return new DeviceCorrelateKernelWorkerProvider(computeDevice);

            // Fallback that needs no device, so a provider is always returned.
            return new BasicCorrelateKernelWorkerProvider();
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// <see cref="CorrelateKernelWorker"/>
    /// </summary>
    public abstract class CorrelateKernelWorker : IDisposable
    {
        /// <summary>
        /// The name of this worker
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// The Searchsize.
        /// </summary>
        public readonly Index2 Searchsize;

        /// <summary>
        /// The Filtersize.
        /// </summary>
        public readonly int Filtersize;

        /// <summary>
        /// The Maximum no data.
        /// </summary>
        public readonly float MaxNoData;

        /// <summary>
        /// Creates an instance of <see cref="CorrelateKernelWorker"/>.
        /// </summary>
        /// <param name="name">The name of the <see cref="CorrelateKernelWorker"/>.</param>
        /// <param name="filtersize">The filtersize.</param>
        /// <param name="searchsizex">The Searchsize in x dimension.</param>
        /// <param name="searchsizey">The Searchsize in y dimension.</param>
        /// <param name="maxNoDataPerc">The Maximum no data percentage.</param>
        protected CorrelateKernelWorker(string name, int filtersize, int searchsizex, int searchsizey, double maxNoDataPerc)
        {
            this.Name = name;
            // Forces odd sizes so the window has a centre pixel: 6 becomes 7, 7 stays 7, and 0
            // becomes 1, which is how a zero filter size ends up as a single pixel.
            filtersize = (filtersize / 2) * 2 + 1;
            // Odd search sizes make the zero shift sit at index searchsize / 2, which Correlate
            // subtracts to get a signed shift; for example 11 gives shifts from -5 to +5.
            searchsizex = (searchsizex / 2) * 2 + 1;
            searchsizey = (searchsizey / 2) * 2 + 1;
            this.Searchsize = new Index2(searchsizex, searchsizey);
            this.Filtersize = filtersize;
            // Stored as a fraction: 25 percent becomes 0.25, compared against the no-data share in
            // calculateSearchRectangle.
            this.MaxNoData = (float)(maxNoDataPerc / 100.0);
        }

        /// <inheritdoc />
        public override string ToString() => this.Name;

        /// <summary>
        /// Correlate the raster.
        /// </summary>
        /// <param name="processInfo">The process info to which information is outputed.</param>
        /// <param name="masterRasterData">The master raster data.</param>
        /// <param name="masterSearchPosition">The master search position.</param>
        /// <param name="slaveRasterData">The slave raster data.</param>
        /// <param name="slaveSearchPosition">The slave search position.</param>
        /// <returns>The correlation result.</returns>
        public CorrelResult Correlate(ProcessInfo processInfo,
            DataRaster<float, SimpleBandData<float>> masterRasterData,
            Index2 masterSearchPosition,
            DataRaster<float, SimpleBandData<float>> slaveRasterData,
            Index2 slaveSearchPosition)
        {
            CorrelResult res = new CorrelResult();
            try
            {
                int filtersize = this.Filtersize;
                double mean, stdDev;

                // The master statistics must be computed first, because the mean is handed to the
                // kernel arguments and a failing patch skips the slave side entirely.
                CorrelResultType searchStatus = calculateSearchRectangle(filtersize / 2, masterRasterData, masterSearchPosition, out mean, out stdDev);
                if (searchStatus != CorrelResultType.Successful)
                {
                    res.Status = searchStatus;
                    return res;
                }

                res.FilterMean = mean;
                res.FilterStdDev = stdDev;

                CorrelateKernelArgs args;
                if (!createArgs(filtersize / 2, masterRasterData, masterSearchPosition, slaveRasterData, slaveSearchPosition, mean, out args))
                {
                    res.Status = CorrelResultType.ArrayTooSmall;
                    return res;
                }
                BestResult bestResult = this.correlateInternal(masterRasterData, slaveRasterData, args);

                // A zero best value is treated as no usable peak and reported as OnBorder, leaving
                // SubShift and Quality at their defaults.
                if (bestResult.BestK == 0.0)
                {
                    res.Status = CorrelResultType.OnBorder;
                }
                else
                {
                    res.Status = CorrelResultType.Successful;
                    // Converts the best index inside the search window into a shift around its
                    // centre; with search size 9 and best index 6, the shift is 6 - 4 = +2.
                    res.SubShift = new DVector2(bestResult.BestShiftX - args.searchsizex / 2,
                        bestResult.BestShiftY - args.searchsizey / 2);
                    res.BestK = bestResult.BestK;
                    res.Quality = bestResult.Quality;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported through the status, so one bad point does not
                // abort a batch of correlations.
                processInfo.LogError(ex);
                res.Status = CorrelResultType.Exception;
            }
            return res;
        }

        private bool createArgs(int masterFilterRadius,
            DataRaster<float, SimpleBandData<float>> masterRasterData,
            Index2 masterSearchPosition,
            DataRaster<float, SimpleBandData<float>> slaveRasterData,
            Index2 slaveSearchPosition,
            double mean,
            out CorrelateKernelArgs args)
        {
            // The slave window is the search range widened by the filter radius on each side, so
            // every candidate shift has a full filter patch; with search 9 and radius 2, it spans
            // 13 pixels.
            int sx1 = slaveSearchPosition.X - this.Searchsize.X / 2 - masterFilterRadius;
            int sy1 = slaveSearchPosition.Y - this.Searchsize.Y / 2 - masterFilterRadius;
            int sx2 = slaveSearchPosition.X + this.Searchsize.X / 2 + masterFilterRadius;
            int sy2 = slaveSearchPosition.Y + this.Searchsize.Y / 2 + masterFilterRadius;

            // If the window does not fit the slave raster the point is rejected as ArrayTooSmall
            // rather than correlated on a truncated window.
            if (!slaveRasterData.checkIndex(ref sx1, ref sx2, ref sy1, ref sy2))
            {
                args = default;
                return false;
            }

            args = new CorrelateKernelArgs
            {
                masteroffsetx = masterSearchPosition.X - masterFilterRadius,
                masteroffsety = masterSearchPosition.Y - masterFilterRadius,
                slaveoffsetx = sx1,
                slaveoffsety = sy1,
                masterwidth = masterRasterData.Width,
                masterheight = masterRasterData.Height,
                slavewidth = slaveRasterData.Width,
                slaveheight = slaveRasterData.Height,
                searchsizex = this.Searchsize.X,
                searchsizey = this.Searchsize.Y,
                filterSize = this.Filtersize,
                unused = 0,
                masterNoDataValue = (float)masterRasterData.DoubleNoDataValue,
                slaveNoDataValue = (float)slaveRasterData.DoubleNoDataValue,
                maxNoData = this.MaxNoData,
                filterMean = (float)mean
            };

            return true;
        }

        private CorrelResultType calculateSearchRectangle(int masterFilterRadius,
            DataRaster<float, SimpleBandData<float>> masterRasterData,
            Index2 masterSearchPosition,
            out double mean,
            out double stdDev)
        {
            // The master patch is the filter window centred on the search position, so it spans
            // Filtersize pixels in each direction.
            int mx1 = masterSearchPosition.X - masterFilterRadius;
            int mx2 = masterSearchPosition.X + masterFilterRadius;
            int my1 = masterSearchPosition.Y - masterFilterRadius;
            int my2 = masterSearchPosition.Y + masterFilterRadius;

            if (!masterRasterData.checkIndex(ref mx1, ref mx2, ref my1, ref my2))
            {
                stdDev = 0.0;
                mean = 0.0;
                return CorrelResultType.ArrayTooSmall;
            }

            using var masterData = masterRasterData[0].TryGetSingleBlockPixels();
            float noDataValue = masterData.NoDataInfo.NoDataValue;
            double sum = 0;

            double sum2 = 0;
            float value;
            int noDataCount = 0;
            for (int y = my1; y <= my2; y++)
            {
                for (int x = mx1; x <= mx2; x++)
                {
                    value = masterData[x, y];
                    // No-data pixels are counted but kept out of the sums, so they do not bias the
                    // mean.
                    if (value == noDataValue)
                        ++noDataCount;
                    else
                    {
                        sum += value;
                        sum2 += value * value;
                    }
                }
            }
            // The share of no-data uses the full square patch as denominator; for filter size 5
            // that is 25 pixels, so with MaxNoData 0.2 up to 5 missing pixels pass.
            int pixelcount = this.Filtersize * this.Filtersize;
            if (noDataCount / (float)pixelcount > MaxNoData)
            {
                stdDev = 0.0;
                mean = 0.0;
                return CorrelResultType.TooManyNoData;
            }
            // The mean is taken over valid pixels only. If every pixel is no-data the divisor is
            // zero, but that case is only reachable when MaxNoData is at least 1.
            mean = sum / (pixelcount - noDataCount);
            // The variance uses the valid pixel count, and SqrtSafe is
            // used on the result, which can be slightly negative through rounding.
            stdDev = MiscHelpers.SqrtSafe(((pixelcount - noDataCount) * sum2 - sum * sum) / ((pixelcount - noDataCount) * (pixelcount - noDataCount - 1.0)));
            return CorrelResultType.Successful;
        }

        /// <summary>
        /// Correlates the specified master raster data.
        /// </summary>
        /// <param name="masterRasterData">The master raster data.</param>
        /// <param name="slaveRasterData">The slave raster data.</param>
        /// <param name="a">The arguments.</param>
        /// <returns>The correlation results.</returns>
        protected abstract BestResult correlateInternal(
            DataRaster<float, SimpleBandData<float>> masterRasterData,
            DataRaster<float, SimpleBandData<float>> slaveRasterData, in CorrelateKernelArgs a);

        /// <summary>
        /// Clears the internal cache.
        /// </summary>
        public virtual void ClearCache()
        {
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            // Disposing a worker always clears its cache first, so subclasses that hold cached
            // buffers release them here.
            this.ClearCache();
        }
    }
}
