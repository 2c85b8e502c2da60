/*
 * Shared base for tiled band storage: it splits the raster into power-of-two blocks and derives
 * the shifts, masks and block counts used to map pixels to blocks. A subclass supplies GetBlock,
 * which looks up a block and passes it through prepareBlock. Each block's refCount encodes its
 * state: -1 means unloaded, 0 means loaded but unused and registered with the cache manager for
 * eviction, and above 0 means in use. prepareBlock loads or pins a block, and ReleaseBlock unpins
 * it and handles edits and write requests. TryUnloadBlock writes back unsaved data and frees the
 * pixel memory. Every one of these transitions runs under the block's own lockObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Exceptions;
using QUARONEX.LibGo.Geoms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.MathHelpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Numbers.UInt16;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.SpatialReferences;

namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

public abstract partial class BaseTiledBandDataClass<TPixelType, TBandData>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    where TBandData : struct, IRasterBandData<TPixelType>
{
    public readonly IRasterReaderWriter<TPixelType> RasterReaderWriter;
    public readonly RasterData<TPixelType, TBandData> Raster;
    public readonly RasterDataStats Stats;
    /// <summary>
    /// Falls back to ThreadSafeCacheManager.Global when no manager is passed in.
    /// </summary>
    public readonly ThreadSafeCacheManager CacheManager;

    public readonly int BlockSizeInBytes;
    public readonly int BlockCountX;
    public readonly int BlockCountY;
    /// <summary>
    /// Pixel x &gt;&gt; shiftX gives the block column, and x &amp; maskX gives the offset inside
    /// it. With 256-wide blocks, shiftX is 8 and maskX is 255, so x=1000 maps to block 3, offset
    /// 232.
    /// </summary>
    public readonly int shiftX;
    public readonly int shiftY;
    public readonly int maskX;
    public readonly int maskY;
    public readonly Index2 blockSize;
    /// <summary>
    /// True only when the native block layout is used and the raster is not temporary. ReleaseBlock
    /// writes on a valid write request only when this is set.
    /// </summary>
    private readonly bool honorBlockWriteRequests;
    protected readonly RasterBlockFlags newBlockFlags;
    private bool wasEdited;

    public RasterBlockSetup BlockSetup { get; }
    public int BandIndex { get; }
    /// <summary>
    /// Pairs a band index with a data index inside the block. The pair is just (BandIndex, 0)
    /// unless the block setup combines channels.
    /// </summary>
    public RoArray<BandIndexPair> BandIndices { get; }
    protected TBandData BandData { get; init; }

    /// <summary>
    /// When set, TryUnloadBlock fills in any missing block stats while the pixel data is still
    /// loaded.
    /// </summary>
    public bool ComputeBlockStatsWhenUnloadingBlock { get; set; } = false;

    /// <summary>
    /// Enumerates all blocks that are relevant for the given indexExtent. The returned indexExtent are all
    /// subextents of the passed indexExtent depending on the number of blocks that the passed indexExtent crosses
    /// as well as all non-existing relevant blocks along the outer edge of the indexExtent.
    /// NOTE: Can also splitExtents so that each block is returned with its pixels relevant for the original extent
    /// </summary>
    /// <param name="indexExtent"></param>
    /// <returns></returns>
    public IEnumerable<(Index2 bindex, IndexExtent relevantIndexExtent)> EnumerateRelevantBlocks(
        in IndexExtent indexExtent, bool splitSimple)
        => enumerateRelevantBlocks(indexExtent, splitSimple);

    public bool WasEdited => wasEdited;

    /// <summary>
    /// Any edit invalidates the whole band's stats and the stats of block (bx, by) for every band
    /// in BandIndices.
    /// </summary>
    public void SetEdited(int bx, int by)
    {
        wasEdited = true;
        Stats.RemoveStats(BandIndices);
        Stats.RemoveBlockStats(new(bx, by), BandIndices);
    }

    protected unsafe BaseTiledBandDataClass(
        IRasterReaderWriter<TPixelType> rasterReaderWriter,
        RasterData<TPixelType, TBandData> raster,
        bool hasData,
        int bandIndex,
        RasterDataStats stats,
        ThreadSafeCacheManager? cacheManager)
    {
        RasterReaderWriter = rasterReaderWriter;
        Raster = raster;
        // HasData when data exists. Otherwise blocks are None if the reader reports them
        // initialized, and IsUnsaved if not.
        newBlockFlags = hasData ? RasterBlockFlags.HasData : rasterReaderWriter.BlocksAreInitialized ? RasterBlockFlags.None : RasterBlockFlags.IsUnsaved;

        BandIndex = bandIndex;
        Stats = stats;
        CacheManager = cacheManager ?? ThreadSafeCacheManager.Global;

        var optimalBlockSetup = rasterReaderWriter.NativeBlockSetup;
        // The native layout is accepted only if both sides are powers of two and at least 16.
        // Otherwise a suggested setup is used, and write requests are never honored.
        if (optimalBlockSetup is not null
            && MiscHelpers.IsPowerOfTwo((ulong)optimalBlockSetup.BlockSize.X)
            && MiscHelpers.IsPowerOfTwo((ulong)optimalBlockSetup.BlockSize.Y)
            && optimalBlockSetup.BlockSize.X >= 16
            && optimalBlockSetup.BlockSize.Y >= 16) {
            BlockSetup = optimalBlockSetup;
            honorBlockWriteRequests = !rasterReaderWriter.IsTempRaster;
        } else {
            BlockSetup = Blocks<TPixelType>.GetSuggestedBlockSetup(optimalBlockSetup);
            honorBlockWriteRequests = false;
        }

        if (BlockSetup.CombinedChannelIndices.IsDefault) {
            BandIndices = RoArray.Create(new BandIndexPair[] { new(BandIndex, 0) });
        } else {
            BandIndices = BlockSetup.CombinedChannelIndices;
        }

        // blockSize is rebuilt from these shifts, so all block arithmetic uses exact powers of
        // two.
        shiftX = BitOperations.Log2((ulong)BlockSetup.BlockSize.X);
        shiftY = BitOperations.Log2((ulong)BlockSetup.BlockSize.Y);

        maskX = (1 << shiftX) - 1;
        maskY = (1 << shiftY) - 1;

        this.blockSize.X = 1 << shiftX;
        this.blockSize.Y = 1 << shiftY;

        // The pixel count per block times the pixel size. For example, 256×256 float pixels give
        // 65536 × 4 = 262144 bytes.
        BlockSizeInBytes = (1 << (shiftX + shiftY)) * sizeof(TPixelType);

        // Ceiling division: a width of 1000 with 256-wide blocks gives 1000/256 = 3, and since
        // 3×256 = 768 < 1000 it becomes 4, the last block being partial.
        BlockCountX = (int)raster.Width / (int)blockSize.X;
        BlockCountY = (int)raster.Height / (int)blockSize.Y;

        if (BlockCountX * blockSize.X < raster.Width)
            BlockCountX += 1;

        if (BlockCountY * blockSize.Y < raster.Height)
            BlockCountY += 1;
    }


    public bool CanClearCache => true;

    /// <summary>
    /// Block memory is freed through TryUnloadBlock instead, so there is nothing to drop here.
    /// </summary>
    public void ClearCache(bool saveChanges)
    {
        // nothing cached
    }


    /// <summary>
    /// Clips the request to the raster, converts its corners to block indices by shifting, and
    /// yields every block in that range with the part of the request lying inside it.
    /// </summary>
    private IEnumerable<(Index2 bindex, IndexExtent relevantBufExtent)> enumerateRelevantBlocks(
        IndexExtent indexExtent, bool splitSimple)
    {
        var rasterInfo = RasterReaderWriter.Info;
        // Ends are inclusive, hence Width - 1 and Height - 1.
        IndexExtent rasterExtent = new(0, 0, rasterInfo.Width - 1, rasterInfo.Height - 1);
        IndexExtent relevantRasterExtent = IndexExtent.Intersect(indexExtent, rasterExtent);
        int minBx = relevantRasterExtent.Start.X >> shiftX;
        int minBy = relevantRasterExtent.Start.Y >> shiftY;
        int maxBx = relevantRasterExtent.End.X >> shiftX;
        int maxBy = relevantRasterExtent.End.Y >> shiftY;

        for (int by = minBy; by <= maxBy; by++) {
            IndexExtent blockBufExtent;
            blockBufExtent.Start.Y = by * blockSize.Y;
            // Clamps the last block row to the raster edge. For example, Height 1000 with 256-high
            // blocks at by=3 gives min(1000, 1024) - 1 = 999.
            blockBufExtent.End.Y = Math.Min(rasterInfo.Height, (by + 1) * blockSize.Y) - 1;

            for (int bx = minBx; bx <= maxBx; bx++) {
                blockBufExtent.Start.X = bx * blockSize.X;
                blockBufExtent.End.X = Math.Min(rasterInfo.Width, (bx + 1) * blockSize.X) - 1;
                // Intersecting with the unclipped request keeps each yielded extent inside both
                // the block and the caller's extent.
                blockBufExtent = IndexExtent.Intersect(indexExtent, blockBufExtent);
                yield return (new(bx, by), blockBufExtent);
            }
        }
    }


    public CachedBlock<TPixelType> InitCachedBlock(int dataBandIndex)
        => new(dataBandIndex, 3);

    /// <summary>
    /// Runs under the block lock, so load and reference counting cannot race with ReleaseBlock or
    /// TryUnloadBlock.
    /// </summary>
    protected void prepareBlock(RasterBlock<TPixelType> block)
    {
        lock (block.lockObject) {
            if (block.refCount == -1) {
                // block is unloaded, so its data is read first
                RasterReaderWriter.ReadBlock(BlockSetup, BandIndex, block, Raster.NoDataValue);
                // Starts at 1 because the caller now holds the freshly read block.
                block.refCount = 1;
            } else {

                // block is loaded, increment the refCount, and if there was none so far
                // remove it from the unloaded blocks cache
                if (block.refCount == 0)
                    CacheManager.UnregisterBlock(block);
                // A block at 0 is unregistered first, so the cache manager cannot evict it while
                // it is in use.
                block.refCount++;
            }
        }
    }

    /// <summary>
    /// Merges the caller's flags into the block, then drops one reference.
    /// </summary>
    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
    {
        lock (block.lockObject) {
            block.flags |= addFlags;
            block.refCount--;

            // When the last reference is gone, edits and write requests are settled and the block
            // goes back to the cache manager as evictable.
            if (block.refCount == 0) {
                // the block needs to be added back to the unloaded blocks cache if not edited.
                // write updated block to file if data was edited
                // NOTE: it is possible that a TempRaster is edited and later disposed
                // --> no need to write it in that example,but removeBlockFlags handle that by removing the 
                // flags if the raster is temporary when unloading the blocks

                if ((block.flags & RasterBlockFlags.IsUnsaved) != 0) {
                    // Records the edit and invalidates stats once, then clears the WasEdited bit
                    // but keeps HasData, IsUnsaved and WriteRequest for later writing.
                    if ((block.flags & RasterBlockFlags.WasEdited) == RasterBlockFlags.WasEdited) {
                        SetEdited(block.BlockIndex.X, block.BlockIndex.Y);
                        block.flags &= RasterBlockFlags.HasData | RasterBlockFlags.IsUnsaved | RasterBlockFlags.WriteRequest;
                    }

                    // Writes immediately only when every ValidWriteRequest bit is set and writes
                    // are honored. Afterwards only HasData stays, so the block no longer counts as
                    // unsaved.
                    if ((block.flags & RasterBlockFlags.ValidWriteRequest) == RasterBlockFlags.ValidWriteRequest
                        && honorBlockWriteRequests) {
                        RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                        block.flags &= RasterBlockFlags.HasData;
                    }
                }

                // we can now add this block to unloaded blocks
                // can be unloaded or reused starting with next access to the cache (lock prevents it now)
                CacheManager.RegisterBlock(block);
            }
        }
    }

    /// <summary>
    /// TryEnter makes this give up rather than wait on a busy block. It returns false if the lock
    /// is taken, the block is referenced, or it is already unloaded (refCount -1).
    /// </summary>
    public bool TryUnloadBlock(RasterBlock<TPixelType> block)
    {
        if (Monitor.TryEnter(block.lockObject)) {
            try {
                if (block.refCount == 0) {
                    CacheManager.UnregisterBlock(block);

                    if (ComputeBlockStatsWhenUnloadingBlock)
                        GetOrComputeBlockStats(block);

                    if ((block.flags & RasterBlockFlags.IsUnsaved) != 0) {
                        RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                        block.flags &= RasterBlockFlags.HasData;
                    }

                    // The data is freed only after stats and write-back, because both read it.
                    // refCount -1 then makes prepareBlock reread the block.
                    MiscHelpers.Dispose(ref block.pinnedData);
                    block.refCount = -1;
                    return true;
                }
                return false;
            }
            finally {
                Monitor.Exit(block.lockObject);
            }
        }
        return false;
    }

    /// <summary>
    /// Computes stats only for bands whose entry is still null. countInvalid is pixels minus valid
    /// count, so a 256×256 block with 64536 valid pixels records 1000 invalid.
    /// </summary>
    private BandStats[] GetOrComputeBlockStats(RasterBlock<TPixelType> block)
    {
        var blockStats = Stats.GetBlockStatsEntry(block.BlockIndex);

        foreach (var bip in BandIndices) {
            if (blockStats[bip.BandIndex] is null) {
                var blockSpan = block.GetBlockSpan(bip.DataIndex);
                var blockExtent = blockSpan.GetFullIndexExtent();

                SimpleStats stats;
                if (Raster.HasNoDataVal)
                    blockSpan.ComputeStats(in blockExtent, Raster.NoDataValue, out stats);
                else
                    blockSpan.ComputeStats(in blockExtent, out stats);

                long countInvalid = blockExtent.TotalNumber - stats.Count;
                blockStats[bip.BandIndex] = new BandStats(true, countInvalid, stats.Min, stats.Max, stats.Mean, stats.StdDev, false);
            }
        }

        return blockStats;
    }

    private void setCurrentBlock(ref CachedBlock<TPixelType> cachedBlock, Index2 bindex)
    {
        // Reuses a block the CachedBlock already holds. A miss fetches and swaps in a new block.
        if (!cachedBlock.TrySetCurrentBlockFromCache(bindex)) {
            setNewCurrentBlock(ref cachedBlock, bindex);
        }
    }

    /// <summary>
    /// Compiled only in DEBUG builds. The uint casts make negative indices fail the same bounds
    /// test.
    /// </summary>
    [Conditional("DEBUG")]
    protected void testBlockIndex(Index2 index)
    {
        if ((uint)index.X >= BlockCountX || (uint)index.Y >= BlockCountY)
            UnsafeSpanHelper.ThrowIndexOutOfRangeException();
    }

    private void setNewCurrentBlock(ref CachedBlock<TPixelType> cachedBlock, Index2 bindex)
    {
        // The new block is acquired before the old one is released, so the old block's accumulated
        // flags reach ReleaseBlock after the swap.
        var newBlock = GetBlock(bindex);

        cachedBlock.SetNewCurrentBlock(newBlock, out var oldBlock, out var oldBlockFlags);

        // old block can be null, so adding null check before releasing
        if (oldBlock is not null)
            ReleaseBlock(oldBlock, oldBlockFlags);
    }

    /// <summary>
    /// GetBlock loads the block and raises its reference count before getBlockPixels receives it.
    /// </summary>
    public RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
        => getBlockPixels(GetBlock(bindex), dataBandIndex);


    /// <summary>
    /// ArrBandDataClass implements this as an array lookup at Y * BlockCountX + X followed by
    /// prepareBlock.
    /// </summary>
    public abstract RasterBlock<TPixelType> GetBlock(Index2 bindex);
    public abstract void Dispose();
}
