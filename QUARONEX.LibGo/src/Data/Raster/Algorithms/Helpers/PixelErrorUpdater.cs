/*
 * Tracks a per-pixel error band while DEM heights change, combining the stored error with the
 * scaled height change in quadrature. It counts how many error pixels were actually rewritten.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed class PixelErrorUpdater
{
    private readonly double demNoData;
    private readonly IBandPixels errorBand;
    private readonly double errorNoData;
    private readonly double errorScale;
    private readonly double errorTolerance;

    public PixelErrorUpdater(double demNoData, IBandPixels errorBand, double errorScale, double errorTolerance)
    {
        this.demNoData = demNoData;
        this.errorBand = errorBand;
        this.errorNoData = errorBand.Info.DoubleNoDataValue;
        this.errorScale = errorScale;
        this.errorTolerance = errorTolerance;
    }

    public long ChangedPixelCount { get; private set; }


    public void SetToNoData(int x, int y)
    {
        this.errorBand.SetToNoData(x, y);
    }
    /// <summary>
    /// Example: scale 1, old error 3 and a height change of 4 give √(9+16) = 5. With tolerance 2
    /// the check 2·4 = 8 &gt; 3 fails, and the error becomes no-data instead. A no-data old height,
    /// new height or old error also yields no-data.
    /// </summary>
    public void UpdateError(int x, int y, double oldHeight, double newHeight)
    {
        double oldErrorVal = this.errorBand.GetDouble(x, y);
        double newErrorVal = this.errorNoData;

        if (newHeight != this.demNoData && oldHeight != this.demNoData && oldErrorVal != this.errorNoData)
        {
            double dif = this.errorScale * (newHeight - oldHeight);

            if (Math.Abs(this.errorTolerance * dif) <= oldErrorVal)
            {
                newErrorVal = Math.Sqrt(oldErrorVal * oldErrorVal + dif * dif);
            }
        }

        // Writes and counts only when the value differs, so repeated identical updates leave
        // ChangedPixelCount unchanged.
        if (newErrorVal != oldErrorVal)
        {
            this.errorBand.SetDouble(x, y, newErrorVal);
            this.ChangedPixelCount++;
        }

    }
}
