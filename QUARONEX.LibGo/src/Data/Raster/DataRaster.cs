/*
 * An abstract raster that holds one reader/writer and a band array supplied by a subclass, and
 * builds its raster information from the reader/writer's Info. The constructor adds each instance
 * to a static registry of weak references and registers it with a shared cache manager, both under
 * the registry lock. Most properties and metadata calls forward to the reader/writer. Three stats
 * flags switch abstract block-stats and histogram hooks on and off. The generic subclass hides the
 * untyped accessors with typed ones over the same objects and keeps a typed no-data description in
 * step with the base no-data value.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public abstract class DataRaster : RasterInformation, IDisposableEx {
    /// <summary>
    /// Twelve pixel types are listed, from the sub-byte U1/U2/U4 through integer and half precision
    /// up to float and double.
    /// </summary>
    public static readonly RasterPixelType[] SupportedPixelTypes = [
        RasterPixelType.PT_U1, RasterPixelType.PT_U2, RasterPixelType.PT_U4,
        RasterPixelType.PT_UCHAR, RasterPixelType.PT_USHORT, RasterPixelType.PT_ULONG,
        RasterPixelType.PT_CHAR, RasterPixelType.PT_SHORT, RasterPixelType.PT_LONG,
        RasterPixelType.PT_HALF, RasterPixelType.PT_FLOAT, RasterPixelType.PT_DOUBLE
    ];

    /// <summary>
    /// Most properties below forward to this object, which also supplies the Info passed to the
    /// base constructor and the initial Name.
    /// </summary>
    public readonly IRasterReaderWriter RasterReaderWriter;
    /// <summary>
    /// This holds the array reference given by the subclass. GetBandArray returns a copy of its
    /// first BandCount entries, while the indexer reads from it directly.
    /// </summary>
    private readonly IBand[] bands;
    internal readonly DataRasterStats Stats;
    /// <summary>
    /// The three flags below back the SaveXxxWhenDisposing properties. Turning any of them on
    /// enables block-stats computation, and it is disabled again only when all three are off.
    /// </summary>
    protected bool saveSeparateStatsWhenDisposing = false;
    protected bool saveHistogramWhenDisposing = false;
    protected bool saveBlockStatsWhenDisposing = false;
    
    /// <summary>
    /// This is a per-instance identity key, used both as the registry key and as the user key
    /// passed to CacheManager.AddUser.
    /// </summary>
    protected readonly KeyObject keyObject = new();
    /// <summary>
    /// The registry is shared by every raster. It holds weak references, so it does not keep a
    /// raster alive, and every access locks on the dictionary itself.
    /// </summary>
    protected static readonly Dictionary<KeyObject, WeakReference<DataRaster>> openedRasters = new();

    /// <summary>
    /// This is filled on the first GetCacheKey call and reused afterwards, so it keeps the FilePath
    /// and OpenOptions seen at that moment.
    /// </summary>
    private string? cacheKey;

    public abstract void EnableComputeBlockStatsWhenUnloadingBlock();

    public abstract void EnableComputeBlockHistWhenUnloadingBlock();

    public abstract void DisableComputeBlockStatsWhenUnloadingBlock();

    public abstract void DisableComputeBlockHistWhenUnloadingBlock();

    public abstract void ClearCachedStats();

    /// <summary>
    /// A declared no-data value is returned as is. Otherwise the exact minimum and maximum over all
    /// bands are passed to RasterHelpers.DetermineNoDataValue. If any band lacks exact stats, null
    /// is passed instead of a range. For example, bands ranging 0..100 and 5..250 give MinMax(0,
    /// 250). With zero bands the loop never runs, so MinMax(double.MaxValue, double.MinValue) is
    /// passed.
    /// </summary>
    public static double? GetTransformedNoDataValue(DataRaster raster) {
        if (raster.HasNoDataVal)
            return raster.NullableNoDataValue;

        bool statsComputed = true;

        double min = double.MaxValue;
        double max = double.MinValue;

        for (int i = 0; i < raster.BandCount; i++) {
            // ApproxIfEmpty may return approximate stats, but the isApprox check treats those the
            // same as missing ones and stops the scan.
            BandStats? stats = raster[i].TryGetStats(GetStatsMode.ApproxIfEmpty);
            if (stats != null && !stats.isApprox) {
                min = Math.Min(min, stats.min);
                max = Math.Max(max, stats.max);
            } else {
                statsComputed = false;
                break;
            }
        }

        MinMax? minMax = null;
        if (statsComputed)
            minMax = new MinMax(min, max);

        return RasterHelpers.DetermineNoDataValue(raster.PixelType, minMax);
    }

    /// <summary>
    /// This returns a snapshot of the rasters still alive, taken under the registry lock.
    /// notCleanlyDisposed counts entries whose raster has already been garbage collected while the
    /// entry is still in the registry.
    /// </summary>
    public static List<DataRaster> GetOpenedRasters(out int notCleanlyDisposed) {
        lock (openedRasters) {
            List<DataRaster> result = new List<DataRaster>(openedRasters.Count);
            notCleanlyDisposed = 0;
            foreach (WeakReference<DataRaster> weakRef in openedRasters.Values) {
                if (weakRef.TryGetTarget(out DataRaster? target)) {
                    result.Add(target);
                }
                else
                    ++notCleanlyDisposed;
            }

            return result;
        }
    }

    #region To be implemented by sub-classes

    public abstract void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> bands, IndexExtent indexExtent);

    public abstract void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> bands, List<IndexExtent> indexExtents);

    public abstract void InsertData(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, bool requestImmediateWrite);

    public abstract void InsertData(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart,
        IndexExtent sourceIndexExtent, bool requestImmediateWrite);

    public abstract void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart,
        TValueAdjustment[] adjustments, bool requestImmediateWrite) where TValueAdjustment : struct, IValueAdjustment;

    public abstract void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart,
            IndexExtent sourceIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite)
        where TValueAdjustment : struct, IValueAdjustment;

    public abstract void InsertResampled(ProcessInfo processInfo, DataRaster source, int[] bandMapping, ResamplingTypes type, double noDataThresh, bool insertNoData,
        IndexExtent targetIndexExtent, bool requestImmediateWrite);

    public abstract void InsertAdjustedResampled<TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, ResamplingTypes type, double noDataThresh,
        bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite) where TValueAdjustment : struct, IValueAdjustment;

    public abstract void InsertTransformed(ProcessInfo processInfo, ICoordTransform transf, DataRaster source, int[] bandMapping, ProjectionQuality projectionQuality,
        ResamplingTypes resamplingType, double noDataThresh,
        bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite);

    public abstract void InsertAdjustedTransformed<TValueAdjustment>(ProcessInfo processInfo, ICoordTransform transf, DataRaster source, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes resamplingType,
        double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite) where TValueAdjustment : struct, IValueAdjustment;

    public abstract void CreateReduced(ProcessInfo processInfo, int[] bandMapping, DataRaster target);

    #endregion

    #region IDiposable

    bool IDisposableEx.UsageWrapped { get; set; }

    public bool IsDisposed { get; protected set; } = false;

    /// <summary>
    /// Flush cached pixel values and loaded data of band (caution: if an unflushed block has edits, the edits will not be flushed to the file!)
    /// </summary>
    public abstract void FlushCache();

    /// <summary>
    /// Erases cached pixel values and loaded data of band (caution: if an unflushed block has edits, the edits will be lost and not written to the file!)
    /// </summary>
    public abstract void ClearCache();

    public abstract long GetCachedBytes();
    public abstract RasterBlockStats GetBlockStats(ProcessInfo processInfo, bool forceStatsComputation, bool withHist);

    public abstract void Discard();

    public abstract void Dispose();

    #endregion

    #region Constructors

    /// <summary>
    /// The band array is not copied here. Stats is sized from BandCount, which comes from the base
    /// raster information.
    /// </summary>
    protected DataRaster(IRasterReaderWriter rasterReaderWriter, ThreadSafeCacheManager cacheManager, IBand[] bandArray)
        : base(rasterReaderWriter.Info) {
        RasterReaderWriter = rasterReaderWriter;
        // CacheManager must be assigned before the AddUser call below, which passes this instance.
        CacheManager = cacheManager;

        this.Name = RasterReaderWriter.Name;
        bands = bandArray;
        Stats = new DataRasterStats(BandCount);

        // Both registrations happen under the same lock, so GetOpenedRasters never sees a raster
        // in only one of them. Because keyObject is new for each instance, Dictionary.Add never
        // meets a duplicate key here.
        lock (openedRasters) {
            openedRasters.Add(keyObject, new WeakReference<DataRaster>(this));              
            CacheManager.AddUser(keyObject, this);
        }
    }

    #endregion

    #region Properties

    public ThreadSafeCacheManager CacheManager { get; }
    public RasterInformation OrigInfo => RasterReaderWriter.OrigInfo;
    /// <summary>
    /// This reads the first band, so it throws IndexOutOfRangeException for a raster with no bands.
    /// </summary>
    public BandDataMode BandDataMode => bands[0].BandDataMode;
    /// <summary>
    /// The setter does nothing unless the raster is a real raw file and the value actually changes,
    /// so on other rasters the flag stays false.
    /// </summary>
    public bool SaveBlockStatsWhenDisposing {
        get => saveBlockStatsWhenDisposing;
        set {
            if (IsRealRawFile && value != saveBlockStatsWhenDisposing) {
                saveBlockStatsWhenDisposing = value;
                if (value) {
                    EnableComputeBlockStatsWhenUnloadingBlock();
                }
                else if (!saveSeparateStatsWhenDisposing && !saveHistogramWhenDisposing) {
                    DisableComputeBlockStatsWhenUnloadingBlock();
                }
            }
        }
    }

    /// <summary>
    /// This follows the same rules as SaveBlockStatsWhenDisposing. Turning it off disables block
    /// stats only when neither of the other two flags still needs them.
    /// </summary>
    public bool SaveSeparateStatsWhenDisposing {
        get => saveSeparateStatsWhenDisposing;
        set {
            if (IsRealRawFile && value != saveSeparateStatsWhenDisposing) {
                saveSeparateStatsWhenDisposing = value;
                
                if (value) {
                    EnableComputeBlockStatsWhenUnloadingBlock();
                }
                else if (!saveBlockStatsWhenDisposing && !saveHistogramWhenDisposing) {
                    DisableComputeBlockStatsWhenUnloadingBlock();
                }
            }
        }
    }

    public bool SaveHistogramWhenDisposing {
        get => saveHistogramWhenDisposing;
        set {
            if (IsRealRawFile && value != saveHistogramWhenDisposing) {
                saveHistogramWhenDisposing = value;
                // Histograms depend on block stats, so turning this on enables both. Turning it
                // off disables histograms, and block stats only when neither
                // SaveBlockStatsWhenDisposing nor SaveSeparateStatsWhenDisposing still wants them.
                if (value) {
                    EnableComputeBlockStatsWhenUnloadingBlock();
                    EnableComputeBlockHistWhenUnloadingBlock();
                }
                else {
                    if (!saveBlockStatsWhenDisposing && !saveSeparateStatsWhenDisposing)
                        DisableComputeBlockStatsWhenUnloadingBlock();
                    DisableComputeBlockHistWhenUnloadingBlock();
                }
            }
        }
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// When the reader/writer can copy to the target path natively, its cache is flushed first and
    /// it copies the file itself. Otherwise RasterCreator builds the copy, which is discarded if
    /// the process was canceled and disposed otherwise.
    /// </summary>
    public void CreateDirectCopy(ProcessInfo processInfo, string filePath, RasterCreationOptions creationOptions) {
        if (RasterReaderWriter.CanCreateCopy(filePath)) {
            FlushCache();
            RasterReaderWriter.CreateCopy(processInfo, filePath, creationOptions);
        }
        else {
            DataRaster? desc = RasterCreator.CreateCopy(processInfo, this, filePath, creationOptions);
            if (desc != null) {
                if (processInfo.Canceled)
                    desc.Discard();
                else
                    desc.Dispose();
            }
        }

        // RPC parameters are written to a sidecar file only when the raster has no "RPC" metadata
        // entries. For example, filePath "out.tif" gets "out.tif.rpc.xml".
        if (RpcParameters != null) {
            string[]? meta = GetMetaData("RPC");
            if (meta == null || meta.Length == 0)
                RpcParameters.SaveToXmlFile(filePath + ".rpc.xml");
        }
    }

    /// <summary>
    /// Each public accessor forwards to a protected abstract method. This lets
    /// DataRaster&lt;TPixelType&gt; hide it with a typed version of the same name, while calls
    /// through a DataRaster reference still reach the subclass implementation.
    /// </summary>
    public RasterPixels GetPixels() => getPixelsBase();
    public MappedRasterPixels GetSourcePixels(RasterBandMapping mapping) => getSourcePixelsBase(mapping);
    public MappedRasterPixels GetTargetPixels(RasterBandMapping mapping) => getTargetPixelsBase(mapping);
    public RasterBlockPixels GetBlockPixels(Index2 bindex) => getBlockPixelsBase(bindex);
    public MappedRasterBlockPixels GetSourceBlockPixels(RasterBandMapping mapping, Index2 bindex) => getSourceBlockPixelsBase(mapping, bindex);

    public MappedRasterBlockPixels GetTargetBlockPixels(RasterBandMapping mapping, Index2 bindex) => getTargetBlockPixelsBase(mapping, bindex);

    public abstract System.Type GetPixelType();
    public abstract System.Type GetBandDataType();
    protected abstract RasterPixels getPixelsBase();
    protected abstract MappedRasterPixels getSourcePixelsBase(RasterBandMapping mapping);
    protected abstract MappedRasterPixels getTargetPixelsBase(RasterBandMapping mapping);
    protected abstract RasterBlockPixels getBlockPixelsBase(Index2 bindex);
    protected abstract MappedRasterBlockPixels getSourceBlockPixelsBase(RasterBandMapping mapping, Index2 bindex);
    protected abstract MappedRasterBlockPixels getTargetBlockPixelsBase(RasterBandMapping mapping, Index2 bindex);

    /// <summary>
    /// The result is a new array, so replacing its entries does not affect the raster's own bands.
    /// </summary>
    public IBand[] GetBandArray() {
        var array = new IBand[BandCount];
        for (int i = 0; i < BandCount; ++i)
            array[i] = bands[i];
        return array;
    }

    /// <summary>
    /// The first band's block layout is used for the whole raster, applied to the full index
    /// extent.
    /// </summary>
    public BlockIndexExtentParts GetAllBlocks(SplitBlockMode splitMode = SplitBlockMode.None) {
        var band = this[0];
        var indexExtent =getFullIndexExtent();
        return band.GetRelevantBlocks(in indexExtent, splitMode);
    }

    public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode = SplitBlockMode.None) =>
        this[0].GetRelevantBlocks(in indexExtent, splitMode);

    public IBand this[int index] => bands[index];

    public string? Name { set; get; }
    public string FilePath => RasterReaderWriter.FilePath;

    public bool IsSecretFilePath => RasterReaderWriter.IsSecretFilePath;
    public string NameOrPath => RasterReaderWriter.NameOrPath;
    public bool IsRealRawFile => RasterReaderWriter.IsRealRawFile;
    public RasterReaderType ReaderType => RasterReaderWriter.ReaderType;
    public string DriverName => RasterReaderWriter.DriverName;
    public bool OnlyLocalData => RasterReaderWriter.OnlyLocalData;
    public string[] OpenOptions => RasterReaderWriter.OpenOptions;
    /// <summary>
    /// The key is built once by the static overload and cached in the cacheKey field.
    /// </summary>
    public string GetCacheKey() {
        if (cacheKey == null)
            cacheKey = GetCacheKey(FilePath, OpenOptions);
        return cacheKey;
    }
    public bool EditMode => RasterReaderWriter.EditMode;
    /// <summary>
    /// The result is true if any band reports edits. Every band is visited, with no early exit.
    /// </summary>
    public bool WasEdited {
        get {
            bool hasBeenEdited = false;
            foreach (var band in bands)
                hasBeenEdited |= band.WasEdited;
            return hasBeenEdited;
        }
    }

    public bool UsesResampleType => RasterReaderWriter.UsesResampleType;
    public ResamplingTypes ResampleType => RasterReaderWriter.ResampleType;

    /// <summary>
    /// This returns false for rasters that do not use a resample type, and in edit mode. After a
    /// successful change the cache is cleared, so later reads no longer return pixels cached under
    /// the old type.
    /// </summary>
    public bool SetResampleType(ResamplingTypes resampleType) {
        if (!UsesResampleType || EditMode)
            return false;
        if (RasterReaderWriter.SetResampleType(resampleType)) {
            ClearCache();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The change is made only when a dynamic level offset is relevant and the setting actually
    /// changes. The cache is then cleared so later reads are not served from data cached under the
    /// previous setting.
    /// </summary>
    public void SetDynamicProjectedLevelOffset(bool enabled) {
        if (RasterReaderWriter.IsDynamicLevelOffsetRelevant && RasterReaderWriter.UseDynamicLevelOffset != enabled) {
            RasterReaderWriter.UseDynamicLevelOffset = enabled;
            ClearCache();
        }
    }

    /// <summary>
    /// Blank options are dropped and the rest are joined with "|". For example, "a.tif" with
    /// ["X=1", "", "Y=2"] gives "a.tif|X=1|Y=2", and null or all-blank options give "a.tif" alone.
    /// </summary>
    public static string GetCacheKey(string filePath, string[]? openOptions) {
        string? openOptionsStr = openOptions != null
            ? string.Join("|", openOptions.Where(s => !string.IsNullOrWhiteSpace(s)))
            : null;
        if (String.IsNullOrWhiteSpace(openOptionsStr))
            return filePath;
        else
            return filePath + "|" + openOptionsStr;
    }
    public bool IsTempRaster => RasterReaderWriter.IsTempRaster;
    public string[]? GetMetaDataDomainList() => RasterReaderWriter.GetMetaDataDomainList();
    public string[]? GetMetaData(string domain) => RasterReaderWriter.GetMetaData(domain);
    public string? GetMetaDataItem(string name, string? domain) => RasterReaderWriter.GetMetaDataItem(name, domain);
    public void SetMetaDataItem(string name, string? domain, string? val) => RasterReaderWriter.SetMetaDataItem(name, domain, val);
    public bool HasUniqueValueColors(int bandIdx) => RasterReaderWriter.HasUniqueValueColors(bandIdx);
    public UniqueValueColors? GetUniqueValueColors(int bandIdx) => RasterReaderWriter.GetUniqueValueColors(bandIdx);
    public bool CanSetUniqueValueColors => RasterReaderWriter.CanSetUniqueValueColors;
    public void SetUniqueValueColors(int bandIx, UniqueValueColors uniqueValueColors) => RasterReaderWriter.SetUniqueValueColors(bandIx, uniqueValueColors);

    /// <summary>
    /// This convenience overload packs the two start coordinates into an Index2 and calls the
    /// abstract InsertData.
    /// </summary>
    public void InsertData(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData,
        int targetStartX,
        int targetStartY, bool requestImmediateWrite) {
        InsertData(processInfo, source, bandMapping, insertNoData, new Index2(targetStartX, targetStartY),
            requestImmediateWrite);
    }

    /// <summary>
    /// Target band i is filtered from source band bandMapping[i]. When bandMapping is null, a
    /// default mapping from RasterHelpers sized to the target's band count is used, and the
    /// per-band work is delegated to IBand.CreateFilteredVersion.
    /// </summary>
    public void CreateFilteredVersion(ProcessInfo processInfo, int[]? bandMapping, DataRaster target,
        FilterKernel filterKernel) {
        bandMapping ??= RasterHelpers.GetDefaultMapping(target.BandCount);

        for (int i = 0; i < bandMapping.Length; ++i) {
            this[bandMapping[i]].CreateFilteredVersion(processInfo, target[i], filterKernel);
        }
    }

    public DVector2 MapToOrigDPixel(DVector2 mapCoord) => RasterReaderWriter.MapToOrigDPixel(mapCoord);
    public DVector2 OrigDPixelToMap(DVector2 pixelCoord) => RasterReaderWriter.OrigDPixelToMap(pixelCoord);

    #endregion
}

#region DataRaster<TPixelType> class

/// <summary>
/// This is the typed raster over an unmanaged binary-number pixel type. It stores the same
/// reader/writer and band array given to the base constructor under typed fields, and hides the
/// untyped indexer and pixel accessors with typed ones.
/// </summary>
public abstract class DataRaster<TPixelType> : DataRaster
    where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType> {
    public readonly NoDataInfo<TPixelType> NoDataInfo;
    /// <summary>
    /// This hides the base field but refers to the same object, so both views of the raster read
    /// and write through one reader/writer.
    /// </summary>
    public new readonly IRasterReaderWriter<TPixelType> RasterReaderWriter;
    private readonly IBand<TPixelType>[] bands;

    protected DataRaster(IRasterReaderWriter<TPixelType> rasterReaderWriter, ThreadSafeCacheManager cacheManager, IBand<TPixelType>[] bandArray)
        : base(rasterReaderWriter, cacheManager, bandArray) {
        RasterReaderWriter = rasterReaderWriter;
        bands = bandArray;
        // This is built from the base no-data value at construction time and afterwards updated
        // only through the SetNoDataVal override below.
        NoDataInfo = new NoDataInfo<TPixelType>(NullableNoDataValue);
    }

    /// <summary>
    /// NoDataInfo is refreshed only when the base class reports an actual change, which keeps it
    /// matching NullableNoDataValue.
    /// </summary>
    public override bool SetNoDataVal(double? newNoDataVal) {
        bool changed = base.SetNoDataVal(newNoDataVal);
        if (changed)
            NoDataInfo.SetNullableNoDataValue(NullableNoDataValue);
        return changed;
    }

    public new RasterPixels<TPixelType> GetPixels() => getPixelsBaseGen();
    public new MappedRasterPixels<TPixelType> GetSourcePixels(RasterBandMapping mapping) => getSourcePixelsBaseGen(mapping);
    public new MappedRasterPixels<TPixelType> GetTargetPixels(RasterBandMapping mapping) => getTargetPixelsBaseGen(mapping);
    protected abstract RasterPixels<TPixelType> getPixelsBaseGen();
    protected abstract MappedRasterPixels<TPixelType> getSourcePixelsBaseGen(RasterBandMapping mapping);
    protected abstract MappedRasterPixels<TPixelType> getTargetPixelsBaseGen(RasterBandMapping mapping);
    /// <summary>
    /// These hide the base methods rather than overriding them. A call through a plain DataRaster
    /// reference still goes to getBlockPixelsBase and its siblings, so subclasses must implement
    /// both sets.
    /// </summary>
    public new abstract RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex);
    public new abstract MappedRasterBlockPixels<TPixelType> GetSourceBlockPixels(RasterBandMapping mapping, Index2 bindex);
    public new abstract MappedRasterBlockPixels<TPixelType> GetTargetBlockPixels(RasterBandMapping mapping, Index2 bindex);

    /// <summary>
    /// This returns the same band object as the base indexer, typed as IBand&lt;TPixelType&gt;.
    /// </summary>
    public new IBand<TPixelType> this[int index] => bands[index];

}

#endregion
