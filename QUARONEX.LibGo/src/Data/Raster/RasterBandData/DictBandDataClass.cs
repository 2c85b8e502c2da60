/*
 * Keeps a band's blocks in a concurrent dictionary keyed by block index, creating each block the
 * first time GetBlock asks for it. Dispose and Discard each run unloadBlocks at most once. Dispose
 * keeps unsaved changes unless an edited temporary raster is being closed. Discard clears block
 * flags before unloading.
 */
using System.Collections.Concurrent;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

public sealed class DictBandDataClass<TPixelType> : BaseTiledBandDataClass<TPixelType, DictBandData<TPixelType>>
	where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{
	private bool isDisposed;
	private readonly ConcurrentDictionary<Index2, RasterBlock<TPixelType>> blocks = new();

	public DictBandDataClass(IRasterReaderWriter<TPixelType> rasterReaderWriter,
		RasterData<TPixelType, DictBandData<TPixelType>> raster, bool hasData, int bandIndex,
		RasterDataStats? stats, ThreadSafeCacheManager cacheManager) :
		base(rasterReaderWriter, raster, hasData, bandIndex, stats, cacheManager)
	{
		BandData = new DictBandData<TPixelType>(this);
	}

	public sealed override RasterBlock<TPixelType> GetBlock(Index2 bindex)
	{
		RasterBlock<TPixelType> block = blocks.GetOrAdd(bindex, createBlock);
		prepareBlock(block);
		return block;
	}

	private void unloadBlocks(bool removeBlockFlags)
	{
		// When new blocks start out unsaved, every block is created first so that blocks never
		// requested are also handled by the loop below.
		if (!removeBlockFlags && newBlockFlags == RasterBlockFlags.IsUnsaved)
		{
			for (int y = 0; y < BlockCountY; y++)
				for (int x = 0; x < BlockCountX; x++)
					blocks.GetOrAdd(new Index2(x, y), createBlock);
		}

		foreach (KeyValuePair<Index2, RasterBlock<TPixelType>> kvp in blocks.ToArray())
		{
			RasterBlock<TPixelType> block = kvp.Value;

			if (block.pinnedData != null)
			{
				// With removeBlockFlags set, flags are cleared before the unload. Any failure to
				// unload a loaded block throws.
				lock (block.lockObject)
				{
					if (removeBlockFlags)
						block.flags = RasterBlockFlags.None;
					if (!TryUnloadBlock(block))
						throw new Exception("Cannot unload block in dispose");
				}
			}
			else if (!removeBlockFlags && block.flags == RasterBlockFlags.IsUnsaved)
			{
				// A block that is not loaded but still marked unsaved is written only if its lock
				// is free right now; a busy block is skipped.
				if (Monitor.TryEnter(block.lockObject))
				{
					try
					{
						RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
						block.flags = RasterBlockFlags.None;
					}
					finally
					{
						Monitor.Exit(block.lockObject);
					}
				}
			}
		}
	}

	public sealed override void Dispose()
	{
		if (isDisposed) return;
		isDisposed = true;

		bool removeBlockFlags = WasEdited && RasterReaderWriter.IsTempRaster;
		unloadBlocks(removeBlockFlags);
	}

	public void Discard()
	{
		if (isDisposed) return;
		isDisposed = true;
		unloadBlocks(true);
	}
}
