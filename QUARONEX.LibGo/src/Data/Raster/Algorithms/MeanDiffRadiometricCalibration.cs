/*
 * Estimates an additive offset as the mean of reference minus pixel values over all samples, and
 * applies it by adding. For example, samples (10, 12) and (20, 21) give Diff 1.5, so Calibrate(5)
 * is 6.5.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public class MeanDiffRadiometricCalibration : IRadiometricCalibration
{
    public double Diff { get; private set; }
    public int SampleCount { get; private set; }

    private double diffSum;

    public void AddSample(double pixelVal, double referencePixelVal)
    {
        diffSum += referencePixelVal - pixelVal;
        SampleCount++;
    }

    public void ProcessSamples(ProcessInfo processInfo, double sampleFactor)
    {
        // With no samples this is 0/0 in double arithmetic, which gives NaN.
        Diff = diffSum / SampleCount;
    }

    public double Calibrate(double pixelVal)
    {
        return pixelVal + Diff;
    }

    public IValueAdjustment GetValueAdjustment()
    {
        return new ScaleOffset(1, Diff);
    }

    public QUARONEX.LibGo.Data.Raster.Algorithms.Helpers.BandTransferFunction GetBandTransferFunction(double targetMin, double targetMax)
    {
        return new(new DVector2[] { new(targetMin - Diff, 0), new(targetMax - Diff, 1), });
    }
}
