/*
 * Implements IStatsComputer<UInt32> for UInt32 rasters. ComputeHistogram sizes a UIntHistogram's
 * bins from the extent's pixel count over the given MinMax. It then lets the data span fill that
 * histogram within the extent, honouring the supplied no-data info. CreateEmptyHistogram returns
 * an unfilled UIntHistogram with a caller-chosen bin type. The struct has no fields, so every
 * instance behaves the same.
 */
using System;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibGo.Helpers.StatsComputer;
public readonly struct UIntStatsComputer : IStatsComputer<UInt32>
{
    public CombinableHistogram<UInt32> ComputeHistogram(in PinnedSpan2D<UInt32> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<UInt32> noDataInfo)
    {
        // The UInt64 casts keep Width times Height from overflowing int; for example, 50000 x
        // 50000 gives 2500000000.
        var histogram = new UIntHistogram(minMax, BinArray.GetFittingBinArrayType((UInt64) indexExtent.Width * (UInt64) indexExtent.Height));

        data.ComputeHist(indexExtent, noDataInfo, histogram);
        return histogram;
    }

    public CombinableHistogram<UInt32> CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return new UIntHistogram(in minMax, binArrayType);
    }
    #region Explicit Interface Methods

    /// <summary>
    /// The interface members just forward to the public methods above.
    /// </summary>
    CombinableHistogram<UInt32> IStatsComputer<UInt32>.ComputeHistogram(in PinnedSpan2D<UInt32> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<UInt32> noDataInfo)
    {
        return ComputeHistogram(in data, in indexExtent, in minMax, noDataInfo);
    }
    CombinableHistogram<UInt32> IStatsComputer<UInt32>.CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return CreateEmptyHistogram(in minMax, binArrayType);
    }
    #endregion
}
