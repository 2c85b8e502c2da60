using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

[Description("The SplitAndTile App.")]
public class SplitAndTileApp : LibGoApp<SplitAndTileAppResult>
{
    [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
    [PathProp(PathType.FileOpen)]
    public EventualRaster InputRaster { get; set; }

    public ICoordTransform Transform { get; set; } = null;
    
    public ICoordTransform FwTransform { get; set; } = null;

    [Option("outputName", HelpText = "The base output name. If not set, the name of the input will be used.")]
    public String OutputName { get; set; }

    [Option("outputDirectory", Required = true, HelpText = "The path to the output directory.")]
    [PathProp(PathType.Directory)]
    public string OutputDirectory { get; set; }

    [Option("defaultFileExtension", Default = "tif",
        HelpText = "The default file extension. Only used if file extension is not specified in output config.")]
    public string DefaultFileExtension { get; set; } = "tif";

    [Option("outputConfig", Required = true,
        HelpText =
            "Path to an XML file containing the output settings. Multiple references possible.",
        Separator = ',')]
    public List<EventualXml<SplitAndTileOutputConfig>> OutputConfigs { get; set; }

    /// <summary>
    /// Writes the input data into a new tile, copying directly when the cell grids match, otherwise
    /// resampling or reprojecting; stretching is applied when adjustments are given.
    /// </summary>
    private DataRaster InsertDataHelper<TValueAdjustment>(ProcessInfo processInfo, DataRaster inputRaster,
        int[] usedBands, string newPath, RasterInformation tileInfo, RasterCreationOptions creationOptions,
        ICoordTransform usedTransform, ResamplingTypes resamplingType, TValueAdjustment[] stretchAdjustment,
        RasterInformation fullInfo, bool returnNullIfAllNoData = false, bool requestImmediateWrite = false)
        where TValueAdjustment : struct, IValueAdjustment
    {
        DataRaster outputTileRaster = RasterCreator.CreateRaster(newPath, tileInfo, creationOptions);
        // Block statistics are gathered as blocks are unloaded, so the NoData count below can be
        // taken without reading the tile again.
        if (returnNullIfAllNoData) outputTileRaster.EnableComputeBlockStatsWhenUnloadingBlock();
        if (usedTransform == null)
        {
            // Only matching cell size and borders allow a plain block copy of the overlapping
            // index range; anything else needs resampling.
            if (RasterHelpers.HasIdenticalCellSizeAndCellBorders(fullInfo, inputRaster))
            {
                Extent intersect = Extent.Intersect(outputTileRaster.Extent, inputRaster.Extent);
                if (stretchAdjustment != null)
                    outputTileRaster.InsertAdjustedData(processInfo, inputRaster, usedBands, true,
                        outputTileRaster.getIndexExtent(intersect).Start, inputRaster.getIndexExtent(intersect),
                        stretchAdjustment, requestImmediateWrite);
                else
                    outputTileRaster.InsertData(processInfo, inputRaster, usedBands, true,
                        outputTileRaster.getIndexExtent(intersect).Start, inputRaster.getIndexExtent(intersect),
                        requestImmediateWrite);
            }
            else if (stretchAdjustment != null)
                outputTileRaster.InsertAdjustedResampled(ProcessInfo.NoDialog, inputRaster, usedBands,
                    resamplingType, 0, true, outputTileRaster.getFullIndexExtent(), stretchAdjustment,
                    requestImmediateWrite);
            else
                outputTileRaster.InsertResampled(ProcessInfo.NoDialog, inputRaster, usedBands, resamplingType, 0,
                    true, outputTileRaster.getFullIndexExtent(), requestImmediateWrite);
        }
        else
        {
            if (stretchAdjustment != null)
                outputTileRaster.InsertAdjustedTransformed(processInfo, usedTransform, inputRaster, usedBands,
                    ProjectionQuality.High, resamplingType, 0, true, outputTileRaster.getFullIndexExtent(),
                    stretchAdjustment, requestImmediateWrite);
            else
                outputTileRaster.InsertTransformed(processInfo, usedTransform, inputRaster, usedBands,
                    ProjectionQuality.High, resamplingType, 0, true, outputTileRaster.getFullIndexExtent(),
                    requestImmediateWrite);
        }

        if (returnNullIfAllNoData)
        {
            BandStats stats =
                outputTileRaster[0].ComputeStats(processInfo, GetStatsMode.NoDataCountVerbose);
            outputTileRaster.DisableComputeBlockStatsWhenUnloadingBlock();
            // A tile made only of NoData in its first band is discarded and its files deleted, and
            // null tells the caller to skip it.
            if (stats.noDataValCnt >= outputTileRaster.Width * outputTileRaster.Height)
            {
                outputTileRaster.Discard();
                FS.DeleteRasterFiles(newPath);
                return null;
            }
        }

        return outputTileRaster;
    }
}

public sealed class SplitAndTileAppResult : AppResult
{
    public List<List<EventualRaster>> Rasters { get; set; }
    public List<(ICoordTransform, ICoordTransform)> TransTransforms { get; set; }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            Rasters?.ForEach(l => l.ForEach(r => r.Dispose()));
            // Each pair holds an inverse and a forward transform; both are disposed, and null
            // entries are skipped.
            TransTransforms
                ?.ForEach(t =>
                {
                    (ICoordTransform inv, _) = t;
                    inv?.Dispose();
                });
            TransTransforms
                ?.ForEach(t =>
                {
                    (_, ICoordTransform fw) = t;
                    fw?.Dispose();
                });
        }
    }
}
