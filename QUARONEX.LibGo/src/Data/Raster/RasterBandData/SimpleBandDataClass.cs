/*
 * Holds one raster band as a single block at block index (0,0), sized to the whole raster. The
 * constructor builds the block setup, creates the block and reads its pixels. After that, GetBlock
 * and ReleaseBlock adjust the block's reference count and flags under the block's lock. Dispose
 * writes the block back if it is unsaved and the raster is not temporary, then frees its memory.
 * Discard frees the memory without writing.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

public sealed partial class
	SimpleBandDataClass<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{
	private readonly IRasterReaderWriter<TPixelType> rasterReaderWriter;
	private readonly bool isTempRaster;
	private readonly RasterData<TPixelType, SimpleBandData<TPixelType>> raster;
	private readonly RasterBlock<TPixelType> block;

	public RasterBlockSetup BlockSetup { get; }
	public int BandIndex { get; }

	public SimpleBandDataClass(IRasterReaderWriter<TPixelType> rasterReaderWriter,
		RasterData<TPixelType, SimpleBandData<TPixelType>> raster, bool hasData, int bandIndex, RasterDataStats? stats,
		ThreadSafeCacheManager cacheManager)
	{
		this.rasterReaderWriter = rasterReaderWriter;
		isTempRaster = rasterReaderWriter.IsTempRaster;
		this.raster = raster;
		// If the reader supplies a native block setup, its interleaving and channel grouping are
		// used. Otherwise one non-interleaved channel per block is used. Either way the single
		// block covers the full raster size.
		RasterBlockSetup? readBlockSetup = rasterReaderWriter.NativeBlockSetup;
		if (readBlockSetup != null)
		{
			BlockSetup = new RasterBlockSetup(this.raster.Size, true, readBlockSetup.PixelInterleaved,
				readBlockSetup.DataChannelsPerBlock, readBlockSetup.CombinedChannelIndices);
		}
		else
		{
			BlockSetup = new RasterBlockSetup(this.raster.Size, true, false, 1,
				default(RoArray<BandIndexPair>));
		}

		BandIndex = bandIndex;

		// The block starts with HasData when data exists, or None when the reader's blocks are
		// already initialised. Otherwise it starts as IsUnsaved, so Dispose writes it.
		block = RasterBlock<TPixelType, SimpleBandData<TPixelType>>.Create(new SimpleBandData<TPixelType>(this),
			new Index2(0, 0), this.raster.Size, BlockSetup, new object(),
			hasData ? RasterBlockFlags.HasData :
			rasterReaderWriter.BlocksAreInitialized ? RasterBlockFlags.None : RasterBlockFlags.IsUnsaved, 0);

		this.rasterReaderWriter.ReadBlock(BlockSetup, BandIndex, block, this.raster.NoDataValue);
	}

	public RasterBlockPixels<TPixelType> GetFullPixels(int bandIndex)
	{
		RasterBand<TPixelType, SimpleBandData<TPixelType>> band = raster[bandIndex];
		return band.GetBlockPixels(Index2.Zero);
	}

	public PinnedSpan2D<TPixelType> GetFullSpan(int bandIndex, bool setEdited)
	{
		RasterBand<TPixelType, SimpleBandData<TPixelType>> band = raster[bandIndex];
		// The block comes from the data class of the band at bandIndex, which need not be this
		// instance. PixelSet is added under that block's lock.
		RasterBlock<TPixelType> block2 = band.BandData.dataClass.block;
		if (setEdited)
			lock (block2.lockObject)
				block2.flags |= RasterBlockFlags.PixelSet;
		return block2.GetBlockSpan(band.DataBandIndex);
	}

	public CachedBlock<TPixelType> InitCachedBlock(int dataBandIndex)
	{
		CachedBlock<TPixelType> result = new(dataBandIndex);
		// GetBlock increments the reference count, so the cached block holds one reference.
		result.setCurrentBlock(GetBlock(default), RasterBlockFlags.None);
		return result;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
	{
		//nothing needs to be done since we always have the full block
	}

	public RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
	{
		return getBlockPixels(GetBlock(bindex), dataBandIndex);
	}

	public RasterBlock<TPixelType> GetBlock(Index2 bindex)
	{
		// Only index (0,0) exists; any other index throws.
		if (bindex.X != 0 || bindex.Y != 0)
			ThrowHelper.ThrowArgumentOutOfRangeException(nameof(bindex));
		lock (block.lockObject)
		{
			block.refCount++;
			return block;
		}
	}

	public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
	{
		lock (block.lockObject)
		{
			block.flags |= addFlags;
			block.refCount--;
		}
	}

	public bool TryUnloadBlock(RasterBlock<TPixelType> block)
	{
		return false; //we cannot unload since we do not know if this is the right block
	}

	public IEnumerable<(Index2 index, IndexExtent extent)> EnumerateRelevantBlocks(in IndexExtent indexExtent,
		bool splitSimple)
	{
		// Iterator methods cannot take in parameters, so the extent is passed by value to a
		// private iterator.
		return enumerateRelevantBlocks(indexExtent, splitSimple);
	}

	private IEnumerable<(Index2 index, IndexExtent extent)> enumerateRelevantBlocks(IndexExtent indexExtent,
		bool splitSimple)
	{
		Index2 size = block.ValidSize;
		IndexExtent bounds = new(0, 0, size.X - 1, size.Y - 1);
		IndexExtent writeExtent = IndexExtent.Intersect(in indexExtent, in bounds);
		if (writeExtent.isEmpty)
			yield break;
		if (splitSimple)
		{
			// For example, 1000 rows with 8 worker threads give a part size of 1000 / 8 + 1 = 126.
			// Every part carries the default block index.
			int partSize = size.Y / ApplicationInfo.WorkerThreadCount + 1;
			foreach (var ie in IndexExtent.EnumerateParts(writeExtent, size.X, partSize))
				yield return (default, ie);
			yield break;
		}

		yield return (default, writeExtent);
	}

	public void Dispose()
	{
		if (block.pinnedData != null)
		{
			lock (block.lockObject)
			{
				if (!isTempRaster && (block.flags & RasterBlockFlags.IsUnsaved) != 0)
				{
					//write
					rasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
					// After the write, only the HasData bit is kept; IsUnsaved and every other
					// flag are cleared.
					block.flags &= RasterBlockFlags.HasData;
				}

				MiscHelpers.Dispose(ref block.pinnedData);
			}
		}
	}

	public void Discard()
	{
		// Frees the pixel memory without writing, so unsaved changes are lost.
		if (block.pinnedData != null)
		{
			lock (block.lockObject)
			{
				MiscHelpers.Dispose(ref block.pinnedData);
			}
		}
	}
}
