/*
 * Holds per-band statistics for a raster, both for whole bands and per block keyed by block index.
 * Each block entry is an array of BandCount slots created on demand in a ConcurrentDictionary, so
 * callers asking for the same block get the same stored array. Removal sets slots to null instead
 * of deleting entries.
 */
using System.Collections.Concurrent;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class RasterDataStats
    {
        private readonly int BandCount;
        /// <summary>
        /// One whole-band statistics slot per band index.
        /// </summary>
        private readonly BandStats[] bandStats;

        private readonly ConcurrentDictionary<Index2, BandStats[]> blockStats = new ConcurrentDictionary<Index2, BandStats[]>();

        public RasterDataStats(int bandCount)
        {
            BandCount = bandCount;
            bandStats = new BandStats[BandCount];
        }

        public void RemoveStats(RoArray<BandIndexPair> bandIndices)
        {
            foreach (var pair in bandIndices)
                bandStats[pair.BandIndex] = null;
        }

        /// <summary>
        /// GetOrAdd returns the stored array even when two threads race to create it, so writes
        /// through the result land in the shared entry.
        /// </summary>
        public BandStats[] GetBlockStatsEntry(Index2 blockIndex)
        {
            return blockStats.GetOrAdd(blockIndex, b => new BandStats[BandCount]);
        }

        /// <summary>
        /// Returns null both when the block has no entry and when the band's slot is empty; unlike
        /// GetBlockStatsEntry it creates no entry.
        /// </summary>
        public BandStats GetBlockStats(Index2 blockIndex, int bandIndex)
        {
            if (blockStats.TryGetValue(blockIndex, out var r))
                return r[bandIndex];
            return null;
        }

        /// <summary>
        /// A block with no entry is left alone; otherwise only the listed bands' slots are cleared
        /// and the entry stays.
        /// </summary>
        public void RemoveBlockStats(Index2 blockIndex, RoArray<BandIndexPair> bandIndices)
        {
            if (blockStats.TryGetValue(blockIndex, out var r))
            {
                foreach (var pair in bandIndices)
                    r[pair.BandIndex] = null;
            }
        }

        /// <summary>
        /// Creates the block's entry if needed before storing the band's statistics.
        /// </summary>
        public void SetBlockStats(Index2 blockIndex, int bandIndex, BandStats newStats)
        {
            var arr = GetBlockStatsEntry(blockIndex);
            arr[bandIndex] = newStats;
        }
    }

}
