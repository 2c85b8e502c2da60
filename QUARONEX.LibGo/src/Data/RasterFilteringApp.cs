/*
 * Applies a neighbourhood filter to one raster and writes the result to a new file. Update and
 * CheckInput both ask FilterKernel.GetFilterParameters about the chosen type, so FilterSize is
 * only shown, and only validated, when it is used. The custom kernel options are shown only for
 * the Custom type. RunInternal deletes any existing output files and builds the kernel from a
 * kernel file or from the type and size. It then resolves the pixel type and NoData and lets
 * RasterCreator write the filtered copy.
 */
using CommandLine;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data
{
    [AllowCancel]
    [System.ComponentModel.Description("Raster Filtering App.")]
    public class RasterFilteringApp : RasterCreationApp<RasterAppResult>
    {
        [PathProp(PathType.FileOpen)]
        [Option(Required = true, HelpText = "The path to the raster file to be processed.")]
        public EventualRaster Input { get; set; }

        [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")]
        [Option(Required = true, HelpText = "The path for the output raster file.")]
        public string Output { get; set; }

        [Option(HelpText = "The filter type. (e.g. Box, Circle, Gauss, InverseDist, Custom)")]
        public DataFilter.FilterType FilterType { get; set; }

        [Option(Default = 3, HelpText = "The Filter Size. Not used when using custom filter kernel.")] 
        public int FilterSize { get; set; } = 3;


        [PathProp(PathType.FileOpen)]
        [Option(HelpText = "The path of the krnl file, containing the filter kernel values.")] 
        public string CustomFilterPath { get; set; }

        [Option(Default = false, HelpText = "Whether or not the custom filter kernel weights should be normalized.")]
        public bool CustomFilterNormalize { get; set; }


        [Option(HelpText = "The pixel type of the resulting raster. Leave empty to use the pixel type of the input raster.")]
        public RasterPixelType? OutputPixelType { get; set; }

        [Option(HelpText = "The overriding NoData Value. Leave empty to use NoData of the input raster.")]
        public double? OutputNoDataValue { get; set; }

        public override void Update(PropBag propBag)
        {
            base.Update(propBag);

            bool customFilterTypeAllowed;
            // The out flag decides whether FilterSize applies to a non-Custom type; the method's
            // return value is not used.
            FilterKernel.GetFilterParameters(FilterType, out customFilterTypeAllowed);

            propBag[nameof(FilterSize)].Browsable = FilterType != DataFilter.FilterType.Custom && customFilterTypeAllowed;
            propBag[nameof(CustomFilterPath)].Browsable = FilterType == DataFilter.FilterType.Custom;
            propBag[nameof(CustomFilterNormalize)].Browsable = FilterType == DataFilter.FilterType.Custom;
        }

        public override bool CheckInput(IList<InvalidInputError> problems, bool checkRequired)
        {
            bool ok = base.CheckInput(problems, checkRequired);

            bool customFilterTypeAllowed;
            FilterKernel.GetFilterParameters(FilterType, out customFilterTypeAllowed);

            // Mirrors the Browsable rule in Update, so a size below 1 is rejected only when the
            // size field is in use.
            if ((this.FilterSize < 1 && FilterType != DataFilter.FilterType.Custom) && customFilterTypeAllowed)
            {
                ok = false;
                problems.Add("Invalid FilterSize.");
            }

            return ok;
        }

        protected override RasterAppResult RunInternal(ProcessInfo processInfo)
        {
            DataRaster inputRaster = Input.Get();

            // Existing raster files at Output are removed before the new raster is created there.
            QUARONEX.LibGo.Helpers.FS.DeleteRasterFiles(this.Output);

            string outputPath = this.Output;
            FilterKernel filterKernel;
            DataFilter.FilterType filterType = this.FilterType;

            if (filterType == DataFilter.FilterType.Custom)
            {
                // A Custom kernel comes from CustomFilterPath. Normalizing replaces the loaded
                // kernel with a newly created normalized one.
                filterKernel = FilterKernel.LoadFromFile(this.CustomFilterPath);

                if (this.CustomFilterNormalize)
                    filterKernel = filterKernel.CreateNormalizedKernel();
            }
            else
            {
                // Only the filter type and FilterSize come from the user here; the other three
                // arguments are fixed.
                filterKernel = FilterKernel.Create(filterType, this.FilterSize, 4.0, 0.0, -1.0);
            }

            RasterPixelType outputPixelType = this.OutputPixelType ?? inputRaster.PixelType;
            double? outputNull = this.OutputNoDataValue;

            // NoData becomes the override if one is set, otherwise the input's NoData, otherwise
            // null.
            if (!this.OutputNoDataValue.HasValue)
                if (inputRaster.NullableNoDataValue.HasValue)
                    outputNull = inputRaster.NullableNoDataValue;

            // The output is written with RasterCreationOptions.Default, and null is passed for the
            // second raster argument.
            DataRaster outputRaster = RasterCreator.CreateFilteredVersion(processInfo, inputRaster, null, filterKernel, outputPixelType, outputNull, outputPath, RasterCreationOptions.Default);

            // Output is listed for loading alongside the returned raster.
            return new RasterAppResult()
            {
                LayersToBeLoaded = new List<string> { this.Output },
                Raster = new EventualRaster(outputRaster)
            };
        }
    }
}
