/*
 * Runs ReprojectRasterApp and then ToaApp on its result, so one call reprojects a raster and
 * applies the TOA step. Both configs are passed through unchanged. Only the TOA step receives
 * OutputRasterPath and RasterCreationOptions.
 */
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using System.ComponentModel;

namespace QUARONEX.LibGo.Data
{
    [Description("An app for reprojecting and TOA.")]
    public class ReprojectAndToaApp : RasterCreationApp<RasterAppResult>
    {
        [PathProp(PathType.FileOpen)]
        [CommandLine.Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
        public EventualRaster InputRaster { get; set; }

        [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")]
        [CommandLine.Option("output", Required = true, HelpText = "The path for the output raster file.")]
        public string OutputRasterPath { get; set; }

        [SubOptions(new[] { "reprojectConfig" }, new[] { typeof(ReprojectRasterApp.ReprojectRasterConfig) }, true, "The reproject config.")]
        public ReprojectRasterApp.ReprojectRasterConfig ReprojectConfig { get; set; }

        [SubOptions(new[] { "toaConfig" }, new[] { typeof(ToaApp.ToaConfig) }, true, "The TOA config.")]
        public ToaApp.ToaConfig ToaConfig { get; set; }

        protected override RasterAppResult RunInternal(ProcessInfo processInfo)
        {
            // setup reproject app
            ReprojectRasterApp reprojectApp = new ReprojectRasterApp();
            // The reprojection app is given only its config and input; no output path or creation
            // options are set on it here.
            reprojectApp.Config = this.ReprojectConfig;
            reprojectApp.InputRaster = this.InputRaster;

            // run it, then pass the result into the toa app to get the final result.
            using (RasterAppResult reprojectionAppResult = reprojectApp.Run(processInfo))
            {
                ToaApp toaApp = new ToaApp();
                // The TOA input is the reprojected raster. The using block disposes it only after
                // toaApp.Run has returned, so the TOA step must finish with it before then.
                toaApp.InputRaster = reprojectionAppResult.Raster;
                toaApp.OutputRasterPath = this.OutputRasterPath;
                toaApp.Config = this.ToaConfig;
                toaApp.RasterCreationOptions = this.RasterCreationOptions;

                return toaApp.Run(processInfo);
            }
        }
    }
}
