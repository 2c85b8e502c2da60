using QUARONEX.LibGo.Data.Numerics.RadiometricCalibration;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class RadiometricCalibrationTests
{
    [Fact]
    public void PseudoInvariantFeaturesFitReferenceAndSkipUncorrelatedPixels()
    {
        var calibration = new PIFRadiometricCalibration(3, 90, 4);
        // reference = 2 * pixel + 10 in every band
        calibration.AddSample([10, 20, 40], [30, 50, 90]);
        calibration.AddSample([20, 35, 30], [50, 80, 70]);
        calibration.AddSample([5, 60, 15], [20, 130, 40]);
        // a changed pixel: its band vector does not correlate with the reference's
        calibration.AddSample([10, 50, 90], [100, 300, 100]);

        calibration.ProcessSamples(ProcessInfo.NoDialog, 0.5);

        Assert.Equal(3, calibration.SampleCount);
        Assert.Equal(210, calibration.Calibrate(1, 100), 1e-9);
    }

    [Fact]
    public void LinearRegressionWithTwoSamplesKeepsTheirFit()
    {
        var calibration = new LinearRegressionRadiometricCalibration(1, 2);
        calibration.AddSample([10], [30]);
        calibration.AddSample([20], [50]);

        // half of two samples leaves one for the refit, too few for a regression
        calibration.ProcessSamples(ProcessInfo.NoDialog, 0.5);

        Assert.Equal(210, calibration.Calibrate(0, 100), 1e-9);
    }
}
