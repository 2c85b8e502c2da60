using QUARONEX.LibGo.Raster;
using static System.Runtime.InteropServices.JavaScript.JSType;
using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.Data.Raster
{
    public enum InsertDataMode
    {
        /// <summary>
        /// no checks are performed, the raster data is inserted regardless of no data values.
        /// </summary>
        Direct,
        /// <summary>
        /// same as direct but the no data values are set in the target raster file
        /// </summary>
        DirectWithNoData,
        /// <summary>
        /// all no data values from the source file are replaced by another value given in the control variable
        /// </summary>
        FillNoData,
        /// <summary>
        /// all no data pixels are not changed in the target raster file
        /// </summary>
        SkipNoData,
        /// <summary>
        /// all no data pixels in the target raster file are not changed
        /// </summary>
        SkipTargetNoData,
        // names Band.PrepareInsertData gives: copy all values as they are, or set the target's no data where the source has none
        NoDataIgnored = Direct,
        NoDataNotIgnored = DirectWithNoData,
    };

    /// <summary>
    /// Kind of wrapper that a reader forms around another reader.
    /// </summary>
    public enum OtherRasterReaderType
    {
        Direct,
        Resampled,
        Projected,
        Filtered,
    };

    /// <summary>
    /// Defines how much time is allocated to project raster tiles in each block process. Increasing this number can significantly speed up.
    /// benchmark example: 
    /// the projection ProjectionQuality.Medium, and the projection change allows to process 600 MPixel / second
    /// the projection ProjectionQuality.Full, and the same projection change allows to process 30 MPixel / second
    /// as both raster only have about 100 MPixel  it takes 170 ms vs. 3400 ms for a complete processing (way more for cached rasters!)
    /// </summary>
    public enum ProjectionQuality
    {
        /// <summary>
        /// The value is the time budget: a higher value trades accuracy for speed, and Full does
        /// exact projection.
        /// </summary>
        Full = 0,
        High = 32,
        Medium = 64, // default
        Low = 128,
        UltraLow = 128 * 2,
        Exact = Full, // name RasterBlockHelpers gives it
        NearlyExact = High, // names RpcTransformDem gives the DEM projection qualities
        Quarter = Low,
    };

    public enum PyramidLevelBias
    {
        High = 0,   // default: one pixel stored in the overview image covers 1 up to 4 pixels in the original image
        Normal,
        Low,
        VeryLow,       // each pixel in the original image is covered by one pixel in the overview image
    };
    
    public enum PyramidResampleType
    {
        NONE = 0,
        NEAREST,
        AVERAGE,
        GAUSS,
        CUBIC,
        LANCZOS,
    }

    /// <summary>
    /// Flags for the state of a cached block.
    /// </summary>
    [Flags]
    public enum RasterBlockFlags : byte
    {
        Nothing = 0,
        HasData = 1,
        IsUnsaved = 2,
        WasEdited = 4,
        WriteRequest = 8,
        IsPinned = 16,
        /// <summary>
        /// Setting a pixel marks the block as having data, as edited and as unsaved.
        /// </summary>
        PixelSet = IsUnsaved | WasEdited | HasData,
        /// <summary>
        /// A write request counts only while the block is still unsaved.
        /// </summary>
        ValidWriteRequest = WriteRequest | IsUnsaved,
        /// <summary>
        /// After a successful write only these flags remain, which clears IsUnsaved and
        /// WriteRequest.
        /// </summary>
        FlagsToKeepAfterWrite = HasData | WasEdited,
    }

    public enum RasterReaderType
    {
        SEGY,
        RaLe,       // raster file
        DataRasterReader, // or StatsStoringRasterReader  or DoubleBufferRasterReader
        GDAL,
        ESRI,
        WMS,
        BinStorage,
        ImageTileBinStorage,
        BitmapSourceWic, // image decoded through a WIC bitmap source (png and other images with alpha)
        // names the GDAL reader and its callers give it
        GDALRaw = GDAL,
        Gdal = GDAL,
        BinaryStorageImage = BinStorage,
        GPUBinaryStorageImage = ImageTileBinStorage,
    };

    public enum ReaderStatsAction
    {
        None,       // if not needed, do not call the GdalReader for saving stats
        Remove,      // if no stats are available (could not be retrieved) then remove stats (or mark as failed)
        Set,        // save the retrieved stats at the end
        Save = Set, // name DataRaster gives it
        Compute,    // no stats at hand: the reader computes them when saving
        // names the GDAL reader gives them
        Keep = None,
        Invalidate = Remove,
        Approximate = Set,
    }

    /// <summary>
    /// define the state of the RasterInfoAndStats
    /// </summary>
    [Flags]
    public enum ReaderStatsMode : byte
    {
        Nothing = 0,
        TriedGettingApprox = 1,
        ForcedStatsApprox = 2,
        ForcedStatsAndHistApprox = 4,
        TriedGettingFull = 8,
        ForcedStatsFull = 16,
        ForcedStatsAndHistFull = 32,
    }

    [Flags]
    public enum SaveStatsMode : byte
    {
        /// <summary>
        /// do not write to file
        /// </summary>
        DoNothing = 0,

        /// <summary>
        /// remove stats
        /// </summary>
        RemoveStats= 1,      

        /// <summary>
        /// save the retrieved stats at the end
        /// </summary>
        SaveStats = 2 + RemoveStats,

        /// <summary>
        /// these stats come from the GdalReader
        /// </summary>
        ReaderStats = 4 + RemoveStats,      
    }

    public enum SplitBlockMode
    {
        None,
        SplitSimple,
        // Callers name the same two modes: whole blocks, or blocks split for several worker threads.
        NoSplit = None,
        Single = None,
        WholeBlocks = None,
        ByPixels = None,
        Split = SplitSimple,
        FromThreadCount = SplitSimple,
        ThreadBlocks = SplitSimple,
        ByBlocks = SplitSimple,
        Lines = SplitSimple,
    }
    
}
