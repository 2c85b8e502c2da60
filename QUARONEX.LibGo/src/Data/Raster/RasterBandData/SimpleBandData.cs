/*
 * A readonly struct that forwards band data calls to one SimpleBandDataClass, which holds the
 * whole band as a single block. Copies of the struct share that class instance. The block, its
 * flags and its reference count are therefore common to every copy.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

public readonly struct SimpleBandData<TPixelType> : IRasterBandData<TPixelType>
	where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{
	internal readonly SimpleBandDataClass<TPixelType> dataClass;

	public SimpleBandData(IRasterReaderWriter<TPixelType> rasterReaderWriter,
		RasterData<TPixelType, SimpleBandData<TPixelType>> raster, bool hasData, int bandIndex,
		RasterDataStats? stats, ThreadSafeCacheManager cacheManager)
	{
		// Building the class reads the whole band from the reader straight away.
		dataClass = new SimpleBandDataClass<TPixelType>(rasterReaderWriter, raster, hasData, bandIndex, stats,
			cacheManager);
	}

	/// <summary>
	/// Wraps an existing instance; SimpleBandDataClass uses this to hand itself to its block.
	/// </summary>
	public SimpleBandData(SimpleBandDataClass<TPixelType> dataClass)
	{
		this.dataClass = dataClass;
	}

	/// <summary>
	/// The whole band is kept in one block, so there is no cache to clear and ClearCache does
	/// nothing.
	/// </summary>
	public bool CanClearCache => false;

	public void ClearCache(bool saveChanges)
	{
	}

	public RasterBlockPixels<TPixelType> GetFullPixels(int bandIndex)
	{
		return dataClass.GetFullPixels(bandIndex);
	}

	public PinnedSpan2D<TPixelType> GetFullSpan(int bandIndex, bool setEdited)
	{
		return dataClass.GetFullSpan(bandIndex, setEdited);
	}

	public CachedBlock<TPixelType> InitCachedBlock(int dataBandIndex)
	{
		return dataClass.InitCachedBlock(dataBandIndex);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
	{
		//nothing needs to be done since we always have the full block
	}

	public RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
	{
		return dataClass.GetBlockPixels(bindex, dataBandIndex);
	}

	public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
	{
		dataClass.ReleaseBlock(block, addFlags);
	}

	public bool TryUnloadBlock(RasterBlock<TPixelType> block)
	{
		return dataClass.TryUnloadBlock(block);
	}

	/// <summary>
	/// The explicit interface member forwards to the public method, which passes the extent on to
	/// the class.
	/// </summary>
	IEnumerable<(Index2 index, IndexExtent extent)> IRasterBandData<TPixelType>.EnumerateRelevantBlocks(
		in IndexExtent indexExtent,
		bool splitSimple)
	{
		return EnumerateRelevantBlocks(in indexExtent, splitSimple);
	}

	public IEnumerable<(Index2 index, IndexExtent extent)> EnumerateRelevantBlocks(in IndexExtent indexExtent,
		bool splitSimple)
	{
		return dataClass.EnumerateRelevantBlocks(in indexExtent, splitSimple);
	}

	public void Dispose()
	{
		dataClass.Dispose();
	}

	public void Discard()
	{
		dataClass.Discard();
	}
}
