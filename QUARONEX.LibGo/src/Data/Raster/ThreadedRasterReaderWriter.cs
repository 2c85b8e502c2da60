/*
 * Exposes an existing DataRaster as a raster reader/writer. Its band readers fetch block data from
 * the original bands and copy written blocks back, limited to WriteLockExtent. Name, file path and
 * info are taken from the original at construction. Stats queries and read advice go to the
 * original with its cache lock entered when used, and released in finally. Flushing and disposal
 * do nothing here, and disposing a band reader only drops its band reference.
 */
using System;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Geoms;
using QUARONEX.LibGo.Data.Raster.RasterBandData;
using QUARONEX.LibGo.Exceptions;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Io.Providers.AbstractRasterImageProvider;
using QUARONEX.LibGo.Numbers.UInt16;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vectors;


namespace QUARONEX.LibGo.Data.Raster;

internal sealed class ThreadedRasterReaderWriter<TPixelType, TBandData>
    : RasterReaderWriter<TPixelType>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    #region Private Fields

    /// <summary>
    /// The source of all band data, stats and cache locking.
    /// </summary>
    private readonly DataRaster<TPixelType, TBandData> origRaster;

    #endregion

    #region Public Properties

    /// <summary>
    /// Passed to CopyBlockDataFrom on every write. An empty extent also leaves editMode false.
    /// </summary>
    public IndexExtent WriteLockExtent { get; }

    public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

    #endregion

    #region Public Methods

    public override int GetMaxPyramidLevel() { return origRaster.RasterReaderWriter.GetMaxPyramidLevel(); }

    public override bool OnlyLocalData => origRaster.OnlyLocalData;

    public override bool UseAdviseRead => origRaster.RasterReaderWriter.UseAdviseRead;

    /// <summary>
    /// The lock is released in finally, so an exception from the original reader does not leave it
    /// held.
    /// </summary>
    public override void AdviseRead(UniqueList<IndexExtent> missingBlocks)
    {
        origRaster.CacheManager.EnterLockIfUsed();
        try
            { origRaster.RasterReaderWriter.AdviseRead(missingBlocks); }
        finally
            { origRaster.CacheManager.ExitLockIfUsed(); }


    }

    #endregion

    #region Constructors


    internal ThreadedRasterReaderWriter(DataRaster<TPixelType, TBandData> origRaster, IndexExtent writeLockExtent)
    {
        info = new(origRaster);
        this.origRaster = origRaster;
        WriteLockExtent = writeLockExtent;
        origInfo = origRaster.OrigInfo;
        // Editable only when there is a write region and the original raster is itself in edit
        // mode.
        editMode = !writeLockExtent.isEmpty && origRaster.EditMode;
        isTempRaster = false;
        filePath = origRaster.FilePath;
        isSecretFilePath = origRaster.IsSecretFilePath;
        isRealRawFile = false;
        name = origRaster.Name + "_Threaded";
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Nothing is buffered here. Blocks go straight to the original band.
    /// </summary>
    public override void FlushCache() { }

    protected override void Dispose(bool disposing) { }



    #endregion

    #region Overridden Methods


    /// <summary>
    /// Creates a fresh band reader per call, bound to band i of the original.
    /// </summary>
    public override IBandReaderWriter<TPixelType> GetBandReaderWriter(int i)
        => new ThreadedBandReader(i, origRaster[i], this);

    public override void ClearCachedStats(int bandIdx) { origRaster[bandIdx].ClearCachedStats(); }

    /// <summary>
    /// Stats are read from the original band while its cache lock is held.
    /// </summary>
    public override BandStats TryGetBandStats(
        int band,
        bool forceStatsComputation,
        bool forceHistComputation,
        GetStatsMode statsMode)
    {
        origRaster.CacheManager.EnterLockIfUsed();
        try
        {
            return origRaster[band].TryGetStats(forceStatsComputation, forceHistComputation, statsMode);
        }
        finally
        {
            origRaster.CacheManager.ExitLockIfUsed();
        }
    }

    #endregion


    private sealed class ThreadedBandReader : IBandReaderWriter<TPixelType>, IThreadedBandReader
    {
        #region Private Fields

        /// <summary>
        /// Not readonly, because Dispose sets it to null.
        /// </summary>
        private Band<TPixelType, TBandData> origBand;
        private readonly int idx;
        private readonly ThreadedRasterReaderWriter<TPixelType, TBandData> rasterReader;

        #endregion

        #region Public Properties

        public IRasterReaderWriter ReaderWriter => rasterReader;

        #endregion


        public IBand getOrigBand() { return origBand; }

        #region Public Constructors

        public ThreadedBandReader(
            int idx,
            Band<TPixelType, TBandData> origBand,
            ThreadedRasterReaderWriter<TPixelType, TBandData> rasterReader)
        {
            this.rasterReader = rasterReader;
            this.idx = idx;
            this.origBand = origBand;
            Info = new(origBand);
        }


        #endregion

        #region Public Methods

        public void readBlock(ReaderWriterBlock<TPixelType> dataBlock)
        {

            // Converts the block's starting pixel to block indices using the shifts from
            // Blocks<TPixelType>.
            dataBlock.SetData(origBand.GetBlockData(dataBlock.startX >> Blocks<TPixelType>.XSHIFT, dataBlock.startY >> Blocks<TPixelType>.YSHIFT), 255);
        }


        public void writeBlock(ReaderWriterBlock<TPixelType> dataBlock)
        {
            // Captures the array before the copy so the finally block can tell whether
            // dataBlock.data was replaced meanwhile.
            TPixelType[] x = dataBlock.data;
            try {
                dataBlock.IncrementUsage();
                // Copies into the original band only within the reader's WriteLockExtent.
                origBand.CopyBlockDataFrom(
                    dataBlock.startX >> Blocks<TPixelType>.XSHIFT,
                    dataBlock.startY >> Blocks<TPixelType>.YSHIFT,
                    x,
                    rasterReader.WriteLockExtent);
            }
            finally {
                // it can happen that the x referenec is different here if the band has its own data (temp file data)
                if (dataBlock.data == x) {
                    dataBlock.DecrementUsage();
                }
            }

        }
        #endregion

        #region IThreadedBandReader Interface
        /// <summary>
        /// Reports the owning reader's edit mode.
        /// </summary>
        public bool EditMode => rasterReader.EditMode; 
        public RasterInformation Info { get; }
        public void ClearCache() { }

        /// <summary>
        /// Forwards with this reader's band index.
        /// </summary>
        public void ClearCachedStats() { rasterReader.ClearCachedStats(idx); }

        public void SetCachedStats(BandStats stats) { rasterReader.SetCachedStats(idx, stats); }

        /// <summary>
        /// Goes through the owning reader, so the original's cache lock is taken.
        /// </summary>
        public BandStats TryGetBandStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            return rasterReader.TryGetBandStats(idx, forceStatsComputation, forceHistComputation, statsMode);
        }

        public void Dispose()
        {
            // Only drops the reference. The original band itself is left alone.
            origBand = null;
        }


        #endregion
    }
}
