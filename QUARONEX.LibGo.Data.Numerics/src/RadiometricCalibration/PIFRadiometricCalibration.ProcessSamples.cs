using QUARONEX.LibGo.Helpers;
using MathNet.Numerics.LinearRegression;

namespace QUARONEX.LibGo.Data.Numerics.RadiometricCalibration;

public partial class PIFRadiometricCalibration
{
    /// <summary>
    /// Fits, per band, the reference values against this image's values over the samples the
    /// across-band correlation kept (the pseudo-invariant features). With fewer than two samples the
    /// identity map set in the constructor stays. sampleFactor is not used: the samples are already chosen.
    /// </summary>
    public void ProcessSamples(ProcessInfo processInfo, double sampleFactor)
    {
        if (SampleCount < 2)
            return;

        for (int band = 0; band < BandCount; band++)
        {
            (double intercept, double slope) = SimpleRegression.Fit(pixelVals[band].ToArray(), referencePixelVals[band].ToArray());
            Intercept[band] = intercept;
            Slope[band] = slope;
        }
    }
}
