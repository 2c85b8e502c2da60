/*
 * Fits a per-band linear map from sampled image values to matching reference values. Callers call
 * AddSample repeatedly, then ProcessSamples once, then read the results. Until fitting succeeds,
 * Slope and Intercept stay at identity (1 and 0). Each band is fitted with MathNet's
 * SimpleRegression. A second fit then runs on the fraction of samples with the smallest residuals
 * from the first fit, so large outliers drop out. The fitted values feed Calibrate, the
 * ScaleOffset adjustments and the band transfer functions.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearRegression;

namespace QUARONEX.LibGo.Data.Numerics.RadiometricCalibration;

public class LinearRegressionRadiometricCalibration : IRadiometricCalibrations
{
    /// <summary>
    /// These lists run parallel per band: index i in every list comes from the same AddSample call.
    /// </summary>
    private readonly List<double>[] pixelVals;
    private readonly List<double>[] referencePixelVals;
    public int BandCount { get; }

    public LinearRegressionRadiometricCalibration(int bandCount, int approxSampleCount)
    {
        BandCount = bandCount;
        pixelVals = new List<double>[bandCount];
        referencePixelVals = new List<double>[bandCount];
        Intercept = new double[bandCount];
        Slope = new double[bandCount];
        for (int b = 0; b < bandCount; b++)
        {
            Slope[b] = 1;
            // Capacity is 1.5 times the expected count, so 1000 expected samples reserve 1500
            // entries per list.
            pixelVals[b] = new List<double>((int)(approxSampleCount * 1.5));
            referencePixelVals[b] = new List<double>((int)(approxSampleCount * 1.5));
        }
    }

    /// <summary>
    /// Band 0 speaks for all bands because AddSample appends to every band's lists together.
    /// </summary>
    public int SampleCount => pixelVals[0].Count;

    public double[] Intercept { get; }
    public double[] Slope { get; }

    /// <summary>
    /// Both arrays need at least BandCount entries. Extra entries are ignored.
    /// </summary>
    public void AddSample(double[] pixelVal, double[] referencePixelVal)
    {
        for (int b = 0; b < BandCount; b++)
        {
            pixelVals[b].Add(pixelVal[b]);
            referencePixelVals[b].Add(referencePixelVal[b]);
        }
    }

    /// <summary>
    /// sampleFactor is the share of samples kept for the refit, ranked by their absolute residual
    /// after the first fit.
    /// </summary>
    public void ProcessSamples(ProcessInfo processInfo, double sampleFactor)
    {
        // With fewer than two samples the identity map set in the constructor stays in place.
        if (SampleCount < 2)
            return;

        for (int band = 0; band < BandCount; band++)
        {
            double[] pixelVal = this.pixelVals[band].ToArray();
            double[] referencePixelVal = this.referencePixelVals[band].ToArray();

            (double intercept, double slope) = SimpleRegression.Fit(pixelVal, referencePixelVal);
            Intercept[band] = intercept;
            Slope[band] = slope;

            (int, double)[] diffs = new (int, double)[pixelVal.Length];
            for (int i = 0; i < pixelVal.Length; i++)
                diffs[i] = (i, Math.Abs(Calibrate(band, pixelVal[i]) - referencePixelVal[i]));
            // Sorting ascending by residual puts the best-fitting samples first.
            Array.Sort(diffs, (x, y) => x.Item2.CompareTo(y.Item2));
            // For example, 10 samples with factor 0.75 give ceil(7.5) = 8 kept samples. Fewer than
            // 2 keeps the first fit for that band.
            int newSampleCount = (int)Math.Ceiling(diffs.Length * sampleFactor);
            if (newSampleCount < 2)
                continue;
            double[] newPixelVal = new double[newSampleCount];
            double[] newReferencePixelVal = new double[newSampleCount];
            for (int j = 0; j < newSampleCount; j++)
            {
                // Item1 is the original sample index, which survived the sort, so each pixel stays
                // paired with its own reference value.
                int i = diffs[j].Item1;
                newPixelVal[j] = pixelVal[i];
                newReferencePixelVal[j] = referencePixelVal[i];
            }

            (intercept, slope) = SimpleRegression.Fit(newPixelVal, newReferencePixelVal);
            Intercept[band] = intercept;
            Slope[band] = slope;
        }
    }

    public double Calibrate(int band, double pixelVal)
    {
        // Evaluates the current fit. Before processing, it returns the input unchanged.
        return pixelVal * Slope[band] + Intercept[band];
    }

    public IValueAdjustment[] GetValueAdjustments()
    {
        IValueAdjustment[] res = new IValueAdjustment[BandCount];
        for (int band = 0; band < BandCount; band++)
            res[band] = new ScaleOffset(Slope[band], Intercept[band]);

        return res;
    }

    /// <summary>
    /// Each band's curve maps pixel values to 0..1. The pixel whose calibrated value is targetMin
    /// maps to 0, and the one reaching targetMax maps to 1. For example, slope 2, intercept 10 and
    /// target 0..100 give points (-5, 0) and (45, 1).
    /// </summary>
    public BandTransferFunction[] GetBandTransferFunctions(double targetMin, double targetMax)
    {
        BandTransferFunction[] res = new BandTransferFunction[BandCount];

        for (int band = 0; band < BandCount; band++)
        {
            DVector2[] points;
            if (Slope[band] > 0)
            {
                points =
                [
                    new DVector2((targetMin - Intercept[band]) / Slope[band], 0),
                    new DVector2((targetMax - Intercept[band]) / Slope[band], 1)
                ];
            }
            else if (Slope[band] < 0)
            {
                // A negative slope reverses the order. For example, slope -2, intercept 100 and
                // target 0..100 give (0, 1) then (50, 0), keeping x ascending.
                points =
                [
                    new DVector2((targetMax - Intercept[band]) / Slope[band], 1),
                    new DVector2((targetMin - Intercept[band]) / Slope[band], 0)
                ];
            }
            else
            {
                // A zero slope cannot be inverted, so a single point at (0, 0) is used.
                points = [new DVector2(0, 0)];
            }

            res[band] = new BandTransferFunction(points);
        }

        return res;
    }
}
