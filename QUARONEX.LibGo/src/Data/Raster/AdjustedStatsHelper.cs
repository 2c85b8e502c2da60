/*
 * Computes approximate band statistics whose mean and standard deviation leave out pixels lying
 * within a tolerance of a background value, while keeping the original min, max and no-data
 * counts. GetAdjustedStats starts from the band's approximate stats. It then either samples a
 * pyramid level of about one million pixels or walks a histogram, and caches the result per band.
 * The cache is instance state and is rebuilt whenever the band count, background value or
 * tolerance changes.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class AdjustedStatsHelper
{
    private const long pyramidSize = 1000;

    private double _backgroundValue;
    private double _backgroundValueTolerance;
    /// <summary>
    /// Per band, pairs the stats object the result was derived from with that result; an entry is
    /// reused only while ComputeStats hands back that same instance.
    /// </summary>
    private Tuple<BandStats, BandStats>[] cachedStats = [];

    public BandStats? GetAdjustedStats(ProcessInfo processInfo, double backgroundValue, double backgroundValueTolerance, ManagedRasterLevels raster, int bandIdx)
    {
        var originalStats = raster.GetFullRaster()[bandIdx].ComputeStats(processInfo, false, GetStatsMode.Approximate);
        if (originalStats == null)
            return null;

        // A change in band count or in either background parameter discards every cached band,
        // since the stored results were computed against the old range.
        if (raster.FullRasterInfo.BandCount != cachedStats.Length || backgroundValue != this._backgroundValue || this._backgroundValueTolerance != backgroundValueTolerance)
        {
            this.cachedStats = new Tuple<BandStats, BandStats>[raster.FullRasterInfo.BandCount];
            this._backgroundValue = backgroundValue;
            this._backgroundValueTolerance = backgroundValueTolerance;
        }
        else if (this.cachedStats[bandIdx] != null)
        {
            // Reference identity, not value equality, decides freshness: a different stats object
            // from the band drops the entry so it is recomputed below.
            if (ReferenceEquals(this.cachedStats[bandIdx].Item1, originalStats))
                return this.cachedStats[bandIdx].Item2;
            this.cachedStats[bandIdx] = null;
        }

        var min = backgroundValue - backgroundValueTolerance;
        var max = backgroundValue + backgroundValueTolerance;

        var stats = originalStats;

        // With zero tolerance and a background equal to the raster's no-data value, background
        // pixels are already outside the original stats, so those are returned unchanged.
        if (backgroundValueTolerance != 0.0 || !raster.FullRasterInfo.HasNoDataVal || raster.FullRasterInfo.DoubleNoDataValue != backgroundValue)
        {
            // If the band's [min, max] does not overlap the background range, no pixel can be
            // background and the original stats stand.
            if (originalStats.min <= max && min <= originalStats.max)
            {
                // Make sure we have a histogram, or get an array

                double sum2 = 0, sum = 0;
                ulong nonBackgroundPixels = 0;

                if (originalStats.hist == null && raster.HasPyramids)
                {
                    var rlevel = raster.GetSuggestedLevelForPixelCount(1_000_000);
                    var levelRaster = raster.GetLevelRaster(rlevel);
                    var bandValues = levelRaster[bandIdx].GetPixels();
                    using (bandValues)
                    {
                        for (var y = 0; y < levelRaster.Height; y++)
                        {
                            for (var x = 0; x < levelRaster.Width; x++)
                            {
                                var value = bandValues.GetDouble(x, y);
                                // No-data pixels are skipped too; a pixel counts only when it lies
                                // strictly outside the background range.
                                if (value != levelRaster.DoubleNoDataValue)
                                {
                                    if (value > max || value < min)
                                    {
                                        nonBackgroundPixels++;
                                        sum2 += value * value;
                                        sum += value;
                                    }
                                }
                            }
                            processInfo.ThrowIfCancellationRequested();
                        }
                    }
                }
                else
                {
                    if (originalStats.hist == null)
                    {
                        // Have to compute the Histogram, or sample the Values.
                        originalStats = raster.GetFullRaster()[bandIdx].ComputeStats(processInfo, true, GetStatsMode.Approximate);
                        if (originalStats?.hist == null)
                            return originalStats;
                    }

                    for (var j = 0; j < originalStats.hist!.BinCount; j++)
                    {
                        var count = originalStats.hist.GetCount(j);
                        if (count > 0)
                        {
                            originalStats.hist.GetBinBorder(j, out var bmin, out var bmax);
                            // A bin counts only when it lies wholly outside the background range,
                            // and a bin touching the range is dropped whole: with range [-5, 5],
                            // bin [4, 8] is dropped while bin [6, 10] adds its count at midpoint
                            // 8.
                            if (bmin > max || min > bmax)
                            {
                                nonBackgroundPixels += count;
                                var boffset = (bmin + bmax) / 2;
                                sum2 += boffset * boffset * count;
                                sum += boffset * count;
                            }
                        }
                    }
                }

                sum /= nonBackgroundPixels;
                // Standard deviation as sqrt(E[x²] − mean²): values 10 and 20 give mean 15 and
                // sqrt(250 − 225) = 5.
                sum2 = MiscHelpers.SqrtSafe(sum2 / nonBackgroundPixels - sum * sum);
                stats = new BandStats(originalStats.noDataValCntIsAccurate, originalStats.noDataValCnt, originalStats.min, originalStats.max, sum, sum2, isApprox: true);
            }
        }

        // Caches even an unmodified original, so the next call with the same stats object returns
        // at once.
        this.cachedStats[bandIdx] = new Tuple<BandStats, BandStats>(originalStats, stats);

        return stats;
    }
}
