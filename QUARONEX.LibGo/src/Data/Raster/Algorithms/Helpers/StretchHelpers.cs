/*
 * Helpers for contrast stretching of raster bands. GetStretchMinMax widens a caller's stretch
 * range from band statistics and clamps it to the limits reported for the pixel type.
 * GetTransferFunction builds gamma-curve control points over such a range, running from (min, 0)
 * to (max, 1), as DVector2 points like those BandTransferFunction interpolates.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public static class StretchHelpers
{
    [UnsafeMultiRef]
    public static void GetStretchMinMax(ProcessInfo processInfo, IBand band, StretchType stretchType, double stddevF, ref double stretchMin, ref double stretchMax)
    {
        var stats = band.TryGetStats(processInfo);
        RasterHelpers.GetPossibleMinMax(band.Info.PixelType, band.Info.NullableNoDataValue, out var typeMin, out var typeMax);

        if (stretchType == StretchType.MinMax)
        {
            if (stretchMin > stats.min)
            {
                stretchMin = stats.min;
            }

            if (stretchMax < stats.max)
            {
                stretchMax = stats.max;
            }
        }
        if (stretchType == StretchType.StandardDeviation)
        {
            var sMin = stats.mean - (stddevF * stats.stdDev);

            if (stretchMin > sMin)
            {
                stretchMin = sMin;
            }

            var sMax = stats.mean + (stddevF * stats.stdDev);

            if (stretchMax < sMax)
            {
                stretchMax = sMax;
            }
        }

        if (stretchMin < typeMin)
        {
            stretchMin = typeMin;
        }

        if (stretchMax > typeMax)
        {
            stretchMax = typeMax;
        }
    }

    /// <summary>
    /// A gamma at or below 1 gives evenly spaced points on y = t^(1/gamma), where t is the fraction
    /// of the way from min to max; with min 0, max 100, gamma 0.5 and 11 steps, x = 10 gives y =
    /// 0.01.
    /// </summary>
    public static List<DVector2> GetTransferFunction(double min, double max, double gamma, int stepCount = 11)
    {
        List<DVector2> points = new List<DVector2>(stepCount);

        int r = stepCount - 1;
        double invGamma = 1.0 / gamma;

        const double slopeStart = 0.018;
        double sSl = System.Math.Pow(slopeStart, invGamma);
        // Chooses a so that a straight line from the origin with slope slopeSl meets the curve (1
        // + a) * x^invGamma - a at x = slopeStart with the same value and slope, giving a smooth
        // knee.
        double a = sSl * (1.0 - invGamma) / (invGamma * sSl - sSl + 1.0);
        double slopeSl = (1.0 + a) * invGamma * System.Math.Pow(slopeStart, invGamma - 1.0);

        double divVal = max - min;
        double invR = divVal / r;

        points.Clear();
        points.Add(new DVector2(min, 0));

        if (invGamma < 1)
        {
            // Sharp but smooth start
            points.Add(new DVector2(min + (slopeStart * divVal), slopeSl * slopeStart));

            for (int i = 1; i < r; i++)
            {
                double x = slopeStart + System.Math.Pow(i / (double)r, 1.0 / invGamma);

                // Power-curve points are kept only beyond twice slopeStart, so none crowds the
                // knee point added above; x here is a fraction from 0 to 1 of the range.
                if (x > slopeStart * 2)
                {
                    var p = new DVector2
                    {
                        X = min + (x * divVal),
                        Y = ((1 + a) * System.Math.Pow(x, invGamma)) - a,
                    };

                    points.Add(p);
                }
            }
        }
        else
        {
            for (int i = 1; i < r; i++)
            {
                DVector2 p = new DVector2
                {
                    X = min + (i * invR),
                };
                p.Y = System.Math.Pow((p.X - min) / divVal, invGamma);

                points.Add(p);
            }
        }

        points.Add(new DVector2(max, 1));

        return points;
    }
}
