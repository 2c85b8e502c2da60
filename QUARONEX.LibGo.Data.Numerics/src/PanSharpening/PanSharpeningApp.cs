/*
 * Application that pan-sharpens an MS raster with a PAN raster. The algorithm comes from one of
 * the BT, GS or GLP option sets chosen through SubOptions. It loads both rasters and validates the
 * options against the MS band count, then deletes existing output files. When an extent is given,
 * it turns that extent into a PAN pixel range. It then hands everything to
 * PanSharpeningHelpers.PanSharpen and wraps the produced raster in the result, with the output
 * path queued for loading.
 */
using System.ComponentModel;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening;

[AllowCancel]
[Description("PanSharpening App.")]
public class PanSharpeningApp : RasterCreationApp<RasterAppResult>
{
    [Option(Required = true, HelpText =
        "The path to the PAN raster file to be processed.")]
    [PathProp(PathType.FileOpen, null, required: true)]
    public EventualRaster InputPan { get; set; }
    [Option(Required = false, HelpText =
        "The approximate extent of the pan to be processed.")]
    public AppExtent? Extent { get; set; }
    [Option(Required = true, HelpText =
        "The path to the MS raster file to be processed.")]
    [PathProp(PathType.FileOpen, null, required: true)]
    public EventualRaster InputMs { get; set; }
    [Option(Required = true, HelpText =
        "The path for the output raster file.")]
    [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput", required: true)]
    public string Output { get; set; }

    [SubOptions(
        new[] {"BT", "GS", "GLP"},
        new[] {typeof(BtPanSharpeningOptions), typeof(GsPanSharpeningOptions), typeof(GlpSharpeningOptions)},
        true,
            "The options.")]
    public BasePanSharpeningOptions Options { get; set; }

    protected override RasterAppResult RunInternal(ProcessInfo processInfo)
    {
        DataRaster pan = InputPan.Get();
        DataRaster ms = InputMs.Get();

        // Validation runs before the output files are deleted, so bad options leave an existing
        // output in place.
        Options.CheckOptions(ms.BandCount);

        // Any raster files already at the output path are removed before new ones are written.
        FS.DeleteRasterFiles(Output);

        IndexExtent? extentIndices = null;
        if (this.Extent != null)
        {
            // A shared global DEM levels usage (bilinear, no pyramid creation) is offered to the
            // projection lookup. The using block releases it once the extent is converted.
            using (SharedUsage<ManagedRasterLevels> globalDemLevelsUsage = RasterCreator.OpenRasterLevelsShared(
                       SharedRasterLevelsPool.Shared,
                       GlobalDemHelpers.GetGlobalDemFilePath(), ResamplingTypes.Bilinear,
                       NeverCreatePyramid.Instance))
            {
                // Of the transforms returned, only backward is used below, to carry the requested
                // extent into the PAN raster's coordinate frame.
                ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(pan,
                    null,
                    this.Extent.SpatialReference,
                    true,
                    globalDemLevelsUsage.OfferShare(),
                    false,
                    true,
                    true,
                    out ICoordTransform? forward,
                    out ICoordTransform? backward,
                    out ProjectionQuality projectionQuality);
                try
                {
                    // Without a backward transform, extentIndices stays null, the same value
                    // passed when no Extent is set.
                    if (backward != null)
                    {
                        Extent boundingBox =
                            GeometryHelpers.ProjectExtent(this.Extent.Extent, backward);

                        // The projected bounding box becomes the range of PAN pixel indices it
                        // covers.
                        extentIndices = pan.getRelevantPixelRange(boundingBox);

                        // An extent that covers no PAN pixels stops the run with an exception.
                        if (extentIndices.Value.isEmpty)
                            throw new Exception(
                                $"Extent does not ");
                    }
                }
                finally
                {
                    // Both transforms are disposed in the finally block, even when the
                    // empty-extent check throws.
                    backward?.Dispose();
                    forward?.Dispose();
                }
            }
        }   
        
        // The output path is added to LayersToBeLoaded so the written raster is loaded afterwards.
        return new RasterAppResult()
        {
            Raster = new EventualRaster(
                PanSharpeningHelpers.PanSharpen(processInfo,
                    pan,
                    ms,
                    Output,
                    RasterCreationOptions, Options, extentIndices),
                null
            ),
            LayersToBeLoaded = {Output}
        };
    }
}
