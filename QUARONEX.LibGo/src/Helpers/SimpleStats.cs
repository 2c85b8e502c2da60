using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Minimum, maximum, mean and population standard deviation of Count values; a default instance
/// holds no values.
/// </summary>
public struct SimpleStats
{
    public double Min;
    public double Max;
    public double Mean;
    public double StdDev;
    public long Count;

    public readonly MinMax MinMax => new MinMax(Min, Max);

    /// <summary>
    /// Adds the values of other, as if both had been computed over one set.
    /// </summary>
    public void CombineWith(in SimpleStats other)
    {
        if (other.Count == 0)
            return;
        if (Count == 0)
        {
            this = other;
            return;
        }
        long count = Count + other.Count;
        double mean = (Mean * Count + other.Mean * other.Count) / count;
        double sumSq = Count * (StdDev * StdDev + Mean * Mean) + other.Count * (other.StdDev * other.StdDev + other.Mean * other.Mean);
        Min = Math.Min(Min, other.Min);
        Max = Math.Max(Max, other.Max);
        StdDev = Math.Sqrt(Math.Max(0, sumSq / count - mean * mean));
        Mean = mean;
        Count = count;
    }
}

/// <summary>
/// Collects values one by one and gives their SimpleStats.
/// </summary>
public struct SimpleStatsCreator
{
    double min;
    double max;
    double sum;
    double sumSq;
    long count;

    public static void Init(out SimpleStatsCreator creator)
    {
        creator = new SimpleStatsCreator { min = double.MaxValue, max = double.MinValue };
    }

    public void Add(double val)
    {
        if (val < min)
            min = val;
        if (val > max)
            max = val;
        sum += val;
        sumSq += val * val;
        ++count;
    }

    public readonly void GetStats(out SimpleStats stats)
    {
        stats = default;
        if (count == 0)
            return;
        stats.Min = min;
        stats.Max = max;
        stats.Count = count;
        stats.Mean = sum / count;
        stats.StdDev = Math.Sqrt(Math.Max(0, sumSq / count - stats.Mean * stats.Mean));
    }
}
