/*
 * Keeps one simple-mode raster band in memory as a single block covering the whole raster; the
 * raster's reader-writer fills it during construction and writes it back on FlushCache or Dispose
 * when it is marked unsaved, unless the raster is temporary. Block accessors accept only block
 * index (0,0) and count references on the shared block under its lock. ReleaseBlock and
 * FlushCachedBlock merge flags into the block and drop the band's stored statistics when an edit
 * is reported. GetRelevantBlocks turns a pixel extent into work parts inside that block, and
 * ComputeStatistics scans the block's span and records the result when the whole band was asked
 * for.
 */
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.CompilerServices;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class SimpleBandDataClass<TPixelType> : IBandDataClass<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    public RasterBlockSetup BlockSetup { get; }
    public int BandIndex { get; }
    public ImmutableArray<BandIndexPair> BandIndices { get; }

    /// <summary>
    /// The whole block stays loaded for the object's lifetime, so its full size is reported as
    /// cached.
    /// </summary>
    public long GetCachedBytes() => block.SizeInBytes;

    public void FlushCache()
    {
        // Temporary rasters are never written back; their block only lives in memory.
        if (!isTempRaster)
        {
            lock (block.lockObject)
            {
                if ((block.flags & RasterBlockFlags.IsUnsaved) != 0)
                {
                    rasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                    // Masking with FlagsToKeepAfterWrite clears IsUnsaved, so a second flush with
                    // no new edits writes nothing.
                    block.flags &= RasterBlockFlags.FlagsToKeepAfterWrite;
                }
            }
        }
    }

    public void ClearCache()
    {
        // The single block cannot be dropped and reloaded, so clearing the cache is refused.
        throw new NotSupportedException(
            $"ClearCache is not supported for {BandDataMode} BandDataMode");
    }

    public BandDataMode BandDataMode => BandDataMode.Simple;
    IBandDataClass<TPixelType> IBandData<TPixelType>.DataClass => this;
    public bool WasEdited => (block.flags & RasterBlockFlags.WasEdited) != 0;
}

