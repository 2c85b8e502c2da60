/*
 * Fills each visited pixel of a band with an interpolated value plus uniform random noise, or with
 * no-data where the interpolator has none. Writes are reported to the optional error updater and
 * marked in the optional mask; failures set the band, the updater and the mask to no-data.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class InterpolateWithNoisePixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly PixelErrorUpdater errorUpdater;
        readonly IInterpolator interpolator;
        readonly IPixelProcessor maskValSetter;
        readonly IPixelProcessor maskValToNoDataSetter;
        readonly double interpolationNoise;

        readonly Random random = MiscHelpers.CreateNewRandom();

        public InterpolateWithNoisePixelProcessor(IBandPixels band, IInterpolator interpolator, double interpolationNoise, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.interpolator = interpolator;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

            // If the mask has its own no-data value, failed pixels are marked with it; otherwise
            // they get the normal mask value.
            if (mask != null && mask.Info.HasNoDataVal)
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            else
                maskValToNoDataSetter = maskValSetter;

            this.interpolationNoise = interpolationNoise;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double val;

            if (interpolator.TryGetInterpolated(x, y, out val))
            {
                // Noise is added only to successful results and lies in [-interpolationNoise,
                // interpolationNoise); an interpolated 10 with noise 1 and a draw of 0.25 becomes
                // 9.5.
                val += interpolationNoise * (random.NextDouble() * 2.0 - 1.0);

                if (errorUpdater != null)
                {
                    // The updater receives the value with noise, so the recorded error includes
                    // the noise.
                    double origVal = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, origVal, val);
                }

                band.SetDouble(x, y, val);

                if (maskValSetter != null)
                    maskValSetter.ProcessPixel(x, y);
            }
            else
            {
                // Failed pixels get no noise and become no-data.
                band.SetToNoData(x, y);

                if (errorUpdater != null)
                    errorUpdater.SetToNoData(x, y);

                if (maskValToNoDataSetter != null)
                    maskValToNoDataSetter.ProcessPixel(x, y);
            }
        }
    }
}
