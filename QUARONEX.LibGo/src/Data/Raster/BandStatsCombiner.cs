using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Sums the statistics and histograms of parts of one band (blocks or pieces of blocks) into the
/// BandStats of the whole; pixels outside the parts' valid counts are no data.
/// </summary>
internal struct BandStatsCombiner<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    SimpleStats stats;
    long pixelCount;
    List<CombinableHistogram>? hists;

    public void Add(in SimpleStats partStats, long partPixelCount, CombinableHistogram? hist)
    {
        stats.CombineWith(in partStats);
        pixelCount += partPixelCount;
        if (hist != null)
            (hists ??= new List<CombinableHistogram>()).Add(hist);
    }

    public readonly BandStats GetBandStats(bool withHist)
    {
        var res = new BandStats(true, pixelCount - stats.Count, stats.Min, stats.Max, stats.Mean, stats.StdDev, false);
        if (withHist && stats.Count > 0)
        {
            // Made over the range of all parts, so each part's finer bins fit into it.
            var hist = NumericConverter<TPixelType>.StatsComputer.CreateEmptyHistogram(stats.MinMax, BinArray.GetFittingBinArrayType((ulong)stats.Count));
            if (hists != null)
            {
                foreach (var part in hists)
                    hist.AddHistogram(part);
            }
            res.hist = hist;
        }
        return res;
    }
}
