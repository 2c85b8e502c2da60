/*
 * Keeps one band's pixels in power-of-two blocks, loading each block from the raster reader/writer
 * when first acquired and writing it back when it is unsaved. Each block's refCount, guarded by
 * its lock, is -1 when unloaded, 0 when loaded but idle (registered with the cache manager and
 * open to eviction) and above 0 while callers hold it. Every acquire through prepareBlock must be
 * matched by ReleaseBlock. Per-block statistics live in the shared Stats table; they are computed
 * on demand, on unload or from the reader, and combined into band statistics. Write failures are
 * logged, recorded, and raised as an exception by Dispose.
 */
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace QUARONEX.LibGo.Data.Raster
{
    public abstract partial class BaseTiledBandDataClass<TPixelType, TBandData>
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        public readonly IRasterReaderWriter<TPixelType> RasterReaderWriter;
        public readonly DataRaster<TPixelType, TBandData> Raster;
        private bool isDisposed;
        public readonly DataRasterStats Stats;
        public readonly ThreadSafeCacheManager CacheManager;
        public readonly int BlockSizeInBytes;
        public readonly int BlockCountX;
        public readonly int BlockCountY;
        /// <summary>
        /// Log2 of the block width and height; pixel X &gt;&gt; shiftX gives the block column, and
        /// X &amp; maskX gives the column inside it. With 256-pixel blocks, shiftX is 8 and maskX
        /// is 255, so pixel 700 lies in block 2 at offset 188.
        /// </summary>
        public readonly int shiftX;
        public readonly int shiftY;
        public readonly int maskX;
        public readonly int maskY;
        public readonly Index2 blockSize;
        /// <summary>
        /// True only when the reader's native block layout is adopted and the raster is not
        /// temporary; only then does ReleaseBlock write blocks that carry ValidWriteRequest.
        /// </summary>
        private readonly bool honorBlockWriteRequests;
        /// <summary>
        /// Flags given to every newly created block; IsUnsaved marks blocks of a raster with no
        /// data whose reader has not initialized its blocks, so such blocks need writing even if
        /// they are never edited.
        /// </summary>
        protected readonly RasterBlockFlags newBlockFlags;
        /// <summary>
        /// Counters rather than bools, changed with Interlocked by the Enable/Disable pairs, so
        /// nested enables stay in effect until each has been disabled; values above zero switch the
        /// feature on.
        /// </summary>
        private int ComputeBlockStatsWhenUnloadingBlock;
        private int ComputeBlockHistWhenUnloadingBlock;
        private bool wasEdited;
        /// <summary>
        /// Set by any caught block write failure and never cleared; Dispose turns it into an
        /// exception after unloading.
        /// </summary>
        private bool blockWriteFailed;
        public RasterBlockSetup BlockSetup { get; }
        public int BandIndex { get; }
        public ImmutableArray<BandIndexPair> BandIndices { get; }
        protected TBandData BandData { get; init; }
        public bool WasEdited => wasEdited;
        /// <summary>
        /// Marks the band edited and drops the stored statistics of block (bx, by) for every band
        /// index the block carries, since they may no longer describe its pixels.
        /// </summary>
        public void SetEdited(int bx, int by)
        {
            wasEdited = true;
            this.Stats.RemoveBlockStats(new Index2(bx, by), BandIndices);
        }
        protected abstract IEnumerable<RasterBlock<TPixelType>> enumerateBlocks(bool forceAll);
        public abstract RasterBlock<TPixelType> GetBlock(Index2 bindex);
        public abstract RasterBlock<TPixelType>? GetBlockIfHasData(Index2 bindex);
        public abstract RasterBlock<TPixelType>? GetBlockIfCached(Index2 bindex, out bool hasData);
        readonly object fullStatsLockObject = new();
        protected BaseTiledBandDataClass(DataRaster<TPixelType, TBandData> raster, bool hasData, int bandIndex)
        {
            this.Raster = raster;
            this.RasterReaderWriter = raster.RasterReaderWriter;
            this.CacheManager = raster.CacheManager;
            // Blocks start HasData when the raster has data; otherwise they start IsUnsaved unless
            // the reader reports its blocks as already initialized.
            this.newBlockFlags = hasData ? RasterBlockFlags.HasData :
                (this.RasterReaderWriter.BlocksAreInitialized ? RasterBlockFlags.Nothing : RasterBlockFlags.IsUnsaved);

            this.BandIndex = bandIndex;
            this.Stats = this.Raster.Stats;
            RasterBlockSetup? nativeBlockSetup = this.RasterReaderWriter.NativeBlockSetup;
            // The native layout is kept only when both sides are powers of two and at least 16,
            // because all index math below uses shifts and masks; any other layout is replaced by
            // a suggested one and its write requests are ignored.
            if (nativeBlockSetup != null &&
                MiscHelpers.IsPowerOfTwo((ulong)nativeBlockSetup.BlockSize.X) &&
                MiscHelpers.IsPowerOfTwo((ulong)nativeBlockSetup.BlockSize.Y) &&
                nativeBlockSetup.BlockSize.X >= 16 &&
                nativeBlockSetup.BlockSize.Y >= 16)
            {
                this.BlockSetup = nativeBlockSetup;
                this.honorBlockWriteRequests = !this.RasterReaderWriter.IsTempRaster;
            }
            else
            {
                this.BlockSetup = Blocks.GetSuggestedBlockSetup(nativeBlockSetup, raster.PixelType);
                this.honorBlockWriteRequests = false;
            }

            // A default CombinedChannelIndices means a block holds this band alone at data index
            // 0; otherwise a block interleaves several bands, and all of their indices share its
            // statistics entry.
            if (BlockSetup.CombinedChannelIndices.IsDefault)
            {
                BandIndices = [new BandIndexPair(BandIndex, 0)];
            }
            else
            {
                BandIndices = BlockSetup.CombinedChannelIndices;
            }
            shiftX = BitOperations.Log2((ulong)this.BlockSetup.BlockSize.X);
            shiftY = BitOperations.Log2((ulong)this.BlockSetup.BlockSize.Y);
            maskX = (1 << shiftX) - 1;
            maskY = (1 << shiftY) - 1;
            // blockSize is rebuilt from the shifts so that size, shift and mask always agree.
            blockSize.X = 1 << shiftX;
            blockSize.Y = 1 << shiftY;
            // Bytes of one band within one block; a 256 x 256 block of 4-byte pixels gives 65536 *
            // 4 = 262144.
            BlockSizeInBytes = (1 << (shiftX + shiftY)) * Unsafe.SizeOf<TPixelType>();
            // Ceiling division: a width of 1000 with 256-pixel blocks gives 3 full blocks, a
            // remainder of 232, and therefore 4 block columns, the last one partial.
            BlockCountX = raster.Width / blockSize.X;
            BlockCountY = raster.Height / blockSize.Y;
            int remainingX = raster.Width - BlockCountX * blockSize.X;
            int remainingY = raster.Height - BlockCountY * blockSize.Y;
            if (remainingX > 0)
            {
                BlockCountX++;
            }
            if (remainingY > 0)
            {
                BlockCountY++;
            }
        }


        /// <summary>
        /// Returns null for every band index, so callers must fall back to per-block access.
        /// </summary>
        public BlockPixels<TPixelType>? TryGetSingleBlockPixels(int dataBandIndex)
        {
            return null;
        }
        /// <summary>
        /// Sums the pinned buffer sizes of the blocks that the non-forced enumeration yields;
        /// blocks without pinned data add nothing.
        /// </summary>
        public long GetCachedBytes()
        {
            long cachedBytes = 0;
            foreach (var block in enumerateBlocks(forceAll: false))
            {
                var pdata = block.pinnedData;
                if (pdata != null)
                {
                    cachedBytes += pdata.SizeInBytes;
                }
            }
            return cachedBytes;
        }
        /// <summary>
        /// Writes unsaved blocks but keeps them loaded. Temporary rasters write nothing here and
        /// are written only when disposed.
        /// </summary>
        public void FlushCache()
        {
            if (this.RasterReaderWriter.IsTempRaster)
            {
                // only flushing on dispose
                return;
            }
            // Requests all blocks when new blocks start IsUnsaved, since then a block needs
            // writing whether or not it was ever used.
            foreach (var block in enumerateBlocks(forceAll: newBlockFlags == RasterBlockFlags.IsUnsaved))
            {
                // The flag is read without the lock to skip clean blocks cheaply, then read again
                // under the lock because another thread may have written the block in between.
                if ((block.flags & RasterBlockFlags.IsUnsaved) != 0)
                {
                    lock (block.lockObject)
                    {
                        if ((block.flags & RasterBlockFlags.IsUnsaved) != 0)
                        {
                            this.RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                            // Only FlagsToKeepAfterWrite survive, which clears IsUnsaved so the
                            // block is not written twice.
                            block.flags &= RasterBlockFlags.FlagsToKeepAfterWrite;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unloads every loaded block and writes unsaved ones first; temporary rasters keep their
        /// blocks until they are disposed.
        /// </summary>
        public void ClearCache()
        {
            if (this.RasterReaderWriter.IsTempRaster)
            {
                // only clearing on dispose
                return;
            }
            unloadBlocks(false);
        }
        /// <summary>
        /// Visits blocks that hold data, and also unloaded blocks flagged exactly IsUnsaved unless
        /// changes are being discarded. Loaded blocks go through TryUnloadBlock; a block that is
        /// still in use has its data freed anyway and is marked unloaded.
        /// </summary>
        protected void unloadBlocks(bool discardUnsavedChanges)
        {
            foreach (var block in enumerateBlocks(forceAll: !discardUnsavedChanges && newBlockFlags == RasterBlockFlags.IsUnsaved))
            {
                if (block.pinnedData != null || (!discardUnsavedChanges && block.flags == RasterBlockFlags.IsUnsaved))
                {
                    lock (block.lockObject)
                    {
                        if (block.pinnedData != null)
                        {
                            // has data ...
                            if (discardUnsavedChanges)
                            {
                                // Clearing the flags before TryUnloadBlock keeps it from writing
                                // the discarded pixels.
                                block.flags = RasterBlockFlags.Nothing;
                            }
                            if (TryUnloadBlock(block))
                            {
                                //sucessful
                            }
                            else
                            {
                                GlobalLog.LogError($"Unloading Block failed because it is still in use (RefCount={block.refCount}).");
                                // Forced release: a block still held by another caller loses its
                                // data here, and refCount -1 makes the next prepareBlock read it
                                // again.
                                block.pinnedData.Dispose();
                                block.pinnedData = null;//we reset so we do not call Dispose in the finalizer
                                block.refCount = -1;
                            }
                        }
                        else
                        {
                            // data not loaded, but flags set...
                            Debug.Assert(!discardUnsavedChanges);
                            // then we need to write
                            if (!discardUnsavedChanges && block.flags == RasterBlockFlags.IsUnsaved)
                            {
                                // The block is written while no pixel data is loaded for it; a
                                // failure is logged and reported later by Dispose.
                                try
                                {
                                    this.RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                                }
                                catch (Exception ex)
                                {
                                    GlobalLog.LogError(ex);
                                    this.blockWriteFailed = true;
                                }
                                // Flags are reset even when the write failed, so each such block
                                // gets a single write attempt.
                                block.flags = RasterBlockFlags.Nothing;
                            }
                        }
                    }
                }
                else
                {
                    // A block with neither data nor exactly IsUnsaved flags is expected to be
                    // unloaded.
                    Debug.Assert(block.refCount == -1);
                }
            }
        }
        /// <summary>
        /// Clips the extent to the band and turns its inclusive pixel corners into block indices;
        /// with 256-pixel blocks, pixels 100..600 give blocks 0..2. An extent outside the band
        /// gives IndexExtent.Empty.
        /// </summary>
        public IndexExtent GetRelevantBlockIndexExtent(in IndexExtent indexExtent)
        {
            var fullIndexExtent = this.Raster.getFullIndexExtent();
            var isection = IndexExtent.Intersect(indexExtent, fullIndexExtent);
            if (isection.isEmpty)
            {
                return IndexExtent.Empty;
            }
            IndexExtent res = default;
            res.Start.X = isection.Start.X >> shiftX;
            res.Start.Y = isection.Start.Y >> shiftY;
            res.End.X = isection.End.X >> shiftX;
            res.End.Y = isection.End.Y >> shiftY;
            return res;
        }
        /// <summary>
        /// Clips the extent to the band first; only a non-empty intersection is split by block
        /// size.
        /// </summary>
        public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
        {
            var fullIndexExtent = this.Raster.getFullIndexExtent();
            var isection = IndexExtent.Intersect(indexExtent, fullIndexExtent);
            if (isection.isEmpty)
            {
                return new EmptyBlockIndexExtentParts();
            }

            return new ActualBlockIndexExtentParts(blockSize, isection);
        }
        public void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock)
        {
            cachedBlock = new CachedBlock<TPixelType>(dataBandIndex);
        }
        /// <summary>
        /// Returns stored statistics when they exist and include a histogram if one is asked for.
        /// Otherwise it loads the block only if it holds data, computes the missing statistics for
        /// every band index the block carries, and releases the block again. Returns null for
        /// blocks without data.
        /// </summary>
        BlockStats GetOrComputeBlockStats(Index2 bindex, bool withHist, int bandIndex)
        {
            //Do not block the StatsTable while we wait for the block
            var entry = Stats.GetBlockStatsEntry(bindex);
            var stats = entry[bandIndex];
            if (stats != null && (!withHist || stats.Histogram != null))
            {
                return stats;
            }

            // Acquires the block only when it has data; the finally below releases it even if the
            // computation throws.
            if (GetBlockIfHasData(bindex) is RasterBlock<TPixelType> block)
            {
                try
                {
                    var allStats = GetOrComputeBlockStats(block, withHist, entry);
                    return allStats[bandIndex];
                }
                finally
                {
                    ReleaseBlock(block, RasterBlockFlags.Nothing);
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Acquires a block for a caller. From -1 it reads the pixels, first freeing any leftover
        /// buffer, and sets the count to 1. From 0 it removes the block from the cache manager, so
        /// it cannot be evicted while in use.
        /// </summary>
        protected void prepareBlock(RasterBlock<TPixelType> block)
        {
            lock (block.lockObject)
            {
                if (block.refCount == -1)
                {
                    // need to read data...
                    if (block.pinnedData != null)
                    {
                        block.pinnedData.Dispose();
                        block.pinnedData = null;
                    }
                    this.RasterReaderWriter.ReadBlock(BlockSetup, BandIndex, block, this.Raster.NoDataInfo.NoDataValue);
                    block.refCount = 1;
                }
                else
                {
                    if (block.refCount == 0)
                        this.CacheManager.UnregisterBlock(block);
                    block.refCount++;
                }
            }
        }
        /// <summary>
        /// Merges the caller's flags and drops one reference. An edit invalidates the block's
        /// statistics. When the last reference goes, the block is written if write requests are
        /// honored and all ValidWriteRequest bits are set, then handed to the cache manager, which
        /// may unload it later.
        /// </summary>
        public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
        {
            lock (block.lockObject)
            {
                block.flags |= addFlags;
                if ((addFlags & RasterBlockFlags.WasEdited) != 0)
                {
                    SetEdited(block.BlockIndex.X, block.BlockIndex.Y);
                }
                block.refCount -= 1;
                if (block.refCount == 0)
                {
                    if (honorBlockWriteRequests && ((block.flags & RasterBlockFlags.ValidWriteRequest) == RasterBlockFlags.ValidWriteRequest))
                    {
                        try
                        {
                            this.RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex);
                            this.blockWriteFailed = true;
                        }
                        block.flags &= RasterBlockFlags.FlagsToKeepAfterWrite;
                    }
                    this.CacheManager.RegisterBlock(block);
                }
            }
        }
        /// <summary>
        /// Unloads an idle block without waiting: it returns false when another thread holds the
        /// lock or the block is in use. Otherwise it computes any missing statistics if enabled,
        /// writes unsaved pixels, frees the buffer and sets refCount to -1.
        /// </summary>
        public bool TryUnloadBlock(RasterBlock<TPixelType> block)
        {
            Debug.Assert(CacheManager is not null);
            if (Monitor.TryEnter(block.lockObject))
            {
                try
                {
                    if (block.refCount == 0)
                    {
                        CacheManager.UnregisterBlock(block);
                        if (ComputeBlockStatsWhenUnloadingBlock > 0)
                        {
                            var stats = Stats.GetBlockStatsEntry(block.BlockIndex);
                            bool missingStats = false;
                            foreach (var bidx in this.BandIndices)
                            {
                                // Statistics count as missing if any band index carried by the
                                // block lacks them.
                                missingStats |= stats[bidx.BandIndex] == null;
                            }
                            if (missingStats)
                            {
                                // Holding a temporary reference keeps the block loaded while the
                                // lock is released, so other threads are not blocked during the
                                // computation.
                                block.refCount++;
                                Monitor.Exit(block.lockObject);
                                try
                                {
                                    GetOrComputeBlockStats(block, withHist: ComputeBlockHistWhenUnloadingBlock > 0, stats);
                                }
                                finally
                                {
                                    Monitor.Enter(block.lockObject);
                                    block.refCount--;
                                }
                                // Another thread acquired the block while the lock was released,
                                // so it must stay loaded; the finally below releases the lock that
                                // was taken again.
                                if (block.refCount != 0)
                                {
                                    // the block has been acquired in the mean time.
                                    // bad luck. cannot unload it.
                                    return false;
                                }
                            }
                        }
                        // Unsaved pixels are written before their buffer is freed; after a failed
                        // write the block is still unloaded and the failure is reported by
                        // Dispose.
                        if ((block.flags & RasterBlockFlags.IsUnsaved) != 0)
                        {
                            try
                            {
                                this.RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                            }
                            catch (Exception ex)
                            {
                                GlobalLog.LogError(ex);
                                blockWriteFailed = true;
                            }
                            block.flags &= RasterBlockFlags.FlagsToKeepAfterWrite;
                        }

                        MiscHelpers.Dispose(ref block.pinnedData);//we reset so we do not call Dispose in the finalizer
                        // -1 marks the block as unloaded, so the next prepareBlock reads it again.
                        block.refCount = -1;

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                finally
                {
                    Monitor.Exit(block.lockObject);
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// For each band index carried by the block, it copies existing statistics, computes
        /// missing ones from that band's span, and stores them back into entry, which is the Stats
        /// table's own array. Indices the block does not carry stay null in the result.
        /// </summary>
        BlockStats?[] GetOrComputeBlockStats(RasterBlock<TPixelType> block, bool withHist, BlockStats?[] entry)
        {
            var result = new BlockStats?[entry.Length];
            foreach (var beb in BandIndices)
            {
                result[beb.BandIndex] = entry[beb.BandIndex];
                if (result[beb.BandIndex] == null ||
                    (withHist && (result[beb.BandIndex]!.Histogram == null))
                    )
                {
                    var bandSpan = block.GetBlockSpan(beb.DataIndex);
                    var fullExtent = bandSpan.GetFullIndexExtent();
                    if (result[beb.BandIndex] == null)
                    {
                        bandSpan.ComputeStats(fullExtent, this.Raster.NoDataInfo, out var stats);
                        result[beb.BandIndex] = new(stats);
                    }
                    // A histogram is computed only when asked for and when there is at least one
                    // valid pixel, since it needs the min/max range.
                    if (withHist && result[beb.BandIndex]!.Histogram == null && result[beb.BandIndex]!.Stats.Count > 0)
                    {
                        // No-data pixels are all pixels minus the valid ones, for example 65536 -
                        // 65000 = 536; the no-data info goes to the histogram only when that count
                        // is above zero.
                        var noDataCnt = fullExtent.TotalNumber - result[beb.BandIndex]!.Stats.Count;
                        result[beb.BandIndex]!.Histogram ??= NumericConverter<TPixelType>.StatsComputer.ComputeHistogram(bandSpan,
                            fullExtent, result[beb.BandIndex]!.Stats.MinMax, noDataInfo: noDataCnt > 0 ? this.Raster.NoDataInfo : null);
                    }
                    entry[beb.BandIndex] = result[beb.BandIndex];
                    Stats.ComputedNewBlockStats();
                }
            }
            return result;
        }
        /// <summary>
        /// Applies the flags gathered for up to three extra blocks held by the cached block,
        /// stopping at the first empty slot. Edits invalidate statistics. The blocks are not
        /// released here.
        /// </summary>
        public void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock)
        {
            ref CachedBlock<TPixelType>.AdditionalCachedBlocks additionalBlocks = ref cachedBlock.AdditionalBlocks;
            for (int i = 0; i < 3; ++i)
            {
                (var block, var flags) = additionalBlocks[i];
                if (block == null)
                    break;
                lock (block.lockObject)
                {
                    block.flags |= flags;
                    if ((flags & RasterBlockFlags.WasEdited) != 0)
                    {
                        SetEdited(block.BlockIndex.X, block.BlockIndex.Y);
                    }
                }
                var keep = flags & RasterBlockFlags.HasData; // even though we flush the block, we have to keep the data information.
                if (keep != flags)
                {
                    // Only HasData stays pending in the slot, so the other flags are not applied
                    // again on a later flush or release.
                    additionalBlocks[i] = (block, keep);
                }
            }
        }
        /// <summary>
        /// Statistics of the pixels in indexExtent, combined from the blocks it touches. With
        /// allowCachedStats, stored band and block statistics are used unless forceComputation asks
        /// for new ones; statistics of the whole band are recorded for the band.
        /// </summary>
        public QUARONEX.LibGo.Raster.BandStats ComputeStatistics(ProcessInfo processInfo, int bandIndex, int dataBandIndex, bool allowCachedStats,
            bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode)
        {
            // Band statistics are read from or written to the cache only when the extent covers
            // the whole band.
            bool wholeBand = indexExtent.Equals(Raster.getFullIndexExtent());
            if (wholeBand && allowCachedStats && !forceComputation && Stats.GetBandStats(bandIndex) is QUARONEX.LibGo.Raster.BandStats known && (!withHist || known.hist != null))
                return known;
            // The reader's own statistics of the whole band come first; a reader of remote data (web tiles) is asked
            // to compute them, as a scan of its full resolution would fetch every tile.
            if (wholeBand && allowCachedStats && Stats.TryGetReaderStats(processInfo, Raster.RasterReaderWriter, bandIndex,
                    forceComputation || !Raster.OnlyLocalData, withHist, statsMode) is QUARONEX.LibGo.Raster.BandStats fromReader && (!withHist || fromReader.hist != null))
                return fromReader;

            BandStatsCombiner<TPixelType> combiner = default;
            // Visits each block the inclusive extent touches; the loop bounds use the unclipped
            // extent.
            for (int by = indexExtent.Start.Y >> shiftY; by <= indexExtent.End.Y >> shiftY; by++)
            {
                for (int bx = indexExtent.Start.X >> shiftX; bx <= indexExtent.End.X >> shiftX; bx++)
                {
                    processInfo.ThrowIfCancellationRequested();
                    var bindex = new Index2(bx, by);
                    var blockExtent = GetIndexExtentOfBlock(bindex);
                    var part = IndexExtent.Intersect(blockExtent, indexExtent);
                    // Blocks lying fully inside the extent use the per-block statistics cache;
                    // partly covered blocks are computed directly and never cached.
                    if (part.Equals(blockExtent))
                    {
                        if (!allowCachedStats)
                            Stats.SetBlockStats(bindex, bandIndex, null);
                        // null when the block holds no data
                        var blockStats = GetOrComputeBlockStats(bindex, withHist, bandIndex);
                        // A block without data adds default statistics over its pixel count.
                        combiner.Add(blockStats?.Stats ?? default, part.TotalNumber, blockStats?.Histogram);
                    }
                    else if (GetBlockIfHasData(bindex) is RasterBlock<TPixelType> block)
                    {
                        try
                        {
                            var span = block.GetBlockSpan(dataBandIndex);
                            // The part is shifted to block-relative coordinates; for a block
                            // starting at 256, pixels 300..400 become 44..144.
                            var rel = new IndexExtent(part.Start.X - blockExtent.Start.X, part.Start.Y - blockExtent.Start.Y,
                                part.End.X - blockExtent.Start.X, part.End.Y - blockExtent.Start.Y);
                            span.ComputeStats(rel, this.Raster.NoDataInfo, out var partStats);
                            var hist = withHist && partStats.Count > 0
                                ? NumericConverter<TPixelType>.StatsComputer.ComputeHistogram(span, rel, partStats.MinMax, this.Raster.NoDataInfo)
                                : null;
                            combiner.Add(partStats, part.TotalNumber, hist);
                        }
                        finally
                        {
                            ReleaseBlock(block, RasterBlockFlags.Nothing);
                        }
                    }
                    else
                    {
                        // A partly covered block without data adds default statistics for the
                        // covered pixels.
                        combiner.Add(default, part.TotalNumber, null);
                    }
                }
            }

            // A whole-band result is stored, so a later call with cached statistics allowed can
            // return it directly.
            var res = combiner.GetBandStats(withHist);
            if (wholeBand)
                Stats.SetBandStats(res, bandIndex);
            return res;
        }

        /// <summary>
        /// Makes the block that holds pixel index the current block and turns index into its
        /// position inside that block.
        /// </summary>
        public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
        {
            // With 256-pixel blocks, pixel (700, 300) lies in block (2, 1) at offset (188, 44);
            // the block is switched only when it differs from the current one.
            var bindex = new Index2(index.X >> shiftX, index.Y >> shiftY);
            if (cachedBlock.currentBlock == null || !cachedBlock.currentBlockIndex.Equals(bindex))
            {
                setCurrentBlock(ref cachedBlock, bindex);
            }
            index = new Index2(index.X & maskX, index.Y & maskY);
        }

        /// <summary>
        /// Grows the extent outward to whole blocks, clipped to the band.
        /// </summary>
        public void SnapIndexExtentToBlocks(ref IndexExtent indexExtent)
        {
            // With 256-pixel blocks and a band 700 pixels wide, columns 100..600 grow to 0..699,
            // because the last block is clipped to the band.
            var first = GetIndexExtentOfBlock(new Index2(indexExtent.Start.X >> shiftX, indexExtent.Start.Y >> shiftY));
            var last = GetIndexExtentOfBlock(new Index2(indexExtent.End.X >> shiftX, indexExtent.End.Y >> shiftY));
            indexExtent = new IndexExtent(first.Start.X, first.Start.Y, last.End.X, last.End.Y);
        }

        /// <summary>
        /// A new, not yet loaded block; edge blocks hold only the band's remaining pixels.
        /// </summary>
        protected RasterBlock<TPixelType> createBlock(Index2 bindex)
        {
            // Edge blocks get only the band's remaining width and height; a refCount of -1 makes
            // the first prepareBlock read the pixels.
            var ie = GetIndexExtentOfBlock(bindex);
            return RasterBlock<TPixelType, TBandData>.Create(BandData, bindex, new Index2(ie.Width, ie.Height), BlockSetup, new(), newBlockFlags, -1);
        }

        void setCurrentBlock(ref CachedBlock<TPixelType> cachedBlock, Index2 bindex)
        {
            // Blocks the cached block already holds are reused; only other blocks are fetched
            // anew.
            if (!cachedBlock.TrySetCurrentBlockFromCache(bindex))
            {
                setNewCurrentBlock(ref cachedBlock, bindex);
            }
        }
        protected void testBlockIndex(Index2 index)
        {
            // The uint cast turns negative indices into large values, so one comparison covers
            // both bounds.
            if ((uint)index.X >= BlockCountX || (uint)index.Y >= BlockCountY)
            {
                ThrowHelper.ThrowIndexOutOfRangeException();
            }
        }
        /// <summary>
        /// Fetches the new current block, then releases the one it replaces, together with the
        /// flags gathered for it while it was current.
        /// </summary>
        void setNewCurrentBlock(ref CachedBlock<TPixelType> cachedBlock, Index2 bindex)
        {
            var block = GetBlock(bindex);
            cachedBlock.SetNewCurrentBlock(block, out var oldblock, out var oldFlags);
            if (oldblock != null)
            {
                ReleaseBlock(oldblock, oldFlags);
            }
        }
        public BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
        {
            var block = GetBlock(bindex);
            return getBlockPixels(block, dataBandIndex);
        }
        public BlockPixels<TPixelType>? GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex)
        {
            var block = GetBlockIfHasData(bindex);
            if (block == null)
                return null;
            return getBlockPixels(block, dataBandIndex);
        }
        public BlockPixels<TPixelType>? GetBlockPixelsIfCached(Index2 bindex, int dataBandIndex, out bool hasData)
        {
            var block = GetBlockIfCached(bindex, out hasData);
            if (block != null)
            {
                return getBlockPixels(block, dataBandIndex);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The pixel origin of the block is its index shifted by the block size.
        /// </summary>
        BlockPixels<TPixelType> getBlockPixels(RasterBlock<TPixelType> block, int dataBandIndex) =>
            new BlockPixels<TPixelType>(block, dataBandIndex, new Index2(block.BlockIndex.X << shiftX, block.BlockIndex.Y << shiftY), Raster, Raster.NoDataInfo);

        /// <summary>
        /// The band pixels of block bindex; edge blocks end at the band's last pixel.
        /// </summary>
        public IndexExtent GetIndexExtentOfBlock(Index2 bindex)
        {
            // Block (2, 0) with 256-pixel blocks in a band 700 wide covers columns 512..699; ends
            // are inclusive.
            int startX = bindex.X << shiftX;
            int startY = bindex.Y << shiftY;
            return new IndexExtent(startX, startY, Math.Min(startX + blockSize.X, Raster.Width) - 1, Math.Min(startY + blockSize.Y, Raster.Height) - 1);
        }

        /// <summary>
        /// The helper is returned to the caller, who owns it and must dispose it; it is disposed
        /// here only if the tile check throws.
        /// </summary>
        public IAdviseReadHelper AdviseRead(List<IndexExtent> indexExtents)
        {
            var helper = new AdviseReadHelper<TPixelType, TBandData>(this);
            try
            {
                helper.CheckForMissingTiles(indexExtents);
                return helper;
            }
            catch
            {
                helper.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Optionally recomputes full statistics for every band of the raster, which fills the
        /// block table. It then copies the stored block statistics into a grid per band; blocks
        /// without an entry stay empty. The no-data count is the block's pixel count minus its
        /// valid count.
        /// </summary>
        public RasterBlockStats GetBlockStats(ProcessInfo processInfo, bool forceStatsComputation, bool withHist)
        {
            if (forceStatsComputation)
            {
                var fullIndexExtent = this.Raster.getFullIndexExtent();
                for (int i = 0; i < this.Raster.BandCount; ++i)
                {
                    var band = this.Raster[i];
                    band.DataClass.ComputeStatistics(processInfo, band.BandIndex, band.DataBandIndex, allowCachedStats: false,
                        forceComputation: true, in fullIndexExtent, withHist: withHist, GetStatsMode.Full);
                }
            }
            var res = new BandBlockStats[this.Raster.BandCount];
            for (int i = 0; i < this.Raster.BandCount; ++i)
            {
                res[i] = new BandBlockStats(BlockCountX, BlockCountY);
            }
            for (int y = 0; y < BlockCountY; y++)
            {
                for (int x = 0; x < BlockCountX; x++)
                {
                    var stats = this.Stats.GetBlockStatsEntryIfExists(new Index2(x, y));
                    if (stats != null)
                    {
                        var ie = GetIndexExtentOfBlock(new Index2(x, y));
                        long total = ie.TotalNumber;
                        for (int i = 0; i < this.Raster.BandCount; ++i)
                        {
                            var stat = stats[i];
                            if (stat != null)
                            {
                                var bs = new QUARONEX.LibGo.Raster.BandStats(true, total - stat.Stats.Count, stat.Stats.Min, stat.Stats.Max, stat.Stats.Mean, stat.Stats.StdDev, false);
                                bs.hist = stat.Histogram;
                                res[i][x, y] = bs;
                            }
                        }
                    }
                }
            }
            return new RasterBlockStats(this.Raster, blockSize.X, blockSize.Y, res);
        }
        public void LoadBlockStatsFromReader()
        {
            // Asks the reader for per-block statistics at this block size; a null result leaves
            // the table unchanged.
            var blockstats = this.RasterReaderWriter.GetRasterBlockStats(blockSize.X, blockSize.Y);
            if (blockstats != null)
            {
                for (int b = 0; b < this.Raster.BandCount; b++)
                {
                    var bs = blockstats[b];
                    if (bs != null)
                    {
                        for (int y = 0; y < BlockCountY; y++)
                        {
                            for (int x = 0; x < BlockCountX; x++)
                            {
                                var stats = bs[x, y];
                                if (stats != null)
                                {
                                    var ie = GetIndexExtentOfBlock(new Index2(x, y));
                                    // The valid count is rebuilt from the block's actual pixel
                                    // count, so edge blocks get the right number.
                                    SimpleStats entry = new SimpleStats
                                    {
                                        Min = stats.min,
                                        Max = stats.max,
                                        Mean = stats.mean,
                                        StdDev = stats.stdDev,
                                        Count = ie.TotalNumber - stats.noDataValCnt
                                    };
                                    var be = new BlockStats(entry);
                                    be.Histogram = stats.hist as CombinableHistogram;//Will return null if it is not one or is null
                                    this.Stats.SetBlockStats(new Index2(x, y), b, be);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stays enabled until every Enable call has been matched by a Disable call.
        /// </summary>
        public void EnableComputeBlockStatsWhenUnloadingBlock()
        {
            Interlocked.Increment(ref ComputeBlockStatsWhenUnloadingBlock);
        }
        public void EnableComputeBlockHistWhenUnloadingBlock()
        {
            Interlocked.Increment(ref ComputeBlockHistWhenUnloadingBlock);
        }
        public void DisableComputeBlockStatsWhenUnloadingBlock()
        {
            Interlocked.Decrement(ref ComputeBlockStatsWhenUnloadingBlock);
        }
        public void DisableComputeBlockHistWhenUnloadingBlock()
        {
            Interlocked.Decrement(ref ComputeBlockHistWhenUnloadingBlock);
        }
        /// <summary>
        /// Temporary rasters discard unsaved blocks; others write them while unloading. Because
        /// isDisposed is set first, a second call returns quietly, even after this one has thrown
        /// for failed writes.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;

            unloadBlocks(discardUnsavedChanges: this.RasterReaderWriter.IsTempRaster);

            if (blockWriteFailed)
            {
                throw new Exception($"Not all blocks of Raster '{this.RasterReaderWriter.Name}' were successfully written.");
            }
        }
        /// <summary>
        /// Drops all blocks without writing them and, unlike Dispose, never throws for earlier
        /// write failures.
        /// </summary>
        public void Discard()
        {
            if (isDisposed)
                return;
            isDisposed = true;

            unloadBlocks(discardUnsavedChanges: true);
        }
    }
}