public sealed partial class SimpleBandDataClass<TPixelType>
    : IBandDataClass<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// rasterReaderWriter and isTempRaster are read once from the raster, and FlushCache and
    /// Dispose rely on them to decide whether to write.
    /// </summary>
    readonly IRasterReaderWriter<TPixelType> rasterReaderWriter;
    readonly bool isTempRaster;

    readonly DataRaster<TPixelType, SimpleBandData<TPixelType>> raster;
    readonly RasterBlock<TPixelType> block;
    readonly DataRasterStats Stats;

    /// <summary>
    /// Serialises ComputeStatistics so that concurrent callers do not compute the same stats twice
    /// or interleave the cache check with the store.
    /// </summary>
    readonly object fullStatsLockObject = new();

    public SimpleBandDataClass(
        DataRaster<TPixelType, SimpleBandData<TPixelType>> raster,
        bool hasData,
        int bandIndex
        )
    {
        this.raster = raster;
        rasterReaderWriter = this.raster.RasterReaderWriter;
        isTempRaster = rasterReaderWriter.IsTempRaster;

        this.Stats = this.raster.Stats;

        // A native block layout supplies its channel grouping, but the block size is always the
        // full raster size.
        if (rasterReaderWriter.NativeBlockSetup is { } blockSetup)
        {
            BlockSetup = new RasterBlockSetup(
                raster.Size,
                true,
                false,
                blockSetup.DataChannelsPerBlock,
                blockSetup.CombinedChannelIndices
                );
        }
        else
        {
            BlockSetup = new RasterBlockSetup(raster.Size, true);
        }

        BandIndex = bandIndex;

        // Without combined channels, BandIndices holds just (BandIndex, 0), so edits clear
        // statistics only for this band.
        if (BlockSetup.CombinedChannelIndices.IsDefault)
        {
            BandIndices = [new(BandIndex, 0)];
        }
        else
        {
            BandIndices = BlockSetup.CombinedChannelIndices;
        }

        // The initial flags: HasData if the caller says data exists, otherwise Nothing when the
        // reader-writer initialises blocks itself, otherwise IsUnsaved, so that the first flush or
        // dispose writes the block out.
        block = RasterBlock<TPixelType, SimpleBandData<TPixelType>>.Create(
            new SimpleBandData<TPixelType>(this),
            Index2.Zero,
            raster.Size,
            BlockSetup,
            new(),
            hasData ? RasterBlockFlags.HasData :
                (rasterReaderWriter.BlocksAreInitialized ? RasterBlockFlags.Nothing :
                    RasterBlockFlags.IsUnsaved),
            0);

        // The block is filled right away, using the raster's no-data value where the reader needs
        // one.
        rasterReaderWriter.ReadBlock(BlockSetup, BandIndex, block, this.raster.NoDataInfo.NoDataValue);
    }

    /// <summary>
    /// There is only one block, so this always returns the pixels of block (0,0).
    /// </summary>
    public BlockPixels<TPixelType> TryGetSingleBlockPixels(int dataBandIndex) =>
        GetBlockPixels(new Index2(0, 0), dataBandIndex);

    public void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock)
    {
        cachedBlock = new CachedBlock<TPixelType>(dataBandIndex);
        // GetBlock increments refCount, so this cached block counts as one holder of the shared
        // block.
        cachedBlock.setCurrentBlock(GetBlock(default), RasterBlockFlags.Nothing);
    }

    /// <summary>
    /// Pushes the flags gathered in the cached block into the real blocks without releasing them,
    /// so the reference counts do not change.
    /// </summary>
    public void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock)
    {
        ref var additionalRef = ref cachedBlock.AdditionalBlocks;
        // At most three additional entries are checked; the first null entry ends the scan.
        for (int i = 0; i < 3; i++)
        {
            (RasterBlock<TPixelType> block, RasterBlockFlags flags) = additionalRef[i];
            if (block == null)
            {
                break;
            }
            lock (block.lockObject)
            {
                block.flags |= flags;
                if ((flags & RasterBlockFlags.WasEdited) != 0)
                {
                    // An edit makes the stored statistics stale, so they are removed for every
                    // index in BandIndices.
                    Stats.RemoveStats(BandIndices);
                }
            }
            // Only HasData is kept in the entry afterwards, so a later flush does not apply
            // WasEdited again or remove the statistics a second time.
            var flagsToKeep = flags & RasterBlockFlags.HasData;
            if (flagsToKeep != flags)
            {
                additionalRef[i] = (block, flagsToKeep);
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index) { }

    public BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
        => getBlockPixels(GetBlock(bindex), dataBandIndex);

    public BlockPixels<TPixelType>? GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex)
    {
        // The whole-raster block's HasData flag decides this for any index; a non-zero index still
        // throws in GetBlock if data exists.
        if ((block.flags & RasterBlockFlags.HasData) == 0)
        {
            return null;
        }
        return getBlockPixels(GetBlock(bindex), dataBandIndex);
    }

    /// <summary>
    /// The BlockPixels is built with a default block offset, since the single block starts at the
    /// raster origin.
    /// </summary>
    BlockPixels<TPixelType> getBlockPixels(RasterBlock<TPixelType> block, int dataBandIndex) =>
        new BlockPixels<TPixelType>(block, dataBandIndex, default, raster, raster.NoDataInfo);

    public RasterBlock<TPixelType> GetBlock(Index2 bindex)
    {
        // Only (0,0) is valid; any other block index throws ArgumentOutOfRangeException.
        if (bindex.X != 0 || bindex.Y != 0)
        {
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(bindex));
        }
        lock (block.lockObject)
        {
            // Each call adds a reference, which callers must pair with ReleaseBlock.
            block.refCount++;
            return block;
        }
    }

    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
    {
        lock (block.lockObject)
        {
            // Flags are OR-ed in, so an edit reported by any holder stays set until a write clears
            // it.
            block.flags |= addFlags;
            if ((addFlags & RasterBlockFlags.WasEdited) != 0)
            {
                Stats.RemoveStats(BandIndices);
            }
            block.refCount--;
        }
    }

    /// <summary>
    /// The single block can never be unloaded, so this always refuses.
    /// </summary>
    public bool TryUnloadBlock(RasterBlock<TPixelType> block) => false;

    public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
    {
        var size = block.ValidSize;

        // The extent is inclusive: a 512 by 256 block gives (0, 0, 511, 255), and the requested
        // extent is clipped to it.
        var blockIndexExtent = new IndexExtent(0, 0, size.X - 1, size.Y - 1);
        var restrictedIndexExtent = IndexExtent.Intersect(in indexExtent, in blockIndexExtent);

        if (restrictedIndexExtent.isEmpty)
        {
            return new EmptyBlockIndexExtentParts();
        }

        if (splitMode == SplitBlockMode.SplitSimple)
        {
            // we split these bands simple. This is not always the fastest, because 
            // it is not optimal for the cache line. But for simple work, like unloading 
            // blocks or downsampling it is simple, needs no allocation, is deterministic, 
            // and results in many but minimal sized work items
            var splitBlockHeight = size.Y / ApplicationInfo.WorkerThreadCount + 1;
            // With 1000 rows and 8 worker threads the parts are full-width strips 1000 / 8 + 1 =
            // 126 rows tall; the +1 keeps the height at least one row when there are fewer rows
            // than threads.
            var startBlock = Index2.Zero;
            var blockSize = new Index2(size.X, splitBlockHeight);
            return new SplittedBlockIndexExtentParts(
                startBlock,
                new SplittedIndexExtentParts(
                    in restrictedIndexExtent,
                    in blockSize
                    )
                );
        }

        // In any other split mode the clipped extent becomes one work part in block (0,0).
        return new SingleBlockIndexExtentParts(
            Index2.Zero,
            restrictedIndexExtent
            );
    }

    /// <summary>
    /// Statistics of the pixels in indexExtent of the one block. With allowCachedStats, stored
    /// statistics are used unless forceComputation asks for new ones; statistics of the whole band
    /// are recorded for the band.
    /// </summary>
    public BandStats ComputeStatistics(ProcessInfo processInfo, int bandIndex, int dataBandIndex, bool allowCachedStats,
        bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode)
    {
        // Only a request for exactly the full raster extent may use or update the band's stored
        // statistics.
        bool wholeBand = indexExtent.Equals(raster.getFullIndexExtent());
        lock (fullStatsLockObject)
        {
            // A stored result is returned only when caching is allowed, no recomputation is
            // forced, and a histogram, if needed, is present.
            if (wholeBand && allowCachedStats && !forceComputation && Stats.GetBandStats(bandIndex) is BandStats known && (!withHist || known.hist != null))
                return known;

            var span = block.GetBlockSpan(dataBandIndex);
            span.ComputeStats(indexExtent, raster.NoDataInfo, out var stats);
            // The histogram uses the min and max just computed and is skipped when no valid pixels
            // were counted.
            var hist = withHist && stats.Count > 0
                ? NumericConverter<TPixelType>.StatsComputer.ComputeHistogram(span, indexExtent, stats.MinMax, raster.NoDataInfo)
                : null;
            // The combiner merges the counts with the extent's total pixel number to form the
            // BandStats.
            BandStatsCombiner<TPixelType> combiner = default;
            combiner.Add(stats, indexExtent.TotalNumber, hist);
            var res = combiner.GetBandStats(withHist);
            // Partial-extent results are returned but not stored.
            if (wholeBand)
                Stats.SetBandStats(res, bandIndex);
            return res;
        }
    }

    /// <summary>
    /// Any extent widens to the full raster, because the single block is the smallest unit.
    /// </summary>
    public void SnapIndexExtentToBlocks(ref IndexExtent indexExtent) => indexExtent = raster.getFullIndexExtent();

    /// <summary>
    /// Writes the block back if it is unsaved and the raster is not temporary, then frees the pixel
    /// memory.
    /// </summary>
    public void Dispose()
    {
        if (block.pinnedData != null)
        {
            lock (block.lockObject)
            {
                try
                {
                    if (!isTempRaster && (block.flags & RasterBlockFlags.IsUnsaved) != 0)
                    {
                        rasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                        block.flags &= RasterBlockFlags.FlagsToKeepAfterWrite;
                    }
                }
                finally
                {
                    // Runs in finally, so the pinned memory is freed even if the write throws.
                    MiscHelpers.Dispose(ref block.pinnedData);
                }
            }
        }
    }

    /// <summary>
    /// Frees the pixel memory without writing, so unsaved edits are lost.
    /// </summary>
    public void Discard()
    {
        if (block.pinnedData != null)
        {
            lock (block.lockObject)
            {
                MiscHelpers.Dispose(ref block.pinnedData);
            }
        }
    }

    /// <summary>
    /// No read-ahead helper is returned, since all data was read in the constructor.
    /// </summary>
    public IAdviseReadHelper? AdviseRead(List<IndexExtent> indexExtents) => null;

    /// <summary>
    /// No per-block statistics exist in this mode, so this returns null and the enable, disable and
    /// load members do nothing.
    /// </summary>
    public RasterBlockStats GetBlockStats(ProcessInfo processInfo, bool forceStatsComputation, bool withHist) => null;
    public void LoadBlockStatsFromReader() { }
    public void EnableComputeBlockStatsWhenUnloadingBlock() { }
    public void EnableComputeBlockHistWhenUnloadingBlock() { }
    public void DisableComputeBlockStatsWhenUnloadingBlock() { }
    public void DisableComputeBlockHistWhenUnloadingBlock() { }

    /// <summary>
    /// The interface member forwards to the public ComputeStatistics, which never returns null.
    /// </summary>
    BandStats? IBandDataClass<TPixelType>.ComputeStatistics(ProcessInfo processInfo, int bandIndex, int dataBandIndex, bool allowCachedStats, bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode) => ComputeStatistics(processInfo, bandIndex, dataBandIndex, allowCachedStats, forceComputation, in indexExtent, withHist, statsMode);

    BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
        => GetRelevantBlocks(in indexExtent, splitMode);
}
