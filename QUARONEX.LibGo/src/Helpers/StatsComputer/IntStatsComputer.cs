/*
 * Builds histograms of Int32 raster values: ComputeHistogram creates an IntHistogram bounded by
 * minMax and lets the pinned data fill it over the index extent. CreateEmptyHistogram makes an
 * unfilled one with a chosen bin array type. The interface methods forward to these.
 */
using System;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibGo.Helpers.StatsComputer;
public readonly struct IntStatsComputer : IStatsComputer<Int32>
{
    public CombinableHistogram<Int32> ComputeHistogram(in PinnedSpan2D<Int32> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<Int32> noDataInfo)
    {
        // The bin array type is chosen from the extent's cell count, widened to UInt64 before
        // multiplying so that a 70000 by 70000 extent gives 4,900,000,000 instead of overflowing
        // Int32.
        var histogram = new IntHistogram(minMax, BinArray.GetFittingBinArrayType((UInt64) indexExtent.Width * (UInt64) indexExtent.Height));

        // ComputeHist fills the histogram in place, given noDataInfo.
        data.ComputeHist(indexExtent, noDataInfo, histogram);
        return histogram;
    }

    public CombinableHistogram<Int32> CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return new IntHistogram(in minMax, binArrayType);
    }
    #region Explicit Interface Methods

    CombinableHistogram<Int32> IStatsComputer<Int32>.ComputeHistogram(in PinnedSpan2D<Int32> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<Int32> noDataInfo)
    {
        return ComputeHistogram(in data, in indexExtent, in minMax, noDataInfo);
    }
    CombinableHistogram<Int32> IStatsComputer<Int32>.CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return CreateEmptyHistogram(in minMax, binArrayType);
    }
    #endregion
}
