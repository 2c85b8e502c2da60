/*
 * Stores a band's tiles in a concurrent dictionary keyed by block index: a struct handle forwards
 * every call to a class that creates blocks on first request. Each get method that returns a block
 * takes a reference through prepareBlock, and the caller gives it back with ReleaseBlock.
 * Flushing, unloading and statistics in the base class reach the blocks through enumerateBlocks.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Holds only a reference to the class, so every copy of this struct shares the same blocks,
    /// cache state and statistics.
    /// </summary>
    public readonly struct DictBandData<TPixelType> : IBandData<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        private readonly DictBandDataClass<TPixelType> dataClass;
        public BandDataMode BandDataMode => BandDataMode.CachedDict;
        IBandDataClass<TPixelType> IBandData<TPixelType>.DataClass => dataClass;
        /// <summary>
        /// Builds a new class for the raster; that class's constructor then makes its own handle
        /// wrapping itself.
        /// </summary>
        public DictBandData(DataRaster<TPixelType, DictBandData<TPixelType>> raster, bool hasData, int bandIndex)
        {
            dataClass = new DictBandDataClass<TPixelType>(raster, hasData, bandIndex);
        }
        /// <summary>
        /// Wraps an existing class without creating any blocks; the class constructor uses this to
        /// give itself a handle.
        /// </summary>
        public DictBandData(DictBandDataClass<TPixelType> dataClass)
        {
            this.dataClass = dataClass;
        }
        public void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock) => dataClass.InitCachedBlock(dataBandIndex, out cachedBlock);
        public void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock)
        {
            dataClass.FlushCachedBlock(ref cachedBlock);
        }
        /// <summary>
        /// Runs on each pixel access, so inlining is requested; the class changes blocks only when
        /// the index moves into another block.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
        {
            dataClass.CheckCachedBlock(ref cachedBlock, ref index);
        }

        public BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex) => dataClass.GetBlockPixels(bindex, dataBandIndex);
        public BlockPixels<TPixelType>? GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex) => dataClass.GetBlockPixelsIfHasData(bindex, dataBandIndex);
        /// <summary>
        /// Must be called once for each block returned by GetBlock, GetBlockIfHasData or
        /// GetBlockIfCached, since each of them added one reference.
        /// </summary>
        public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags) => dataClass.ReleaseBlock(block, addFlags);
        public bool TryUnloadBlock(RasterBlock<TPixelType> block) => dataClass.TryUnloadBlock(block);
        public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode) => dataClass.GetRelevantBlocks(indexExtent, splitMode);
        public BlockPixels<TPixelType>? TryGetSingleBlockPixels(int dataBandIndex) => dataClass.TryGetSingleBlockPixels(dataBandIndex);

        BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode) => GetRelevantBlocks(in indexExtent, splitMode);
    }
    /// <summary>
    /// The base class handles loading, releasing, unloading and statistics; this class supplies
    /// only how blocks are stored and enumerated.
    /// </summary>
    public sealed class DictBandDataClass<TPixelType> : BaseTiledBandDataClass<TPixelType, DictBandData<TPixelType>>,
        IBandDataClass<TPixelType>, IBandData<TPixelType>, IDisposable
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        public BandDataMode BandDataMode => BandDataMode.CachedDict;
        IBandDataClass<TPixelType> IBandData<TPixelType>.DataClass => this;

        /// <summary>
        /// Blocks are created lazily per index and never removed from the dictionary; unloading
        /// only frees their pixels.
        /// </summary>
        readonly ConcurrentDictionary<Index2, RasterBlock<TPixelType>> blocks = new();
        public DictBandDataClass(DataRaster<TPixelType, DictBandData<TPixelType>> raster, bool hasData, int bandIndex)
            : base(raster, hasData, bandIndex)
        {
            // createBlock passes BandData to every new block, so it is set here before any block
            // can be requested.
            this.BandData = new DictBandData<TPixelType>(this);
        }
        public sealed override RasterBlock<TPixelType> GetBlock(Index2 bindex)
        {
            testBlockIndex(bindex);
            // Checking the index first keeps out-of-range entries from being added to the
            // dictionary.
            var block = blocks.GetOrAdd(bindex, createBlock);
            // Reads the pixels on first use or after an unload and adds one reference; the block
            // cannot be evicted until it is released.
            prepareBlock(block);
            return block;
        }
        public override RasterBlock<TPixelType>? GetBlockIfHasData(Index2 bindex)
        {
            testBlockIndex(bindex);
            // When new blocks start without data, an index never created cannot hold data, so no
            // block is created just to ask.
            if ((newBlockFlags & RasterBlockFlags.HasData) == 0 && !blocks.ContainsKey(bindex))
            {
                return null;
            }
            // Reached when new blocks start with data or the index already holds a block; the
            // block's own flags decide the result.
            var block = blocks.GetOrAdd(bindex, createBlock);
            // A block flagged as holding no data returns null without reading pixels or taking a
            // reference, so the caller has nothing to release.
            if ((block.flags & RasterBlockFlags.HasData) != 0)
            {
                prepareBlock(block);
                return block;
            }
            else
            {
                return null;
            }
        }
        public override RasterBlock<TPixelType>? GetBlockIfCached(Index2 bindex, out bool hasData)
        {
            testBlockIndex(bindex);
            if (blocks.TryGetValue(bindex, out var block))
            {
                // The lock keeps the block from being unloaded between the pixel check and taking
                // the reference.
                lock (block.lockObject)
                {
                    hasData = (block.flags & RasterBlockFlags.HasData) != 0;
                    // Only loaded pixels count as cached; a block that exists but is unloaded
                    // returns null while hasData still reports its flag.
                    if (block.pinnedData != null)
                    {
                        prepareBlock(block);
                        return block;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                // A block never created has the flags a new block would get.
                hasData = (newBlockFlags & RasterBlockFlags.HasData) != 0;
                return null;
            }
        }
        /// <summary>
        /// The base class passes forceAll when new blocks start unsaved, so that blocks never
        /// touched are still written.
        /// </summary>
        protected override IEnumerable<RasterBlock<TPixelType>> enumerateBlocks(bool forceAll)
        {
            if (forceAll)
            {
                // Creating all blocks is skipped once the dictionary already holds every index.
                if (blocks.Count != (long)BlockCountX * BlockCountY)
                {
                    // For a band of 4 x 3 blocks this fills all 12 indices; existing entries are
                    // kept by GetOrAdd, so blocks already holding pixels are not replaced.
                    for (int y = 0; y < BlockCountY; ++y)
                    {
                        for (int x = 0; x < BlockCountX; ++x)
                        {
                            blocks.GetOrAdd(new Index2(x, y), createBlock);
                        }
                    }
                }
            }
            // A snapshot is returned so callers may run while other threads add blocks.
            return blocks.ToArray().Select(p => p.Value);
        }

        /// <summary>
        /// Explicit interface member that only forwards to the base method, keeping the interface
        /// call on the shared implementation.
        /// </summary>
        QUARONEX.LibGo.Raster.BandStats IBandDataClass<TPixelType>.ComputeStatistics(ProcessInfo processInfo, int bandIndex, int dataBandIndex, bool allowCachedStats, bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode) => ComputeStatistics(processInfo, bandIndex, dataBandIndex, allowCachedStats, forceComputation, in indexExtent, withHist, statsMode);

        /// <summary>
        /// Passes the extent on by reference to the base method; an extent outside the band gives
        /// empty parts.
        /// </summary>
        BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode) => GetRelevantBlocks(in indexExtent, splitMode);
    }
}
