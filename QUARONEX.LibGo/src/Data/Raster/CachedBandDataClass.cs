/*
 * Serves pixel reads and writes for one raster band through a grid of fixed-size blocks that are
 * loaded on demand from an IBandReaderWriter and kept under a shared CacheManager. Every access
 * maps a pixel to its block with shifts and masks. It loads the block through the manager when its
 * array is absent, and otherwise moves it in front of the manager's end sentinel. Edits mark both
 * the block and the band as changed and drop their statistics. Band statistics come from the
 * reader or are combined from per-block statistics, and ClearCache, Dispose or Discard decide
 * whether edits are saved.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Holds the per-band state that the block provider works with: the block grid size, the
    /// band-wide statistics, and the flags that tell callers whether band and block statistics
    /// should be saved or removed. The provider is created last in the constructor and is handed
    /// this instance along with the grid size.
    /// </summary>
    public sealed class CachedBandDataClass<TPixelType, TBandData, TBlockProvider> : IBandDataClass<TPixelType>, IDisposable
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
        where TBlockProvider : struct, IBlockProvider<TPixelType,TBandData,TBlockProvider>
    {
        public readonly DataRasterInfo<TPixelType> RasterInfo;
        /// <summary>
        /// Kept non-readonly: since TBlockProvider is a struct, calls on a readonly field would run
        /// on a defensive copy and lose any state they change.
        /// </summary>
        internal TBlockProvider blocks;
        private bool isDisposed;
        /// <summary>
        /// Sentinel taken from the manager; the access paths compare end.prev with a block to skip
        /// the access call when the block already sits directly before it.
        /// </summary>
        public readonly CacheBlockSentinelEnd end;
        public readonly CacheManager manager;
        public readonly IBandReaderWriter<TPixelType> bandReader;
        public readonly int Width;
        public readonly int Height;
        public readonly int BlockCountX;
        public readonly int BlockCountY;

        /// <summary>
        /// Band-wide statistics, null when unknown; seeded from BandInfo, replaced by reader or
        /// full-raster results, and reset by every edit.
        /// </summary>
        private BandStats? stats;
        /// <summary>
        /// Bit flags recording which reader statistics requests (approx or full, forced stats,
        /// forced stats with histogram) were already made, so tryGetReaderStats asks the reader
        /// once per combination until ClearCachedStats or ClearCache(false) resets them.
        /// </summary>
        private ReaderStatsMode readerStatsMode;
        /// <summary>
        /// Exposed through SaveBandStatsMode and SaveBlockStatsMode to say whether stats came from
        /// the reader, were computed here and should be saved, or should be removed.
        /// </summary>
        private SaveStatsMode saveBandStatsMode;
        private SaveStatsMode saveBlockStatsMode;
        /// <summary>
        /// Band-level edit flag; once set, TryGetStats without forcing no longer tries to build
        /// statistics from block stats.
        /// </summary>
        private bool wasEdited = false;

        public int BlockSizeX => Blocks<TPixelType>.XSIZE;
        public int BlockSizeY => Blocks<TPixelType>.YSIZE;

        /// <summary>
        /// When true, handleEnumeratedBlock writes an edited block through saveBlock at once and
        /// clears its edit flag.
        /// </summary>
        public bool SaveEditedBlockImmediately { get; set; }
        public CachedBandDataClass(DataRasterInfo<TPixelType> rasterInfo, IBandReaderWriter<TPixelType> blockReader, BandInfo bandInfo, CacheManager cacheManager)
        {
            RasterInfo = rasterInfo;
            bandReader = blockReader;
            manager = cacheManager;
            end = manager.End;
            Width = RasterInfo.Width;
            Height = RasterInfo.Height;

            // Block counts round up so a partial block covers the right and bottom edges; for
            // example, if XSIZE were 256, a width of 1000 gives 3 full blocks with a remainder of
            // 232, so BlockCountX becomes 4.
            BlockCountX = (Width / Blocks<TPixelType>.XSIZE);
            BlockCountY = (Height / Blocks<TPixelType>.YSIZE);

            Int32 remainderX = Width - BlockCountX * Blocks<TPixelType>.XSIZE;
            Int32 remainderY = Height - BlockCountY * Blocks<TPixelType>.YSIZE;

            if (remainderX > 0)
                BlockCountX++;

            if (remainderY > 0)
                BlockCountY++;

            // Statistics stored with the band become the initial band statistics.
            var cachedStats = bandInfo.BandStats;
            if (cachedStats != null)
                stats = cachedStats;

            bool isMultipleBlockReader = false;
            IBand? singleBand = null;
            var multipleBlockReader = blockReader as IThreadedBandReader;
            bool hasData = bandInfo.HasData;

            // The original band of a threaded reader is only looked up when the band has data;
            // otherwise the provider is told there is no multiple block reader.
            if(hasData)
            {
                isMultipleBlockReader = multipleBlockReader != null;
                if (isMultipleBlockReader)
                    singleBand = multipleBlockReader!.getOrigBand();
            }

            // Stored per-block statistics are dropped when their grid size differs from the
            // current block counts, since they could not be matched to blocks.
            BandBlockStats? blockStats = bandInfo.BlockStats;
            if (blockStats != null)
            {
                if (BlockCountX != blockStats.BlockCntX || BlockCountY != blockStats.BlockCntY)
                    blockStats = null;
            }

            blocks = new TBlockProvider().Create(this, hasData, bandInfo.IsNewRaster, blockStats, isMultipleBlockReader, singleBand, BlockCountX, BlockCountY);
        }

        /// <summary>
        /// Returns a block's pixel array, loading it through the manager when it is absent; a
        /// loaded block is moved before the end sentinel unless it already sits there.
        /// </summary>
        internal TPixelType[] accessBlock(CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr)
        {
            TPixelType[]? array = arr.data;
            if (array == null)
            {
                manager.loadBlockData(arr);
                array = arr.data;
            }
            else if(end.prev != arr)
                arr.access(end);

            return array;
        }

        /// <summary>
        /// For a loaded block with data, and only while block stats or histograms are kept,
        /// computes and stores any missing statistics and histogram on the block. New stats set
        /// saveBlockStatsMode so they are reported as needing saving.
        /// </summary>
        internal void blockUnloading(CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr)
        {
            if (RasterInfo.KeepBlockStats || RasterInfo.KeepBlockHist)
            {
                if (arr.data != null && arr.hasData)
                {
                    BandStats? blockStats = arr.stats;
                    if (blockStats == null)
                    {
                        Double min;
                        Double max;
                        Double mean;
                        Double stdDev;
                        Int32 noDataValCnt;
                        // The row stride is BlockSizeX and the range covers the block's real size,
                        // w by h, which is smaller than a full block on the right and bottom
                        // edges; the count that comes out is the number of NoData pixels.
                        NumericConverter<TPixelType>.StatsComputer.computeStats(arr.data,
                                           BlockSizeX,
                                           RasterInfo.NoDataValue,
                                           RasterInfo.HasNoDataVal, 0, 0,
                                           arr.w - 1, arr.h - 1,
                                           out min, out max, out noDataValCnt,
                                           out mean, out stdDev);

                        // Example: an edge block with w 200, h 100 and 20000 NoData pixels has no
                        // valid pixel, so it is flagged as empty instead of getting stats.
                        if (noDataValCnt == arr.w * arr.h)
                        {
                            arr.hasData = false;
                        }
                        else
                        {
                            blockStats = new BandStats(true, noDataValCnt, min, max, mean, stdDev);
                            arr.stats = blockStats;
                            saveBlockStatsMode = SaveStatsMode.SaveStats;
                        }
                        
                    }
                    // A histogram is only added to existing or freshly computed stats, so an
                    // all-NoData block gets none; once computed it stays on the stats object.
                    if (RasterInfo.KeepBlockHist)
                    {
                        if (blockStats != null)
                        {
                            if(blockStats.hist == null)
                            {
                                blockStats.hist = NumericConverter<TPixelType>.StatsComputer.computeHistogram(arr.data,
                                                              BlockSizeX,
                                                              RasterInfo.NoDataValue,
                                                              RasterInfo.HasNoDataVal, 0, 0,
                                                              arr.w - 1, arr.h - 1,
                                                              blockStats);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a block through the reader and is refused outside edit mode. Write failures are
        /// reported to RasterReadingWriting with the block origin and then rethrown, unlike in
        /// readBlock.
        /// </summary>
        internal void saveBlock(CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr)
        {
            if (!bandReader.EditMode)
                throw new Exception("Cannot save block because raster was not opened in editmode");

            try
            {
                bandReader.writeBlock(arr);
            }
            catch (Exception e)
            {
                RasterReadingWriting.OnReadWriteError(bandReader.ReaderWriter, arr.startX, arr.startY, true, e);
                throw;
            }
        }

        /// <summary>
        /// Reads a block through the reader. On failure the exception is not rethrown: the array is
        /// created if needed, filled with the NoData value, and the error is reported as a read
        /// error, so callers still get a usable array.
        /// </summary>
        internal void readBlock(CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr)
        {
            try
            {
                bandReader.readBlock(arr);
            }
            catch (Exception e)
            {
                if (arr.data == null)
                {
                    arr.CreateDataArray();
                }

                BlockDataHelpers.InitBlock(arr.data!, RasterInfo.NoDataValue);
                RasterReadingWriting.OnReadWriteError(bandReader.ReaderWriter, arr.startX, arr.startY, false, e);
            }
        }

        public long GetCachedBytes()
        {
            return blocks.GetCachedBytes();
        }
 
        /// <summary>
        /// Pixel access without bounds checks or locking: x &gt;&gt; XSHIFT picks the block column
        /// and x &amp; XMASK the column inside it, and rows inside a block are XSIZE long. For
        /// example, if XSHIFT were 8, pixel (300, 5) lies in block (1, 0) at index 44 + (5 &lt;&lt;
        /// 8) = 1324.
        /// </summary>
        public TPixelType this[int x, int y]
        {
            get
            {
                CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr = blocks[x >> Blocks<TPixelType>.XSHIFT, y >> Blocks<TPixelType>.YSHIFT];
                TPixelType[] array = arr.data;
                if (array == null)
                {
                    manager.loadBlockData(arr);
                    array = arr.data;
                }
                else if (end.prev != arr)
                {
                    arr.access(end);
                }

                return array[(x & Blocks<TPixelType>.XMASK) + ((y & Blocks<TPixelType>.YMASK) << Blocks<TPixelType>.XSHIFT)];
            }
            // Writing a pixel marks the block as edited and holding data and drops its stats, then
            // marks the band edited and clears its stats, so the next statistics request
            // recomputes them.
            set
            {
                CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr = blocks[x >> Blocks<TPixelType>.XSHIFT, y >> Blocks<TPixelType>.YSHIFT];
                TPixelType[]? array = arr.data;
                if (array == null)
                {
                    manager.loadBlockData(arr);
                    array = arr.data;
                }
                else if (end.prev != arr)
                {
                    arr.access(end);
                }

                array[(x & Blocks<TPixelType>.XMASK) + ((y & Blocks<TPixelType>.YMASK) << Blocks<TPixelType>.XSHIFT)] = value;

                arr.wasEdited = true;
                arr.stats = null;
                arr.hasData = true;

                wasEdited = true;
                stats = null;
            }
        }

        /// <summary>
        /// Loads or refreshes the block that holds pixel (x, y) without returning data; unlike the
        /// block methods it does not take the manager lock.
        /// </summary>
        public void CacheRelatedBlock(int x, int y)
        {
            var bx = x >> Blocks<TPixelType>.XSHIFT;
            var by = y >> Blocks<TPixelType>.YSHIFT;
            this.accessBlock(this.blocks[bx, by]);
        }

        /// <summary>
        /// Calls to this method are only kept in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void testPixelIndex(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                throw new IndexOutOfRangeException("Pixel (" + x + "," + y + ") is out of bounds.");
        }

        /// <summary>
        /// Returns the live cached array of a block, looked up and loaded under the manager lock.
        /// </summary>
        public TPixelType[] GetBlockData(int bx, int by)
        {
            manager.EnterLockIfUsed();
            try
            {
                var data = this.blocks[bx, by];

                var blockData = this.accessBlock(data);
                data.SetNotReUsable(); //It is possible that the data gets invalid after the lock
                return blockData;
            }
            finally
            {
                manager.ExitLockIfUsed();
            }
        }

        /// <summary>
        /// Copies the part of writeExtent that falls inside block (bx, by) from dataObj into the
        /// cached block. dataObj must use the same block layout, since each pixel is copied at the
        /// same index. The extent is turned into block-local half-open bounds; for example, with a
        /// block starting at x 256 and writeExtent X from 300 to 700, startX is 44 and endX is 445
        /// capped at XSIZE.
        /// </summary>
        public void CopyBlockDataFrom(int bx, int by, TPixelType[] dataObj, IndexExtent writeExtent)
        {
            manager.EnterLockIfUsed();
            try
            {
                var data = this.blocks[bx, by];
                int startX = Math.Max(0, writeExtent.Start.X - data.startX);
                int startY = Math.Max(0, writeExtent.Start.Y - data.startY);
                int endX = Math.Min(Blocks<TPixelType>.XSIZE, writeExtent.End.X + 1 - data.startX);
                int endY = Math.Min(Blocks<TPixelType>.YSIZE, writeExtent.End.Y + 1 - data.startY);

                var dstArr = this.accessBlock(data);

                // A write covering the whole block copies the full array in one step; when dataObj
                // is the cached array itself, only the edit flags are set.
                if (startX == 0 && startY == 0 && endX == Blocks<TPixelType>.XSIZE && endY == Blocks<TPixelType>.YSIZE)
                {
                    if (dataObj != dstArr)
                        dataObj.CopyTo(dstArr, 0);
                    

                    data.wasEdited = true;
                    data.stats = null;
                    data.hasData = true;

                    this.wasEdited = true;
                    stats = null;
                }
                else
                {
                    // An extent that misses the block leaves both the data and the edit flags
                    // untouched.
                    if (startX < endX && startY < endY)
                    {
                        if (dataObj != dstArr)
                        {
                            for (int y = startY; y < endY; y++)
                            {
                                for (int x = startX; x < endX; x++)
                                {
                                    var i = x + (y << Blocks<TPixelType>.XSHIFT);
                                    dstArr[i] = dataObj[i];
                                }
                            }
                        }

                        data.wasEdited = true;
                        data.stats = null;
                        data.hasData = true;

                        this.wasEdited = true;
                        stats = null;
                    }
                }

            }
            finally
            {
                manager.ExitLockIfUsed();
            }
        }

        public void LoadInitialData()
        {
            
        }

        public CacheManager CacheManager => manager;

        public IBandReaderWriter<TPixelType> BandReader => bandReader;

        public bool BlockHasData(int bx, int by)
        {
            return blocks.BlockHasData(bx, by);
        }

        public bool WasEdited => wasEdited;

        /// <summary>
        /// Only a band not in edit mode whose reader supports resampling can change its resampling
        /// type. On success the cache is cleared without saving, so blocks are read again with the
        /// new type.
        /// </summary>
        public bool SetResampleType(ResamplingTypes resampleType)
        {
            if (!bandReader.EditMode)
            {
                if (bandReader is IResampledBandReader resampleReader)
                {
                    if (resampleReader.SetResampleType(resampleType))
                    {
                        ClearCache(false);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For each block touched by indexExtent, a block with data but no array is added to
        /// missingBlocks as its pixel extent, and a loaded block is moved before the end sentinel.
        /// A block with neither data nor array is offered to the provider's CanRemoveBlock, and
        /// nothing is loaded here.
        /// </summary>
        public void CheckForUnreadBlocks(IndexExtent indexExtent, UniqueList<IndexExtent> missingBlocks)
        {
            var bx1 = indexExtent.Start.X >> Blocks<TPixelType>.XSHIFT;
            var by1 = indexExtent.Start.Y >> Blocks<TPixelType>.YSHIFT;
            var bx2 = indexExtent.End.X >> Blocks<TPixelType>.XSHIFT;
            var by2 = indexExtent.End.Y >> Blocks<TPixelType>.YSHIFT;

            for (int by = by1; by <= by2; by++)
            {
                for (int bx = bx1; bx <= bx2; bx++)
                {
                    var data = this.blocks[bx, by];
                    if (data.hasData)
                    {
                        if (data.data == null)
                        {
                            var missingIndexExtent = data.getIndexExtent();
                            missingBlocks.Add(missingIndexExtent);
                        }
                        else if (end.prev != data)
                        {
                            data.access(end);
                        }
                    }
                    else if (data.data == null)
                    {
                        blocks.CanRemoveBlock(data);
                    }
                }
            }
        }



        /// <summary>
        /// Widens the requested window outward to whole blocks, clipped to the raster, writes the
        /// widened window back through the ref parameters, and computes stats for it so cached
        /// per-block stats can be reused. Example with 256-pixel blocks: posX 300 and sizeX 100 end
        /// at 399, both in block 1, so posX becomes 256 and sizeX becomes 256, or less where the
        /// raster ends earlier.
        /// </summary>
        [UnsafeMultiRef]
        public BandStats? ComputeApproxPartStatistics(bool forceComputation, ref int posX, ref int posY, ref int sizeX, ref int sizeY, bool withHist, GetStatsMode statsMode)
        {
            int iEndX = posX + sizeX - 1;
            int iEndY = posY + sizeY - 1;

            var blockStartX = posX >> Blocks<TPixelType>.XSHIFT;
            var blockStartY = posY >> Blocks<TPixelType>.YSHIFT;
            var blockEndX = iEndX >> Blocks<TPixelType>.XSHIFT;
            var blockEndY = iEndY >> Blocks<TPixelType>.YSHIFT;

            posX = (blockStartX) << Blocks<TPixelType>.XSHIFT;
            posY = (blockStartY) << Blocks<TPixelType>.YSHIFT;
            sizeX = Math.Min(Width - posX, (blockEndX - blockStartX + 1) << Blocks<TPixelType>.XSHIFT);
            sizeY = Math.Min(Height - posY, (blockEndY - blockStartY + 1) << Blocks<TPixelType>.YSHIFT);

            return this.ComputeStatistics(forceComputation, posX, posY, sizeX, sizeY, withHist, statsMode);
        }

        public BandStats? ComputeStatistics(bool forceComputation, int posX, int posY, int sizeX, int sizeY, bool withHist, GetStatsMode statsMode)
        {
            return this.computeStatistics(true, forceComputation, posX, posY, sizeX, sizeY, withHist, statsMode);
        }

        /// <summary>
        /// Combines per-block statistics over the window. For the full raster, cached or reader
        /// statistics are returned when good enough. Otherwise each touched block contributes
        /// either its cached stats, when the window covers it fully, or stats freshly computed for
        /// its covered part. Without forceComputation, the first block lacking stats or a needed
        /// histogram ends the call with the earlier full-raster stats or null.
        /// </summary>
        private BandStats? computeStatistics(bool allowReaderStats, bool forceComputation, int posX, int posY, int sizeX, int sizeY, bool withHist, GetStatsMode statsMode)
        {
            bool isFullRaster = posX == 0 && posY == 0 && sizeX == Width && sizeY == Height;
            BandStats? retStats = null;

            if (isFullRaster)
            {
                if (allowReaderStats)
                {
                    // The reader is consulted only when stats are missing, lack a requested
                    // histogram, or are approximate while full stats are requested.
                    if (stats == null || (withHist && stats.hist == null) || (stats.isApprox && statsMode == GetStatsMode.Full))
                    {
                        BandStats? bStats = this.tryGetReaderStats(forceComputation, forceComputation && withHist, statsMode);
                        if (bStats != null)
                        {
                            stats = bStats;
                            saveBandStatsMode = SaveStatsMode.ReaderStats;
                        }
                    }
                }

                if (stats != null)
                {
                    // Cached stats are returned unless computation is forced and either a needed
                    // histogram is missing or full stats are asked for while the cached ones are
                    // approximate.
                    if ((!forceComputation || !withHist || stats.hist != null) && !(forceComputation && stats.isApprox && statsMode == GetStatsMode.Full))
                        return stats;
                }

                //else it will be recomputed, because then the result would be better
                retStats = stats;
            }

            // The raster's keep flags are saved and forced on during the scan so blocks keep their
            // stats; they are restored after the loop and again in the finally block, which also
            // covers the early returns.
            bool keepBlockStats = RasterInfo.KeepBlockStats;
            bool keepBlockHist = RasterInfo.KeepBlockHist;

            manager.EnterLockIfUsed();

            try
            {
                RasterInfo.KeepBlockStats = true;
                if (withHist)
                    RasterInfo.KeepBlockHist = withHist;

                // Min and max start at opposite extremes so the first valid block sets both; if no
                // block has a valid pixel they stay crossed and are reset to zero below.
                Double globMin = Double.MaxValue;
                Double globMax = Double.MinValue;
                Double globMean = 0;
                Double globStdDev = 0;

                long globNoDataValCnt = 0;

                int iEndX = posX + sizeX - 1;
                int iEndY = posY + sizeY - 1;

                var blockStartX = posX >> Blocks<TPixelType>.XSHIFT;
                var blockStartY = posY >> Blocks<TPixelType>.YSHIFT;
                var blockEndX = iEndX >> Blocks<TPixelType>.XSHIFT;
                var blockEndY = iEndY >> Blocks<TPixelType>.YSHIFT;

                // Pixel offsets of the window inside its first and last blocks; blockSizeX and
                // blockSizeY hold the last covered column and row within the last block, not a
                // size.
                var blockPosX = posX & Blocks<TPixelType>.XMASK;
                var blockPosY = posY & Blocks<TPixelType>.YMASK;
                var blockSizeX = (iEndX & Blocks<TPixelType>.XMASK);
                var blockSizeY = (iEndY & Blocks<TPixelType>.YMASK);

                List<CombinableHistogram>? cHists = null;
                if (withHist)
                {
                    cHists = new List<CombinableHistogram>((blockEndY - blockStartY + 1) * (blockEndX - blockStartX + 1));
                }

                CachedDataBlock<TPixelType, TBandData, TBlockProvider> data;
                int blkStartX;
                int blkStartY;
                int blkEndX;
                int blkEndY;

                int blkSizeX;
                int blkSizeY;

                BandStats bStats;
                int pixelCnt;
                Double min;
                Double max;
                Double meanV;
                Double stdDevV;
                var statsComp = NumericConverter<TPixelType>.StatsComputer;

                for (int by = blockStartY; by <= blockEndY; by++)
                {
                    blkStartY = 0;
                    blkEndY = Blocks<TPixelType>.YSIZE - 1;

                    // Only the first and last block rows are clipped; rows between them use the
                    // full block height.
                    if (by == blockStartY)
                        blkStartY = blockPosY;
                    if (by == blockEndY)
                        blkEndY = blockSizeY;

                    blkSizeY = blkEndY - blkStartY + 1;

                    for (int bx = blockStartX; bx <= blockEndX; bx++)
                    {
                        blkStartX = 0;
                        blkEndX = Blocks<TPixelType>.XSIZE - 1;

                        if (bx == blockStartX)
                            blkStartX = blockPosX;
                        if (bx == blockEndX)
                            blkEndX = blockSizeX;

                        blkSizeX = blkEndX - blkStartX + 1;

                        data = blocks[bx, by];

                        if (data.hasData)
                        {
                            // The window covers this whole block only when the clipped size equals
                            // the block's real size, so only then are cached block stats used and
                            // new ones stored on the block.
                            if (data.w == blkSizeX && data.h == blkSizeY)
                            {
                                bStats = data.stats;

                                if (bStats == null)
                                {
                                    // Without forced computation a missing block stat aborts the
                                    // scan and returns the earlier full-raster stats or null.
                                    if (!forceComputation)
                                        return retStats;

                                    var blockData = accessBlock(data);
                                    statsComp.computeStats(blockData,
                                                       Blocks<TPixelType>.XSIZE,
                                                       RasterInfo.NoDataValue,
                                                       RasterInfo.HasNoDataVal, blkStartX, blkStartY,
                                                       blkEndX, blkEndY,
                                                       out min, out max, out pixelCnt,
                                                       out meanV, out stdDevV);

                                    //Save can work because cache will save it.

                                    saveBlockStatsMode = SaveStatsMode.SaveStats;

                                    // pixelCnt holds the NoData count here, so equality with w
                                    // times h means the block has no valid pixel.
                                    if (pixelCnt == (data.w * data.h))
                                    {
                                        data.hasData = false; //Saves in future iterations the testing to block stats
                                    }
                                    else
                                    {
                                        bStats = new BandStats(true, pixelCnt, min, max, meanV, stdDevV);

                                        if (withHist)
                                        {
                                            var cHist = statsComp.computeHistogram(blockData,
                                                                                   Blocks<TPixelType>.XSIZE,
                                                                                   RasterInfo.NoDataValue,
                                                                                   RasterInfo.HasNoDataVal,
                                                                                   blkStartX,
                                                                                   blkStartY,
                                                                                   blkEndX,
                                                                                   blkEndY,
                                                                                   bStats);
                                            bStats.hist = cHist;
                                            cHists!.Add(cHist);
                                        }
                                        data.stats = bStats;
                                    }

                                }
                                else
                                {
                                    min = bStats.min;
                                    max = bStats.max;
                                    meanV = bStats.mean;
                                    stdDevV = bStats.stdDev;
                                    // The stored NoData count is narrowed to int to match the
                                    // per-block count used below.
                                    pixelCnt = (Int32)bStats.noDataValCnt;

                                    if(withHist)
                                    {
                                        var cHist = bStats.hist as CombinableHistogram;
                                        if (cHist == null)
                                        {
                                            if (!forceComputation)
                                                return retStats;

                                            var blockData = accessBlock(data);
                                            cHist = statsComp.computeHistogram(blockData,
                                                                               Blocks<TPixelType>.XSIZE,
                                                                               RasterInfo.NoDataValue,
                                                                               RasterInfo.HasNoDataVal,
                                                                               blkStartX,
                                                                               blkStartY,
                                                                               blkEndX,
                                                                               blkEndY,
                                                                               bStats);
                                            saveBlockStatsMode = SaveStatsMode.SaveStats;

                                            bStats.hist = cHist;
                                            cHists!.Add(cHist);
                                        }
                                        else
                                        {
                                            cHists!.Add(cHist);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A partly covered block is computed only over its covered range,
                                // and the result is not stored on the block because it describes
                                // only part of it.
                                if (!forceComputation)
                                    return retStats;

                                var blockData = accessBlock(data);
                                statsComp.computeStats(blockData,
                                                       Blocks<TPixelType>.XSIZE,
                                                       RasterInfo.NoDataValue,
                                                       RasterInfo.HasNoDataVal, blkStartX, blkStartY,
                                                       blkEndX, blkEndY,
                                                       out min, out max, out pixelCnt,
                                                       out meanV, out stdDevV);
                                // A histogram is built only when the covered part has at least one
                                // valid pixel.
                                if (withHist && (blkSizeX * blkSizeY) > pixelCnt)
                                {
                                    bStats = new BandStats(true, pixelCnt, min, max, meanV, stdDevV);
                                    var cHist = statsComp.computeHistogram(blockData,
                                                                                   Blocks<TPixelType>.XSIZE,
                                                                                   RasterInfo.NoDataValue,
                                                                                   RasterInfo.HasNoDataVal,
                                                                                   blkStartX,
                                                                                   blkStartY,
                                                                                   blkEndX,
                                                                                   blkEndY,
                                                                                   bStats);
                                    cHists!.Add(cHist);
                                }
                                //else do nothing (hist is empty)
                            }

                            // Each block adds its mean and its mean of squares (stdDev squared
                            // plus mean squared), weighted by its valid pixels; the final step
                            // turns these sums back into mean and standard deviation. Example: 10
                            // valid pixels with mean 2 and stdDev 1 add 20 and 50, and 10 with
                            // mean 4 and stdDev 0 add 40 and 160. Over 20 pixels the mean is 3 and
                            // the variance is 210/20 - 9 = 1.5.
                            var cnt = blkSizeX * blkSizeY - pixelCnt;
                            if (cnt > 0)
                            {
                                if (min < globMin)
                                    globMin = min;
                                if (max > globMax)
                                    globMax = max;

                                globStdDev += (stdDevV * stdDevV + meanV * meanV) * cnt;
                                globMean += meanV * cnt;
                            }

                            globNoDataValCnt += pixelCnt; //The count of pixels which are invalid
                        }
                        else
                        {
                            // A block without data counts all of its covered pixels as NoData.
                            globNoDataValCnt += blkSizeX * blkSizeY;
                        }

                        // A block whose array is not loaded is offered to the provider for
                        // removal; blocks read during this scan have arrays and are not offered.
                        if (data.data == null)
                            blocks.CanRemoveBlock(data);
                    }
                }
                
                RasterInfo.KeepBlockStats = keepBlockStats;
                RasterInfo.KeepBlockHist = keepBlockHist;

                // The valid pixel count of the window is computed in long so large windows cannot
                // overflow int.
                long cnt2 = (long) sizeX * (long) sizeY - globNoDataValCnt;
                if (cnt2 > 0L)
                {
                    globMean = globMean / cnt2;
                    globStdDev = MiscHelpers.SqrtSafe(globStdDev / cnt2 - globMean * globMean);
                }

                // Crossed min and max mean that no valid pixel was found, so all values are
                // reported as zero.
                if (globMin > globMax)
                {
                    globStdDev = globMean = globMax = globMin = 0;
                }

                retStats = new BandStats(true, globNoDataValCnt, globMin, globMax, globMean, globStdDev);

                if (withHist)
                {
                    if (cnt2 > 0L)
                    {
                        // Block histograms are merged into one histogram whose range is taken from
                        // the combined stats.
                        var histArr = statsComp.createEmptyHistogram(retStats, BinArrayType.ULong);
                        foreach (var combHist in cHists!)
                        {
                            histArr.AddHistogram(combHist);
                        }

                        retStats.hist = histArr;
                    }
                    else
                    {
                        retStats.hist = new ByteHistogram(BinArrayType.UShort); //No data so can't create any hist
                    }
                }
                
                // Only a full-raster result replaces the band stats, is marked for saving and is
                // handed to the reader.
                if (isFullRaster)
                {
                    stats = retStats;
                    saveBandStatsMode = SaveStatsMode.SaveStats;

                    BandReader.SetCachedStats(retStats);
                }

                return retStats;
            }
            finally
            {
                RasterInfo.KeepBlockStats = keepBlockStats;
                RasterInfo.KeepBlockHist = keepBlockHist;

                manager.ExitLockIfUsed();
            }
        }

        /// <summary>
        /// Asks the reader for statistics only when the band is not in edit mode, and only for a
        /// combination of mode and forcing not tried before. The flags are set before the call, so
        /// a null answer is not retried until they are reset. For example, a second unforced Approx
        /// request returns null at once, while a later forced Approx request still reaches the
        /// reader once.
        /// </summary>
        private BandStats? tryGetReaderStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            if (!bandReader.EditMode)
            {
                if (statsMode == GetStatsMode.Approx && 
                    (((readerStatsMode & ReaderStatsMode.TriedGettingApprox) == 0)
                        || (forceStatsComputation && (readerStatsMode & ReaderStatsMode.ForcedStatsApprox) == 0)
                        || (forceHistComputation && (readerStatsMode & ReaderStatsMode.ForcedStatsAndHistApprox) == 0))
                    || (statsMode == GetStatsMode.Full &&
                    (((readerStatsMode & ReaderStatsMode.TriedGettingFull) == 0)
                        || (forceStatsComputation && (readerStatsMode & ReaderStatsMode.ForcedStatsFull) == 0)
                        || (forceHistComputation && (readerStatsMode & ReaderStatsMode.ForcedStatsAndHistFull) == 0))))
                {
                    if (statsMode == GetStatsMode.Approx)
                    {
                        readerStatsMode |= ReaderStatsMode.TriedGettingApprox;
                        if (forceStatsComputation)
                            readerStatsMode |= ReaderStatsMode.ForcedStatsApprox;
                        if (forceHistComputation)
                            readerStatsMode |= ReaderStatsMode.ForcedStatsAndHistApprox;
                    }
                    else if (statsMode == GetStatsMode.Full)
                    {
                        readerStatsMode |= ReaderStatsMode.TriedGettingFull;
                        if (forceStatsComputation)
                            readerStatsMode |= ReaderStatsMode.ForcedStatsFull;
                        if (forceHistComputation)
                            readerStatsMode |= ReaderStatsMode.ForcedStatsAndHistFull;
                    }

                    return bandReader.TryGetBandStats(forceStatsComputation, forceHistComputation, statsMode);
                    
                }
            }

            return null;
        }

        /// <summary>
        /// Computes full-raster stats with forced computation when the cached ones are missing,
        /// lack a requested histogram, or are approximate while full stats are wanted. It then
        /// returns the band stats field, which a full-raster computation sets.
        /// </summary>
        public BandStats? ComputeStats(bool withHist, GetStatsMode statsMode)
        {
            if (stats == null || (withHist && stats.hist == null) || (stats.isApprox && statsMode == GetStatsMode.Full))
            {
                ComputeStatistics(true, 0, 0, Width, Height, withHist, statsMode);
            }

            return stats;
        }

        /// <summary>
        /// Clears every cached level of statistics and recomputes the full raster with forced
        /// computation; the reader may still supply the result.
        /// </summary>
        public BandStats? RecomputeStats(bool withHist, GetStatsMode statsMode)
        {
            ClearCachedStats();
            return this.computeStatistics(true, true, 0, 0, Width, Height, withHist, statsMode);
        }

        /// <summary>
        /// Clears reader, band and block statistics, marks both kinds for removal, and resets the
        /// request flags so the reader can be asked again.
        /// </summary>
        public void ClearCachedStats()
        {
            bandReader.ClearCachedStats();

            stats = null;
            saveBandStatsMode = SaveStatsMode.RemoveStats;
            saveBlockStatsMode = SaveStatsMode.RemoveStats;
            blocks.InvalidateBlockStats();

            readerStatsMode = ReaderStatsMode.Nothing;
        }

        /// <summary>
        /// Forced requests go through ComputeStats. Otherwise an unedited band without stats tries
        /// a non-forced pass, which only yields stats when every block already has them, and an
        /// edited band returns its current stats, which may be null.
        /// </summary>
        public BandStats? TryGetStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            if (forceStatsComputation || forceHistComputation)
                return this.ComputeStats(forceHistComputation, statsMode);

            if (!wasEdited)
            {
                if (stats == null)
                    ComputeStatistics(false, 0, 0, Width, Height, false, statsMode);
            }

            return stats;
        }

        public SaveStatsMode SaveBandStatsMode => saveBandStatsMode;
        public SaveStatsMode SaveBlockStatsMode => saveBlockStatsMode;

        /// <summary>
        /// With forcing, band stats are dropped and the full raster is recomputed from the blocks
        /// without asking the reader, so each fully covered block with data gets stats before the
        /// provider's block stats are returned.
        /// </summary>
        public BandBlockStats GetBlockStats(bool forceStatsComputation, bool withHist)
        {
            if (forceStatsComputation)
            {
                stats = null;
                computeStatistics(false, true, 0, 0, Width, Height, withHist, GetStatsMode.Full);
            }

            return blocks.GetBlockStats();
        }

        /// <summary>
        /// Flushing only happens in edit mode.
        /// </summary>
        public void FlushCache()
        {
            if (bandReader.EditMode)
            {
                blocks.FlushCache();
            }
        }

        /// <summary>
        /// With saveChanges false, band stats and reader request flags are dropped, and for an
        /// edited band the reader's cached stats and the block stats are also invalidated. The keep
        /// flags are switched off during the clear, so blockUnloading computes nothing if it is
        /// reached, and they are restored afterwards.
        /// </summary>
        public void ClearCache(bool saveChanges)
        {
            bool keepBlockStats = RasterInfo.KeepBlockStats;
            bool keepBlockHist = RasterInfo.KeepBlockHist;

            if (!saveChanges)
            {
                stats = null;
                readerStatsMode = ReaderStatsMode.Nothing;

                if (wasEdited)
                {
                    bandReader.SetCachedStats((BandStats?)null);
                    saveBlockStatsMode = SaveStatsMode.RemoveStats;
                    blocks.InvalidateBlockStats();
                }

                RasterInfo.KeepBlockStats = false;
                RasterInfo.KeepBlockHist = false;
            }

            blocks.ClearCache(saveChanges);
            bandReader.ClearCache();

            RasterInfo.KeepBlockStats = keepBlockStats;
            RasterInfo.KeepBlockHist = keepBlockHist;
        }

        /// <summary>
        /// Temporary rasters are discarded instead of saved. Otherwise the cache is cleared with
        /// saveChanges true and the reader is disposed, and isDisposed makes later calls do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (!isDisposed)
            {
                if (bandReader.ReaderWriter.IsTempRaster)
                {
                    this.Discard();
                    return;
                }

                isDisposed = true;

                ClearCache(true);

                bandReader.Dispose();
            }
        }

        /// <summary>
        /// Drops the cache without saving changes, then disposes the reader; later Dispose or
        /// Discard calls do nothing.
        /// </summary>
        public void Discard()
        {
            if (!isDisposed)
            {
                isDisposed = true;

                ClearCache(false);

                bandReader.Dispose();
            }
        }

        /// <summary>
        /// Multiplied as long so large grids do not overflow.
        /// </summary>
        public long GetBlockCount()
        {
            return ((long) BlockCountX) * ((long) BlockCountY);
        }

        /// <summary>
        /// Clamps indexExtent to the raster in place and returns the inclusive range of blocks it
        /// touches.
        /// </summary>
        public IndexExtent GetRelevantBlockIndexExtent(ref IndexExtent indexExtent)
        {
            RasterInfo.ClampIndexExtent(ref indexExtent);

            IndexExtent arrIndexExtent = new IndexExtent();

            arrIndexExtent.Start.X = (indexExtent.Start.X >> Blocks<TPixelType>.XSHIFT);
            arrIndexExtent.Start.Y = (indexExtent.Start.Y >> Blocks<TPixelType>.YSHIFT);
            arrIndexExtent.End.X = (indexExtent.End.X >> Blocks<TPixelType>.XSHIFT);
            arrIndexExtent.End.Y = (indexExtent.End.Y >> Blocks<TPixelType>.YSHIFT);

            return arrIndexExtent;
        }

        /// <summary>
        /// Returns a whole block as BlockData over the live cached array and increments its usage
        /// count under the lock. The local range 0 to w-1 and 0 to h-1 leaves out the unused part
        /// of edge blocks, and AcceptBlockChanges is the counterpart that decrements usage and
        /// applies edits.
        /// </summary>
        public BlockData<TPixelType> GetBlock(int bx, int by)
        {
            manager.EnterLockIfUsed();

            CachedDataBlock<TPixelType, TBandData, TBlockProvider>? arr;
            TPixelType[]? array;

            try
            {
                arr = blocks[bx, by];

                array = accessBlock(arr);

                arr.IncrementUsage();
            }
            finally
            {
                manager.ExitLockIfUsed();
            }

            return new BlockData<TPixelType>(array, Blocks<TPixelType>.XSIZE, arr.startX, arr.startY, 0, 0, arr.w - 1, arr.h - 1);
        }

        /// <summary>
        /// The user can change the user blocks handles, but not the original blocks of the raster objects!
        /// </summary>
        public IEnumerable<BlockData<TPixelType>> EnumerateRelevantBlocks(IndexExtent indexExtent, bool ignoreChanges)
        {
            // The extent is clamped to the raster first. Each block is then loaded and its usage
            // incremented under the lock, and the lock is released before yielding so the caller
            // works without holding it.
            IndexExtent blockIndexExtent = GetRelevantBlockIndexExtent(ref indexExtent);
            CachedDataBlock<TPixelType, TBandData, TBlockProvider>? arr;
            TPixelType[]? array;

            for (int by = blockIndexExtent.Start.Y; by <= blockIndexExtent.End.Y; by++)
            {
                for (int bx = blockIndexExtent.Start.X; bx <= blockIndexExtent.End.X; bx++)
                {
                    manager.EnterLockIfUsed();
                    try
                    {
                        arr = blocks[bx, by];

                        array = accessBlock(arr);

                        arr.IncrementUsage();
                    }
                    finally
                    {
                        manager.ExitLockIfUsed();
                    }
                    
                    // Block-local bounds clip the extent to this block; for example, a block
                    // starting at x 256 with an extent from 300 to 1000 gets a local start of 44
                    // and an end capped at XSIZE - 1.
                    BlockData<TPixelType> block = new BlockData<TPixelType>(array, Blocks<TPixelType>.XSIZE, arr.startX, arr.startY, Math.Max(0, indexExtent.Start.X - arr.startX), Math.Max(0, indexExtent.Start.Y - arr.startY),
                                                                          Math.Min(Blocks<TPixelType>.XSIZE - 1, indexExtent.End.X - arr.startX), Math.Min(Blocks<TPixelType>.YSIZE - 1, indexExtent.End.Y - arr.startY));
                    try
                    {
                        // The finally block runs when the caller moves to the next block or stops
                        // enumerating, so usage is released and edits are applied even on an early
                        // break.
                        yield return block;
                    }
                    finally
                    {
                        if (!ignoreChanges)
                        {
                            manager.EnterLockIfUsed();
                            try
                            {
                                handleEnumeratedBlock(block, arr);
                            }
                            finally
                            {
                                manager.ExitLockIfUsed();
                            }
                        }
                        else
                        {
                            manager.EnterLockIfUsed();
                            try
                            {
                                // Usage is only decremented when the block still holds the same
                                // array that was handed out.
                                if (arr.data == array)
                                    arr.DecrementUsage();
                            }
                            finally
                            {
                                manager.ExitLockIfUsed();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a block taken from GetBlock or from enumeration; the cached block is found from
        /// the block's offset, which must be the block origin.
        /// </summary>
        public void AcceptBlockChanges(BlockData<TPixelType> block)
        {
            manager.EnterLockIfUsed();
            try
            {
                int bx = block.BlockOffsetX >> Blocks<TPixelType>.XSHIFT;
                int by = block.BlockOffsetY >> Blocks<TPixelType>.YSHIFT;

                var arr = blocks[bx, by];
                handleEnumeratedBlock(block, arr);
            }
            finally
            {
                manager.ExitLockIfUsed();
            }
        }

        /// <summary>
        /// Releases the usage taken when the block was handed out, as long as the cached block
        /// still holds that array. If the caller edited the block and the cache now holds a
        /// different array, the edited range is copied into the current array. The block and band
        /// are then marked edited, their stats are dropped, and the block may be saved at once.
        /// </summary>
        private void handleEnumeratedBlock(BlockData<TPixelType> block, CachedDataBlock<TPixelType, TBandData, TBlockProvider> arr)
        {
            TPixelType[] array = block.InternalData!;

            if (arr.data == array)
            {
                arr.DecrementUsage();
            }

            if (block.WasEdited)
            {
                if (array != arr.data)
                {
                    TPixelType[] blockArr = accessBlock(arr);

                    for (int y = block.BlockStartY; y <= block.BlockEndY; y++)
                    {
                        for (int x = block.BlockStartX; x <= block.BlockEndX; x++)
                        {
                            var i = x + (y << Blocks<TPixelType>.XSHIFT);
                            blockArr[i] = array[i];
                        }
                    }
                }

                arr.wasEdited = true;
                arr.stats = null;
                arr.hasData = true;

                if (SaveEditedBlockImmediately == true)
                {
                    saveBlock(arr);
                    arr.wasEdited = false;
                }

                wasEdited = true;
                stats = null;
            }
        }
    }
}
