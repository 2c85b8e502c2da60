/*
 * Tracks the current block of one data band for fast pixel access, plus up to three recently used
 * blocks, each with its edited flag. SetNewCurrentBlock pushes the current block to the front of
 * this small cache and hands back whatever falls off the end, so the caller can deal with it.
 * TrySetCurrentBlockFromCache swaps a cached block back in. setCurrentBlock refreshes the index,
 * flag and span that point into the block's memory.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

public struct CachedBlock<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
	/// <summary>
	/// Must equal the InlineArray length of AdditionalCachedBlocks, since the loops use it as the
	/// slot count.
	/// </summary>
	public const int AdditionalCachedBlockCount = 3;
	[InlineArray(3)] public struct AdditionalCachedBlocks { (RasterBlock<TPixelType>, RasterBlockFlags) cachedBlock0; }
	internal AdditionalCachedBlocks AdditionalBlocks;
	
	
	internal readonly int dataBandIndex;
	internal RasterBlock<TPixelType>? currentBlock;
	internal Index2 currentBlockIndex;
	internal PinnedSpan2D<TPixelType> span;
	internal RasterBlockFlags editedFlag;

	public CachedBlock(int dataBandIndex)
	{
		AdditionalBlocks = default;
		this.dataBandIndex = dataBandIndex;
		this.currentBlock = null;
		// (-1,-1) matches no real block index, so nothing counts as current until a block is set.
		this.currentBlockIndex = new Index2(-1, -1);
		this.span = default;
		editedFlag = RasterBlockFlags.Nothing;
	}

	/// <param name="newBlock">can not be null</param>
	public void SetNewCurrentBlock(RasterBlock<TPixelType> newBlock, out RasterBlock<TPixelType>? noLongerCachedBlock, out RasterBlockFlags noLongerCachedBlockFlags) 
	{
		(var lastCachedBlock, var lastCachedBlockFlags) = (this.currentBlock, this.editedFlag);

		// Shifts each block one slot back: with current A and slots [B,C,D], loading E leaves
		// slots [A,B,C] and hands out D. The loop stops at the first empty slot, so while the
		// cache is not full the block handed out is null.
		for (int i = 0; lastCachedBlock != null && i < AdditionalCachedBlockCount; i++)
		{
			var (newCachedBlock, newCachedBlockFlags) = (lastCachedBlock, lastCachedBlockFlags);
			(lastCachedBlock, lastCachedBlockFlags) = AdditionalBlocks[i];
			AdditionalBlocks[i] = (newCachedBlock, newCachedBlockFlags);
		}

		noLongerCachedBlock = lastCachedBlock;
		noLongerCachedBlockFlags = lastCachedBlockFlags;
		// The new block starts unedited.
		setCurrentBlock(newBlock, RasterBlockFlags.Nothing);
	}

	/// <summary>
	/// Sets the block as current block, without adjusting any of the other blocks
	/// </summary>
	/// <summary>
	/// Makes the block bindex current if it is one of the additional cached blocks; the former
	/// current block takes its slot with its edited flag.
	/// </summary>
	public bool TrySetCurrentBlockFromCache(Index2 bindex)
	{
		for (int i = 0; i < AdditionalCachedBlockCount; i++)
		{
			var (block, flags) = AdditionalBlocks[i];
			// Slots fill from the front, so an empty slot means no later slot holds a block.
			if (block == null)
				return false;
			if (block.BlockIndex.Equals(bindex))
			{
				// The found block and the current one trade places; the other slots keep their
				// order.
				AdditionalBlocks[i] = (currentBlock!, editedFlag);
				setCurrentBlock(block, flags);
				return true;
			}
		}
		return false;
	}

	public void setCurrentBlock(RasterBlock<TPixelType> block, RasterBlockFlags blockFlags)
	{
		this.currentBlock = block;
		currentBlockIndex = block.BlockIndex;
		unsafe
		{
			// The span starts at this band's plane inside the block, covers only the valid size
			// and steps by the pixel stride.
			span = new PinnedSpan2D<TPixelType>(block.data + dataBandIndex * block.BandStride, block.ValidSize, block.PixelStride);	
		}
		this.editedFlag = blockFlags;
	}
}
