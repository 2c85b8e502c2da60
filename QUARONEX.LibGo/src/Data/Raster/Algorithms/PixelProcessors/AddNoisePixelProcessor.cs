/*
 * Adds uniform random noise in place to the valid pixels of one band, one pixel per ProcessPixel
 * call. Each changed pixel is passed to the optional error updater with its old and new value, and
 * the optional mask gets the mask value at that pixel.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class AddNoisePixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly PixelErrorUpdater errorUpdater;
        readonly IPixelProcessor maskValSetter;
        readonly double noise;

        readonly Random random = MiscHelpers.CreateNewRandom();

        public AddNoisePixelProcessor(IBandPixels band, double noise, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.noise = noise;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double origVal= band.GetDouble(x, y);

            // No-data pixels are left as they are, so noise never turns them into data and neither
            // the updater nor the mask is touched.
            if (origVal == RasterInfo.DoubleNoDataValue)
                return;

            // NextDouble lies in [0, 1), so the offset lies in [-noise, noise); with noise 0.5 and
            // a draw of 0.75 the pixel rises by 0.25.
            double val = origVal + noise * (random.NextDouble() * 2.0 - 1.0);

            if (errorUpdater != null)
            {                
                errorUpdater.UpdateError(x, y, origVal, val);
            }

            band.SetDouble(x, y, val);

            if (maskValSetter != null)
                maskValSetter.ProcessPixel(x, y);
        }
    }
}
