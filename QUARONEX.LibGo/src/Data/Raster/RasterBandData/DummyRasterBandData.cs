/*
 * Implements the raster band data interface as a readonly struct with no fields. Every member
 * throws NotSupportedException, including CanClearCache, Dispose and Discard. Calls made through
 * the interface reach the same throwing methods.
 */
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

public readonly struct DummyRasterBandData<TPixelType> : IRasterBandData<TPixelType>
	where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{
	public bool CanClearCache => throw new NotSupportedException();

	public void ClearCache(bool saveChanges)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Dispose throws too, so a using statement over this type fails when it ends.
	/// </summary>
	public void Dispose()
	{
		throw new NotSupportedException();
	}

	public void Discard()
	{
		throw new NotSupportedException();
	}

	public CachedBlock<TPixelType> InitCachedBlock(int dataBandIndex)
	{
		throw new NotSupportedException();
	}

	public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
	{
		throw new NotSupportedException();
	}

	public RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
	{
		throw new NotSupportedException();
	}

	public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
	{
		throw new NotSupportedException();
	}

	public bool TryUnloadBlock(RasterBlock<TPixelType> block)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// The explicit interface member only forwards to the public EnumerateRelevantBlocks, so both
	/// call paths throw the same exception.
	/// </summary>
	IEnumerable<(Index2 index, IndexExtent extent)> IRasterBandData<TPixelType>.EnumerateRelevantBlocks(
		in IndexExtent indexExtent, bool splitSimple)
	{
		return EnumerateRelevantBlocks(in indexExtent, splitSimple);
	}

	public IEnumerable<(Index2 index, IndexExtent extent)> EnumerateRelevantBlocks(in IndexExtent indexExtent,
		bool splitSimple)
	{
		throw new NotSupportedException();
	}
}
