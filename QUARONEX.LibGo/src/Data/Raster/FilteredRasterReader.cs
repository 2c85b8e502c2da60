using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System.Numerics;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// A <c>RasterReaderWriter</c> that provides a proxy for an original <c>RasterReaderWriter</c> using
/// a filter kernel (which is fire-and-forget owned).
/// </summary>
/// <typeparam name="TPixelType">The pixel type for the raster reader/writer.</typeparam>
public sealed class FilteredRasterReader<TPixelType>
    : RasterReaderWriter<TPixelType>, IOtherRasterReaderWriter<TPixelType>
    where TPixelType: unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Ownership of the source raster is held through this usage, not through the raster itself.
    /// </summary>
    private readonly Usage<DataRaster> origRasterUsage;
    private DataRaster origRaster => origRasterUsage.Resource;
    private readonly FilterKernel filterKernel;
    private readonly PinnedAllocatorMode allocatorMode;

    /// <summary>
    /// Gets the type (specific API type, like SAFE, HTTP etc.) of the reader/writer.
    /// </summary>
    public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

    /// <summary>
    /// Gets the actual filtered raster reader type.
    /// </summary>
    public OtherRasterReaderType OtherRasterReaderType => OtherRasterReaderType.Filtered;

    /// <summary>
    /// Gets the maximum possible pyramid level (0 = original raster, 1 ... = up to downsampled pyramids).
    /// </summary>
    public override int GetMaxPyramidLevel() => origRaster.RasterReaderWriter.GetMaxPyramidLevel();

    /// <summary>
    /// Gets a value whether this raster uses only local data (i.e., data that are surely already available
    /// locally) when reading. No remote raster data reading should be needed in this case
    /// (which leads to advise read when OnlyLocalData is true having no effect).
    /// This is used to configure the appropriate thread count and much more for reading.
    /// </summary>
    public override bool OnlyLocalData => origRaster.OnlyLocalData;

    /// <summary>
    /// Internal method that lets <c>RasterReaderWriter</c> tell this raster
    /// how it can best load the data regions of interest to read later on accesses.
    /// </summary>
    public override void AdviseReadInternal(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents)
    {
        // just translate the extents by filter margins to load all data required for filtered access
        var adjustedMissingExtents = missingExtents.ToList();
        // The span aliases the list's backing array, so Adjust mutates the stored extents in
        // place; IndexExtent must stay a struct for this to work, and the list must not grow while
        // the span is held.
        var adjustedMissingExtentsSpan = CollectionsMarshal.AsSpan(adjustedMissingExtents);
        for (int i = 0; i < adjustedMissingExtentsSpan.Length; i++)
            if (!adjustedMissingExtentsSpan[i].isEmpty)
                adjustedMissingExtentsSpan[i].Adjust(filterKernel.FilterExtent.Start, filterKernel.FilterExtent.End);

        // Only the widened extents reach the source; the caller's enumerable is left unchanged
        // because it was copied into a new list first.
        origRaster.AdviseRead(processInfo, bands, adjustedMissingExtents);
    }

    /// <summary>
    /// The native block setup of this raster.
    /// </summary>
    public override RasterBlockSetup NativeBlockSetup { get; }

    /// <summary>
    /// If positive, this is used as the number of the worker threads for the processing of the data.
    /// </summary>
    public int WorkerThreadCount = ApplicationInfo.WorkerThreadCount;

    /// <summary>
    /// Creates an instance of the <c>FilteredRasterReader</c> class.
    /// </summary>
    /// <param name="origRasterOffer">The original raster to be filtered.</param>
    /// <param name="filterKernel">The kernel used for filtering.</param>
    public FilteredRasterReader(UsageOffer<DataRaster> origRasterOffer, FilterKernel filterKernel, int workerThreadCount = -1)
    {
        // Taking the offer makes this reader a co-owner of the original raster; the matching
        // release is in Dispose.
        origRasterUsage = origRasterOffer.Take();

        // NOTE: We need to set OrigProcessingPixelType, always !!!!!!!!
        info = new RasterInformation(origRaster, NumericConverter<TPixelType>.PixelType);

        // Original information comes from the source reader, so consumers see the unfiltered
        // raster's native properties rather than those of this proxy.
        origInfo = origRasterUsage.Resource.RasterReaderWriter.OrigInfo;
        editMode = false;
        isTempRaster = false;
        filePath = origRaster.FilePath;
        isSecretFilePath = origRaster.IsSecretFilePath;
        isRealRawFile = false;
        // The suffix keeps the proxy distinguishable from its source wherever rasters are listed
        // by name.
        name = origRaster.Name + "_Filtered";
        this.filterKernel = filterKernel;
        // This overwrites the field initializer, so the default of -1 replaces the
        // application-wide thread count whenever no count is passed.
        this.WorkerThreadCount = workerThreadCount;
    }

    /// <summary>
    /// Returns the native block size of the raster as itemx and items.
    /// If the native block size is undefined (all pixels on raster), both returned values are negative.
    /// </summary>
    public override void GetNativeBlockSize(out int w, out int h)
    {
        // Negative sizes mean no native blocking, since a filtered pixel depends on neighbours
        // across block borders of the source.
        w = h = -1;
    }

    /// <summary>
    /// Flush caches.
    /// </summary>
    public override void FlushCache() { }

    /// <summary>
    /// Disposes the resources used by the instance of this class.
    /// Called by self's Dispose().
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Only managed disposal releases the usage; a finalizer path must not touch another
        // managed object.
        if (disposing)
        {
            origRasterUsage.Dispose(); // otherwise a leak indeed
        }
    }

    /// <summary>
    /// Clear cached raster characteristics, i.e., recompute next time on demand
    /// for the next requests of that information.
    /// </summary>
    public override void ClearCachedStats()
    {
        // nothing to do, since no own cache (but external, the underlying raster should take care)
    }

    /// <summary>
    /// Each pixel of the block gets the kernel applied around the same pixel of the source band;
    /// where the kernel gives no value, the no-data value is written if insertNoData is set.
    /// </summary>
    public void FillBlock(int bandIndex, bool insertNoData, BlockPixels<TPixelType> targetBlock)
    {
        var extent = targetBlock.GetIndexExtent();
        using var source = origRaster[bandIndex].GetPixels();
        double noData = targetBlock.NoDataInfo.DoubleNoDataValue;
        for (int y = extent.Start.Y; y <= extent.End.Y; y++)
        {
            for (int x = extent.Start.X; x <= extent.End.X; x++)
            {
                if (source.TryGetInterpolatedValue(filterKernel, x, y, out double value))
                    targetBlock.SetDoubleClamped(x, y, value);
                else if (insertNoData)
                    targetBlock.SetDouble(x, y, noData);
            }
        }
    }

    public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
        => FillBlockFromOther(this, blockSetup, bandIndex, block, initValue, allocatorMode);

    public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// If stats are already cached return them, otherwise return <c>null</c>.
    /// </summary>
    public override BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        => null;
}

