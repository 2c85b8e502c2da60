namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Interpolation over samples one time unit apart. Each data[d] holds one dimension: a sentinel at
/// index 0, samples at 1..Length-3, then two trailing sentinels. All arrays must have the same
/// length.
/// </summary>
public abstract class UniformInterpolation
{
    public abstract void Interpolate(int idx, double amount, double[][] data, double[] result);

    /// <summary>
    /// t counts samples from 0 and sample k sits at index k + 1, so t = 2.25 gives idx 4 and amount
    /// 0.25, between samples 2 and 3.
    /// </summary>
    public void GetIndexAndAmount(double t, out int idx, out double amount)
    {
        idx = (int)t;
        amount = t - idx;
        idx = idx + 2;
    }

    /// <summary>
    /// Must run before interpolating, so the Hermite reads at idx - 2 and idx + 1 stay in range.
    /// With Length 8, samples sit at 1..5, slot 0 copies 1, slots 6 and 7 copy 5, and t from 0 to 4
    /// covers every sample.
    /// </summary>
    public void InitSentinels(double[][] data)
    {
        // Size of 1 dimension array
        int length = data[0].Length - 2;

        // Create point at time 0, corresponding to point at time 1.
        // Create points at time length and length + 1 which correspond to point at time length - 1.
        foreach (double[] array in data)
        {
            array[0] = array[1];
            array[length + 1] = array[length] = array[length - 1];
        }
    }

    public void Interpolate(double t, double[][] data, double[] result)
    {
        GetIndexAndAmount(t, out var idx, out var amount);
        Interpolate(idx, amount, data, result);
    }

    public void Interpolate(double t, double[][] data, double[] result, out int idx, out double amount)
    {
        GetIndexAndAmount(t, out idx, out amount);
        Interpolate(idx, amount, data, result);
    }
}

public sealed class LinearUniformInterpolation : UniformInterpolation
{
    public override void Interpolate(int idx, double amount, double[][] data, double[] result)
    {
        // pos(t) = (1-t)*pos0 + t*pos1
        int numDimensions = result.Length;
        for (int i = 0; i < numDimensions; i++)
        {
            // amount 0 gives data[idx - 1], the segment's left sample.
            result[i] = (1.0 - amount) * data[i][idx - 1] + amount * data[i][idx];
        }
    }
}

public sealed class HermiteUniformInterpolation : UniformInterpolation
{
    public override void Interpolate(int idx, double amount, double[][] data, double[] result)
    {
        // Indiviual component separately.
        // Control point C1 = idx-1, C2 = idx, then obviously:
        // GetHermite(control0, control1, control2, control3, t) = GetHermite(control1, control2, t)
        // pos(t) = h1(t)*pos(idx-1) + h2(t)*pos(idx) + h3(t)*GetTangent(idx-1) + h4(t)*GetTangent(idx)
        // General form, all components at once.
        // control1 = idx-1, control2 = idx, then GetTangent(idx) = (control3 - control1) / 2
        // pos(t) = PointInOnCubicHermiteCurve(control1, (control3 - control1) / 2, control2, -(control0 - control2) / 2, t)
        // pos(t) = PointInOnCubicHermiteCurve(control1, (control3 - control1) / 2, control2, (control2 - control0) / 2, t)

        // Basis functions
        var amount2 = amount * amount;
        var amount3 = amount * amount2;

        // h1: basis function multiplied by first point
        var h1 = 2 * amount3 - 3 * amount2 + 1;
        // h2: basis function multiplied by second point
        var h2 = -2 * amount3 + 3 * amount2;
        // h3: basis function multiplied by first tangent
        var h3 = amount3 - 2 * amount2 + amount;
        // h4: basis function multiplied by second tangent
        var h4 = amount3 - amount2;

        // pos(t) = h1(t)*pos(idx-1) + h2(t)*pos(idx) + h3(t)*GetTangent(idx-1) + h4(t)*GetTangent(idx)
        for (var i = 0; i < result.Length; i++)
        {
            // same: point[i] = Hermite(control0[i], control1[i], control2[i], control3[i], t)
            var data_i = data[i];
            var control0 = data_i[idx - 2];
            var control1 = data_i[idx - 1];
            var control2 = data_i[idx];
            var control3 = data_i[idx + 1];

            // Tangents
            var tangent1 = 0.5 * (control2 - control0);
            // Half the central difference, the tangent for unit spacing. In the first segment
            // control0 repeats control1, so tangent1 becomes half the one-sided difference.
            var tangent2 = 0.5 * (control3 - control1);

            result[i] = control1 * h1 + control2 * h2 + tangent1 * h3 + tangent2 * h4;
        }
    }
}

/// <summary>
/// Interpolation over samples at given times. time and every data[d] share the sentinel layout of
/// UniformInterpolation, filled by InitSentinels.
/// </summary>
public abstract class Interpolation
{
    public abstract void Interpolate(int idx, double amount, double[] time, double[][] data, double[] result);

