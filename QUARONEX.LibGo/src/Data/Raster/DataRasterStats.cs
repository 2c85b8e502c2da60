/*
 * Keeps per-band whole-raster stats and per-block, per-band stats for one raster, with flags that
 * record whether each kind must be saved, removed or left alone. Band stats come from callers or
 * from the raster reader through TryGetReaderStats. That method records, per band, which reader
 * lookups have already been tried so they are not repeated. Block stats live in a concurrent map
 * keyed by block index, with one array slot per band. Removing any block stats also removes the
 * band stats and marks block stats for removal. ClearCachedStats resets all of this and the
 * reader's own cache.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Data.Raster;
public sealed class DataRasterStats
{
    private readonly int BandCount;
    /// <summary>
    /// One entry per band, null until stats are set or read; every per-band array has BandCount
    /// entries, so a band index outside 0 to BandCount - 1 throws.
    /// </summary>
    private readonly BandStats[] bandStats;
    private readonly SaveStatsMode[] saveBandStatsModes;
    /// <summary>
    /// Flag sets of reader lookups already attempted per band; this array also serves as the lock
    /// object in TryGetReaderStats.
    /// </summary>
    private readonly ReaderStatsMode[] readerStatsModes;
    private SaveStatsMode saveBlockStatsMode = SaveStatsMode.DoNothing;

    public SaveStatsMode GetSaveBandStatsMode(int bandIndex) => saveBandStatsModes[bandIndex];
    public SaveStatsMode SaveBlockStatsMode => saveBlockStatsMode;

    /// <summary>
    /// Each value holds BandCount slots, and a slot stays null until that band's stats for the
    /// block are set.
    /// </summary>
    private readonly ConcurrentDictionary<Index2, BlockStats[]> blockStats = [];

    public DataRasterStats(int bandCount)
    {
        BandCount = bandCount;
        bandStats = new BandStats[BandCount];
        readerStatsModes = new ReaderStatsMode[BandCount];
        saveBandStatsModes = new SaveStatsMode[BandCount];
    }

    public BandStats? GetBandStats(int bandIndex) => bandStats[bandIndex];

    public void SetBandStats(BandStats bandStats, int bandIndex)
    {
        this.bandStats[bandIndex] = bandStats;
    }

    /// <summary>
    /// Unlike the overload above, this one also marks the band for saving and hands the stats to
    /// the reader.
    /// </summary>
    public void SetBandStats(BandStats? bandStats, IRasterReaderWriter rasterReader, int bandIndex)
    {
        this.bandStats[bandIndex] = bandStats;
        saveBandStatsModes[bandIndex] = SaveStatsMode.SaveStats;

        // this will mark stats as dirty and will trigger new computation and saving
        rasterReader.SetCachedStats(bandIndex, bandStats);
    }

    /// <summary>
    /// Even when only some bands are listed, block stats as a whole are marked for removal.
    /// </summary>
    public void RemoveStats(ImmutableArray<BandIndexPair> bandIndices)
    {
        foreach (var pair in bandIndices)
        {
            bandStats[pair.BandIndex] = null;
            saveBandStatsModes[pair.BandIndex] = SaveStatsMode.RemoveStats;
        }
        saveBlockStatsMode = SaveStatsMode.RemoveStats;
    }

    public BlockStats[]? GetBlockStatsEntryIfExists(Index2 blockIndex)
    {
        if (blockStats.TryGetValue(blockIndex, out var retValue))
            return retValue;
        return null;
    }

    /// <summary>
    /// Creates the empty per-band array on first request, so the result is never null; the static
    /// lambda takes BandCount as state to avoid a closure.
    /// </summary>
    public BlockStats[] GetBlockStatsEntry(Index2 blockIndex) => blockStats.GetOrAdd(blockIndex, static (_, bandCount) => new BlockStats[bandCount], BandCount);

    public BlockStats? GetBlockStats(Index2 blockIndex, int bandIndex)
    {
        if (blockStats.TryGetValue(blockIndex, out var retValue))
            return retValue[bandIndex];
        return null;
    }

    /// <summary>
    /// Clears the listed bands' slots only if the block has an entry, then always drops the
    /// matching band stats through RemoveStats.
    /// </summary>
    public void RemoveBlockStats(Index2 blockIndex, ImmutableArray<BandIndexPair> bandIndices)
    {
        if (blockStats.TryGetValue(blockIndex, out var retValue))
        {
            foreach (var pair in bandIndices)
            {
                retValue[pair.BandIndex] = null!;
            }
        }
        RemoveStats(bandIndices);
    }

    public void SetBlockStats(Index2 blockIndex, int bandIndex, BlockStats? newStats)
    {
        GetBlockStatsEntry(blockIndex)[bandIndex] = newStats!;
    }

    public void ComputedNewBlockStats() => saveBlockStatsMode = SaveStatsMode.SaveStats;

    /// <summary>
    /// Asks the reader at most once per band for each mode and force-flag combination. For example,
    /// a first Approx call without forcing sets TriedGettingApprox and asks the reader. A second
    /// such call returns null without asking. An Approx call with forceStatsComputation still asks,
    /// because ForcedStatsApprox is not yet set.
    /// </summary>
    public BandStats? TryGetReaderStats(ProcessInfo processInfo, IRasterReaderWriter rasterReader, int bandIndex, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        // We avoid double loading of stats in multithreaded environment
        lock (readerStatsModes)
        {
            ref var readerMode = ref readerStatsModes[bandIndex];

            // if it has been tried and forced computations before - skip
            if (statsMode == GetStatsMode.Approx && ((readerMode & ReaderStatsMode.TriedGettingApprox) == 0 || (forceStatsComputation && (readerMode & ReaderStatsMode.ForcedStatsApprox) == 0) || (forceHistComputation && (readerMode & ReaderStatsMode.ForcedStatsAndHistApprox) == 0))
             || statsMode == GetStatsMode.Full && ((readerMode & ReaderStatsMode.TriedGettingFull) == 0 || (forceStatsComputation && (readerMode & ReaderStatsMode.ForcedStatsFull) == 0) || (forceHistComputation && (readerMode & ReaderStatsMode.ForcedStatsAndHistFull) == 0)))
            {
                // Collects the flags for this attempt; they are merged only once the reader has
                // returned or failed.
                ReaderStatsMode toSet = default;
                if (statsMode == GetStatsMode.Approx)
                {
                    toSet |= ReaderStatsMode.TriedGettingApprox;
                    if (forceStatsComputation) toSet |= ReaderStatsMode.ForcedStatsApprox;
                    if (forceHistComputation) toSet |= ReaderStatsMode.ForcedStatsAndHistApprox;
                }
                else if (statsMode == GetStatsMode.Full) {
                    toSet |= ReaderStatsMode.TriedGettingFull;
                    if (forceStatsComputation) toSet |= ReaderStatsMode.ForcedStatsFull;
                    if (forceHistComputation) toSet |= ReaderStatsMode.ForcedStatsAndHistFull;
                }
                try
                {
                    // Note that sometimes asking reader is possible while readerStats are still being computed or forceStatsComputation gets executed.
                    // When we're computing stats with ProcessInfo = NoFeedback, then necessarily forceStatsComputation is false and ReaderStatsMode is marked as "wasTried" because Cancel may have happened.
                    // Then when the new ProcessInfo is provided and when forceStats/HistComputation is true, the second check compiles to true and in order to not return possibly invalid result, we target-return null.
                    var statsTemp = rasterReader.TryGetBandStats(processInfo, bandIndex, forceStatsComputation, forceHistComputation, statsMode);
                    // Set only after a normal return, so the attempt counts as made even when the
                    // reader gives null.
                    readerMode |= toSet;
                    if (statsTemp != null)
                    {
                        bandStats[bandIndex] = statsTemp;
                        saveBandStatsModes[bandIndex] = SaveStatsMode.ReaderStats; // this is here either to set SaveStatsMode or  or to keep it as is
                    }
                    return statsTemp;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation leaves the flags unset, so a later call can try the same lookup
                    // again.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and counts as a completed attempt, so the
                    // failing lookup is not retried until ClearCachedStats.
                    readerMode |= toSet;
                    GlobalLog.LogWarning(ex);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Resets every band, including the tried-lookup flags so the reader is asked again, and drops
    /// all block entries.
    /// </summary>
    public void ClearCachedStats(IRasterReaderWriter rasterReaderWriter)
    {
        for (var i = 0; i < bandStats.Length; i++)
        {
            bandStats[i] = null!;
            saveBandStatsModes[i] = SaveStatsMode.RemoveStats;
            readerStatsModes[i] = ReaderStatsMode.Nothing;
        }
        saveBlockStatsMode = SaveStatsMode.RemoveStats;
        blockStats.Clear();
        rasterReaderWriter.ClearCachedStats();
    }
}
