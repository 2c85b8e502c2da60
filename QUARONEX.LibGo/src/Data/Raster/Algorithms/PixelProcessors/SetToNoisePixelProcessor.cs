/*
 * Replaces every visited pixel of a band with pure random noise, ignoring its old value and any
 * no-data state.
 */
using System;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToNoisePixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly double noise;

        readonly Random random = MiscHelpers.CreateNewRandom();

        public SetToNoisePixelProcessor(IBandPixels band, double noise)
        {
            this.band = band;
            this.noise = noise;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            // Values are uniform in [-noise, noise); with noise 2 and a draw of 0.25 the pixel
            // becomes -1.
            band.SetDouble(x, y, noise * (random.NextDouble() * 2.0 - 1.0));
        }
    }
}
