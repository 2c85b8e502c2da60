/*
 * Per-band linear calibration of an image against a reference. Samples are filtered as they are
 * added. A sample point is kept only when its band values correlate with the reference's band
 * values at that point above a threshold. Slope and Intercept start at identity (1 and 0) and
 * drive Calibrate, the ScaleOffset adjustments and the band transfer functions.
 * AcrossBandCorrelation scores one sample point across bands, not one band across pixels.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using static System.Math;

namespace QUARONEX.LibGo.Data.Numerics.RadiometricCalibration;

/// <summary>
/// Implementation of the psuedo-invariant feature method. I.e. inter-image regression between reference image and image to be calibrated.
/// </summary>
public partial class PIFRadiometricCalibration : IRadiometricCalibrations
{
    /// <summary>
    /// The sampled pixel values in each band of the image to be calibrated.
    /// </summary>
    private readonly List<double>[] pixelVals;

    /// <summary>
    /// The sampled pixel values in each band of the reference image.
    /// </summary>
    private readonly List<double>[] referencePixelVals;

    /// <summary>
    /// The threshold of the across band correlation for sample points to be used in the regression.
    /// </summary>
    private readonly double AcrossBandCorrelCoefThresh;

    public int BandCount { get; }



    /// <summary>
    /// approxSampleCount only sizes the lists, at 1.5 times the value. The threshold is on the
    /// 0..100 scale used by AcrossBandCorrelation.
    /// </summary>
    public PIFRadiometricCalibration(int bandCount, double acrossBandCorrelCoefThresh, int approxSampleCount)
    {
        BandCount = bandCount;
        pixelVals = new List<double>[bandCount];
        referencePixelVals = new List<double>[bandCount];
        Intercept = new double[bandCount];
        Slope = new double[bandCount];
        for (int b = 0; b < bandCount; b++)
        {
            Slope[b] = 1;
            pixelVals[b] = new List<double>((int)(approxSampleCount * 1.5));
            referencePixelVals[b] = new List<double>((int)(approxSampleCount * 1.5));
        }

        AcrossBandCorrelCoefThresh = acrossBandCorrelCoefThresh;
    }

    public double[] Intercept { get; }
    public double[] Slope { get; }

    public int SampleCount => pixelVals[0].Count;

    public void AddSample(double[] pixelVal, double[] referencePixelVal)
    {
        // A threshold of 0 or less accepts every sample. Otherwise a threshold of 90 keeps points
        // whose absolute correlation exceeds 0.9. All bands of a point are kept or dropped
        // together.
        if (AcrossBandCorrelCoefThresh <= 0 ||
            AcrossBandCorrelation(pixelVal, referencePixelVal) > AcrossBandCorrelCoefThresh)
        {
            for (int b = 0; b < BandCount; b++)
            {
                pixelVals[b].Add(pixelVal[b]);
                referencePixelVals[b].Add(referencePixelVal[b]);
            }
        }
    }


    public double Calibrate(int band, double pixelVal)
    {
        return pixelVal * Slope[band] + Intercept[band];
    }

    public IValueAdjustment[] GetValueAdjustments()
    {
        IValueAdjustment[] res = new IValueAdjustment[BandCount];
        for (int band = 0; band < BandCount; band++)
            res[band] = new ScaleOffset(Slope[band], Intercept[band]);

        return res;
    }

    public BandTransferFunction[] GetBandTransferFunctions(double targetMin, double targetMax)
    {
        BandTransferFunction[] res = new BandTransferFunction[BandCount];

        for (int band = 0; band < BandCount; band++)
        {
            DVector2[] points;
            // For a positive slope, the pixels that calibrate to targetMin and targetMax map to 0
            // and 1. For example, slope 2, intercept 10 and target 0..100 give (-5, 0) and (45,
            // 1).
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
                // A negative slope lists the targetMax point first so x stays ascending. For
                // example, slope -2, intercept 100 and target 0..100 give (0, 1) then (50, 0).
                points =
                [
                    new DVector2((targetMax - Intercept[band]) / Slope[band], 1),
                    new DVector2((targetMin - Intercept[band]) / Slope[band], 0)
                ];
            }
            else
            {
                // A zero slope cannot be inverted, so one point at (0, 0) stands in.
                points = [new DVector2(0, 0)];
            }

            res[band] = new BandTransferFunction(points);
        }

        return res;
    }

    /// <summary>
    /// Both vectors are centered on their own mean across bands and then correlated. For example,
    /// [1, 2, 3] against [2, 4, 6] centers to [-1, 0, 1] and [-2, 0, 2], giving r = 1 and a result
    /// of 100. A point with equal values in every band gives 0/0 = NaN, which fails the &gt; test
    /// in AddSample.
    /// </summary>
    public static double AcrossBandCorrelation(double[] image1, double[] image2)
    {
        int n = image1.Length;
        Vector<double> v1 = new DenseVector(n);
        Vector<double> v2 = new DenseVector(n);

        double image1Mean = 0;
        double image2Mean = 0;
        for (int i = 0; i < n; i++)
        {
            image1Mean += image1[i];
            image2Mean += image2[i];
        }

        image1Mean /= n;
        image2Mean /= n;

        for (int i = 0; i < n; i++)
        {
            v1[i] = image1[i] - image1Mean;
            v2[i] = image2[i] - image2Mean;
        }

        // Abs lets strong negative correlation pass as well. Scaling by 100 puts the result on a
        // 0..100 range.
        return Abs(corrKoeff(v1, v2) * 100);
    }

    /// <summary>
    /// Each term is divided by the count, and those factors cancel. The result is the Pearson
    /// coefficient of the two already centered vectors.
    /// </summary>
    private static double corrKoeff(Vector<double> vector1, Vector<double> vector2)
    {
        double s1 = vector1.Count;
        double v1v1 = Sqrt(vector1.DotProduct(vector1) / s1);
        double v2v2 = Sqrt(vector2.DotProduct(vector2) / s1);
        double v1v2 = vector1.DotProduct(vector2) / s1;
        return v1v2 / (v1v1 * v2v2);
    }
}