    public void GetIndexAndAmount(double t, double[] time, out int idx, out double amount)
    {
        // Obviously we can do better, for example caching position of t on time axis.
        idx = 0;
        // Requires ascending times and time[0] <= t < last time entry, so the scan stops inside
        // the array with idx at least 1.
        while (t >= time[idx])
            idx++;

        // Fraction of the segment covered: times 10 and 14 with t 11 give 0.25.
        amount = (t - time[idx - 1]) / (time[idx] - time[idx - 1]);
    }

    public void Interpolate(double t, double[] time, double[][] data, double[] result)
    {
        GetIndexAndAmount(t, time, out var idx, out var amount);
        Interpolate(idx, amount, time, data, result);
    }

    public void Interpolate(double t, double[] time, double[][] data, double[] result, ref int idx,
        out double amount)
    {
        // The cached position is obsolete when t lies before it -> reset.
        if (0 < idx && t < time[idx - 1])
            idx = 0;

        // The caller keeps idx between calls, so for rising t the scan resumes there instead of at
        // 0.
        while (t >= time[idx])
            idx++;

        amount = (t - time[idx - 1]) / (time[idx] - time[idx - 1]);
        Interpolate(idx, amount, time, data, result);
    }

    public void InitSentinels(double[] time, double[][] data)
    {
        // Times are extended with their neighbors' spacing: 10, 12 gives time[0] = 8, and a tail
        // 20, 22 gives 24 and 26. Times keep rising, so the scan stops and no segment has zero
        // length, while the data sentinels repeat the end samples.
        int length = time.Length - 2;

        // create point at time 0, corresponding to point at time 1. same distance as it would be between 0 and 1...
        time[0] = 2 * time[1] - time[2];

        // create points at time length and length + 1 which correspond to point at time length - 1.
        time[length] = 2 * time[length - 1] - time[length - 2];
        time[length + 1] = 2 * time[length] - time[length - 1];

        foreach (var point in data)
        {
            point[0] = point[1];
            point[length] = point[length + 1] = point[length - 1];
        }
    }
}

public sealed class LinearInterpolation : Interpolation
{
    public override void Interpolate(int idx, double amount, double[] time, double[][] data, double[] result)
    {
        // pos(t) = (1-t)*pos0 + t*pos1
        int numDimensions = result.Length;
        for (int i = 0; i < numDimensions; i++)
        {
            result[i] = (1.0 - amount) * data[i][idx - 1] + amount * data[i][idx];
        }
    }
}

public sealed class HermiteInterpolation : Interpolation
{
    public override void Interpolate(int idx, double amount, double[] time, double[][] data, double[] result)
    {
        // Indiviual component separately.
        // Control point C1 = idx-1, C2 = idx, then obviously:
        // GetHermite(control0, control1, control2, control3, t) = GetHermite(control1, control2, t)
        // pos(t) = h1(t)*pos(idx-1) + h2(t)*pos(idx) + h3(t)*GetTangent(idx-1) + h4(t)*GetTangent(idx)
        // General form, all components at once.
        // control1 = idx-1, control2 = idx, then GetTangent(idx) = (control3 - control1) / (time(idx+1) - time(idx -1))
        // pos(t) = PointInOnCubicHermiteCurve(control1, (control3 - control1), control2, -(control0 - control2), t)
        // pos(t) = PointInOnCubicHermiteCurve(control1, (control3 - control1) / (time[idx+1] - time[idx-1]), control2, (control2 - control0) / (time[idx] - time[idx-2]), t)

        // Basis functions
        var amountSq = amount * amount;
        var amountCu = amount * amountSq;

        // h1: basis function multiplied by first point
        var h1 = 2 * amountCu - 3 * amountSq + 1;
        // h2: basis function multiplied by second point
        var h2 = -2 * amountCu + 3 * amountSq;
        // h3: basis function multiplied by first tangent
        var h3 = amountCu - 2 * amountSq + amount;
        // h4: basis function multiplied by second tangent
        var h4 = amountCu - amountSq;

        var time0 = time[idx - 2];
        var time1 = time[idx - 1];
        var time2 = time[idx];
        var time3 = time[idx + 1];

        var timeDif = time2 - time1;
        // amount runs 0..1 over the segment, so slopes per time unit are rescaled by segment
        // length; times 0, 1, 3, 4 give timeDif 2 and both scales 2/3.
        var tangent1Scale = timeDif / (time2 - time0);
        var tangent2Scale = timeDif / (time3 - time1);

        // pos(t) = h1(t)*pos(idx-1) + h2(t)*pos(idx) + h3(t)*GetTangent(idx-1) + h4(t)*GetTangent(idx)
        for (var i = 0; i < result.Length; i++)
        {
            // same: point[i] = Hermite(control0[i], control1[i], control2[i], control3[i], t)
            var data_i = data[i];

            var control0 = data_i[idx - 2];
            var control1 = data_i[idx - 1];
            var control2 = data_i[idx];
            var control3 = data_i[idx + 1];

            // Tangents
            var tangent1 = tangent1Scale * (control2 - control0);
            var tangent2 = tangent2Scale * (control3 - control1);

            result[i] = control1 * h1 + control2 * h2 + tangent1 * h3 + tangent2 * h4;
        }
    }
}
