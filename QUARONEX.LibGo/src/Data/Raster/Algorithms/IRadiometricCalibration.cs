/*
 * Declares radiometric calibration against reference values. AddSample gathers pairs of a pixel
 * value and a reference pixel value, and ProcessSamples handles them with a sample factor. The
 * result is then applied through Calibrate, or exported as a value adjustment or as a band
 * transfer function for a target minimum and maximum. SampleCount reports how many pairs have been
 * added.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public interface IRadiometricCalibration
{
    int SampleCount { get; }

    void AddSample(double pixelVal, double referencePixelVal);
    void ProcessSamples(ProcessInfo processInfo, double sampleFactor);
    double Calibrate(double pixelVal);
    IValueAdjustment GetValueAdjustment();
    BandTransferFunction GetBandTransferFunction(double targetMin, double targetMax);
}

/// <summary>
/// Mirrors IRadiometricCalibration for several bands at once. Samples come in as arrays, Calibrate
/// takes a band number, and the exports return one entry per band.
/// </summary>
public interface IRadiometricCalibrations
{
    int BandCount { get; }
    int SampleCount { get; }

    void AddSample(double[] pixelVal, double[] referencePixelVal);
    void ProcessSamples(ProcessInfo processInfo, double sampleFactor);
    double Calibrate(int band, double pixelVal);
    IValueAdjustment[] GetValueAdjustments();
    BandTransferFunction[] GetBandTransferFunctions(double targetMin, double targetMax);

}
