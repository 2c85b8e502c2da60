/*
 * Sharpens each band of a raster into a new raster, using a Gaussian line kernel, a strength
 * factor and an optional per-band threshold. RunInternal deletes old output files and, when
 * needed, swaps in a temporary copy of the input that has NoData 0. It then creates an output with
 * the same layout and processes the bands in order while reporting progress. The Disposer frees
 * the temporary copy on exit. Any failure disposes the partial output before the exception is
 * rethrown.
 */
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using CommandLine;
using QUARONEX.LibGo.Data.AppRunner;

namespace QUARONEX.LibGo.Data
{
    [AllowCancel]
    [System.ComponentModel.Description("Simple Raster Sharpening App.")]
    public class RasterSharpeningApp : RasterCreationApp<RasterAppResult>
    {
        [PathProp(PathType.FileOpen)]
        [Option(Required = true, HelpText = "The path to the raster file to be processed.")]
        public EventualRaster Input { get; set; }

        [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")]
        [Option(Required = true, HelpText = "The path for the output raster file.")]
        public string Output { get; set; }

        [Option(Default = 2, HelpText = "The radius of the smoothing filter.")]
        public int FilterRadius { get; set; } = 2;

        [Option(Default = 1.0)]
        public double Factor { get; set; } = 1;

        [Option(Default = 0.0)]
        public double Threshold { get; set; } = 0;

        public override bool CheckInput(IList<InvalidInputError> problems, bool checkRequired)
        {
            bool ok = base.CheckInput(problems, checkRequired);

            // Only FilterRadius is validated: it must be at least 1. Factor and Threshold are not
            // checked.
            if (this.FilterRadius < 1)
            {
                ok = false;
                problems.Add("Invalid FilterRadius.");
            }

            return ok;
        }

        protected override RasterAppResult RunInternal(ProcessInfo processInfo)
        {
            // Progress is not reported when processInfo has no Pbc, because every use of the
            // reporter goes through ?.
            using (var progressReporter = processInfo.Pbc?.Create("Sharpening Raster...", ProgressStyle.Continuous))
            {
                DataRaster inputRaster = Input.Get();

                QUARONEX.LibGo.Helpers.FS.DeleteRasterFiles(this.Output);

                using (var disp = new Disposer())
                {
                    bool hasThreshold = Threshold > 0;

                    DataRaster trueInputRaster = inputRaster;

                    // if no NoData set, work on a copy with NoData 0.
                    if (!inputRaster.HasNoDataVal && hasThreshold)
                    {
                        // The copy is made only when a threshold is requested. It is registered
                        // with the Disposer, so it is released when the using block ends,
                        // including after the return below.
                        trueInputRaster = disp.Register(RasterCreator.CreateCopy(processInfo, inputRaster, null, inputRaster.PixelType, 0, null, RasterCreationOptions.Optimal, true));
                    }

                    //create output raster
                    DataRaster outputRaster = RasterCreator.CreateRaster(this.Output, new RasterInformation(trueInputRaster, trueInputRaster.PixelType, trueInputRaster.NullableNoDataValue ?? 0, trueInputRaster.BandCount), this.RasterCreationOptions);

                    //Copy rpc to new raster if it has any
                    if (outputRaster.RpcParameters != null && this.Output != null)
                        outputRaster.RpcParameters.SaveToRpcFile(Path.ChangeExtension(this.Output, ".rpc"), true);

                    try
                    {
                        // The kernel size is the radius plus two, so the default radius of 2 gives
                        // a Gaussian line of size 4.
                        int propKernelSize = 1 + this.FilterRadius + 1;

                        var kernel = DataFilter.createFilterLineDouble(DataFilter.FilterType.Gaussian, propKernelSize);

                        for (int bandIndex = 0; bandIndex < outputRaster.BandCount; bandIndex++)
                        {
                            double threshold = 0;

                            // The threshold is scaled by each band's standard deviation. For
                            // example, Threshold 0.5 with a stdDev of 20 gives 10 for that band;
                            // otherwise 0 is passed.
                            if (Threshold > 0)
                            {
                                BandStats inputStats = trueInputRaster[bandIndex].TryGetStats(processInfo, true, false, GetStatsMode.FromUnusedRasterLevel);
                                threshold = Threshold * inputStats.stdDev;
                            }

                            trueInputRaster[bandIndex].SharpenBand(processInfo, outputRaster[bandIndex], kernel, Factor, threshold);

                            // Each band adds 1/BandCount, so a 4-band raster advances 0.25 per
                            // band and reaches 1 after the last band.
                            progressReporter?.IncrementProgress(1.0 / outputRaster.BandCount);
                        }

                        // outputRaster is not registered with the Disposer, so it outlives both
                        // using blocks and is handed to the caller.
                        return new RasterAppResult()
                        {
                            Raster = new EventualRaster(outputRaster),
                            LayersToBeLoaded = { this.Output }
                        };
                    }
                    catch// on cancel or exception
                    {
                        // delete the half finished output raster as well as its child files
                        outputRaster.Dispose();
                        // The rethrow passes cancellations and errors on to the caller once
                        // cleanup is done.
                        throw;
                    }
                }
            }
        }
    }
}
