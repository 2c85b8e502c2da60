/*
 * Splits one input raster into tile files, once per output configuration, and returns the written
 * tiles. For each configuration, RunInternal derives an output spatial reference, cell size,
 * extent and pixel grid. It then cuts the grid into square tiles, each optionally widened by a
 * buffer, and hands each tile to InsertDataHelper, which creates the file and fills it by block
 * copy, resampling or coordinate transformation. The result owns the written tiles and the
 * reprojection pairs built along the way, and disposes them. If a failure happens partway, the
 * partial result is disposed before the exception propagates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

[Description("The SplitAndTile App.")]
public class SplitAndTileApp : LibGoApp<SplitAndTileAppResult>
{
    [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
    [PathProp(PathType.FileOpen)]
    public EventualRaster InputRaster { get; set; }

    /// <summary>
    /// Not bound to a command-line option. When set, it is joined with any reprojection into the
    /// transform used to fill tiles. When it is null and no reprojection is needed, tiles are
    /// filled without transforming.
    /// </summary>
    public ICoordTransform Transform { get; set; } = null;
    
    /// <summary>
    /// Also set only from code. It projects the input extent into the base spatial reference. When
    /// its SetSpatRef is true, its TargetSpatRef becomes that base.
    /// </summary>
    public ICoordTransform FwTransform { get; set; } = null;

    /// <summary>
    /// Only null falls back to the input file name. An empty string gives names built from the band
    /// combination name and tile suffix alone.
    /// </summary>
    [Option("outputName", HelpText = "The base output name. If not set, the name of the input will be used.")]
    public String OutputName { get; set; }

    [Option("outputDirectory", Required = true, HelpText = "The path to the output directory.")]
    [PathProp(PathType.Directory)]
    public string OutputDirectory { get; set; }

    [Option("defaultFileExtension", Default = "tif",
        HelpText = "The default file extension. Only used if file extension is not specified in output config.")]
    public string DefaultFileExtension { get; set; } = "tif";

    /// <summary>
    /// Each entry yields one list in the result's Rasters and one pair in TransTransforms, in the
    /// same order.
    /// </summary>
    [Option("outputConfig", Required = true,
        HelpText =
            "Path to an XML file containing the output settings. Multiple references possible.",
        Separator = ',')]
    public IEnumerable<EventualXml<SplitAndTileOutputConfig>> OutputConfigs { get; set; }

    /// <summary>
    /// Writes the input once per output config: into the config's (or the transform's) spatial reference and cell
    /// size, grown by ExtentBuffer pixels, split into tiles of about TileSizeInBytes (plus TileBuffer pixels on each
    /// side), each tile written through the raster writer and listed in the result.
    /// </summary>
    protected override SplitAndTileAppResult RunInternal(ProcessInfo processInfo)
    {
        var result = new SplitAndTileAppResult { Rasters = new List<List<EventualRaster>>(), TransTransforms = new List<(ICoordTransform, ICoordTransform)>() };
        try
        {
            DataRaster input = InputRaster.Get();
            string baseName = OutputName ?? System.IO.Path.GetFileNameWithoutExtension(InputRaster.Path);
            foreach (var configXml in OutputConfigs)
            {
                SplitAndTileOutputConfig config = configXml.Get();
                // Thrown before anything is written for this config, but tiles of earlier configs
                // are already on disk and are disposed with the result.
                if (config.StretchType != StretchType.None || config.TileSchema != TileSchema.None || config.CreateQuicklook
                    || !string.IsNullOrEmpty(config.CustomStretchConfigFile) || !string.IsNullOrEmpty(config.CustomStretchConfigExtension))
                    throw new NotSupportedException("Stretching, tile schemas and quicklooks are not supported by SplitAndTile.");

                // the transforms map the output (FwTransform's target) to the input; a configured spatial reference
                // other than that is reached through a reprojection in front of them
                ISpatRef baseSpatRef = FwTransform is { SetSpatRef: true } ? FwTransform.TargetSpatRef : input.SpatRef;
                ISpatRef outSpatRef = string.IsNullOrWhiteSpace(config.SpatialReference) ? baseSpatRef : SpatRefHelpers.CreateFromFileOrString(config.SpatialReference);
                // Either transform may come back null; the code below treats null as no
                // reprojection.
                ICoordTransform toBase = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(outSpatRef, baseSpatRef);
                ICoordTransform fromBase = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(baseSpatRef, outSpatRef);
                // Stored in the result so the transforms outlive the loop and are disposed with
                // it.
                result.TransTransforms.Add((toBase, fromBase));
                // There are three cases. Without a reprojection, Transform is used as is, possibly
                // null. Without Transform, the reprojection is used alone. With both, their
                // combination is used.
                ICoordTransform usedTransform = toBase == null ? Transform : Transform == null ? toBase : new CombinedCoordTransform(toBase, Transform);
                // The extent goes from the input through FwTransform and then fromBase, the
                // reverse path of usedTransform.
                Extent outExtent = input.Extent;
                if (FwTransform != null)
                    outExtent = outExtent.ProjectExtent(FwTransform);
                if (fromBase != null)
                    outExtent = outExtent.ProjectExtent(fromBase);

                // Without any transform, a missing cellsize falls back to the input's smallest
                // cell size. Once a transform is in play, cellsize must be configured or this
                // throws.
                double cellsize = config.Cellsize > 0 ? config.Cellsize : usedTransform == null ? input.MinCellSize : throw new InvalidOperationException("The output cellsize needs to be set when transforming.");
                // Only the untransformed, unconfigured case keeps the input's possibly non-square
                // cells. Every other case uses square cells of cellsize.
                DVector2 cellSize = usedTransform == null && config.Cellsize <= 0 ? input.CellSize : new DVector2(cellsize, cellsize);
                int[] bands = config.Bands is { Length: > 0 } ? config.Bands : Enumerable.Range(0, input.BandCount).ToArray();
                RasterPixelType pixelType = config.PixelType == RasterPixelType.PT_UNKNOWN ? input.PixelType : config.PixelType;
                // A NaN in the config counts as unset.
                double? noData = config.NoDataValue is double nd && !double.IsNaN(nd) ? nd : input.NullableNoDataValue;
                string extension = string.IsNullOrEmpty(config.FileExtension) ? DefaultFileExtension : config.FileExtension;
                var creationOptions = new RasterCreationOptions(config.LZWTiff ? "LZW" : RasterCreationOptions.NoCompression, config.TiledTiff);

                // the full output grid, grown by the extent buffer
                int fullWidth = (int)Math.Ceiling(outExtent.Width / cellSize.X - 1e-6) + 2 * config.ExtentBuffer;
                // The 1e-6 keeps floating-point noise from adding a column or row. For example,
                // width 1000 with cell 10 giving 100.0000001 rounds to 100, while 100.5 gives 101;
                // adding ExtentBuffer 5 on both sides then gives 110.
                int fullHeight = (int)Math.Ceiling(outExtent.Height / cellSize.Y - 1e-6) + 2 * config.ExtentBuffer;
                // The grid is anchored at the top-left of the extent, so rounding up extends it at
                // the bottom, and the origin is the lower-left corner. For example, Max.Y 500,
                // buffer 2, cell 10 and fullHeight 54 give origin Y 500 + 20 - 540 = -20.
                var fullOrigin = new DVector2(outExtent.Min.X - config.ExtentBuffer * cellSize.X, outExtent.Max.Y + config.ExtentBuffer * cellSize.Y - fullHeight * cellSize.Y);
                var fullInfo = new RasterInformation(fullWidth, fullHeight, pixelType, noData, bands.Length, fullOrigin, cellSize, outSpatRef);

                // square tiles of about TileSizeInBytes; 0 writes one raster
                int tileSize = config.TileSizeInBytes > 0 ? Math.Max(1, (int)Math.Sqrt(config.TileSizeInBytes / (double)fullInfo.BytesPerPixel)) : Math.Max(fullWidth, fullHeight);
                // Ceiling division: 2500 pixels with tileSize 1024 gives 3 tiles, the last 452
                // pixels wide.
                int tilesX = (fullWidth + tileSize - 1) / tileSize, tilesY = (fullHeight + tileSize - 1) / tileSize;
                var rasters = new List<EventualRaster>();
                // The list is added before it is filled, so if an exception is thrown, tiles
                // already written are still reachable for disposal.
                result.Rasters.Add(rasters);
                for (int ty = 0; ty < tilesY; ty++)
                for (int tx = 0; tx < tilesX; tx++)
                {
                    processInfo.ThrowIfCancellationRequested();
                    // Tile index ranges overlap their neighbours by TileBuffer on each side and
                    // are clipped at the grid edges, so edge tiles are smaller. Row index 0 is the
                    // top row.
                    int x0 = Math.Max(0, tx * tileSize - config.TileBuffer), y0 = Math.Max(0, ty * tileSize - config.TileBuffer);
                    int x1 = Math.Min(fullWidth, (tx + 1) * tileSize + config.TileBuffer), y1 = Math.Min(fullHeight, (ty + 1) * tileSize + config.TileBuffer);
                    // Rows count down from the top while the origin is lower-left, which is why y1
                    // is used here. For example, with fullHeight 2500, tileSize 1024 and no
                    // buffer, tile row 0 has y1 1024 and origin Y fullOrigin.Y + 1476 cells.
                    var tileOrigin = new DVector2(fullOrigin.X + x0 * cellSize.X, fullOrigin.Y + (fullHeight - y1) * cellSize.Y);
                    var tileInfo = new RasterInformation(x1 - x0, y1 - y0, pixelType, noData, bands.Length, tileOrigin, cellSize, outSpatRef);
                    // The _row_column suffix is added only when there is more than one tile; a
                    // single tile takes the bare name.
                    string name = baseName + config.BandCombinationName + (tilesX * tilesY > 1 ? $"_{ty}_{tx}" : "") + "." + extension;
                    // No stretch is passed, so DummyValueAdjustment only fills the type parameter.
                    // Empty-tile deletion follows the config, and immediate writes are always
                    // requested.
                    DataRaster tile = InsertDataHelper<DummyValueAdjustment>(processInfo, input, bands, System.IO.Path.Combine(OutputDirectory, name), tileInfo,
                        creationOptions, usedTransform, config.ResamplingType, null, fullInfo, config.CheckAndDeleteEmptyTiles, true);
                    // A null result means the tile was all NoData and its files have been deleted.
                    if (tile != null)
                        rasters.Add(new EventualRaster(tile));
                }
            }
            // Clearing result before returning keeps the finally block from disposing what the
            // caller now owns. On any exception, result is still set, and every tile written so
            // far plus the reprojection transforms are disposed.
            var done = result;
            result = null;
            return done;
        }
        finally
        {
            result?.Dispose();
        }
    }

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
                // The grid check uses fullInfo, whose cell borders every tile shares, so it gives
                // the same answer for all tiles of a config. The world-space overlap then becomes
                // an index range in each raster: its start places data in the tile, and its full
                // range selects the source cells.
                Extent intersect = Extent.Intersect(outputTileRaster.Extent, inputRaster.Extent);
                if (stretchAdjustment != null)
                    outputTileRaster.InsertAdjustedData(processInfo, inputRaster, usedBands, true,
                        intersect.GetIndexExtent(outputTileRaster).Start, intersect.GetIndexExtent(inputRaster),
                        stretchAdjustment, requestImmediateWrite);
                else
                    outputTileRaster.InsertData(processInfo, inputRaster, usedBands, true,
                        intersect.GetIndexExtent(outputTileRaster).Start, intersect.GetIndexExtent(inputRaster),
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
            // Transformed inserts use high projection quality and fill the tile's whole index
            // range.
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
            // Only band 0 is counted, so data present only in other bands does not keep a tile.
            BandStats stats =
                outputTileRaster[0].ComputeStats(processInfo, GetStatsMode.Full);
            // Stats gathering is switched off again so that later block unloads of a returned tile
            // skip it.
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

/// <summary>
/// Holds the written tiles as one list per output config and one reprojection pair per config.
/// Disposing the result disposes all of them.
/// </summary>
public sealed class SplitAndTileAppResult : AppResult
{
    public List<List<EventualRaster>> Rasters { get; set; }
    /// <summary>
    /// Item1 is the reprojection into the base spatial reference and Item2 the one back out of it;
    /// either may be null.
    /// </summary>
    public List<(ICoordTransform, ICoordTransform)> TransTransforms { get; set; }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // Tiles are disposed before the transforms.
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
