/*
 * Keeps a band's cached data blocks in a dictionary keyed by block position. It creates a block
 * entry on first access and remembers the last block looked up, so repeated access to the same
 * block is fast. DictBlockProvider holds all the state, and DictBlockProviderWrap is a readonly
 * struct that forwards to it so it can serve as the struct block-provider type argument. Flushing
 * saves edited blocks that hold data. Flushing, and clearing with saveChanges, then write edited
 * blocks without data as full no-data blocks. While the dictionary is enumerated,
 * removeUnusedBlocks is switched off so CanRemoveBlock leaves entries in place, and a finally
 * block restores it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct DictBlockProviderWrap<TPixelType, TBandData> : IBlockProvider<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        private readonly DictBlockProvider<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>> provider;

        /// <summary>
        /// Create never reads this instance's provider, so it can be called on a default wrapper
        /// value; it builds a new provider and wraps it.
        /// </summary>
        public IBlockProvider<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>> Create(
            CachedBandDataClass<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>> band,
            bool hasData, bool isNewRaster, BandBlockStats? bandBlockStats, bool checkIfOrigBlockHasData, IBand origBand, int blockCntW, int blockCntH)
        {
            return new DictBlockProviderWrap<TPixelType, TBandData>(new DictBlockProvider<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>>(band, hasData, isNewRaster, bandBlockStats, checkIfOrigBlockHasData, origBand, blockCntW, blockCntH));
        }
        private DictBlockProviderWrap(DictBlockProvider<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>> provider)
        {
            this.provider = provider;
        }

        public CachedDataBlock<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>> this[int bx, int by] => provider[bx, by];
        public bool BlockHasData(int bx, int by) => provider.BlockHasData(bx, by);
        public BandBlockStats? GetBlockStats() => provider.GetBlockStats();
        public void InvalidateBlockStats() => provider.InvalidateBlockStats();
        public long GetCachedBytes() => provider.GetCachedBytes();
        public void FlushCache() => provider.FlushCache();
        public void ClearCache(bool saveChanges) => provider.ClearCache(saveChanges);
        /// <summary>
        /// Forwards to the provider, which may drop the block's dictionary entry and its stored
        /// stats.
        /// </summary>
        public void CanRemoveBlock(CachedDataBlock<TPixelType, TBandData, DictBlockProviderWrap<TPixelType, TBandData>> block) => provider.CanRemoveBlock(block);
    }
    public sealed class DictBlockProvider<TPixelType, TBandData, TBlockProvider>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
        where TBlockProvider : struct, IBlockProvider<TPixelType, TBandData, TBlockProvider>
    {
        private readonly CachedBandDataClass<TPixelType, TBandData, TBlockProvider> band;
        /// <summary>
        /// Number of blocks across and down the band; blockCntW is also the row stride used to
        /// build dictionary keys.
        /// </summary>
        private readonly int blockCntW, blockCntH;
        /// <summary>
        /// Keyed by bx + blockCntW * by, computed in long so large grids cannot overflow int; with
        /// blockCntW 4, block (1, 2) has key 9.
        /// </summary>
        private readonly Dictionary<long, CachedDataBlock<TPixelType, TBandData, TBlockProvider>> blocks;
        private readonly bool checkIfOrigBlockHasData;
        private readonly bool hasData;
        private readonly bool isNewRaster;
        /// <summary>
        /// Held weakly so the original band is not kept alive by this cache; once it is collected,
        /// createBlock falls back to the band-wide hasData flag.
        /// </summary>
        private readonly System.WeakReference<IBand> origBandRef;
        private BandBlockStats? bandBlockStats;
        /// <summary>
        /// One-entry lookup cache in front of the dictionary; -1 means empty, because keys of real
        /// block indices are never negative.
        /// </summary>
        private long lastBlockKey = -1;
        private CachedDataBlock<TPixelType, TBandData, TBlockProvider>? lastBlock;
        /// <summary>
        /// When true, CanRemoveBlock and ClearCache drop dictionary entries; methods that enumerate
        /// blocks.Values clear it temporarily.
        /// </summary>
        private volatile bool removeUnusedBlocks;

        public DictBlockProvider(CachedBandDataClass<TPixelType, TBandData, TBlockProvider> band, bool hasData, bool isNewRaster, BandBlockStats? bandBlockStats, bool checkIfOrigBlockHasData, IBand origBand, int blockCntW, int blockCntH)
        {
            this.band = band;
            this.blockCntW = blockCntW;
            this.blockCntH = blockCntH;
            this.checkIfOrigBlockHasData = checkIfOrigBlockHasData;
            this.hasData = hasData;
            this.isNewRaster = isNewRaster;
            this.origBandRef = new WeakReference<IBand>(origBand);
            this.bandBlockStats = bandBlockStats;
            this.blocks = new Dictionary<long, CachedDataBlock<TPixelType, TBandData, TBlockProvider>>();
            // && binds tighter than ||, so entries are removable for an existing raster that has
            // data, or whenever the reader is not in edit mode. For new or empty rasters in edit
            // mode, entries are kept, and with them their wasEdited flags.
            this.removeUnusedBlocks = !isNewRaster && hasData || !band.bandReader.EditMode;
        }

        /// <summary>
        /// Builds the entry for a block that is not yet in the dictionary; blocks.Add throws if the
        /// key already exists, so both callers check first.
        /// </summary>
        private CachedDataBlock<TPixelType, TBandData, TBlockProvider> createBlock(int bx, int by)
        {
            var hasDataOfBlock = hasData;
            determineBlockIndexExtent(bx, by, out var startX, out var startY, out var sizeX, out var sizeY);
            // If the original band is still alive, it decides per block whether data exists,
            // overriding the band-wide flag.
            if (checkIfOrigBlockHasData && this.origBandRef.TryGetTarget(out var origBand))
            {
                hasDataOfBlock = origBand.BlockHasData(bx, by);
            }
            var block = new CachedDataBlock<TPixelType, TBandData, TBlockProvider>(band, startX, startY, sizeX, sizeY, hasDataOfBlock)
            {
                wasEdited = isNewRaster
            };
            // Stats showing every pixel as no-data mark the block empty. With sizeX 10 and sizeY
            // 4, an accurate noDataValCnt of 40 sets hasData false and drops the stats.
            if (hasDataOfBlock && bandBlockStats != null)
            {
                block.stats = bandBlockStats[bx, by];
                if (block.stats?.noDataValCntIsAccurate is true && block.stats.noDataValCnt == sizeX * sizeY)
                {
                    block.hasData = false;
                    block.stats = null;
                }
            }
            // The new block also becomes the last-looked-up block.
            lastBlockKey = bx + (long)blockCntW * by;
            lastBlock = block;
            blocks.Add(lastBlockKey, block);
            return block;
        }
        /// <summary>
        /// Converts block indices to a pixel origin by shifting, and clips only the last row or
        /// column to the band edge. For example, with a YSHIFT of 8, Height 600 and blockCntH 3,
        /// block row 2 checks 3 &lt;&lt; 8 = 768 &gt; 600, so sizeY = 600 - 512 = 88 and startY =
        /// 512.
        /// </summary>
        private void determineBlockIndexExtent(int bx, int by, out int startX, out int startY, out int sizeX, out int sizeY)
        {
            if (by == blockCntH - 1 && (by + 1) << Blocks<TPixelType>.YSHIFT > band.Height)
            {
                sizeY = band.Height - (by << Blocks<TPixelType>.YSHIFT);
            }
            else
            {
                sizeY = Blocks<TPixelType>.YSIZE;
            }
            if (bx == blockCntW - 1 && (bx + 1) << Blocks<TPixelType>.XSHIFT > band.Width)
            {
                sizeX = band.Width - (bx << Blocks<TPixelType>.XSHIFT);
            }
            else
            {
                sizeX = Blocks<TPixelType>.XSIZE;
            }
            startX = bx << Blocks<TPixelType>.XSHIFT;
            startY = by << Blocks<TPixelType>.YSHIFT;
        }
        /// <summary>
        /// Writes a no-data block for each block that is marked edited but has no data. The block's
        /// own data and usage are swapped out for the write and restored afterwards, and wasEdited
        /// is then cleared.
        /// </summary>
        private void writeNoDataBlocks()
        {
            // One shared buffer of QSIZE pixels, all set to the band's no-data value, serves every
            // block written here.
            var noDataBlock = new TPixelType[Blocks<TPixelType>.QSIZE];
            var ndpix = band.RasterInfo.NoDataValue;
            for (var bPix = 0; bPix < Blocks<TPixelType>.QSIZE; bPix++)
            {
                noDataBlock[bPix] = ndpix;
            }
            var rbu = removeUnusedBlocks;
            removeUnusedBlocks = false;
            try
            {
                if (isNewRaster)
                {
                    //for new rasters make sure all blocks are present in the block dict prior to writing
                    for (int y = 0; y < blockCntH; y++)
                    {
                        for (int x = 0; x < blockCntW; x++)
                        {
                            long key = x + (long)blockCntW * y;
                            if (!blocks.ContainsKey(key))
                            {
                                // New raster blocks start with wasEdited set, so creating the
                                // missing ones here makes the loop below write the whole raster.
                                createBlock(x, y);
                            }
                        }
                    }
                }
                foreach (var block in blocks.Values)
                {
                    // Edited blocks with data are saved elsewhere (FlushCache); only edited blocks
                    // without data get the no-data buffer.
                    if (!block.hasData && block.wasEdited)
                    {
                        // Kept so the block's cached contents come back after the write; the
                        // no-data buffer is only lent for writeBlock.
                        var oldData = block.data;
                        var oldUsage = block.BlockUsage;
                        try
                        {
                            block.SetData(noDataBlock, 255);
                            band.bandReader.writeBlock(block);
                        }
                        catch (Exception ex)
                        {
                            // Reports the failing block's origin before rethrowing. On this path
                            // the rest of the loop is skipped and the old data is not put back.
                            RasterReadingWriting.OnReadWriteError(band.bandReader.ReaderWriter, block.startX, block.startY, true, ex);
                            throw;
                        }
                        block.wasEdited = false;
                        block.SetData(oldData!, blockUsage: oldUsage);
                    }
                }
            }
            finally
            {
                this.removeUnusedBlocks = rbu;
            }
        }
        /// <summary>
        /// Looks the block up in three stages: the last-block cache, then the dictionary, then
        /// createBlock, which also caches the new block. Reading a block therefore adds an entry as
        /// a side effect.
        /// </summary>
        public CachedDataBlock<TPixelType, TBandData, TBlockProvider> this[int bx, int by]
        {
            get
            {
                var key = bx + (long)blockCntW * by;
                if (key == lastBlockKey)
                {
                    // Non-null here: lastBlockKey only holds a real key while lastBlock is set,
                    // and both are reset together.
                    return lastBlock!;
                }
                else
                {
                    if (blocks.TryGetValue(key, out var resBlock))
                    {
                        lastBlockKey = key;
                        lastBlock = resBlock;
                        return resBlock;
                    }
                    return createBlock(bx, by);
                }
            }
        }
        /// <summary>
        /// Always returns null; per-block stats are kept in the blocks and in bandBlockStats
        /// instead.
        /// </summary>
        public BandBlockStats? GetBlockStats()
        {
            return null;
        }
        /// <summary>
        /// Drops the band-wide stats table as well as the stats held by each cached block, so later
        /// createBlock calls copy no stats.
        /// </summary>
        public void InvalidateBlockStats()
        {
            bandBlockStats = null;
            var rbu = removeUnusedBlocks;
            removeUnusedBlocks = false;
            try
            {
                foreach (var block in blocks.Values)
                {
                    block.stats = null;
                }
            }
            finally
            {
                this.removeUnusedBlocks = rbu;
            }
        }
        /// <summary>
        /// Counts only blocks whose data is currently loaded; entries without data add nothing.
        /// </summary>
        public long GetCachedBytes()
        {
            long bytes = 0;
            var rbu = removeUnusedBlocks;
            removeUnusedBlocks = false;
            try
            {
                foreach (var block in blocks.Values)
                {
                    if (block.data != null)
                    {
                        bytes += block.SizeInBytes;
                    }
                }
            }
            finally
            {
                this.removeUnusedBlocks = rbu;
            }
            return bytes;
        }
        /// <summary>
        /// Does nothing outside edit mode. Otherwise, under the manager's lock if one is used, it
        /// saves edited blocks that have data and clears their flags, then writes the no-data
        /// blocks.
        /// </summary>
        public void FlushCache()
        {
            if (this.band.bandReader.EditMode)
            {
                band.manager.EnterLockIfUsed();
                try
                {
                    var rbu = removeUnusedBlocks;
                    removeUnusedBlocks = false;
                    try
                    {
                        foreach (var block in blocks.Values)
                        {
                            if (block.wasEdited && block.hasData)
                            {
                                band.saveBlock(block);
                                block.wasEdited = false;
                            }
                        }
                    }
                    finally
                    {
                        this.removeUnusedBlocks = rbu;
                    }
                    // Called after the flag is restored, because writeNoDataBlocks saves and
                    // restores removeUnusedBlocks itself.
                    writeNoDataBlocks();
                }
                finally
                {
                    band.manager.ExitLockIfUsed();
                }
            }
        }
        /// <summary>
        /// Unloads the data of every loaded block, then writes no-data blocks when saving. Outside
        /// edit mode saveChanges is forced to false, so nothing is written there.
        /// </summary>
        public void ClearCache(bool saveChanges)
        {
            if (!this.band.bandReader.EditMode)
            {
                saveChanges = false;
            }
            band.manager.EnterLockIfUsed();
            try
            {
                var rbu = removeUnusedBlocks;
                removeUnusedBlocks = false;
                try
                {
                    foreach (var block in blocks.Values)
                    {
                        if (block.data != null)
                        {
                            // Without saving, edits and stats are discarded before unloading, so
                            // unloadBlockData sees the block as unedited.
                            if (!saveChanges)
                            {
                                block.wasEdited = false;
                                block.stats = null;
                            }
                            band.manager.unloadBlockData(block);
                        }
                    }
                }
                finally
                {
                    this.removeUnusedBlocks = rbu;
                }
                if (saveChanges)
                {
                    writeNoDataBlocks();
                }
                // Entries are dropped only when removal is allowed. Otherwise they stay with their
                // hasData and wasEdited flags, which writeNoDataBlocks relies on later.
                if (removeUnusedBlocks)
                {
                    blocks.Clear();
                    lastBlockKey = -1;
                    lastBlock = null;
                }
            }
            finally
            {
                band.manager.ExitLockIfUsed();
            }
        }
        /// <summary>
        /// Goes through the indexer, so asking about a block not seen before creates and caches its
        /// entry.
        /// </summary>
        public bool BlockHasData(int bx, int by)
        {
            this.band.manager.EnterLockIfUsed();
            try
            {
                return this[bx, by].hasData;
            }
            finally
            {
                this.band.manager.ExitLockIfUsed();
            }
        }
        /// <summary>
        /// Derives block indices from the pixel origin; with an XSHIFT of 8, startX 512 gives bix
        /// 2.
        /// </summary>
        public void CanRemoveBlock(CachedDataBlock<TPixelType, TBandData, TBlockProvider> block)
        {
            var bix = block.startX >> Blocks<TPixelType>.XSHIFT;
            var biy = block.startY >> Blocks<TPixelType>.YSHIFT;
            // An edited block's stored stats no longer describe its pixels, so they are dropped
            // from the band-wide table.
            if (block.wasEdited && bandBlockStats != null)
            {
                bandBlockStats[bix, biy] = null;
            }
            if (removeUnusedBlocks)
            {
                var key = bix + (long)blockCntW * biy;
                // Resets the last-block cache too, so the indexer cannot hand back a block that is
                // no longer in the dictionary.
                if (lastBlockKey == key)
                {
                    lastBlockKey = -1;
                    lastBlock = null;
                }
                blocks.Remove(key);
            }
        }

        /// <summary>
        /// Calls to it are compiled only in DEBUG builds. It logs a warning if the block's data is
        /// still loaded, or if the dictionary holds a different block or none at that key.
        /// </summary>
        [Conditional("DEBUG")]
        void checkCanRemoveBlock(long key, CachedDataBlock<TPixelType, TBandData, TBlockProvider> block)
        {
            if (block.data != null)
            {
                GlobalLog.LogWarning("Error in CanRemoveBlock: data is still loaded for block", true);
            }
            if (blocks.TryGetValue(key, out var dictBlock))
            {
                if (dictBlock != block)
                {
                    GlobalLog.LogWarning("Error in CanRemoveBlock: block to be removed is different from cached block", true);
                }
            }
            else
            {
                GlobalLog.LogWarning("Error in CanRemoveBlock: block is not cached", true);
            }
        }
    }
}
