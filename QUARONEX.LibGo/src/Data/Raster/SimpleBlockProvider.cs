/*
 * Keeps a fixed, row-major grid of cached pixel blocks for one band and tracks, for each block,
 * whether it holds data, whether it was edited, and its statistics. The constructor creates every
 * block up front, clipping the last row and column to the band size and marking blocks empty when
 * their statistics show only no-data pixels. FlushCache and ClearCache walk the grid while holding
 * the manager's lock. Edited blocks that have data are saved through the band. Edited blocks
 * without data are written as a block filled with the no-data value. The indexer and BlockHasData
 * read the same array by block coordinates.
 */
using System;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class SimpleBlockProvider<TPixelType, TBandData, TBlockProvider> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType> where TBandData : struct, IBandData<TPixelType> where TBlockProvider : struct, IBlockProvider<TPixelType, TBandData, TBlockProvider>
    {
        private readonly CachedBandDataClass<TPixelType, TBandData, TBlockProvider> band;

        private readonly int blockCntW;

        private readonly int blockCntH;

        /// <summary>
        /// Row-major: block (bx, by) is stored at index bx + blockCntW * by, with blockCntW *
        /// blockCntH entries.
        /// </summary>
        private readonly CachedDataBlock<TPixelType, TBandData, TBlockProvider>[] blocks;

        public SimpleBlockProvider(CachedBandDataClass<TPixelType, TBandData, TBlockProvider> band, bool hasData, bool isNewRaster, BandBlockStats bandBlockStats, bool checkIfOrigBlockHasData, IBand origBand, int blockCntW, int blockCntH)
        {
            this.band = band;
            this.blockCntW = blockCntW;
            this.blockCntH = blockCntH;
            blocks = new CachedDataBlock<TPixelType, TBandData, TBlockProvider>[this.blockCntW * this.blockCntH];
            int blockWidth = Blocks<TPixelType>.XSIZE;
            int blockHeight = Blocks<TPixelType>.YSIZE;
            for (int i = 0; i < this.blockCntH; i++)
            {
                // Operator precedence makes this (i + 1) << YSHIFT, the row just past this block.
                // For example, with 256-row blocks, a height of 600 and three block rows, row 2
                // ends at 768 > 600, so its height becomes 600 - 512 = 88.
                if (i == this.blockCntH - 1 && i + 1 << Blocks<TPixelType>.YSHIFT > band.Height)
                {
                    blockHeight = band.Height - (i << Blocks<TPixelType>.YSHIFT);
                }

                // Reset for every row, because the last column of the previous row may have
                // clipped it.
                blockWidth = Blocks<TPixelType>.XSIZE;
                for (int j = 0; j < this.blockCntW; j++)
                {
                    if (j == this.blockCntW - 1 && j + 1 << Blocks<TPixelType>.XSHIFT > band.Width)
                    {
                        blockWidth = band.Width - (j << Blocks<TPixelType>.XSHIFT);
                    }

                    // When this is set, the caller's hasData is replaced for each block by the
                    // original band's answer. Otherwise every block gets the same passed value.
                    if (checkIfOrigBlockHasData)
                    {
                        hasData = origBand.BlockHasData(j, i);
                    }

                    CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock = new CachedDataBlock<TPixelType, TBandData, TBlockProvider>(band, j << Blocks<TPixelType>.XSHIFT, i << Blocks<TPixelType>.YSHIFT, blockWidth, blockHeight, hasData);
                    // For a new raster every block starts as edited, so the next flush writes all
                    // of them.
                    cachedDataBlock.wasEdited = isNewRaster;
                    if (hasData && bandBlockStats != null)
                    {
                        cachedDataBlock.stats = bandBlockStats[j, i];
                        // An accurate no-data count equal to the block's pixel count means the
                        // block is entirely no-data. It is then treated as empty, and its stats
                        // are dropped.
                        if (cachedDataBlock.stats != null && cachedDataBlock.stats.noDataValCntIsAccurate && cachedDataBlock.stats.noDataValCnt == blockWidth * blockHeight)
                        {
                            cachedDataBlock.hasData = false;
                            cachedDataBlock.stats = null;
                        }
                    }

                    blocks[j + this.blockCntW * i] = cachedDataBlock;
                }
            }
        }

        /// <summary>
        /// Builds one full-size buffer filled with the no-data value and shares it across all
        /// writes. Each edited empty block is given this buffer with usage byte.MaxValue, written,
        /// and then given back its previous buffer and usage.
        /// </summary>
        private void writeNoDataBlocks()
        {
            TPixelType[] noDataPixels = new TPixelType[Blocks<TPixelType>.QSIZE];
            TPixelType noDataValue = band.RasterInfo.NoDataValue;
            for (int i = 0; i < Blocks<TPixelType>.QSIZE; i++)
            {
                noDataPixels[i] = noDataValue;
            }

            CachedDataBlock<TPixelType, TBandData, TBlockProvider>[] array2 = blocks;
            foreach (CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock in array2)
            {
                if (!cachedDataBlock.hasData && cachedDataBlock.wasEdited)
                {
                    TPixelType[] data = cachedDataBlock.data;
                    byte blockUsage = cachedDataBlock.BlockUsage;
                    try
                    {
                        cachedDataBlock.SetData(noDataPixels, byte.MaxValue);
                        band.bandReader.writeBlock(cachedDataBlock);
                    }
                    catch (Exception e)
                    {
                        // Reports the failure with the block's origin and rethrows, so wasEdited
                        // stays set for this block and the remaining blocks are not processed.
                        RasterReadingWriting.OnReadWriteError(band.bandReader.ReaderWriter, cachedDataBlock.startX, cachedDataBlock.startY, true, e);
                        throw;
                    }

                    cachedDataBlock.wasEdited = false;
                    cachedDataBlock.SetData(data, blockUsage);
                }
            }
        }

        /// <summary>
        /// No clipping or validation of coordinates: the index is computed directly from bx and by.
        /// </summary>
        public CachedDataBlock<TPixelType, TBandData, TBlockProvider> this[int bx, int by] => blocks[bx + blockCntW * by];

        public BandBlockStats GetBlockStats()
        {
            int blockCount = blockCntW * blockCntH;
            BandStats[] blockStats = new BandStats[blockCount];
            for (int i = 0; i < blockCount; i++)
            {
                CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock = blocks[i];
                // Empty blocks get a BandStats built from their pixel count w * h, with -1 for the
                // four double fields. Blocks with data return their stored stats, which can be
                // null.
                blockStats[i] = cachedDataBlock.hasData ? cachedDataBlock.stats : new BandStats(true, cachedDataBlock.w * cachedDataBlock.h, -1d, -1d, -1d, -1d, false);
            }

            return new BandBlockStats(blockCntW, blockCntH, blockStats);
        }

        /// <summary>
        /// After this call, GetBlockStats returns null entries for blocks that have data, until
        /// their stats are set again.
        /// </summary>
        public void InvalidateBlockStats()
        {
            CachedDataBlock<TPixelType, TBandData, TBlockProvider>[] array = blocks;
            foreach (CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock in array)
            {
                cachedDataBlock.stats = null;
            }
        }

        /// <summary>
        /// Counts only blocks whose pixel buffer is currently loaded.
        /// </summary>
        public long GetCachedBytes()
        {
            long cachedBytes = 0L;
            CachedDataBlock<TPixelType, TBandData, TBlockProvider>[] array = blocks;
            foreach (CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock in array)
            {
                if (cachedDataBlock.data != null)
                {
                    cachedBytes += cachedDataBlock.SizeInBytes;
                }
            }

            return cachedBytes;
        }

        /// <summary>
        /// Does nothing outside edit mode. Blocks with data are saved first, then edited empty
        /// blocks are written. The finally block releases the lock even if a write throws.
        /// </summary>
        public void FlushCache()
        {
            if (!band.bandReader.EditMode)
            {
                return;
            }

            band.manager.EnterLockIfUsed();
            try
            {
                CachedDataBlock<TPixelType, TBandData, TBlockProvider>[] array = blocks;
                foreach (CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock in array)
                {
                    if (cachedDataBlock.wasEdited && cachedDataBlock.hasData)
                    {
                        band.saveBlock(cachedDataBlock);
                        cachedDataBlock.wasEdited = false;
                    }
                }

                writeNoDataBlocks();
            }
            finally
            {
                band.manager.ExitLockIfUsed();
            }
        }

        /// <summary>
        /// Outside edit mode, changes are always discarded. When discarding, wasEdited and stats
        /// are reset before the block is unloaded.
        /// </summary>
        public void ClearCache(bool saveChanges)
        {
            if (!band.bandReader.EditMode)
            {
                saveChanges = false;
            }

            band.manager.EnterLockIfUsed();
            try
            {
                CachedDataBlock<TPixelType, TBandData, TBlockProvider>[] array = blocks;
                foreach (CachedDataBlock<TPixelType, TBandData, TBlockProvider> cachedDataBlock in array)
                {
                    if (cachedDataBlock.data != null)
                    {
                        if (!saveChanges)
                        {
                            cachedDataBlock.wasEdited = false;
                            cachedDataBlock.stats = null;
                        }

                        band.manager.unloadBlockData(cachedDataBlock);
                    }
                }

                // Edited empty blocks are written only when changes are kept.
                if (saveChanges)
                {
                    writeNoDataBlocks();
                }
            }
            finally
            {
                band.manager.ExitLockIfUsed();
            }
        }

        /// <summary>
        /// Reads the flag set at construction or changed later, without consulting the original
        /// band.
        /// </summary>
        public bool BlockHasData(int bx, int by)
        {
            return this[bx, by].hasData;
        }
    }
}