/// <summary>
/// A helper class for creating a MosaicRasterReader instance.
/// </summary>
public static class MosaicRasterReader
{
    /// <summary>
    /// Create and return a MosaicRasterReader instance for a given raster path, raster information,
    /// a shared raster catalog cache and raster item list.
    /// </summary>
    public static IRasterReaderWriter CreateMosaicRasterReader(string filePath, RasterInformation info,
        SharedUsageOffer<RasterCatalogCache> rasterCatalogCache, List<VirtualRasterItem> rasterItems,
        ProjectionQuality? projectionQuality = null, string name = null, int featheringPixels = 0, bool allowPersistedStats = true)
    {
        // The concrete pixel type is resolved at run time, and Generics.Call rebinds the generic
        // helper from the placeholder DummyNumber to that type.
        var type = RasterInformation.GetPixelType(info.PixelType);
        return (IRasterReaderWriter)Generics.Call(createMosaicReaderGenHelper<DummyNumber>,
            filePath, info, rasterCatalogCache, rasterItems, projectionQuality, name, featheringPixels, allowPersistedStats, type);
    }
    private static MosaicRasterReader<TPixelType> createMosaicReaderGenHelper<TPixelType>(string filePath, RasterInformation info,
        SharedUsageOffer<RasterCatalogCache> rasterCatalogCache, List<VirtualRasterItem> rasterItems,
        ProjectionQuality? projectionQuality = null, string name = null, int featheringPixels = 0, bool allowPersistedStats = true)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        // The per-mosaic reader cache holds twice as many entries as the shared catalog cache
        // allows, so every catalog entry can keep a reader open alongside one being replaced.
        OtherReaderCache<TPixelType> c = new(2 * rasterCatalogCache.Resource.MaxCount);
        var localSharedResourcePool = new SharedResourcePool<OtherReaderCache<TPixelType>>();
        var localSharedCache = localSharedResourcePool.MakeShared(c);

        // Disposing the local share only drops this method's hold; the reader keeps the cache
        // alive through the share it was offered, so it outlives this block.
        using (localSharedCache) 
        {
            return new MosaicRasterReader<TPixelType>(filePath, info, rasterCatalogCache, localSharedCache.OfferShare(), rasterItems,
                projectionQuality, name, 0, featheringPixels, allowPersistedStats);
        }
    }
}
