/*
 * Turns three raster band values into one RGB color. The factories take the bands named by the
 * first three bandMapping entries and fit a mean ± stdDevFactor·stdDev stretch to each, over the
 * whole band or over the pixels under the view extent. They then pass per-channel offset, factor
 * and no-data arrays to the constructor, which precomputes the same gamma constants as the
 * single-band ramp transfer. Transfer returns the alpha-scaled no-data color when all three values
 * are no data or all lie near the background value. Otherwise it stretches and gamma-corrects each
 * channel into 0..255 and scales the given alpha by alphaFac.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing.Raster.Helpers
{

    /// <summary>
    /// Follows the GDAL 1.7 coding on computing the Stddev transfer (linear range) and the final
    /// power transfer for the gamma correction.
    /// </summary>	
    public sealed class PixelValueTransfer
    {

        private const double x1 = 0.018;
        /// <summary>
        /// One entry per output channel, index 0 red, 1 green, 2 blue, filled in bandMapping order.
        /// </summary>
        private readonly double[] offset;
        private readonly double[] factor;
        private readonly double[] noData;
        private readonly double exp;
        private readonly double a;
        private readonly double b;
        /// <summary>
        /// Raster band indices for red, green and blue; the factories read only the first three
        /// entries.
        /// </summary>
        public readonly int[] bandMapping;
        private readonly double alphaFac;
        private readonly double backgroundValue;
        private readonly double backgroundTolerance;
        private readonly ColorValue noDataColorAdj;

        public static PixelValueTransfer CreateStdDevTransfer(ProcessInfo processInfo,
                                                              DataRaster raster,
                                                              double stdDevFactor,
                                                              double gamma,
                                                              int[] bandMapping,
                                                              double alphaFac,
                                                              double backgroundValue,
                                                              double backgroundTolerance,
                                                              ColorValue noDataColor)
        {
            // 3 band image 
            double[] offset = new double[3];
            double[] factor = new double[3];
            double[] noData = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // compute stats (may force compute, but than it takes a few seconds)
                BandStats stats = raster[bandMapping[i]].ComputeStats(processInfo, false, GetStatsMode.Approx);
                // store no data value
                noData[i] = raster[bandMapping[i]].Info.DoubleNoDataValue;
                // set offset
                offset[i] = stats.mean - stdDevFactor * stats.stdDev;
                // set factor
                factor[i] = 1 / (2 * stdDevFactor * stats.stdDev);
                // A zero stdDev or stdDevFactor makes the division infinite; offset then stays at
                // the mean and each unit above it adds 1/255.
                if (Double.IsInfinity(factor[i]))
                {
                    factor[i] = (1.0 / 255.0);
                }
            }
            return new PixelValueTransfer(offset, factor, noData, bandMapping, gamma, alphaFac,
                                          backgroundValue, backgroundTolerance, noDataColor);
        }

        public static PixelValueTransfer CreateStdDevTransfer(ProcessInfo processInfo,
            DataRaster raster, RasterInformation mapInfo,
            double stdDevFactor,
            int[] bandMapping,
            double gamma,
            double alphaFac,
            double backgroundValue,
            double backgroundTolerance,
            ColorValue noDataColor)
        {
            // 3 band image 
            double[] offset = new double[3];
            double[] factor = new double[3];
            double[] noData = new double[3];

            // compute approx partial statistics for view extent
            Extent extent = mapInfo.Extent;

            // The map extent is brought into the raster's spatial reference before choosing
            // pixels, unless the helper reports them equal or untransformable.
            if (!SpatRefHelpers.IsEqualOrCannotTransform(mapInfo.SpatRef, raster.SpatRef))
            {
                using (var reprojectionTransform = SpatRefHelpers.GetReprojectionTransform(mapInfo.SpatRef, raster.SpatRef))
                    extent = GeometryHelpers.ProjectExtent(extent, reprojectionTransform);
            }

            // One pixel range is shared by all three bands and passed by reference each time, so
            // any change one statistics call makes carries into the next.
            var pixelRange = raster.getRelevantPixelRange(extent);

            for (int i = 0; i < 3; i++)
            {

                BandStats stats = raster[bandMapping[i]].ComputeApproxPartStatistics(processInfo, true, ref pixelRange, false, GetStatsMode.Approx);
                // store no data value
                noData[i] = raster[bandMapping[i]].Info.DoubleNoDataValue;
                // set offset
                offset[i] = stats.mean - stdDevFactor * stats.stdDev;
                // set factor
                factor[i] = 1 / (2 * stdDevFactor * stats.stdDev);
                if (Double.IsInfinity(factor[i]))
                {
                    factor[i] = (1.0 / 255.0);
                }
            }
            return new PixelValueTransfer(offset, factor, noData, bandMapping, gamma, alphaFac,
                                          backgroundValue, backgroundTolerance, noDataColor);
        }

        public PixelValueTransfer(double[] offset, double[] factor, double[] noData, int[] bandMapping, double gamma,
                                  double alphaFac, double backgroundValue,
                                  double backgroundTolerance, ColorValue noDataColor)
        {
            this.offset = offset;
            this.factor = factor;
            this.noData = noData;
            this.bandMapping = bandMapping;

            // The linear segment below x1 and the power segment above it meet with equal slope,
            // and 1 maps to 1; gamma 2.2 gives a ≈ 4.46 and b ≈ 0.096.
            exp = 1 / gamma;
            double ope = Math.Pow(x1, exp);
            b = ope * (1 - exp) / (exp * ope - ope + 1);
            a = (1 + b) * exp * Math.Pow(x1, (exp - 1));

            this.alphaFac = alphaFac;
            this.backgroundValue = backgroundValue;
            this.backgroundTolerance = backgroundTolerance;

            this.noDataColorAdj = noDataColor;
            // ColorValue is a value type (retVal is filled field by field below), so this scales
            // only the stored copy of the caller's color.
            noDataColorAdj.Alpha *= alphaFac;

            this.backgroundTolerance = backgroundTolerance;
        }

        /// <summary>
        /// Returns a channel intensity on the 0..255 scale for one channel index.
        /// </summary>
        private double getBandValue(double pixelVal, int band)
        {
            if (exp == 1)
            {
                // The linear path scales to 255 before cropping, e.g. offset 60 and factor 1/80
                // turn pixel 100 into 127.5.
                return ColorValue.CropBoth((pixelVal - offset[band]) * factor[band] * 255);
            }
            else
            {
                double value = (pixelVal - offset[band]) * factor[band];
                // Clamping to 0..1 keeps Math.Pow off negative inputs and keeps the result within
                // 0..255 after scaling.
                if (value < 0)
                {
                    value = 0.0;
                }
                else if (value > 1)
                {
                    value = 1.0;
                }
                else if (exp < 1)
                {
                    // As in the ramp transfer, small values use the straight segment and larger
                    // ones the offset power curve.
                    if (value < x1)
                    {
                        value = a * value;
                    }
                    else
                    {
                        value = (1 + b) * Math.Pow(value, exp) - b;
                    }
                }
                else
                {
                    value = Math.Pow(value, exp);
                }
                return value * 255;
            }
        }

        public ColorValue Transfer(double redVal, double greenVal, double blueVal,
                                   double alphaVal)
        {
            // No data needs all three channels to match their no-data values, and background needs
            // all three within tolerance inclusive; a pixel matching on only some channels is
            // drawn normally.
            if ((redVal == noData[0] && greenVal == noData[1] && blueVal == noData[2])
                || ((Math.Abs(redVal - backgroundValue) <= backgroundTolerance)
                    && (Math.Abs(greenVal - backgroundValue) <= backgroundTolerance)
                    && (Math.Abs(blueVal - backgroundValue) <= backgroundTolerance)))
            {
                return noDataColorAdj;
            }
            else
            {
                ColorValue retVal;
                retVal.Red = getBandValue(redVal, 0);
                retVal.Green = getBandValue(greenVal, 1);
                retVal.Blue = getBandValue(blueVal, 2);
                // Alpha comes from the caller's alpha value times alphaFac, not from the stretch.
                retVal.Alpha = alphaFac * alphaVal;
                return retVal;
            }

        }

    }
}
