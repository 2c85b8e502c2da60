using System.Numerics;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers.StatsComputer;

// ReSharper disable once UnusedTypeParameter
public interface IStatsComputer<TPixelType> 
#if NET7_0_OR_GREATER 
	where TPixelType : unmanaged, IBinaryNumber<TPixelType>
#endif
{
	CombinableHistogram<TPixelType> ComputeHistogram(
		in PinnedSpan2D<TPixelType> data, in IndexExtent indexExtent, in MinMax minMax, NoDataInfo<TPixelType> noDataInfo);

	CombinableHistogram<TPixelType> CreateEmptyHistogram(in MinMax minMax, BinArrayType binArrayType);
}
