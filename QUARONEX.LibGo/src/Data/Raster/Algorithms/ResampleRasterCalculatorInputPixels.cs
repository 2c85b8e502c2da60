/*
 * Reads a band for the calculator by converting each requested output position to map coordinates,
 * then to fractional band pixels, and sampling there with the chosen interpolation. This lets a
 * band with another cell size or origin feed the output grid. A sampled value equal to the band's
 * nodata value comes back as NaN.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInputPixels"/> for <see cref="ResampleRasterCalculatorInput"/>.
    /// </summary>
    public sealed class ResampleRasterCalculatorInputPixels : RasterCalculatorInputPixels
    {
        private readonly IBandPixels bandPixels;
        private readonly Func<double, double, double> getInterpolatedPixel;

        private readonly double bandNoDataValue;
        private readonly RasterInformation sourceInfo;

        public ResampleRasterCalculatorInputPixels(int inputIndex, int inputLength, PixelIndex currentIndex, IBand band, ResamplingTypes resamplingType, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(inputIndex, inputLength, currentIndex, cellSize, bandStatsProvider)
        {
            this.bandPixels = band.GetPixels();
            this.getInterpolatedPixel = bandPixels.GetInterpolationFunc(resamplingType);

            // The nodata value is read once, at construction, from the band's own information.
            this.bandNoDataValue = band.Info.DoubleNoDataValue;
            this.sourceInfo = band.Info;
        }

        public override double this[int x, int y]
        {
            get
            {
                // The integer query still interpolates, because the mapped source position is in
                // general fractional.
                CurrentIndex.PixelToMap(x, y, out double mapX, out double mapY);
                sourceInfo.MapToDPixel(mapX, mapY, out mapX, out mapY);

                double v = getInterpolatedPixel(mapX, mapY);

                // Only an exact match becomes NaN. Any other value, including a NaN sample, is
                // returned as read.
                if (v == bandNoDataValue) return double.NaN;
                return v;
            }
        }

        public override double this[double x, double y]
        {
            get
            {
                CurrentIndex.DPixelToMap(x, y, out x, out y);
                sourceInfo.MapToDPixel(x, y, out x, out y);

                double v = getInterpolatedPixel(x, y);

                if (v == bandNoDataValue) return double.NaN;
                return v;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                bandPixels.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
