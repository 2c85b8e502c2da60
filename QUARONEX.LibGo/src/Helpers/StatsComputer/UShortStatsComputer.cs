/*
 * Implements IStatsComputer<UInt16> for UInt16 rasters. ComputeHistogram creates a UShortHistogram
 * over the given MinMax, with its bin array type chosen from the extent's pixel count. It then
 * lets the data span fill that histogram within the extent, using the given no-data info.
 * CreateEmptyHistogram yields an unfilled UShortHistogram with the caller's bin type. The struct
 * has no fields.
 */
using System;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibGo.Helpers.StatsComputer;
public readonly struct UShortStatsComputer : IStatsComputer<UInt16>
{
    public CombinableHistogram<UInt16> ComputeHistogram(in PinnedSpan2D<UInt16> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<UInt16> noDataInfo)
    {
        // Width and Height are cast to UInt64 before multiplying, so large extents cannot
        // overflow; for example, 4000 x 3000 gives 12000000.
        var histogram = new UShortHistogram(minMax, BinArray.GetFittingBinArrayType((UInt64) indexExtent.Width * (UInt64) indexExtent.Height));

        data.ComputeHist(indexExtent, noDataInfo, histogram);
        return histogram;
    }

    public CombinableHistogram<UInt16> CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return new UShortHistogram(in minMax, binArrayType);
    }
    #region Explicit Interface Methods

    /// <summary>
    /// These forward to the public methods, so interface calls and direct calls share one
    /// implementation.
    /// </summary>
    CombinableHistogram<UInt16> IStatsComputer<UInt16>.ComputeHistogram(in PinnedSpan2D<UInt16> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<UInt16> noDataInfo)
    {
        return ComputeHistogram(in data, in indexExtent, in minMax, noDataInfo);
    }
    CombinableHistogram<UInt16> IStatsComputer<UInt16>.CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType)
    {
        return CreateEmptyHistogram(in minMax, binArrayType);
    }
    #endregion
}
