/*
 * Makes a small preview of a raster in a fixed order: it resolves a target spatial reference,
 * derives the output width, reads from a coarser pyramid level when one exists, reprojects if
 * needed, resamples, and writes either a GDAL raster or a JPEG, PNG or WebP image through
 * SkiaSharp. Band mapping, NoData and cell size come from whatever raster the earlier steps left
 * in raster. The level sets and the projected raster are registered in one Disposer and released
 * when the run ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Skia;

[Description("CreateQuicklookApp.")]
public class CreateQuicklookApp : RasterCreationApp<AppResult> {
    [PathProp(PathType.FileOpen, null, null, true)]
    [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
    public EventualRaster InputRaster { get; set; }

    [Option(Default = 1000, HelpText = "The width of the resulting raster.")]
    public int Width { get; set; } = 1000;

    [Option(Default = 1000, HelpText = "The height of the resulting raster.")]
    public int Height { get; set; } = 1000;

    [Option(Default = 1000, HelpText = "The longer side of the resulting raster.")]
    public int LongerSide { get; set; } = 1000;

    [Option(Default = 1000000, HelpText = "The pixel count (width * height) of the resulting raster .")]
    public long PixelCount { get; set; } = 1000_000;

    [Option(Default = 20d, HelpText = "The cell size factor for the resulting raster.")]
    public double CellsizeFactor { get; set; } = 20;

    [Option(HelpText = "The 0 based indices of the bands to be used. Leave empty to use all input bands in the original order. Only the first three bands are used for jpeg, png and webp.")]
    public IEnumerable<int> UsedBands { get; set; }

    [PathProp(PathType.FileCreate, "GeoTIFF (*.tif)|*.tif|ERDAS Image(*.img)|*.img|JPEG(*.jpg)|*.jpg|PNG(*.png)|*.png|WebP(*.webp)|*.webp", "RasterOutput", true)]
    [Option("output", Required = true, HelpText = "The path for the output raster file.")]
    public string OutputRasterPath { get; set; }

    [Option(HelpText = "The output spatial reference. Either a path to a prj file, a WKT string or an EPSG code. Leave empty to use spatial reference of the input raster.")]
    public string TargetSpatialReference { get; set; }

    [Option(Default = SizeMode.Width, HelpText = "The mode for specifying the resulting raster size.")]
    public SizeMode Mode { get; set; }

    [Option("nodata", HelpText = "The overriding NoData Value. Leave empty to use NoData Value of InputRaster.")]
    public double? OverrideNoDataValue { get; set; }

    [Option("worldfile", HelpText = "Whether to create a worldfile.")]
    public bool CreateWorldfile { get; set; }

    [Option("stddevstretchfactor", HelpText = "If the stddev stretch factor is defined, the pixel values are stretched using this stddev factor. If the factor is not set, min-max stretch is used. Only used if the input is not 8 bit.")]
    public double? StddevStretchFactor { get; set; }

    /// <summary>
    /// Shows only the size option that the selected Mode reads, because RunInternal ignores the
    /// other four.
    /// </summary>
    public override void Update(PropertyBag.PropBag propBag) {
        base.Update(propBag);
        propBag["Width"].Browsable = Mode == SizeMode.Width;
        propBag["Height"].Browsable = Mode == SizeMode.Height;
        propBag["LongerSide"].Browsable = Mode == SizeMode.LongerSide;
        propBag["PixelCount"].Browsable = Mode == SizeMode.PixelCount;
        propBag["CellsizeFactor"].Browsable = Mode == SizeMode.CellsizeFactor;
    }

    protected override AppResult RunInternal(ProcessInfo processInfo) {
        var raster = InputRaster.Get();
        var usage = InputRaster.Offer();
        var resamplingType = ResamplingTypes.Cubic;
        var targetSpatRef = raster.SpatRef;

        if (!string.IsNullOrEmpty(TargetSpatialReference)) {
            // The literal UTM picks the default UTM zone of the raster's centre. With RPC
            // parameters, the centre of the RPC extent is used as is. Otherwise the centre of the
            // extent polygon is transformed to WGS84 when a transform is needed and available. Any
            // other non-empty text is read as a prj path, WKT or EPSG code.
            if (TargetSpatialReference.Equals("UTM")) {
                DVector2 center;
                Extent extent;
                if (raster.RpcParameters != null) {
                    extent = raster.GetRpcExtent().Extent;
                    center = extent.Center;
                }
                else {
                    extent = raster.GetExtentPolygon().Extent;
                    center = extent.Center;
                    using var transform = raster.SpatRef.GetReprojectionTransformIfNeededAndPossible(SpatRefHelpers.GcsWgs84);
                    if (transform != null) {
                        center = transform.Transform(center);
                    }
                }
                targetSpatRef = center.GetDefaultUtmZone();
            }
            else {
                targetSpatRef = SpatRefHelpers.CreateFromFileOrString(TargetSpatialReference);
            }
        }

        // Only the width is fixed here; the height follows later from the aspect ratio of the
        // raster actually resampled. Example: a 4000 x 2000 input with Mode Height and Height 500
        // gives 500 * 4000 / 2000 = 1000.
        var usedWidth = Width;
        if (Mode == SizeMode.Height) {
            usedWidth = (int)((double)Height * raster.Width / raster.Height);
        }
        else if (Mode == SizeMode.LongerSide) {
            // A portrait 2000 x 4000 input with LongerSide 1000 gives a width of 1000 * 2000 /
            // 4000 = 500; for landscape or square input the width is the longer side.
            if (raster.Height > raster.Width) {
                usedWidth = (int)((double)LongerSide * raster.Width / raster.Height);
            }
            else {
                usedWidth = LongerSide;
            }
        }
        else if (Mode == SizeMode.PixelCount) {
            // Both sides are scaled by the same factor, so width times height comes near
            // PixelCount. Example: 4000 x 2000 with 1,000,000 gives sqrt(1e6 / 8e6) = 0.354, width
            // 1414 and later height 707.
            usedWidth = (int)(raster.Width * Math.Sqrt(PixelCount / ((double)raster.Width * raster.Height)));
        }
        else if (Mode == SizeMode.CellsizeFactor) {
            // With factor 20, a 4000-pixel-wide input gives 200, so each output cell spans about
            // 20 input cells.
            usedWidth = (int)(raster.Width / CellsizeFactor);
        }


        using var disposer = new Disposer();
        // The global DEM levels are opened without building pyramids and passed to both
        // reprojection calls below.
        var globalLevels = disposer.Register(RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, GlobalDemHelpers.GetGlobalDemFilePath(), ResamplingTypes.Average, NeverCreatePyramid.Instance));

        // The levels are reopened from InputRaster.Path, so this shortcut is taken only while the
        // raster has not been edited.
        if (!raster.WasEdited) {
            var sourceLevels = disposer.Register(RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, InputRaster.Path, ResamplingTypes.Average, NeverCreatePyramid.Instance));

            if (sourceLevels.Resource.HasPyramids) {
                // When the call returns null, the source levels are used unprojected.
                var levels = disposer.Register(ManagedRasterLevels.CreateProjectedLevelsIfNeededAndPossible(sourceLevels.OfferShare(), 0, targetSpatRef, true, globalLevels.OfferShare(), false, true, true,
                    null, ResamplingTypes.Bilinear, false, null, out _, out _)) ?? sourceLevels.Resource;
                // The level is suggested from the target cell width, which is the full extent
                // width divided by usedWidth, and is capped at MaxLevel.
                var level = Math.Min(levels.GetSuggestedLevel(levels.FullRasterInfo.Extent.Width/usedWidth, 1.7), levels.MaxLevel);
                var levelRasterOffer = levels.GetLevelRasterOffer(level);
                // If that level has fewer columns than requested, the next finer level is taken so
                // the resample shrinks rather than enlarges; level 0 has nothing finer.
                if (levelRasterOffer.Resource.Width < usedWidth && level > 0) {
                    levelRasterOffer = levels.GetLevelRasterOffer(level - 1);
                }
                // From here on, raster and usage refer to the chosen level, and bilinear replaces
                // the cubic default for the final resample.
                usage = levelRasterOffer;
                raster = usage.Resource;
                resamplingType = ResamplingTypes.Bilinear;
            }
        }

        // Reprojects the current raster, whether the input or a level, unless its spatial
        // reference already equals the target or cannot be transformed. The reader wraps usage,
        // and its raster is disposed together with the other resources.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(targetSpatRef, raster.SpatRef)) {
            var info = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(raster, OverrideNoDataValue, targetSpatRef, true, globalLevels.OfferShare(), false, true, true, out var coordTransform,out var backTransform,out var projectionQuality);
            var reader = ProjectedRasterReader.CreateProjectedReader(info, coordTransform, backTransform, projectionQuality, ResamplingTypes.Bilinear, usage, null);
            raster = disposer.Register(reader.GetRaster(true));
        }

        // The default mapping is sized to the band count of the current raster; a non-empty
        // UsedBands replaces it as given.
        int[] usedBands = RasterHelpers.GetDefaultMapping(raster.BandCount);
        if (UsedBands != null && UsedBands.Any()) {
            usedBands = UsedBands.ToArray();
        }

        SkiaSharp.SKEncodedImageFormat format;
        int quality;
        string outputFileNameGDal;
        if (".jpg".Equals(Path.GetExtension(OutputRasterPath), StringComparison.OrdinalIgnoreCase)) {
            // Image formats hold at most three colour bands, so only the first three entries of the
            // mapping are kept, in their given order.
            usedBands = usedBands.Take(3).ToArray();
            format = SkiaSharp.SKEncodedImageFormat.Jpeg;
            quality = 85;
            outputFileNameGDal = null;
        }
        else if (".png".Equals(Path.GetExtension(OutputRasterPath), StringComparison.OrdinalIgnoreCase)) {
            usedBands = usedBands.Take(3).ToArray();
            format = SkiaSharp.SKEncodedImageFormat.Png;
            quality = 100;
            outputFileNameGDal = null;
        }
        else if (".webp".Equals(Path.GetExtension(OutputRasterPath), StringComparison.OrdinalIgnoreCase)) {
            usedBands = usedBands.Take(3).ToArray();
            format = SkiaSharp.SKEncodedImageFormat.Webp;
            quality = 85;
            outputFileNameGDal = null;
        }
        else {
            // Every other extension is passed to CreateResampledVersion as outputFileNameGDal;
            // format and quality are not read on this path.
            format = SkiaSharp.SKEncodedImageFormat.Bmp;
            quality = 0;
            outputFileNameGDal = OutputRasterPath;
        }

        // The override is set on the current raster, which may be the input, a pyramid level or a
        // projected raster, so the old value is kept in order to restore it after writing.
        var oldNoData = raster.NullableNoDataValue;
        if (OverrideNoDataValue != null && raster.NullableNoDataValue != OverrideNoDataValue) {
            raster.SetNoDataVal(OverrideNoDataValue);
        }

        // The clamp keeps both sides at least 1 pixel. Example: 4000 x 2000 at width 1000 gives a
        // height of 1000 * 2000 / 4000 = 500.
        usedWidth = Math.Max(usedWidth, 1);
        int usedHeight = Math.Max((int)((double)usedWidth * raster.Height / raster.Width), 1);
        DVector2 newCellSize = new DVector2(raster.Extent.Width / usedWidth, raster.Extent.Height / usedHeight);
        // Square input cells stay square. Example: a 1000 x 333 raster with 1-unit cells at width
        // 300 truncates the height to 99, giving cells of 3.33 by 3.36 before Y is set to X.
        if (raster.CellSize.X == raster.CellSize.Y) {
            newCellSize.Y = newCellSize.X;
        }

        using (var resampled = RasterCreator.CreateResampledVersion(processInfo, raster, usedBands, raster.Extent.Min, newCellSize, usedWidth, usedHeight, resamplingType, 0, raster.PixelType, outputFileNameGDal, RasterCreationOptions, false, false)) {
            if (outputFileNameGDal == null) {
                // The bitmap is built at the resampled size, so ToImage reads pixels without
                // further interpolation; the stretch factor only matters for non-byte data.
                using(var skImage = resampled.ToImage(processInfo, resampled.Width, resampled.Height, resampled.NullableNoDataValue, StddevStretchFactor))
                using (var output = FS.CreateFile(OutputRasterPath)) {
                    skImage.Encode(output.Stream, format, quality);
                }

                // The world file takes the image name with .wld. A spatial reference sidecar is
                // written through CreateSpatRefPamXml only when the resampled raster has a spatial
                // reference.
                if (CreateWorldfile) {
                    RasterHelpers.createWorldFile(resampled.Origin, resampled.CellSize, resampled.Width, resampled.Height, PathEx.ChangeExtension(OutputRasterPath, ".wld"));
                    if (resampled.SpatRef!=null) {
                        RasterHelpers.CreateSpatRefPamXml(OutputRasterPath, resampled.SpatRef);
                    }
                }
            }
        }

        // Restores the previous NoData value, including none, whenever the override changed it.
        if (raster.NullableNoDataValue != oldNoData) {
            raster.SetNoDataVal(oldNoData);
        }
        return new AppResult { LayersToBeLoaded = [OutputRasterPath] };
    }

    public enum SizeMode {
        Width,
        Height,
        LongerSide,
        PixelCount,
        CellsizeFactor
    }
}
