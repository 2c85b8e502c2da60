/*
 * Reprojects one raster into a new file. RunInternal asks GetReprojectedRasterInformation for the
 * output layout, the coordinate transforms, a band index mapping and the best pyramid level. It
 * can read from that pyramid level, then creates the output and fills it with InsertTransformed.
 * The input's NoData is set to the output's value for the run and restored in finally, which also
 * releases the shared pyramid handle and both transforms. On any failure or cancellation, the
 * partial output is discarded and its files deleted before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using CommandLine;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data.AppRunner;

namespace QUARONEX.LibGo.Data
{
    [AllowCancel]
    [System.ComponentModel.Description("An app for reprojecting a raster.")]
    public partial class ReprojectRasterApp : RasterCreationApp<RasterAppResult>
    {
        [PathProp(PathType.FileOpen)]
        [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
        public EventualRaster InputRaster { get; set; }

        [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")]
        [Option("output", Required = true, HelpText = "The path for the output raster file.")]
        public string OutputRasterPath { get; set; }

        [SubOptions(new[] { "config" }, new[] { typeof(ReprojectRasterConfig) }, true, "The config.")]
        public ReprojectRasterConfig Config { get; set; }

        protected override RasterAppResult RunInternal(ProcessInfo processInfo)
        {
            DataRaster inputRaster = this.InputRaster.Get();

            DataRaster usedInputRaster = inputRaster;
            // Stays null unless a pyramid level is opened, and finally disposes it only in that
            // case.
            SharedUsage<ManagedRasterLevels> inputRasterWithLevelsShared = null;

            //reproject
            var originalNoDataValue = inputRaster.NullableNoDataValue;
            // Called before the try, so a failure here leaves nothing to clean up. Once it
            // succeeds, finally disposes both transforms.
            RasterInformation rasterInformation = GetReprojectedRasterInformation(inputRaster, Config, out ICoordTransform outgoingInverseCoordTransInfo,
                                                                                                        out ICoordTransform resultingCoordTransInfo, out int[] indexMapping, out int bestPyramidLevel);

            DataRaster outputRaster = null;

            try
            {
                if (Config.UsePyramidLevel)
                {
                    try
                    {
                        // Pyramids are only opened from the shared pool and are never built. A
                        // handle opened before a GetLevelRaster failure is still disposed in
                        // finally.
                        inputRasterWithLevelsShared = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, this.InputRaster.Path, ResamplingTypes.Automatic, NeverCreatePyramid.Instance);
                        usedInputRaster = inputRasterWithLevelsShared.Resource.GetLevelRaster(bestPyramidLevel);//If this does not work use the normal input raster without pyramid.
                    }
                    catch
                    {
                    }
                }

                // The test compares the original input's NoData with the output's. The raster
                // actually read is switched only when the two differ, and finally reverses the
                // change under the same test.
                if (originalNoDataValue != rasterInformation.NullableNoDataValue)
                    usedInputRaster.SetNoDataVal(rasterInformation.NullableNoDataValue);

                outputRaster = RasterCreator.CreateRaster(this.OutputRasterPath, rasterInformation, this.RasterCreationOptions);

                // indexMapping decides which input bands feed the output bands. The whole output
                // index extent is filled using the configured projection quality and resampling
                // type.
                outputRaster.InsertTransformed(processInfo,
                    outgoingInverseCoordTransInfo, usedInputRaster, indexMapping,
                     this.Config.ProjectionQuality, this.Config.ResamplingType, 0.0, true, outputRaster.getFullIndexExtent(), false);

                // Checked after the insert so that a cancel reaches the catch and the created file
                // is removed instead of a partial result being returned.
                processInfo.ThrowIfCancellationRequested();

                return new RasterAppResult()
                {
                    LayersToBeLoaded = new List<string> { this.OutputRasterPath },
                    Raster = new EventualRaster(outputRaster)
                };
            }
            catch
            {
                // Discard runs only if the output was created. DeleteRasterFiles then removes
                // whatever was written at the path in either case.
                if (outputRaster != null)
                    outputRaster.Discard();

                QUARONEX.LibGo.Helpers.FS.DeleteRasterFiles(this.OutputRasterPath);
                throw;
            }
            finally
            {
                // Runs on every exit path, so the input raster is not left with the temporary
                // NoData value.
                if (originalNoDataValue != rasterInformation.NullableNoDataValue)
                    usedInputRaster.SetNoDataVal(originalNoDataValue);

                if (inputRasterWithLevelsShared != null)
                    inputRasterWithLevelsShared.Dispose();

                if (resultingCoordTransInfo != null)
                    resultingCoordTransInfo.Dispose();

                if (outgoingInverseCoordTransInfo != null)
                    outgoingInverseCoordTransInfo.Dispose();
            }
        }

        /// <summary>
        /// These options are bound under the config sub-option and are also reused as the
        /// reprojectConfig of ReprojectAndToaApp.
        /// </summary>
        public class ReprojectRasterConfig
        {
            [Option("cellSize", HelpText = "The resulting raster cell size. Set cellSize <= 0 to use the cellsize of the input raster. Usually only makes sense when not changing the spatial reference")]
            public double CellSize { get; set; }

            /// <summary>
            /// The initializer repeats the option default, so instances built in code without the
            /// command-line parser also start at High quality.
            /// </summary>
            [Option("projectionQuality", Default = ProjectionQuality.High, HelpText = "The Projection Quality. Full = rigorous.")]
            public ProjectionQuality ProjectionQuality { get; set; } = ProjectionQuality.High;

            [Option("resamplingType", Default = ResamplingTypes.Bilinear, HelpText = "The Resampling Type.")]
            public ResamplingTypes ResamplingType { get; set; } = ResamplingTypes.Bilinear;

            [Option("noData", HelpText = "The overriding NoData Value. Leave empty to use NoData of the input raster.")]
            public double? OverrideNoData { get; set; }

            [Option("targetSpatRef", HelpText = "The output spatial reference. Either a path to a prj file, a WKT string or an EPSG code. Leave empty to use spatial reference of the input raster.")]
            public string TargetSpatialReference { get; set; }

            [Option("sourceSpatRef", HelpText = "The input spatial reference. Either a path to a prj file, a WKT string or an EPSG code. Leave empty to use spatial reference of the input raster.")]
            public string SourceSpatialReference { get; set; }

            [Option("userpc", HelpText = "Whether to use the RPC if the input has RPC defined.")]
            public bool UseRpc { get; set; }

            [PathProp(PathType.FileOpen)]
            [Option("rpcdem", HelpText = "The DEM used for the RPC transformation.")]
            public string RpcDem { get; set; }

            [Option("rpcdemisgeoidal", HelpText = "Whether the DEM used for the RPC transformation is geoidal.")]
            public bool RpcDemIsGeoidal { get; set; }

            [Option("usegcps", HelpText = "Whether to use the GCPs if the input has GCPs defined.")]
            public bool UseGcps { get; set; }

            /// <summary>
            /// Takes effect only through the pyramid lookup in RunInternal, which falls back to the
            /// full input when the lookup fails.
            /// </summary>
            [Option("usePyramidLevel", HelpText = "Whether to allow the use of a matching pyramid level.")]
            public bool UsePyramidLevel { get; set; }

            [Option("extent", HelpText = "The extent. Leave empty to use full extent of the input raster.")]
            public AppExtent Extent { get; set; }

            [Option("extentBuffer", HelpText = "The extent buffer in pixels.")]
            public int ExtentBuffer { get; set; }

            [Option("usedBands", HelpText = "The 0 based indices of the bands to be used. Leave empty to use all input bands.")]
            public IEnumerable<int> UsedBands { get; set; }
        }
    }
}
