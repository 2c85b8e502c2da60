/*
 * Filters a band with a FilterKernel, taking each result from an unchanged copy of the band so
 * that earlier writes do not feed into later pixels. Successful results are written with error
 * tracking and mask marking.
 */
using System.Diagnostics.Contracts;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class FilterPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly PixelErrorUpdater errorUpdater;
        readonly FilterKernel filterKernel;
        readonly IPixelProcessor maskValSetter;
        readonly IBandPixels origBand;

        public FilterPixelProcessor(IBandPixels band, IBandPixels origBand, FilterKernel filterKernel,
            RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.origBand = origBand;
            this.filterKernel = filterKernel;
            this.maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double val;

            // When the kernel yields no value the pixel keeps its old value instead of being set
            // to no-data.
            if (origBand.TryGetInterpolatedValue(filterKernel, x, y, out val))
            {
                if (errorUpdater != null)
                {
                    // The error is measured against the source copy's value at this pixel.
                    double origVal = origBand.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, origVal, val);
                }

                band.SetDouble(x, y, val);

                if (maskValSetter != null)
                maskValSetter.ProcessPixel(x, y);
            }
        }
    }
}
