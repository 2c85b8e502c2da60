/*
 * Fuses a high-resolution single-band pan raster with a lower-resolution multispectral raster into
 * a new raster that has the pan grid and the ms band count. PanSharpen resolves the band storage
 * type, and PanSharpenGenHelper validates the inputs and cuts aligned float chips of the overlap.
 * The generic PanSharpen then upscales the ms chip to the pan grid and writes the result through
 * one of three paths chosen by the options type: Gram-Schmidt style component substitution, Brovey
 * ratio substitution, or a GLP multiresolution method. The GLP method divides the pan by a
 * low-pass copy of itself made with GetLowPassFilterLine and FilterBand. Progress is one shared
 * bar: the helper spends 15 percent of it and hands the remaining fraction down, and the generic
 * method splits that fraction into equal steps.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using MathNet.Numerics.LinearRegression;
using System.Diagnostics;
using System.Numerics;
using System.Xml.Linq;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening
{
    public static partial class PanSharpeningHelpers
    {
        /// <summary>
        /// Entry point that needs no generic argument. The band data mode is read from the pan
        /// raster alone. The method, its arguments and the band type for that mode are handed to
        /// Generics.Call, and its result is cast with "as", so a result that is not a DataRaster
        /// comes back as null.
        /// </summary>
        public static DataRaster PanSharpen(ProcessInfo processInfo, DataRaster panRasterOrig, DataRaster msRasterOrig, string targetFilePath, RasterCreationOptions rasterCreationOptions,
            BasePanSharpeningOptions options, IndexExtent? panIndexExtentOption = null)
        {
            // The mode is taken from the pan raster only and is passed on unchanged to both chip
            // creations, so the ms chip is stored in the same mode as the pan chip.
            BandDataMode bandDataMode = BandDataHelper.DetermineMode(panRasterOrig, false);
            Type bandType = BandDataHelper.GetBandDataType<float>(bandDataMode);
            return Generics.Call(PanSharpenGenHelper<SimpleBandData<float>>, processInfo, panRasterOrig, msRasterOrig, targetFilePath, panIndexExtentOption, rasterCreationOptions, options, bandDataMode, bandType) as DataRaster;
        }

        /// <summary>
        /// Checks that both rasters can be fused, finds the pan and ms pixels where they overlap,
        /// and copies both into float chips in the chosen band mode. It then picks the output pixel
        /// type and nodata value and passes everything to the generic PanSharpen, which allocates
        /// and returns the result raster.
        /// </summary>
        public static DataRaster PanSharpenGenHelper<TBandData>(ProcessInfo processInfo, DataRaster panRasterOrig, DataRaster msRasterOrig, string targetFilePath,
            IndexExtent? panIndexExtentOption, RasterCreationOptions rasterCreationOptions,
            BasePanSharpeningOptions options, BandDataMode bandDataMode)
            where TBandData : struct, IBandData<float>
        {
            // Fusion compares pan and ms pixels by map position, so both rasters must be in the
            // same spatial reference.
            if (!SpatRefHelpers.IsEqual(panRasterOrig.SpatRef, msRasterOrig.SpatRef))
            {
                throw new Exception("PanSharpening only works when pan and ms rasters have same SpatialReference.");
            }

            // Only checks that both rasters have a skew or that neither has one; the skew values
            // themselves are not compared.
            if ((panRasterOrig.Skew != null) != (msRasterOrig.Skew != null))
            {
                throw new Exception("PanSharpening only works when pan and ms rasters have no or the matching skew.");
            }

            // One bar covers the whole run and is disposed when this method returns. It is null
            // when processInfo has no progress bar factory, and every later use goes through "?.".
            using var progressBar = processInfo.Pbc?.Create($"Pan Sharpening", ProgressStyle.Continuous);

            var panCellSize = panRasterOrig.CellSize;

            Extent panExtent;
            // An explicit pan pixel window limits the area taken into account; without one the
            // whole pan extent is used.
            if (panIndexExtentOption != null)
            {
                panExtent = panRasterOrig.getExtent(panIndexExtentOption.Value);
            }
            else
            {
                panExtent = panRasterOrig.Extent;
            }

            // Since the calculation of an pixel value starts in the left or upper corner of that value we have to shrink the extent by half a pixel size
            panExtent = panExtent.GetExpanded(-0.5 * panCellSize.X, -0.5 * panCellSize.Y, false);

            // determine region where pan and ms overlap
            var msIndexExtent = msRasterOrig.getRelevantPixelRange(panExtent);
            // msIndexExtent holds the ms pixels touched by the shrunken pan extent. msExtent is
            // their full footprint, and panIndexExtent the pan pixels inside it, so the pan chip
            // starts and ends on ms pixel borders.
            var msExtent = msRasterOrig.getExtent(msIndexExtent);
            var panIndexExtent = panRasterOrig.getRelevantPixelRange(msExtent);
            // An empty pan range means that no ms pixel lies over the pan area, and nothing can be
            // fused.
            if (panIndexExtent.isEmpty)
            {
                throw new Exception("Then pan and ms rasters do not overlap.");
            }

            // A caller-supplied pan window replaces the computed one, even though the overlap test
            // above was done with the computed window.
            if (panIndexExtentOption != null)
            {
                panIndexExtent = panIndexExtentOption.Value;
            }
            else if (panRasterOrig.Width - panIndexExtent.Width <= 2 && panRasterOrig.Height - panIndexExtent.Height <= 2) // if rasters are nearly matching with only 2 pixels difference in each dimension, we do not need to create the pan chip
            {
                // When the overlap is at most two pixels smaller than the pan raster in both width
                // and height, the whole pan raster is used. Example: for a 1000 x 1000 pan raster
                // and a 998 x 999 overlap, the chip covers all 1000 x 1000 pixels.
                panIndexExtent = panRasterOrig.getFullIndexExtent();
            }

            // A raster without a nodata value gets 0 as nodata for its chip, so real zero pixels
            // in that raster are treated as missing from here on.
            double panNoData = panRasterOrig.NullableNoDataValue ?? 0.0;
            double msNoData = msRasterOrig.NullableNoDataValue ?? 0.0;

            // The first flag decides whether the pan chip computes statistics and the second
            // decides the same for the ms chip. The third flag is read again inside the generic
            // PanSharpen.
            options.NeedsStatsOf(out var pan_needsStats, out var ms_needsStats, out var _);

            // Both chips are float rasters, so all fusion arithmetic below works in float whatever
            // the source pixel type. If the created chip is not a DataRaster<float, TBandData>,
            // the "as" cast yields null.
            using var msChip = RasterCreator.CreateChip(processInfo, msRasterOrig,
                                null, msIndexExtent, RasterCreationOptions.Optimal, null,
                                bandDataMode, RasterPixelType.PT_FLOAT, msNoData, false, ms_needsStats, false, true
                                ) as DataRaster<float, TBandData>;

            // Chip creation counts as 5 percent and pan chip creation as another 10 percent. The
            // remaining 85 percent is passed to the fusion method as its share.
            const float progressPartChip = 0.05f;
            progressBar?.IncrementProgress(progressPartChip);

            using var panChip = RasterCreator.CreateChip(processInfo, panRasterOrig,
                                null, panIndexExtent, RasterCreationOptions.Optimal, null,
                                bandDataMode, RasterPixelType.PT_FLOAT, panNoData, false, pan_needsStats, false, true
                                ) as DataRaster<float, TBandData>;

            const float progressPartResampling = 0.1f;
            progressBar?.IncrementProgress(progressPartResampling);

            // dtermine result type and nodata value
            var resultType = options.OutputFloat ? RasterPixelType.PT_FLOAT : msRasterOrig.PixelType;
            // Float output always uses float.MinValue as nodata. Otherwise the ms nodata value is
            // used, or 0 when the ms raster has none, and that later forces the smallest written
            // value up to 1.
            var resultNoData = options.OutputFloat ? float.MinValue : msRasterOrig.NullableNoDataValue ?? 0.0;

            // The chips are disposed when this method returns. The returned raster is created
            // inside the call and is not one of the chips.
            return PanSharpen(processInfo, progressBar, 1f - progressPartChip - progressPartResampling, panChip, msChip, targetFilePath, rasterCreationOptions, options, resultType, resultNoData);
        }

        /// <summary>
        /// Fuses a pan chip and an ms chip that are already aligned and returns a newly created
        /// raster on the pan grid with one band per ms band. The ms chip is first upscaled to the
        /// pan grid. The options type then chooses the fusion path, and any type other than the
        /// component substitution family or GLP throws after the target raster has been created.
        /// </summary>
        public static DataRaster PanSharpen<TBandData>(ProcessInfo processInfo, IProgressBar progressBar, float progressPart,
            DataRaster<float, TBandData> panRaster, DataRaster<float, TBandData> msRaster, string targetFilePath, RasterCreationOptions rasterCreationOptions,
            BasePanSharpeningOptions options, RasterPixelType resultPixelType, double resultNoDataValue)
            where TBandData : struct, IBandData<float>
        {
            // The disposer releases the upscaled ms raster and any other registered temporary when
            // the method exits. newRaster is not registered, so the caller owns it.
            using var disposer = Disposer.Create();

            // Here the third flag is the one consulted: it decides whether the upscaled ms raster
            // gathers block statistics while it is written.
            options.NeedsStatsOf(out var chipI_needsStats, out var msChip_needsStats, out var msUpScaled_needsStats);

            // check if there is a PXT or CXT pixel shift
            bool isPxtOrPctPattern = IsSpecialPattern(msRaster, panRaster, out float panToMsRatio, out int panToMsStep);
            // Poly23 upscaling needs the pixel pattern detected by IsSpecialPattern. For any other
            // pattern it falls back to bicubic after logging a warning.
            bool doPolyUpscaling = false;
            if (options.UpScalingMode == UpScalingMode.Poly23)
            {
                if (isPxtOrPctPattern)
                {
                    doPolyUpscaling = true;
                }
                else
                {
                    processInfo.LogWarning("Polynomial upscaling with 23 coefficients is not possible with this pixel pattern. Using bicubic instead.");
                }
            }

            // The fraction handed in is split evenly over the option-dependent step count.
            // Example: a 0.85 share with 5 steps gives 0.17 per IncrementProgress call.
            int stepCount = options.GetStepCount();
            var currentProgressStep = progressPart / stepCount;

            // Upscale the ms image
            DataRaster<float, TBandData> msRasterUpScaled;
            // Both paths produce a float raster with the pan width, height and cell size, so pan,
            // intensity and ms values can be read at the same x, y below.
            if (doPolyUpscaling)
            { msRasterUpScaled = disposer.Register(UpscaleImageSpecial(processInfo, msRaster, panRaster, msUpScaled_needsStats)); }
            else
            { msRasterUpScaled = disposer.Register(UpscaleImageSimple(processInfo, msRaster, panRaster, options.UpScalingMode, msUpScaled_needsStats)); }

            progressBar?.IncrementProgress(currentProgressStep);

            // allocate the target raster
            int bandCount = msRaster.BandCount;
            // The target copies the pan geometry but takes its band count from the ms chip and its
            // pixel type and nodata value from the caller.
            var newRasterInformation = new RasterInformation(panRaster, resultPixelType, resultNoDataValue, bandCount);
            var newRaster = RasterCreator.CreateRaster(targetFilePath, newRasterInformation, rasterCreationOptions);
            // RPC parameters are written to a .rpc file beside the target file. This is skipped
            // when the raster has no file path.
            if (newRaster.RpcParameters != null && targetFilePath != null)
            {
                newRaster.RpcParameters.SaveToRpcFile(System.IO.Path.ChangeExtension(targetFilePath, ".rpc"), true);
            }

            // When nodata is 0, every valid output value is raised to at least 1 so that it cannot
            // be mistaken for nodata. Otherwise the floor is 0.
            float newRasterMinValue = 0f;
            if (resultNoDataValue == 0.0)
            {
                newRasterMinValue = 1f;
            }

            // Nodata tests below use exact float equality against these converted values.
            float panNoData = (float)panRaster.DoubleNoDataValue;
            float msNoData = (float)msRaster.DoubleNoDataValue;
            float msUpScaledNoData = (float)msRasterUpScaled.DoubleNoDataValue;

            // Do the fusion
            if (options is BaseCsPanSharpeningOptions csOptions)
            {
                // Component substitution path. An intensity image is built as a weighted sum of
                // the upscaled ms bands plus an intercept, and the pan detail relative to that
                // intensity is then injected into each band, either additively (GS) or as a ratio
                // (Brovey).
                var weights = new float[bandCount];
                float intercept;

                // determine intensity weights
                if (csOptions.AutoIntensityWeights)
                {
                    // Automatic weights come from a least-squares fit of the pan, degraded to the
                    // ms grid, against the ms bands. Both sides are centred on their means before
                    // the fit.
                    var bandMeans = new float[bandCount];

                    for (int b = 0; b < bandCount; b++)
                    {
                        bandMeans[b] = (float)msRaster[b].ComputeStats(processInfo, false).mean;
                    }
                    float panMean = (float)panRaster[0].ComputeStats(processInfo, false).mean;

                    // A single-band float raster on the ms grid, with nodata float.MinValue, that
                    // receives the pan degraded to ms resolution.
                    using var l_msRasterNew = RasterCreator.CreateRaster<float, TBandData>(null,
                        new RasterInformation(msRaster, RasterPixelType.PT_FLOAT, float.MinValue, 1));

                    if (csOptions.DownScalingMode == DownScalingMode.Gauss)
                    {
                        // The Gaussian width grows with the resolution ratio. Example: a pan-to-ms
                        // ratio of 4 gives sigma 2 pan pixels.
                        var sigma = 0.5 * panToMsRatio;
                        int kernelSize = DataFilter.determineGaussFilterSize(sigma);
                        var filterLine = DataFilter.createFilterLine(DataFilter.FilterType.Gaussian, kernelSize, sigma);

                        if (isPxtOrPctPattern)
                        {
                            // With the special pixel pattern, filtering and decimation by
                            // panToMsStep happen in one pass, so every filtered sample lands on an
                            // ms pixel.
                            FilterBand(processInfo, panRaster[0], l_msRasterNew[0], panToMsStep, filterLine);
                        }
                        else
                        {
                            // Without the pattern, the pan is smoothed at full resolution and then
                            // resampled bilinearly onto the ms grid.
                            using var tmpPan = RasterCreator.CreateRaster<float, TBandData>(null, panRaster);
                            FilterBand(processInfo, panRaster[0], tmpPan[0], 1, filterLine);
                            l_msRasterNew.InsertResampled(processInfo, tmpPan, null, ResamplingTypes.Bilinear, 0.4, true, l_msRasterNew.getFullIndexExtent(), false);
                        }
                    }
                    else if (csOptions.DownScalingMode == DownScalingMode.PixelArea)
                    {
                        // The PixelArea mode resamples the pan onto the ms grid with cubic
                        // resampling and no prior smoothing. For other modes no degraded pan is
                        // written here.
                        l_msRasterNew.InsertResampled(processInfo, panRaster, null, ResamplingTypes.Cubic, 0.4, true, l_msRasterNew.getFullIndexExtent(), false);
                    }

                    progressBar?.IncrementProgress(currentProgressStep);

                    // sampling for offset and weights determination
                    int maxSampleCount = 10000000;
                    // The lists are sized up front for the maximum number of samples, which the
                    // step computed below keeps the sample count near.
                    var rows = new List<float[]>(maxSampleCount);
                    var b_vector = new List<float>(maxSampleCount);

                    float[] sampleRow = new float[bandCount];
                    // The sampling step is chosen so that (width / step) * (height / step) stays
                    // near the maximum. Example: a 20000 x 20000 ms chip gives sqrt(4e8 / 1e7) =
                    // 6.32, rounded up to 7.
                    int step = (int)Math.Ceiling(Math.Sqrt((double)msRaster.Width * msRaster.Height / maxSampleCount));

                    // The degraded pan and the ms chip share the ms grid, so the same x, y indexes
                    // both.
                    using var l_scaledPixels = l_msRasterNew[0].GetPixels();
                    float scaleNoData = (float)l_scaledPixels.Info.DoubleNoDataValue;

                    using (var l_progressSub = processInfo.Pbc?.Create("Collecting samples...",
                        ProgressStyle.Continuous))
                    {
                        using var l_msPixels = msRaster.GetPixels();

                        // One increment per sampled row, so the rows add up to about 1 over the
                        // whole loop.
                        var subProgressPart = 1.0f / msRaster.Height * step;

                        // Sampling starts at step rather than 0 and takes every step-th row and
                        // column, so the first row and column are never sampled.
                        for (int y = step; y < msRaster.Height; y += step)
                        {
                            for (int x = step; x < msRaster.Width; x += step)
                            {
                                // A sample is taken only where the degraded pan and every ms band
                                // are valid.
                                var c_pan = l_scaledPixels[x, y];
                                if (c_pan != scaleNoData)
                                {
                                    bool hasNoData = false;

                                    for (int b = 0; b < bandCount; ++b)
                                    {
                                        float v = l_msPixels[b][x, y];
                                        if (v == msNoData)
                                        {
                                            hasNoData = true;
                                            break;
                                        }

                                        // Each band value is centred on its band mean, and the pan
                                        // target below is centred on the pan mean, so the fit
                                        // mainly determines slopes.
                                        sampleRow[b] = v - bandMeans[b];
                                    }

                                    if (!hasNoData)
                                    {
                                        // An accepted row keeps its buffer and a fresh one is
                                        // allocated. A rejected row's buffer is simply overwritten
                                        // by the next sample.
                                        rows.Add(sampleRow);
                                        b_vector.Add(c_pan - panMean);

                                        sampleRow = new float[bandCount];
                                    }
                                }
                            }

                            l_progressSub?.IncrementProgress(subProgressPart);
                        }
                    }


                    using (var l_progressSub = processInfo.Pbc?.Create("Doing linear regression...", ProgressStyle.Marquee))
                    {
                        var arr = rows.ToArray();
                        var brr = b_vector.ToArray();

                        bool intercept_param = true;

                        var sw = Stopwatch.StartNew();
                        // With the intercept flag set, DirectMethod returns the intercept first
                        // and then one coefficient per band. It is fitted through the normal
                        // equations.
                        var regressionResult = MultipleRegression.DirectMethod(arr, brr, intercept_param);
                        var elapsed = sw.ElapsedMilliseconds;
                        processInfo.LogInfo($"Determined Intensity Weights in {elapsed} ms");

                        for (int b = 0; b < bandCount; b++)
                        {
                            // Band b's weight is at index b + 1 because index 0 holds the
                            // intercept.
                            weights[b] = regressionResult[b + 1];
                        }
                        intercept = regressionResult[0];

                        for (int b = 0; b < bandCount; b++)
                        {
                            processInfo.LogInfo($"Weight[{b}]: {weights[b]}");
                        }
                        if (intercept != 0.0)
                        {
                            processInfo.LogInfo($"Intercept: {intercept}");
                        }
                    }

                    progressBar?.IncrementProgress(currentProgressStep);
                }
                else
                {
                    // Manual weights are used without an intercept. The array must have at least
                    // bandCount entries, or the weighted sum below indexes past its end.
                    weights = csOptions.IntensityWeights.ToArray();
                    intercept = 0f;
                }

                // Intensity pixels that are never written keep this nodata value, and the later
                // passes skip them by comparing against it.
                float l_intensityNoData = float.MinValue;

                using (var intensity = RasterCreator.CreateRaster(null,
                    new RasterInformation(panRaster, RasterPixelType.PT_FLOAT, l_intensityNoData, 1),
                    RasterCreationOptions.Optimal, null, panRaster.BandDataMode) as DataRaster<float, TBandData>)
                {
                    // Block statistics are enabled before writing so that the later ComputeStats
                    // calls on the intensity can draw on them.
                    intensity.EnableComputeBlockStatsWhenUnloadingBlock();

                    using (var subProgressBar = processInfo.Pbc?.Create($"Computing intensity raster...", ProgressStyle.Continuous))
                    {
                        var intensityBand = intensity[0];
                        // With more than one worker thread the band is split into thread blocks.
                        // Item1 identifies the block, and Item2 gives its pixel range with
                        // inclusive Start and End.
                        var blocks = intensityBand.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ThreadBlocks : SplitBlockMode.None);
                        float subProgressStep = 1.0f / blocks.GetPartCount();

                        blocks.RunForBlocks(processInfo, (targetBlock) =>
                        {
                            // Each block opens its own pixel accessors, so parallel blocks share
                            // no reader or writer.
                            using (var intensityPixels = intensityBand.GetBlockPixels(targetBlock.Item1))
                            using (var upScaledMsPixels = msRasterUpScaled.GetPixels())
                            {
                                for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                                {
                                    for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                                    {
                                        bool hasNoData = false;
                                        // The intensity is the intercept plus each weight times
                                        // the upscaled band value. Example: intercept 0, weights
                                        // 0.3 and 0.7, and values 100 and 200 give 170.
                                        float v = intercept;

                                        for (int b = 0; b < bandCount; ++b)
                                        {
                                            float c = upScaledMsPixels[b][x, y];
                                            if (c == msUpScaledNoData)
                                            {
                                                hasNoData = true;
                                                break;
                                            }

                                            v += weights[b] * c;
                                        }

                                        // If any band is nodata, the intensity pixel is left
                                        // unwritten and keeps the intensity nodata value.
                                        if (!hasNoData)
                                        {
                                            intensityPixels[x, y] = v;
                                        }
                                    }
                                }
                            }
                            subProgressBar?.IncrementProgress(subProgressStep);
                        });
                    }
                    progressBar?.IncrementProgress(currentProgressStep);

                    // GS path. Each band gets the gain cov(I, MS_b) / var(I) times the pan detail
                    // relative to the intensity. Each band's mean is then shifted back to the
                    // upscaled ms mean.
                    if (options is GsPanSharpeningOptions gsPanSharpeningOptions)
                    {
                        var intensityStats = intensity[0].ComputeStats(processInfo, false);
                        var intensityMean = (float)intensityStats.mean;
                        // The variance is the square of the statistics' standard deviation.
                        var intensityVar = intensityStats.stdDev * intensityStats.stdDev;

                        var colorRasterUpscaledMean = new double[bandCount];

                        for (int b = 0; b < bandCount; b++)
                        {
                            colorRasterUpscaledMean[b] = msRasterUpScaled[b].ComputeStats(processInfo, false).mean;
                        }

                        var covariance = new double[bandCount];
                        long sampleCount = 0;

                        using (var subProgressBar = processInfo.Pbc?.Create($"Computing covariance between intensity and ms rasters...", ProgressStyle.Continuous))
                        {
                            var intensityBand = intensity[0];
                            var blocks = intensityBand.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ThreadBlocks : SplitBlockMode.None);
                            float subProgressStep = 1.0f / blocks.GetPartCount();

                            blocks.RunForBlocks(processInfo, (targetBlock) =>
                            {
                                int localSampleCounter = 0;
                                // Sums are gathered per block on the stack and merged once under
                                // the lock, so the shared array is touched once per block and not
                                // once per pixel.
                                Span<double> localCovariance = stackalloc double[bandCount];
                                localCovariance.Clear();

                                using (var intensityPixels = intensityBand.GetBlockPixels(targetBlock.Item1))
                                using (var upScaledMsPixels = msRasterUpScaled.GetPixels())
                                {
                                    for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                                    {
                                        for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                                        {
                                            var intensityValue = intensityPixels[x, y];
                                            if (intensityValue != l_intensityNoData)
                                            {
                                                localSampleCounter++;
                                                for (int b = 0; b < bandCount; b++)
                                                {
                                                    var scaledOrigColorValue = upScaledMsPixels[b][x, y];
                                                    localCovariance[b] += (intensityValue - intensityMean) * (scaledOrigColorValue - colorRasterUpscaledMean[b]);
                                                }
                                            }
                                        }
                                    }
                                }

                                // The covariance array doubles as the lock object for merging both
                                // the sums and the sample count.
                                lock (covariance)
                                {
                                    sampleCount += localSampleCounter;
                                    for (int b = 0; b < bandCount; b++)
                                    {
                                        covariance[b] += localCovariance[b];
                                    }
                                }

                                subProgressBar?.IncrementProgress(subProgressStep);
                            });

                            for (int b = 0; b < bandCount; b++)
                            {
                                // Each summed product is divided by the number of valid intensity
                                // pixels minus one.
                                covariance[b] /= (sampleCount - 1);
                            }
                        }
                        progressBar?.IncrementProgress(currentProgressStep);

                        var gains = new float[bandCount];
                        for (int b = 0; b < bandCount; b++)
                        {
                            // Example: a covariance of 120 with an intensity variance of 150 gives
                            // a gain of 0.8, so that band receives 80 percent of the detail.
                            gains[b] = (float)(covariance[b] / intensityVar);
                        }

                        processInfo.LogInfo("Using the following injection gains:");
                        for (int b = 0; b < bandCount; b++)
                        {
                            processInfo.LogInfo($"Gain[{b}]: {gains[b]}");
                        }

                        // The pan mean centres the pan in the detail term below, just as
                        // intensityMean centres the intensity.
                        float panMean = (float)panRaster[0].ComputeStats(processInfo, false).mean;

                        // Intermediate float result with nodata float.MinValue. Its block
                        // statistics feed the mean correction that follows.
                        using var tmpResult = RasterCreator.CreateRaster<float, TBandData>(null,
                            new RasterInformation(panRaster, RasterPixelType.PT_FLOAT, float.MinValue, bandCount));

                        tmpResult.EnableComputeBlockStatsWhenUnloadingBlock();

                        using (var subProgressBar = processInfo.Pbc?.Create($"Computing unequalized result...", ProgressStyle.Continuous))
                        {
                            var blocks = tmpResult.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ThreadBlocks : SplitBlockMode.None);
                            float subProgressStep = 1.0f / blocks.GetPartCount();

                            blocks.RunForBlocks(processInfo, (targetBlock) =>
                            {
                                using var l_panPixels = panRaster[0].GetPixels();
                                using var l_intensityPixels = intensity[0].GetPixels();
                                using var l_upScaledMsPixels = msRasterUpScaled.GetPixels();

                                using var l_tmpResultPixels = tmpResult.GetBlockPixels(targetBlock.Item1);

                                for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                                {
                                    for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                                    {
                                        var pan = l_panPixels[x, y];
                                        if (pan != panNoData)
                                        {
                                            var intensityValue = l_intensityPixels[x, y];
                                            if (intensityValue != l_intensityNoData)
                                            {
                                                for (int b = 0; b < bandCount; b++)
                                                {
                                                    float scaledOrigColorValue = l_upScaledMsPixels[b][x, y];

                                                    // The detail is the centred pan minus the centred
                                                    // intensity, scaled by the band gain. Example: pan -
                                                    // panMean = 50, intensity - intensityMean = 30 and
                                                    // gain 0.8 give +16.
                                                    var colorChange = gains[b] * (pan - panMean - (intensityValue - intensityMean));
                                                    float newValue = scaledOrigColorValue + colorChange;

                                                    l_tmpResultPixels[b][x, y] = newValue;
                                                }
                                            }
                                        }
                                    }
                                }

                                subProgressBar?.IncrementProgress(subProgressStep);
                            });
                        }
                        progressBar?.IncrementProgress(currentProgressStep);

                        var meanOffset = new float[bandCount];
                        for (int b = 0; b < bandCount; b++)
                        {
                            // The offset makes each fused band's mean equal the upscaled ms band's
                            // mean. Example: a fused mean of 212 and an ms mean of 200 give -12.
                            meanOffset[b] = (float)(-tmpResult[b].ComputeStats(processInfo, false).mean + msRasterUpScaled[b].ComputeStats(processInfo).mean);
                        }

                        var tmpResultNoData = (float)tmpResult.DoubleNoDataValue;

                        using (var subProgressBar = processInfo.Pbc?.Create($"Equalizing result...", ProgressStyle.Continuous))
                        {
                            var blocks = newRaster.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ThreadBlocks : SplitBlockMode.None);
                            float subProgressStep = 1.0f / blocks.GetPartCount();

                            blocks.RunForBlocks(processInfo, (targetBlock) =>
                            {
                                using var l_tmpResultPixels = tmpResult.GetPixels();

                                using var l_newRasterPixels = newRaster.GetBlockPixels(targetBlock.Item1);

                                for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                                {
                                    for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                                    {
                                        for (int b = 0; b < bandCount; b++)
                                        {
                                            float colorValue = l_tmpResultPixels[b][x, y];
                                            if (colorValue != tmpResultNoData)
                                            {
                                                // The offset is added, values below the floor are
                                                // raised to it, and SetDoubleClamped writes the
                                                // result in the output pixel type.
                                                float newValue = Math.Max(newRasterMinValue, colorValue + meanOffset[b]);
                                                l_newRasterPixels[b].SetDoubleClamped(x, y, newValue);
                                            }
                                        }
                                    }
                                }

                                subProgressBar?.IncrementProgress(subProgressStep);
                            });
                        }
                        progressBar?.IncrementProgress(currentProgressStep);
                    }
                    else if (options is BtPanSharpeningOptions btPanSharpeningOptions)
                    {
                        float panScale;
                        float panOffset;
                        // With equalisation, the pan is linearly mapped to the intensity's mean
                        // and standard deviation before the ratio is taken. Without it the pan is
                        // used as is.
                        if (btPanSharpeningOptions.Equalize)
                        {
                            var intensityStats = intensity[0].ComputeStats(processInfo, false);
                            var panStats = panRaster[0].ComputeStats(processInfo, false);
                            // Example: intensity std 40 and pan std 80 give scale 0.5. With
                            // intensity mean 150 and pan mean 260, the offset is 150 - 130 = 20.
                            panScale = (float)(intensityStats.stdDev / panStats.stdDev);
                            panOffset = (float)(intensityStats.mean - panStats.mean * panScale);
                        }
                        else
                        {
                            panScale = 1.0f;
                            panOffset = 0.0f;
                        }

                        using (var subProgressBar = processInfo.Pbc?.Create($"Computing result...", ProgressStyle.Continuous))
                        {
                            var blocks = newRaster.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ThreadBlocks : SplitBlockMode.None);
                            float subProgressStep = 1.0f / blocks.GetPartCount();

                            blocks.RunForBlocks(processInfo, (targetBlock) =>
                            {
                                using var panPixels = panRaster[0].GetPixels();
                                using var intensityPixels = intensity[0].GetPixels();
                                using var upScaledMsPixels = msRasterUpScaled.GetPixels();

                                using var newRasterPixels = newRaster.GetBlockPixels(targetBlock.Item1);

                                for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                                {
                                    for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                                    {
                                        var pan = panPixels[x, y];
                                        if (pan != panNoData)
                                        {
                                            var intensityValue = intensityPixels[x, y];

                                            if (intensityValue != l_intensityNoData)
                                            {
                                                // Brovey output multiplies each band by pan /
                                                // intensity. Example: band 100, adjusted pan 240 and
                                                // intensity 200 give 120.
                                                var panLocal = pan * panScale + panOffset;

                                                for (int b = 0; b < bandCount; b++)
                                                {
                                                    var scaledOrigColorValue = upScaledMsPixels[b][x, y];
                                                    // Adding float.Epsilon changes the denominator only
                                                    // when the intensity is zero or subnormal.
                                                    var newValue = Math.Max(newRasterMinValue, scaledOrigColorValue * (panLocal / (intensityValue + float.Epsilon)));
                                                    newRasterPixels[b].SetDoubleClamped(x, y, newValue);
                                                }
                                            }
                                        }
                                    }
                                }

                                subProgressBar?.IncrementProgress(subProgressStep);
                            });
                        }
                        progressBar?.IncrementProgress(currentProgressStep);
                    }
                }
            }
            else if (options is BaseMraSharpeningOptions mraOptions)
            {
                // GLP path. Each band is scaled by the ratio of the pan to a low-pass pan whose
                // filter is shaped by that band's GNyq value. Any other MRA options type throws.
                var fusionHelper_glp = options as GlpSharpeningOptions;
                if (fusionHelper_glp != null)
                {
                    float[] gnyq;
                    // A missing or empty GNyq list gives every band the value 0.29. A supplied
                    // list must have at least bandCount entries.
                    if (fusionHelper_glp.GNyq == null || !fusionHelper_glp.GNyq.Any())
                    { gnyq = Enumerable.Repeat(0.29f, bandCount).ToArray(); }
                    else
                    { gnyq = fusionHelper_glp.GNyq.ToArray(); }

                    // Filtered pans are cached by GNyq value, so bands with equal values share one
                    // raster. All of them are disposed in the finally block.
                    var filteredPanRasters = new Dictionary<float, DataRaster<float, TBandData>>();

                    try
                    {
                        for (int b = 0; b < bandCount; ++b)
                        {
                            float gny = gnyq[b];

                            if (!filteredPanRasters.ContainsKey(gny))
                            {
                                // do the filtering,
                                // according to what the scale difference between pan and ms is we use a specific filter kernel
                                // using non separable filtering is too slow when image is too big and kernel too large,
                                // therefore we have to do the filtering separately on a line kernel
                                var filterLine = Enumerable.Select(GetLowPassFilterLine(processInfo, gnyq[b], panToMsRatio), (v) => (float)v).ToArray();

                                // With the special pattern and ResampleFilteredPan, the pan is
                                // filtered and decimated to the ms grid and then upscaled back the
                                // same way as the ms. Otherwise it is filtered at full pan
                                // resolution.
                                DataRaster<float, TBandData> panRasterScaled;
                                if (doPolyUpscaling && fusionHelper_glp.ResampleFilteredPan)
                                {
                                    using var tmpPan = RasterCreator.CreateRaster<float, TBandData>(null,
                                        new RasterInformation(msRaster, RasterPixelType.PT_FLOAT, float.MinValue, 1));

                                    FilterBand(processInfo, panRaster[0], tmpPan[0], panToMsStep, filterLine);
                                    panRasterScaled = UpscaleImageSpecial(processInfo, tmpPan, panRaster, false);
                                }
                                else
                                {
                                    if (fusionHelper_glp.ResampleFilteredPan)
                                    {
                                        processInfo.LogWarning("ResampleFilteredPan is enabled but not possible because pan and ms do not match pattern.");
                                    }

                                    // The filtered pan copies the pan raster's layout, and
                                    // FilterBand with step 1 fills every pixel that has enough
                                    // valid neighbours.
                                    panRasterScaled = RasterCreator.CreateRaster<float, TBandData>(null,
                                        panRaster);
                                    FilterBand(processInfo, panRaster[0], panRasterScaled[0], 1, filterLine);
                                }
                                filteredPanRasters.Add(gny, panRasterScaled);
                            }
                        }

                        progressBar?.IncrementProgress(currentProgressStep);

                        // bandOffsetArr und bandScaleArr entsprechen ungefaehr den intercept und den weights bzw. dem scaling der Regression
                        var bandScaleArr = new float[bandCount];
                        var bandOffsetArr = new float[bandCount];

                        // Pan statistics are needed for both equalisation and the ExtraSharp
                        // threshold. The condition guarantees they exist whenever either feature
                        // is active.
                        BandStats panStats = null;
                        if (fusionHelper_glp.Equalize || fusionHelper_glp.ExtraSharp > 0f)
                        {
                            panStats = panRaster[0].ComputeStats(processInfo, false);
                        }

                        if (fusionHelper_glp.Equalize)
                        {
                            for (int b = 0; b < bandCount; ++b)
                            {
                                BandStats colorStats = msRasterUpScaled[b].ComputeStats(processInfo, false);
                                // Equalisation maps the pan to each band's mean and standard
                                // deviation. Example: band std 30 and pan std 60 give scale 0.5,
                                // and band mean 100 with pan mean 180 gives offset 10.
                                bandScaleArr[b] = (float)(colorStats.stdDev / panStats.stdDev);
                                bandOffsetArr[b] = (float)(colorStats.mean - panStats.mean * bandScaleArr[b]);
                            }
                        }
                        else
                        {
                            for (int b = 0; b < bandCount; ++b)
                            {
                                bandScaleArr[b] = 1f;
                                bandOffsetArr[b] = 0f;
                            }
                        }

                        using (var subProgressBar = processInfo.Pbc?.Create($"Computing result...", ProgressStyle.Continuous))
                        {
                            var blocks = newRaster.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ThreadBlocks : SplitBlockMode.None);
                            float subProgressStep = 1.0f / blocks.GetPartCount();

                            blocks.RunForBlocks(processInfo, (targetBlock) =>
                            {
                                for (int b = 0; b < bandCount; ++b)
                                {
                                    // Each band uses the filtered pan built for its own GNyq
                                    // value.
                                    var panRasterScaled = filteredPanRasters[gnyq[b]];
                                    float panRasterScaledNodata = (float)panRasterScaled.DoubleNoDataValue;

                                    float scale = bandScaleArr[b];
                                    float offset = bandOffsetArr[b];

                                    // The accessors are reopened for every band of every block.
                                    // The writer covers only the current block of the current
                                    // band.
                                    using (var panRasterScaledPixels = panRasterScaled[0].GetPixels())
                                    using (var panRasterPixels = panRaster[0].GetPixels())
                                    using (var msUpScaledPixels = msRasterUpScaled[b].GetPixels())
                                    using (var newRasterPixels = newRaster[b].GetBlockPixels(targetBlock.Item1))
                                    {
                                        for (int y = targetBlock.Item2.Start.Y; y <= targetBlock.Item2.End.Y; y++)
                                        {
                                            for (int x = targetBlock.Item2.Start.X; x <= targetBlock.Item2.End.X; x++)
                                            {
                                                var panPixelValue = panRasterPixels[x, y];
                                                // Pixels with nodata in the pan, filtered pan or
                                                // upscaled ms are skipped and stay as the target
                                                // raster was created.
                                                if (panPixelValue == panNoData) continue;

                                                var panRasterScaledPixelValue = panRasterScaledPixels[x, y];
                                                if (panRasterScaledPixelValue == panRasterScaledNodata) continue;

                                                // In https://iopscience.iop.org/article/10.1088/1755-1315/413/1/012014/pdf they modified the formula to
                                                // "New method :  HRPan = LRPan + beta (HRPan – LRPan)"
                                                // but this in not cool because the result LRPan - beta LRPan does not make sense
                                                // the right formula must be:  HRPan = beta LRPan + (1 - beta) HRPan
                                                // we reorder to:               HRPan = LRPan + (1 - beta) * (HRPan - LRPan) = LRPan + (HRPan - LRPan) - beta * (HRPan - LRPan)
                                                if (fusionHelper_glp.ExtraSharp > 0.0f)
                                                {
                                                    // Pan detail larger than ExtraSharpThresh standard
                                                    // deviations is amplified. Example: pan 120,
                                                    // low-pass 100 and ExtraSharp 0.5 give 130, provided
                                                    // 20 exceeds the threshold.
                                                    var panDifferenceValue = panPixelValue - panRasterScaledPixelValue;
                                                    if (Math.Abs(panDifferenceValue) > fusionHelper_glp.ExtraSharpThresh * panStats.stdDev)
                                                    {
                                                        panPixelValue += fusionHelper_glp.ExtraSharp * panDifferenceValue;
                                                    }
                                                }

                                                var colorUpscaledPixelValue = msUpScaledPixels[x, y];
                                                if (colorUpscaledPixelValue == msUpScaledNoData) continue;

                                                // q is the ratio of the adjusted pan to the adjusted
                                                // low-pass pan. Example: 130 over 100 scales a band
                                                // value of 50 to 65.
                                                var q = (panPixelValue * scale + offset) / (panRasterScaledPixelValue * scale + offset);

                                                // this is interpreted as having no value, because we have divisions by zero, which have to be covered separately
                                                float newValue;
                                                // A non-positive numerator or denominator makes the
                                                // ratio meaningless, so the pixel is set to the
                                                // minimum valid value instead.
                                                if (panPixelValue * scale + offset <= 0.0f || panRasterScaledPixelValue * scale + offset <= 0.0f)
                                                {
                                                    newValue = newRasterMinValue;
                                                }
                                                else
                                                {
                                                    newValue = Math.Max(newRasterMinValue, colorUpscaledPixelValue * q);
                                                }

                                                // Writes in the output pixel type of the current
                                                // band's block.
                                                newRasterPixels.SetDoubleClamped(x, y, newValue);
                                            }
                                        }
                                    }
                                }

                                subProgressBar?.IncrementProgress(subProgressStep);
                            });
                        }
                        progressBar?.IncrementProgress(currentProgressStep);
                    }
                    finally
                    {
                        // Runs even when fusion throws, so cached filtered pans are always
                        // released.
                        foreach (var filteredPanRaster in filteredPanRasters.Values)
                        {
                            filteredPanRaster.Dispose();
                        }
                        filteredPanRasters.Clear();
                    }
                }
                else
                {
                    // Only GLP is handled among the multiresolution option types.
                    throw new Exception("Invalid PanSharpeningOptions Type");
                }
            }
            else
            {
                // The options must belong to either the component substitution family or the
                // multiresolution family.
                throw new Exception("Invalid PanSharpeningOptions Type");
            }
            return newRaster;
        }

        /// <summary>
        /// Builds a normalised 1D low-pass kernel whose response is set by GNyq and the pan-to-ms
        /// ratio. A 41 x 41 Gaussian is treated as a frequency response and inverse-transformed.
        /// The result is centred and windowed with a Kaiser window, its negligible rim is cropped,
        /// and its centre row becomes the separable line kernel for FilterBand.
        /// </summary>
        public static double[] GetLowPassFilterLine(ProcessInfo processInfo, float GNyq, float ratio)
        {
            // N is the kernel radius, so M = 41 is the full width of the square working kernel.
            int N = 20;
            int M = 2 * N + 1;

            double factor = 1.0 / ratio;
            // Sigma is chosen from GNyq and the grid width M scaled by the ms frequency factor.
            // Example: ratio 4 and GNyq 0.29 give sqrt(5.125^2 / 2.476), about 3.26.
            double sigma = Math.Sqrt((M * (factor / 2)).Square() / (-2 * Math.Log(GNyq)));
            double[] G = FilterKernel.CreateGauss(M, sigma, true).Kernel2D;

            double max = G.Max();
            var G1 = G.ToArray();
            // Scaling the peak to 1 makes the array a response whose highest value is 1.
            DataFilter.multiplyFilter(G1, 1 / max);

            var G2 = G1.Select(d => new Complex(d, 0)).ToArray();

            // The array is taken as spectrum samples on an M x M grid. AsymmetricScaling applies
            // the 1 / (M*M) scaling on the inverse transform.
            Fourier.Inverse2D(G2, M, M, FourierOptions.AsymmetricScaling);

            // fftshift moves the zero-offset sample to the centre, and the magnitude drops the
            // complex phase.
            var G_3 = fftshift(G2, N).Select(c => c.Magnitude).ToArray();

            // A 2D window built from a 41-sample Kaiser window tapers the spatial kernel towards
            // its edges.
            double[] G5 = DataFilter.create2DKernelFrom1DHuang(kaiser(M));
            double[] G6 = new double[G_3.Length];

            for (int n = 0; n < G6.Length; ++n)
            {
                G6[n] = G_3[n] * G5[n];
            }

            var G6_sum = G6.Sum();
            // After windowing, the kernel is rescaled so that its coefficients sum to 1.
            DataFilter.multiplyFilter(G6, 1 / G6_sum);

            // Outer rings whose centre-row values fall below 1 percent of the mean coefficient are
            // cropped away.
            extractRelevantPartFromSymmetricFilter(G6, N, 0.01, out var relevantFilter, out var relevantRadius);

            int size = 2 * relevantRadius + 1;

            var G7 = new double[size];

            for (int n = 0; n < size; ++n)
            {
                // Takes the centre row of the cropped square, which is relevantRadius rows down.
                G7[n] = relevantFilter[n + relevantRadius * size];
            }
            // normalize kernel as the name says
            var G8_sum = G7.Sum();
            // The centre row alone does not sum to 1, so it is normalised again to keep filtered
            // values at the input level.
            DataFilter.multiplyFilter(G7, 1 / G8_sum);
            return G7;
        }


        /// <summary>
        /// Polynomial approximation of the zeroth-order modified Bessel function of the first kind.
        /// One polynomial in (x/3.75)^2 is used for |x| below 3.75, and an exp(|x|)/sqrt(|x|) form
        /// in 3.75/|x| is used above it.
        /// </summary>
        public static double I0(double x)
        {
            var absX = Math.Abs(x);

            if (absX < 3.75)
            {
                var y = x / 3.75;
                y *= y;

                return 1.0 + y * (3.5156229 + y * (3.0899424 + y * (1.2067492 +
                    y * (0.2659732 + y * (0.0360768 + y * 0.0045813)))));
            }
            else
            {
                var y = 3.75 / absX;

                return (Math.Exp(absX) / Math.Sqrt(absX)) * (0.39894228 + y * (0.01328592 +
                    y * (0.00225319 + y * (-0.00157565 + y * (0.00916281 + y *
                        (-0.02057706 + y * (0.02635537 + y * (-0.01647633 + y * 0.00392377))))))));
            }
        }


        /// <summary>
        /// Kaiser window sample n of a window spanning 0..N: I0(beta * sqrt(1 - ((n -
        /// N/2)/(N/2))^2)) / I0(beta). It is 1 at n = N/2 and 1 / I0(beta) at both ends.
        /// </summary>
        public static double kaiser(int N, double beta, int n)
        {
            double coeff = I0(beta * Math.Sqrt(1.0 - (n - 0.5 * N).Square() / (0.5 * N).Square()));
            return coeff / I0(beta);
        }

        /// <summary>
        /// Fills L samples with N = L - 1. With the default beta 0.5, I0(0.5) is about 1.0635, so
        /// the ends are about 0.94 and the taper is gentle.
        /// </summary>
        public static double[] kaiser(int L, double beta = 0.5)
        {
            int N = L - 1;

            var result = new double[L];
            for (int n = 0; n <= N; ++n)
            {
                result[n] = kaiser(N, beta, n);
            }

            return result;
        }

        /// <summary>
        /// Resamples the ms raster onto the target grid as a float raster with nodata
        /// float.MinValue. Statistics are computed while writing only when needsStats is set.
        /// </summary>
        public static DataRaster<float, TBandData> UpscaleImageSimple<TBandData>(ProcessInfo processInfo,
            DataRaster<float, TBandData> orig, RasterInformation targetInfo, UpScalingMode upscalingMode, bool needsStats)
            where TBandData : struct, IBandData<float>
        {
            // Bilinear maps to bilinear resampling; every other mode, including a rejected Poly23,
            // maps to bicubic.
            var resampleMode = ResamplingTypes.Bicubic;
            if (upscalingMode == UpScalingMode.Bilinear)
            {
                resampleMode = ResamplingTypes.Bilinear;
            }

            // Width, height, origin, cell size and spatial reference come from the target, and the
            // band count from the source.
            var newInformation = new RasterInformation(targetInfo.Width, targetInfo.Height, RasterPixelType.PT_FLOAT,
                float.MinValue, orig.BandCount, targetInfo.Origin, targetInfo.CellSize, targetInfo.SpatRef);

            var newRaster = RasterCreator.CreateRaster<float, TBandData>(null, newInformation);
            if (needsStats)
            {
                newRaster.EnableComputeBlockStatsWhenUnloadingBlock();
            }

            newRaster.InsertResampled(processInfo, orig, null, resampleMode, 0.4, true, newRaster.getFullIndexExtent(), false);

            return newRaster;
        }

        /// <summary>
        /// Applies a separable 1D filter to a band and writes every step-th filtered pixel into the
        /// target at (x / step, y / step). Nodata pixels are left out and the remaining weights
        /// renormalised. A vertical pass fills a line buffer with weighted sums and weight totals,
        /// and a horizontal pass combines them.
        /// </summary>
        public static void FilterBand<TBandData>(ProcessInfo processInfo,
            Band<float, TBandData> sourceBand, Band<float, TBandData> targetBand, int step, float[] filterLine)
            where TBandData : struct, IBandData<float>
        {
            int width = sourceBand.Width;
            int height = sourceBand.Height;
            // The radius assumes an odd-length filter centred at index filterRadius.
            int filterRadius = filterLine.Length / 2;
            float noData = (float)sourceBand.Info.DoubleNoDataValue;

            // Samples sit in the middle of each step cell. Example: step 4 gives offset 2, so rows
            // 2, 6 and 10 are written to target rows 0, 1 and 2. With step 1 every row is used.
            int offset = step / 2;

            // One increment per filtered row.
            var progressStep = 1.0f / height * step;

            using var progressBar = processInfo.Pbc?.Create($"Filtering...", ProgressStyle.Continuous);

            if (processInfo.WorkerThreadCount > 1)
            {
                // Each worker thread gets its own line buffer from localInit, which localFinally
                // disposes. Rows from Line() are processed independently.
                System.Threading.Tasks.Parallel.ForEach(Line(), processInfo.CreateParallelOptions(), () => new UnsafeArray<(float, float)>(width),
                    (y, state, line) =>
                    {
                        using var l_sourcePixels = sourceBand.GetPixels();
                        using var l_targetPixels = targetBand.GetPixels();

                        int firstFilteredY, lastFilteredY;

                        // Taps that would fall above row 0 or below the last row are skipped.
                        // Example: radius 3 and y = 1 start at tap 2, whose source row is 1 - 3 +
                        // 2 = 0.
                        int pos = 0 - (y - filterRadius);
                        if (pos > 0)
                        {
                            firstFilteredY = pos;
                        }
                        else
                        {
                            firstFilteredY = 0;
                        }

                        pos = y + filterRadius - (height - 1);
                        if (pos > 0)
                        {
                            lastFilteredY = (filterLine.Length - 1) - pos;
                        }
                        else
                        {
                            lastFilteredY = (filterLine.Length - 1);
                        }

                        // For every column, the vertical pass stores the weighted sum of valid
                        // pixels and the sum of their weights as a pair.
                        for (int x = 0; x < width; x++)
                        {
                            float resultValue = 0.0f;
                            float resultSumWithCoefficients = 0.0f;
                            for (int i = firstFilteredY; i <= lastFilteredY; ++i)
                            {
                                float pixelValue = l_sourcePixels[x, y - filterRadius + i];
                                if (pixelValue != noData)
                                {
                                    float coefficient = filterLine[i];
                                    resultSumWithCoefficients += coefficient;
                                    resultValue += coefficient * pixelValue;
                                }
                            }
                            line[x] = (resultValue, resultSumWithCoefficients);
                        }

                        // The horizontal pass runs only on output columns and weights both stored
                        // sums with the same coefficients. Dividing them later renormalises over
                        // all valid taps in two dimensions.
                        for (int x = offset; x < width; x += step)
                        {
                            pos = 0 - (x - filterRadius);
                            if (pos > 0)
                            {
                                firstFilteredY = pos;
                            }
                            else
                            {
                                firstFilteredY = 0;
                            }

                            pos = x + filterRadius - (width - 1);
                            if (pos > 0)
                            {
                                lastFilteredY = (filterLine.Length - 1) - pos;
                            }
                            else
                            {
                                lastFilteredY = (filterLine.Length - 1);
                            }

                            float resultValue = 0.0f;
                            float resultSumWithCoefficients = 0.0f;
                            for (int i = firstFilteredY; i <= lastFilteredY; ++i)
                            {
                                float coefficient = filterLine[i];
                                var lineValue = line[x - filterRadius + i];
                                resultValue += coefficient * lineValue.Item1;
                                resultSumWithCoefficients += coefficient * lineValue.Item2;
                            }

                            // Only pixels where more than half of the kernel weight came from
                            // valid input are written, assuming a kernel that sums to 1. The rest
                            // keep the target's existing value.
                            if (resultSumWithCoefficients > 0.5f)
                            {
                                // Integer division maps sample positions back to target indexes.
                                // Example: x = 6 with step 4 gives column 1.
                                l_targetPixels[x / step, y / step] = resultValue / resultSumWithCoefficients;
                            }
                        }

                        progressBar?.IncrementProgress(progressStep);

                        return line;
                    }, (line) =>
                    {
                        line.Dispose();
                    });
            }
            else
            {
                // The sequential path reuses one line buffer for all rows.
                using var l_line = new UnsafeArray<(float, float)>(width);

                for (int y = offset; y < height; y += step)
                {
                    DoLine(y, null, l_line);

                    // Cancellation is checked between rows only in the sequential path.
                    processInfo.ThrowIfCancellationRequested();
                }
            }

            // local functions

            IEnumerable<int> Line()
            {
                // Yields the same rows as the sequential loop, so both paths write the same target
                // pixels.
                for (int y = offset; y < height; y += step)
                {
                    yield return y;
                }
            }

            // The sequential form of the row filter, the same steps as the parallel lambda. It
            // returns the buffer so that it matches the lambda's shape.
            UnsafeArray<(float, float)> DoLine(int y, System.Threading.Tasks.ParallelLoopState state, UnsafeArray<(float, float)> line)
            {
                using var l_sourcePixels = sourceBand.GetPixels();
                using var l_targetPixels = targetBand.GetPixels();

                int firstFilteredY, lastFilteredY;

                int pos = 0 - (y - filterRadius);
                if (pos > 0)
                {
                    firstFilteredY = pos;
                }
                else
                {
                    firstFilteredY = 0;
                }

                pos = y + filterRadius - (height - 1);
                if (pos > 0)
                {
                    lastFilteredY = (filterLine.Length - 1) - pos;
                }
                else
                {
                    lastFilteredY = (filterLine.Length - 1);
                }

                for (int x = 0; x < width; x++)
                {
                    float resultValue = 0.0f;
                    float resultSumWithCoefficients = 0.0f;
                    for (int i = firstFilteredY; i <= lastFilteredY; ++i)
                    {
                        float pixelValue = l_sourcePixels[x, y - filterRadius + i];
                        if (pixelValue != noData)
                        {
                            float coefficient = filterLine[i];
                            resultSumWithCoefficients += coefficient;
                            resultValue += coefficient * pixelValue;
                        }
                    }
                    line[x] = (resultValue, resultSumWithCoefficients);
                }

                for (int x = offset; x < width; x += step)
                {
                    pos = 0 - (x - filterRadius);
                    if (pos > 0)
                    {
                        firstFilteredY = pos;
                    }
                    else
                    {
                        firstFilteredY = 0;
                    }

                    pos = x + filterRadius - (width - 1);
                    if (pos > 0)
                    {
                        lastFilteredY = (filterLine.Length - 1) - pos;
                    }
                    else
                    {
                        lastFilteredY = (filterLine.Length - 1);
                    }

                    float resultValue = 0.0f;
                    float resultSumWithCoefficients = 0.0f;
                    for (int i = firstFilteredY; i <= lastFilteredY; ++i)
                    {
                        float coefficient = filterLine[i];
                        var lineValue = line[x - filterRadius + i];
                        resultValue += coefficient * lineValue.Item1;
                        resultSumWithCoefficients += coefficient * lineValue.Item2;
                    }

                    if (resultSumWithCoefficients > 0.5f)
                    {
                        l_targetPixels[x / step, y / step] = resultValue / resultSumWithCoefficients;
                    }
                }

                progressBar?.IncrementProgress(progressStep);

                return line;
            }
        }

        /// <summary>
        /// Filtering in the horizontal direction
        /// </summary>
        private static bool TryGetRowFiltered<TBandData>(BandPixels<float, TBandData> band, double[] filter, int X, int Y, int step, out float result)
            where TBandData : struct, IBandData<float>
        {
            double noData = band.Info.DoubleNoDataValue;

            int bandWidth = band.Info.Width;

            int firstFilteredY = 0;
            int lastFilteredY = filter.Length - 1;

            // Taps sit at X, X + step and so on up to X + step*(length-1), so X is the first tap
            // and not the centre. Leading and trailing taps outside the row are dropped.
            while (X + step * firstFilteredY < 0) { ++firstFilteredY; }
            while (X + step * lastFilteredY >= bandWidth) { lastFilteredY--; }

            double resultValue = 0.0;
            double resultSumWithCoefficients = 0.0;

            for (int i = firstFilteredY; i <= lastFilteredY; ++i)
            {
                double v = band[X + step * i, Y];
                if (v != noData)
                {
                    double c = filter[i];
                    resultSumWithCoefficients += c;
                    resultValue += c * v;
                }
            }

            // The result is computed before the check and can be NaN or infinite when no tap is
            // valid. Callers must use it only when true is returned, which means more than half
            // the weight was valid.
            result = (float)(resultValue / resultSumWithCoefficients);
            return resultSumWithCoefficients > 0.5;
        }

        /// <summary>
        /// Vertical counterpart of TryGetRowFiltered. Taps run down the column from Y in increments
        /// of step, with the same clipping, nodata skipping and more-than-half-weight test.
        /// </summary>
        private static bool TryGetColumnFiltered<TBandData>(BandPixels<float, TBandData> band, double[] filter, int X, int Y, int step, out float result)
            where TBandData : struct, IBandData<float>
        {
            double noData = band.Info.DoubleNoDataValue;
            int bandHeight = band.Info.Height;

            int firstFilteredY = 0;
            int lastFilteredY = filter.Length - 1;

            while (Y + step * firstFilteredY < 0) { ++firstFilteredY; }
            while (Y + step * lastFilteredY >= bandHeight) { lastFilteredY--; }

            double resultValue = 0.0;
            double resultSumWithCoefficients = 0.0;

            for (int i = firstFilteredY; i <= lastFilteredY; ++i)
            {
                double v = band[X, Y + step * i];
                if (v != noData)
                {
                    double c = filter[i];
                    resultSumWithCoefficients += c;
                    resultValue += c * v;
                }
            }

            result = (float)(resultValue / resultSumWithCoefficients);
            return resultSumWithCoefficients > 0.5;
        }

        /// <summary>
        /// Formats a row-major array as text, one row per line and four decimals per value, after
        /// checking that the size matches width * height.
        /// </summary>
        public static string arrayToString(double[] arr, int width, int height)
        {
            if (arr.Length != width * height) throw new Exception("Dimensions do not match array size");

            var stream = new System.IO.StringWriter();

            for (int r = 0; r < height; r++)
            {
                for (int c = 0; c < width; c++)
                {
                    stream.Write(arr[c + r * width].ToString("0.0000"));
                    stream.Write(" ");
                }
                stream.WriteLine();
            }

            return stream.ToString();
        }

        /// <summary>
        /// Float version with the same layout and size check as the double version.
        /// </summary>
        public static string arrayToString(float[] arr, int width, int height)
        {
            if (arr.Length != width * height) throw new Exception("Dimensions do not match array size");

            var stream = new System.IO.StringWriter();

            for (int r = 0; r < height; r++)
            {
                for (int c = 0; c < width; c++)
                {
                    stream.Write(arr[c + r * width].ToString("0.0000"));
                    stream.Write(" ");
                }
                stream.WriteLine();
            }

            return stream.ToString();
        }

        /// <summary>
        /// Crops a square (2R+1)^2 kernel to a smaller centred square whose radius drops by one for
        /// each centre-row value left of the centre that falls below the threshold. The crop is
        /// then rescaled towards the original sum.
        /// </summary>
        public static void extractRelevantPartFromSymmetricFilter(double[] filter, int R, double relevantThreshFactor, out double[] relevantFilter, out int relevantR)
        {
            int size = 2 * R + 1;
            double sum = filter.Sum();
            // The threshold is the given factor times the mean coefficient. Example: R = 20, sum 1
            // and factor 0.01 give 0.01 / 1681, about 5.9e-6.
            double avg = relevantThreshFactor * sum / filter.Length;

            relevantR = R;

            // Only the left half of the centre row is inspected. Values below the threshold are
            // counted even when they are not contiguous from the edge.
            for (int s = 0; s < R; s++)
            {
                if (filter[s + R * size] < avg)
                {
                    relevantR -= 1;
                }
            }

            int relevantSize = 2 * relevantR + 1;

            relevantFilter = new double[relevantSize * relevantSize];

            // offsetR is the number of rings removed on each side. It shifts every cropped row and
            // column into the original kernel.
            int offsetR = R - relevantR;
            for (int r = 0; r < relevantSize; r++)
            {
                for (int c = 0; c < relevantSize; c++)
                {
                    relevantFilter[c + r * relevantSize] = filter[c + offsetR + (r + offsetR) * size];
                }
            }

            // The original total is passed to normalizeFilterToSum so that the crop keeps the
            // uncropped kernel's level.
            DataFilter.normalizeFilterToSum(relevantFilter, sum);
        }

        /// <summary>
        /// Cyclically shifts a square (2*radius+1)^2 array so that element 0 moves to the centre.
        /// Example: radius 2 and size 5 give result[2] = arr[0] and result[0] = arr[3] along each
        /// axis.
        /// </summary>
        public static T[] fftshift<T>(T[] arr, int radius)
        {
            var result = new T[arr.Length];
            int size = 2 * radius + 1;

            for (int r = 0; r < size; ++r)
            {
                for (int c = 0; c < size; ++c)
                {
                    result[c + r * size] = arr[((size + c - radius) % size) + ((size + r - radius) % size) * size];
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of fftshift for odd sizes, so the centre element returns to index 0. Example:
        /// radius 2 gives result[0] = arr[2] and result[3] = arr[0] along each axis.
        /// </summary>
        public static T[] ifftshift<T>(T[] arr, int radius)
        {
            var result = new T[arr.Length];
            int size = 2 * radius + 1;

            for (var r = 0; r < size; ++r)
            {
                for (var c = 0; c < size; ++c)
                {
                    result[c + r * size] = arr[(c + radius) % size + (r + radius) % size * size];
                }
            }

            return result;
        }

    }
}
