/*
 * Reads one band for the calculator by shifting output pixel coordinates into the band's pixel
 * grid. The constructor maps the output's pixel (0,0) to map space and back into band pixels,
 * storing an integer offset and a fractional one. The indexers only add these offsets, so output
 * and band pixels step one-to-one.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInputPixels"/> for <see cref="CorrectNoDataRasterCalculatorInput"/>.
    /// </summary>
    public sealed class CorrectNoDataRasterCalculatorInputPixels : RasterCalculatorInputPixels
    {
        private readonly IBandPixels bandPixels;
        private readonly Func<int, int, double> getPixel;
        private readonly Func<double, double, double> getInterpolatedPixel;

        private readonly int offsetX;
        private readonly int offsetY;
        private readonly double offsetXd;
        private readonly double offsetYd;

        public CorrectNoDataRasterCalculatorInputPixels(int inputIndex, int inputLength, PixelIndex currentIndex, IBand band, ResamplingTypes resamplingType, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(inputIndex, inputLength, currentIndex, cellSize, bandStatsProvider)
        {
            this.bandPixels = band.GetPixels();
            // GetDoubleSafe serves as the per-pixel reader, and its values are passed on without a
            // nodata comparison in this class.
            this.getPixel = bandPixels.GetDoubleSafe;
            this.getInterpolatedPixel = bandPixels.GetInterpolationFunc(resamplingType);

            // Example: if output pixel (0,0) falls on band pixel (10,5), output pixel (3,4) reads
            // band pixel (13,9).
            var start = currentIndex.PixelToMap(0, 0);
            band.Info.MapToPixel(start, out this.offsetX, out this.offsetY);
            band.Info.MapToDPixel(start.X, start.Y, out this.offsetXd, out this.offsetYd);
        }

        public override double this[int x, int y]
        {
            get
            {
                return getPixel(x + offsetX, y + offsetY);
            }
        }

        public override double this[double x, double y]
        {
            get
            {
                return getInterpolatedPixel(x + offsetXd, y + offsetYd);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The pixels object obtained in the constructor belongs to this reader and is
                // released with it.
                bandPixels.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
