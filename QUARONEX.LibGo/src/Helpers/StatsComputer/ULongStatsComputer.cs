/*
 * Implements IStatsComputer<UInt64> for UInt64 rasters. ComputeHistogram builds a ULongHistogram
 * over the given MinMax, with the bin array type fitted to the extent's pixel count. It then has
 * the data span fill that histogram within the extent, with the supplied no-data info.
 * CreateEmptyHistogram returns an unfilled ULongHistogram using the bin type the caller gives. The
 * struct holds no state.
 */
using System;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibGo.Helpers.StatsComputer;
public readonly struct ULongStatsComputer : IStatsComputer<UInt64>
{
    public CombinableHistogram<UInt64> ComputeHistogram(in PinnedSpan2D<UInt64> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<UInt64> noDataInfo)
    {
        // The pixel count is multiplied in UInt64, so 70000 x 70000 gives 4900000000 without
        // wrapping.
        var histogram = new ULongHistogram(minMax, BinArray.GetFittingBinArrayType((UInt64) indexExtent.Width * (UInt64) indexExtent.Height));
        data.ComputeHist(indexExtent, noDataInfo, histogram);
        return histogram;
    }

    public CombinableHistogram<UInt64> CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return new ULongHistogram(in minMax, binArrayType);
    }
    #region Explicit Interface Methods

    /// <summary>
    /// These explicit implementations delegate to the public methods, so both call paths give
    /// identical histograms.
    /// </summary>
    CombinableHistogram<UInt64> IStatsComputer<UInt64>.ComputeHistogram(in PinnedSpan2D<UInt64> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<UInt64> noDataInfo)
    {
        return ComputeHistogram(in data, in indexExtent, in minMax, noDataInfo);
    }
    CombinableHistogram<UInt64> IStatsComputer<UInt64>.CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return CreateEmptyHistogram(in minMax, binArrayType);
    }
    #endregion
}
