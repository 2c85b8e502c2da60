/*
 * Makes a reduced-size preview of an input raster at a chosen width, keeping the extent's aspect
 * ratio. RunInternal chooses the image format from the output path's extension. For .jpg or .png,
 * it resamples with no target path and then saves the result through a GDI bitmap in that format.
 * For any other extension, it gives the output path to the resampler and saves nothing more
 * itself.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
 
using CommandLine;
 
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibGo.Data.GDI
{
    [Description("CreateQuicklookApp.")]
    public class CreateQuicklookApp : RasterCreationApp<AppResult>
    {
        [PathProp(PathType.Input)]
        [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
        public EventualRaster InputRaster { get; set; }

        [PathProp(PathType.Output, "<RASTER>", "RasterOutput")]
        [Option("output", Required = true, HelpText = "The path for the output raster file.")]
        public string OutputRasterPath { get; set; }

        [Option("size", Default = 1000, HelpText = "The resulting raster width.")]
        public int Size { get; set; } = 1000;
        protected override AppResult RunInternal(ProcessInfo processInfo)
        {
            var originalRaster = InputRaster.Get();
            ImageFormat format = ImageFormat.Jpeg;
            string intermediateFilePath;
            // The extension test ignores case, so ".JPG" and ".Png" also take these branches.
            if (".jpg".Equals(Path.GetExtension(OutputRasterPath), StringComparison.OrdinalIgnoreCase))
            {
                format = ImageFormat.Jpeg;
                intermediateFilePath = null;
            }
            else if (".png".Equals(Path.GetExtension(OutputRasterPath), StringComparison.OrdinalIgnoreCase))
            {
                format = ImageFormat.Png;
                intermediateFilePath = null;
            }
            else
            {
                // Here the resampler writes straight to OutputRasterPath, and format goes unused
                // because the bitmap save below is skipped.
                format = ImageFormat.Jpeg;
                intermediateFilePath = OutputRasterPath;
            }



            // The height follows the extent ratio and the cast truncates: with Size 1000 and an
            // extent 2000 wide and 500 high, 1000 * 500 / 2000 gives 250 rows.
            using (var resampledRaster = RasterCreator.CreateResampledVersion(ProcessInfo.NoDialog, originalRaster, RasterHelpers.GetDefaultMapping(originalRaster.BandCount), originalRaster.Extent, Size, (int)(Size * originalRaster.Extent.Height / originalRaster.Extent.Width), ResamplingTypes.Average,
               0.1, originalRaster.PixelType, intermediateFilePath,
               InsertDataSettings.EnabledMultiThreading, RasterCreationOptions))
            {
                // Only the .jpg and .png branches reach here with a null path, and the bitmap
                // takes the resampled raster's full width and height.
                if (intermediateFilePath == null)
                {
                    using (var bmp = resampledRaster.ToBitmap(resampledRaster.Width, resampledRaster.Height))
                    {
                        bmp.Save(OutputRasterPath, format);
                    }
                }
            }
            return new AppResult();
        }
    }
}
