/*
 * Reads a band for the calculator by adding fixed offsets to output pixel coordinates and turning
 * values equal to the band's nodata value into NaN. The constructor locates the output's pixel
 * (0,0) in the band, once as an integer pixel and once as a fractional one. The integer and
 * sub-pixel indexers add those offsets, so output and band pixels step one-to-one.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInputPixels"/> for <see cref="WrongNoDataRasterCalculatorInput"/>.
    /// </summary>
    public sealed class WrongNoDataRasterCalculatorInputPixels : RasterCalculatorInputPixels
    {
        private readonly IBandPixels bandPixels;
        private readonly Func<int, int, double> getPixel;
        private readonly Func<double, double, double> getInterpolatedPixel;

        private readonly double bandNoDataValue;

        private readonly int offsetX;
        private readonly int offsetY;
        private readonly double offsetXd;
        private readonly double offsetYd;

        public WrongNoDataRasterCalculatorInputPixels(int inputIndex, int inputLength, PixelIndex currentIndex, IBand band, ResamplingTypes resamplingType, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(inputIndex, inputLength, currentIndex, cellSize, bandStatsProvider)
        {
            this.bandPixels = band.GetPixels();
            this.getPixel = bandPixels.GetDoubleSafe;
            this.getInterpolatedPixel = bandPixels.GetInterpolationFunc(resamplingType);

            // Read once from the band information, and every indexer result is compared against
            // it.
            this.bandNoDataValue = band.Info.DoubleNoDataValue;

            var start = currentIndex.PixelToMap(0, 0);
            band.Info.MapToPixel(start, out this.offsetX, out this.offsetY);
            band.Info.MapToDPixel(start.X, start.Y, out this.offsetXd, out this.offsetYd);
        }

        public override double this[int x, int y]
        {
            get
            {
                // Example: with offsets (2,3), output pixel (1,1) reads band pixel (3,4), and a
                // value equal to the nodata value is returned as NaN.
                double v = getPixel(x + offsetX, y + offsetY);

                if (v == bandNoDataValue) return double.NaN;
                return v;
            }
        }

        public override double this[double x, double y]
        {
            get
            {
                double v = getInterpolatedPixel(x + offsetXd, y + offsetYd);

                if (v == bandNoDataValue) return double.NaN;
                return v;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The pixels object opened in the constructor is released with this reader.
                bandPixels.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
