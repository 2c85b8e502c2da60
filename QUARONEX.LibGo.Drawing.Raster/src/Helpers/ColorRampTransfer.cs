/*
 * Maps single-band raster values to colors through a color ramp. The static factories derive a
 * linear stretch, an offset and a factor, from band statistics and pass it to the constructor. The
 * stretch is either mean ± stdDevFactor·stdDev clipped to the band's min and max, or the plain
 * min/max range. The statistics cover either the whole band or only the pixels under the view
 * extent. The constructor also precomputes gamma-curve constants. Transfer then normalizes a
 * pixel, applies the gamma curve, looks up the ramp color and scales its alpha, returning a
 * prepared no-data color for no-data or background pixels.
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
    public sealed class ColorRampTransfer
    {

        /// <summary>
        /// The range the stretch maps onto 0..1: the clipped std-dev range for the std-dev
        /// factories, the band's own min and max for the min/max factory.
        /// </summary>
        public readonly MinMax MinMax;

        /// <summary>
        /// Breakpoint below which the gamma curve for exp &lt; 1 is a straight line, avoiding the
        /// infinite slope of a pure power curve at zero.
        /// </summary>
        private const double x1 = 0.018;
        private readonly ColorRamp colorRamp;
        /// <summary>
        /// Normalization is (pixel - offset) * factor, so a pixel at offset gives 0 and one at
        /// offset + 1/factor gives 1.
        /// </summary>
        private readonly double offset;
        private readonly double factor;
        private readonly double noData;
        private readonly double alphaFac;
        /// <summary>
        /// exp is 1/gamma; a is the slope of the linear segment and b the offset of the power
        /// segment, both set in the constructor.
        /// </summary>
        private readonly double exp;
        private readonly double a;
        private readonly double b;
        private readonly double backgroundValue;
        private readonly double backgroundTolerance;
        /// <summary>
        /// The no-data color with its alpha already multiplied by alphaFac, so Transfer can return
        /// it directly.
        /// </summary>
        private readonly ColorValue noDataColorAdj;

        public static ColorRampTransfer CreateStdDevTransfer(ProcessInfo processInfo,
                                                             IBand rasterBand,
                                                             double stdDevFactor,
                                                             ColorRamp colorRamp,
                                                             double gamma,
                                                             double alphaFac,
                                                             double backgroundValue,
                                                             double backgroundTolerance,
                                                             ColorValue noDataColor)
        {
            // Approximate statistics over the entire band; the band's own no-data value is used,
            // and the stretch itself is built by the BandStats overload.
            BandStats stats = rasterBand.ComputeStats(processInfo, false, GetStatsMode.Approx);
            double noData = rasterBand.Info.DoubleNoDataValue;

            return CreateStdDevTransfer(stats, noData, stdDevFactor, colorRamp, gamma, alphaFac, backgroundValue,
                                        backgroundTolerance, noDataColor);
        }

        public static ColorRampTransfer CreateStdDevTransfer(ProcessInfo processInfo,
            IBand rasterBand, RasterInformation mapInfo,
            double stdDevFactor,
            ColorRamp colorRamp,
            double gamma,
            double alphaFac,
            double backgroundValue,
            double backgroundTolerance,
            ColorValue noDataColor)

        {
            // compute approx partial statistics for view extent
            Extent extent = mapInfo.Extent;

            // The view extent is in the map's spatial reference and is projected into the band's
            // reference only when the helper does not report them equal or untransformable.
            if (!SpatRefHelpers.IsEqualOrCannotTransform(mapInfo.SpatRef, rasterBand.Info.SpatRef))
            {
                using (var reprojectionTransform = SpatRefHelpers.GetReprojectionTransform(mapInfo.SpatRef, rasterBand.Info.SpatRef))
                    extent = GeometryHelpers.ProjectExtent(extent, reprojectionTransform);
            }

            // Only pixels inside this range feed the statistics; it is passed by reference to the
            // statistics call.
            var pixelRange = rasterBand.Info.getRelevantPixelRange(extent);

            BandStats stats = rasterBand.ComputeApproxPartStatistics(processInfo, true, ref pixelRange, false, GetStatsMode.Approx);
            double noData = rasterBand.Info.DoubleNoDataValue;

            return CreateStdDevTransfer(stats, noData, stdDevFactor, colorRamp, gamma, alphaFac, backgroundValue,
                                        backgroundTolerance, noDataColor);
        }

        public static ColorRampTransfer CreateStdDevTransfer(BandStats stats,
                                                             double noData,
                                                             double stdDevFactor,
                                                             ColorRamp colorRamp,
                                                             double gamma,
                                                             double alphaFac,
                                                             double backgroundValue,
                                                             double backgroundTolerance,
                                                             ColorValue noDataColor)
        {
            // The std-dev window is clipped to the real data range, e.g. mean 100, stdDev 20,
            // stdDevFactor 2, min 50, max 200 gives 60..140, offset 60 and factor 1/80, so pixel
            // 100 becomes 0.5.
            double min = Math.Max(stats.mean - stdDevFactor * stats.stdDev, stats.min);
            double max = Math.Min(stats.mean + stdDevFactor * stats.stdDev, stats.max);

            double offset = min;
            double factor = 1 / (max - min);
            // Equal bounds would make factor infinite; the fallback maps pixel/255 instead, e.g. a
            // constant 8-bit band at 128 becomes about 0.5.
            if (max == min)
            {
                offset = 0.0;
                factor = (1.0 / 255.0);
            }
            return new ColorRampTransfer(colorRamp, offset, factor, noData, gamma, alphaFac,
                                          backgroundValue, backgroundTolerance, noDataColor, new MinMax(min, max));
        }

        public static ColorRampTransfer CreateMinMaxTransfer(BandStats stats,
                                                             double noData,
                                                             ColorRamp colorRamp,
                                                             double gamma,
                                                             double alphaFac,
                                                             double backgroundValue,
                                                             double backgroundTolerance,
                                                             ColorValue noDataColor)
        {
            double offset = stats.min;
            double factor = 1 / (stats.max - stats.min);
            // Unlike the std-dev factory, offset stays at stats.min here, so pixels at that value
            // map to 0 and others rise by 1/255 per unit.
            if (stats.max == stats.min)
            {
                factor = (1.0 / 255.0);
            }
            return new ColorRampTransfer(colorRamp, offset, factor, noData, gamma, alphaFac,
                                          backgroundValue, backgroundTolerance, noDataColor, new MinMax(stats.min, stats.max));
        }

        public ColorRampTransfer(ColorRamp colorRamp, double offset, double factor, double noData,
                                double gamma, double alphaFac, double backgroundValue,
                                double backgroundTolerance, ColorValue noDataColor, MinMax minMax)
        {
            this.MinMax = minMax;
            this.colorRamp = colorRamp;
            this.offset = offset;
            this.factor = factor;
            this.noData = noData;

            // The constants make the power segment meet the linear one at x1 with equal slope and
            // map 1 to 1, e.g. gamma 2.2 gives exp ≈ 0.4545, b ≈ 0.096 and a ≈ 4.46.
            exp = 1 / gamma;
            double ope = Math.Pow(x1, exp);
            b = ope * (1 - exp) / (exp * ope - ope + 1);
            a = (1 + b) * exp * Math.Pow(x1, (exp - 1));

            this.alphaFac = alphaFac;
            this.backgroundValue = backgroundValue;
            this.backgroundTolerance = backgroundTolerance;

            this.noDataColorAdj = noDataColor;
            // Done once here so every no-data pixel gets the same alpha-scaled color without
            // recomputing it.
            noDataColorAdj.Alpha *= alphaFac;
        }

        public ColorValue Transfer(double pixelVal)
        {
            ColorValue retVal;
            // Exact equality with noData, or a distance to backgroundValue up to and including the
            // tolerance, selects the no-data color; e.g. background 0 with tolerance 0.5 sends 0.3
            // to it.
            if (pixelVal != noData && (Math.Abs(pixelVal - backgroundValue) > backgroundTolerance))
            {
                if (exp == 1)
                {
                    // With gamma 1 the normalized value goes straight to the ramp, and no clamping
                    // happens on this path.
                    retVal = colorRamp.getColor((pixelVal - offset) * factor);
                }
                else
                {
                    double value = (pixelVal - offset) * factor;
                    // Clamping keeps Math.Pow away from negative inputs, and clamped ends need no
                    // curve since it maps 0 to 0 and 1 to 1.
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
                        // With gamma 2.2, value 0.01 takes the linear part (≈0.045), while 0.5
                        // takes the power part: 1.096·0.5^0.4545 - 0.096 ≈ 0.70.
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
                        // For gamma below 1 the plain power curve darkens mid-tones, e.g. gamma
                        // 0.5 gives exp 2 and maps 0.5 to 0.25.
                        value = Math.Pow(value, exp);
                    }

                    retVal = colorRamp.getColor(value);
                }

                // The ramp color's own alpha is scaled, so alphaFac 0.5 halves whatever
                // transparency the ramp defines.
                retVal.Alpha *= alphaFac;
            }
            else
            {
                retVal = noDataColorAdj;
            }
            return retVal;
        }
    }
}
