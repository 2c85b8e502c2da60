/*
 * Supplies one raster calculator input whose band may lie in another reference system. Each read
 * maps the output pixel position to map coordinates and transforms it backward into the band's
 * system when a transform is given. It then converts the result to the band's pixel coordinates
 * and samples it with the chosen resampling function. The band pixels and the transform are
 * disposed together with this object.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInputPixels"/> for <see cref="ProjectedRasterCalculatorInput"/>:
    /// output map positions are carried into the band's reference system by the backward transform
    /// (owned by this object) and sampled there; no data and failed transforms give NaN.
    /// </summary>
    public sealed class ProjectedRasterCalculatorInputPixels : RasterCalculatorInputPixels
    {
        private readonly IBandPixels bandPixels;
        private readonly Func<double, double, double> getInterpolatedPixel;
        private readonly ICoordTransform? bwTransform;
        private readonly double bandNoDataValue;
        private readonly RasterInformation sourceInfo;

        public ProjectedRasterCalculatorInputPixels(int inputIndex, int inputLength, PixelIndex currentIndex, IBand band, ResamplingTypes resamplingType, ICoordTransform? bwTransform, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(inputIndex, inputLength, currentIndex, cellSize, bandStatsProvider)
        {
            this.bandPixels = band.GetPixels();
            this.getInterpolatedPixel = bandPixels.GetInterpolationFunc(resamplingType);
            this.bwTransform = bwTransform;
            this.bandNoDataValue = band.Info.DoubleNoDataValue;
            this.sourceInfo = band.Info;
        }

        /// <summary>
        /// Integer positions go through the same projected path as fractional ones.
        /// </summary>
        public override double this[int x, int y] => this[(double)x, y];

        public override double this[double x, double y]
        {
            get
            {
                // The parameters x and y are reused, holding output pixel coordinates first, then
                // map coordinates, then source pixel coordinates.
                CurrentIndex.DPixelToMap(x, y, out x, out y);
                var pos = new DVector2(x, y);
                // Without a transform the map position is used as it is, and a failed transform
                // yields NaN.
                if (bwTransform != null && !bwTransform.TryTransform(pos, out pos))
                    return double.NaN;
                sourceInfo.MapToDPixel(pos.X, pos.Y, out x, out y);
                double v = getInterpolatedPixel(x, y);
                // The interpolated value is compared exactly, so only a value equal to the band's
                // no-data value becomes NaN.
                return v == bandNoDataValue ? double.NaN : v;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                bandPixels.Dispose();
                bwTransform?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
