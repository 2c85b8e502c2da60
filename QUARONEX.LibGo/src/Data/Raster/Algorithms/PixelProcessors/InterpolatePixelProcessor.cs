/*
 * Fills each visited pixel of a band with a value from an interpolator, or with no-data where the
 * interpolator has none. On a write the error updater gets the old and new values and the mask
 * gets its value; on failure all three are set to no-data.
 */
using System.Diagnostics.Contracts;

using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class InterpolatePixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly PixelErrorUpdater errorUpdater;
        readonly IInterpolator interpolator;
        readonly IPixelProcessor maskValSetter;
        readonly IPixelProcessor maskValToNoDataSetter;

        public InterpolatePixelProcessor(IBandPixels band, IInterpolator interpolator, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.interpolator = interpolator;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

            if( mask != null && mask.Info.HasNoDataVal)
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            else
                maskValToNoDataSetter = maskValSetter;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double val;

            // The interpolator is queried at pixel indices, not map coordinates.
            if (interpolator.TryGetInterpolated(x, y, out val))
            {
                if (errorUpdater != null)
                {
                    // Read before SetDouble, so the updater sees the value being replaced.
                    double origVal = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, origVal, val);
                }

                band.SetDouble(x, y, val);

                if (maskValSetter != null)
                maskValSetter.ProcessPixel(x, y);
            }
            else
            {
                // The mask is marked with its own no-data value when it has one, and with the
                // normal mask value otherwise, as chosen in the constructor.
                band.SetToNoData(x, y);

                if (errorUpdater != null)
                    errorUpdater.SetToNoData(x, y);

                if (maskValToNoDataSetter != null)
                    maskValToNoDataSetter.ProcessPixel(x, y);
            }
        }
    }
}
