/*
 * Manages a raster together with its pyramid levels, where level 0 is the full-resolution raster
 * and each higher level halves the size. Level rasters are created lazily in getLevelRasterUsage
 * and held as shared usages in the levels array. A level comes from a real pyramid level if the
 * reader offers one; otherwise it is resampled on the fly from a lower level. Helpers pick a level
 * from a pixel budget or from a target cell size. Each instance registers a weak reference in a
 * static registry in its constructor, and Dispose removes it again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class ManagedRasterDataLevels : IDisposableEx
{
    /// <summary>
    /// When true, a missing level is resampled from the level directly below it, creating that
    /// level first if needed. When false, the nearest lower level already created is used, falling
    /// back to level 0, which is always built on demand.
    /// </summary>
    public static bool UseCascadedOnTheFlyResampler = true;

    /// <summary>
    /// Keyed by each instance's own keyObject and holding weak references, so the registry does not
    /// keep instances alive. An entry whose target was collected without Dispose having removed it
    /// counts as not cleanly disposed.
    /// </summary>
    private static readonly Dictionary<KeyObject, WeakReference<ManagedRasterDataLevels>> _openedRasterDataLevels =
        new Dictionary<KeyObject, WeakReference<ManagedRasterDataLevels>>();
    /// <summary>
    /// Read only by trackInstance, which runs only in DEBUG builds.
    /// </summary>
    public static bool CollectStackTrace = true;
    /// <summary>
    /// Serializes lazy creation of entries in levels for the public GetLevelRaster and
    /// GetLevelRasterOffer calls.
    /// </summary>
    private readonly object lockObject = new object();
    private readonly KeyObject keyObject = new KeyObject();

    /// <summary>
    /// Passed to GetRasterData when level rasters are created.
    /// </summary>
    private readonly bool hasData;
    /// <summary>
    /// Indexed by level number, with length MaxLevel + 1; a slot stays null until that level is
    /// first requested or is supplied at construction.
    /// </summary>
    private readonly SharedUsage<IRasterData>[] levels;
    /// <summary>
    /// Stays true once any no-data change took effect, so levels created later still receive the
    /// overridden value.
    /// </summary>
    private bool noDataValueWasChanged;
    /// <summary>
    /// Filled on the first GetCacheKey call and reused afterwards, so later changes to
    /// OnTheFlyResampleType do not alter it.
    /// </summary>
    private string cacheKey;

    /// <summary>
    /// Returns a snapshot of instances still alive. The count covers registry entries whose target
    /// has already been garbage collected.
    /// </summary>
    public static List<ManagedRasterDataLevels> GetOpenedRasterDataLevels(out int notCleanlyDisposed)
    {
        lock (_openedRasterDataLevels)
        {
            var result = new List<ManagedRasterDataLevels>(_openedRasterDataLevels.Count);
            notCleanlyDisposed = 0;

            foreach (var weakReference in _openedRasterDataLevels.Values)
            {
                if (weakReference.TryGetTarget(out var value))
                {
                    result.Add(value);
                }
                else
                {
                    notCleanlyDisposed++;
                }
            }

            return result;
        }
    }

    #region Construction

    /// <summary>
    /// Uses the given raster as level 0 and takes its reader for the other levels.
    /// </summary>
    public static ManagedRasterDataLevels Create(IRasterData fullRaster, bool hasData, ResamplingTypes levelResampleType, ThreadSafeCacheManager cacheManager) =>
        new ManagedRasterDataLevels(fullRaster.RasterReaderWriter, fullRaster, hasData, levelResampleType, cacheManager);

    /// <summary>
    /// Level 0 is left null here and is created from the reader on first access.
    /// </summary>
    public static ManagedRasterDataLevels Create(IRasterReaderWriter rasterReader, bool hasData, ResamplingTypes levelResampleType, ThreadSafeCacheManager cacheManager) =>
        new ManagedRasterDataLevels(rasterReader, null, hasData, levelResampleType, cacheManager);

    /// <summary>
    /// A null cache manager makes the constructor fall back to ThreadSafeCacheManager.Global.
    /// </summary>
    public static ManagedRasterDataLevels Create(IRasterReaderWriter rasterReader, ResamplingTypes levelResampleType) =>
        new ManagedRasterDataLevels(rasterReader, null, true, levelResampleType, null);

    /// <summary>
    /// Always wraps the source levels in a projected reader, starting at levelOffset, without
    /// checking whether projecting is needed.
    /// </summary>
    public static ManagedRasterDataLevels CreateTransformedLevels(SharedUsageOffer<ManagedRasterDataLevels> levels, int levelOffset, ISpatRef targetSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform, ProjectionQuality qual, ResamplingTypes resampleType, ThreadSafeCacheManager cacheManager) =>
        new ManagedRasterDataLevels(
            ProjectedRasterReader.CreateProjectedReader(
                ProjectedRasterReader.CreateTransformedRasterInfo(
                    levels.Resource.FullRasterInfo, IRasterData.GetTransformedNoDataValue(levels.Resource.GetFullRaster()),
                    fwTransform, bwTransform, targetSpatRef, null, null),
                fwTransform, bwTransform, qual, resampleType, levels.Resource.GetFullRasterOffer(),
                levels, levelOffset),
            null, true, resampleType, cacheManager);

    public static ManagedRasterDataLevels CreateProjectedLevelsIfNeededAndPossible(SharedUsageOffer<ManagedRasterDataLevels> levels, int levelOffset, ISpatRef targetSpatRef, ProjectionQuality? overrideQual, ResamplingTypes resampleType, ThreadSafeCacheManager cacheManager, out ICoordTransform fwTransform, out ICoordTransform bwTransform) =>
        CreateProjectedLevelsIfNeededAndPossible(levels, levelOffset, targetSpatRef, false, null, false, false, false, overrideQual, resampleType, cacheManager, out fwTransform, out bwTransform);

    /// <summary>
    /// Returns null when GetProjectedRasterInfoIfNeededAndPossible gives no raster info; the out
    /// transforms are still set by that call. A non-null overrideQual replaces the quality it
    /// computed.
    /// </summary>
    public static ManagedRasterDataLevels CreateProjectedLevelsIfNeededAndPossible(SharedUsageOffer<ManagedRasterDataLevels> levels, int levelOffset, ISpatRef targetSpatRef, bool allowRpc, SharedUsageOffer<ManagedRasterDataLevels> dem, bool highQualityDemResampling, bool demIsGeoidal, bool noDataIfDemNoData, ProjectionQuality? overrideQual, ResamplingTypes resampleType, ThreadSafeCacheManager cacheManager, out ICoordTransform fwTransform, out ICoordTransform bwTransform)
    {
        ProjectionQuality qual;
        var rasterInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(levels.Resource.FullRasterInfo, IRasterData.GetTransformedNoDataValue(levels.Resource.GetFullRaster()), targetSpatRef, allowRpc, dem, highQualityDemResampling, demIsGeoidal, noDataIfDemNoData, out fwTransform, out bwTransform, out qual);

        if (rasterInfo == null)
        {
            return null;
        }

        if (overrideQual != null)
            qual = overrideQual.Value;

        var projectedReader = ProjectedRasterReader.CreateProjectedReader(rasterInfo, fwTransform, bwTransform, qual, resampleType, levels.Resource.GetFullRasterOffer(), levels, levelOffset);

        return new ManagedRasterDataLevels(projectedReader, null, true, resampleType, cacheManager);
    }
    #endregion Construction

    #region Cache Key

    public string GetCacheKey()
    {
        if (cacheKey == null)
            cacheKey = GetCacheKey(FilePath, OpenOptions, OnTheFlyResampleType);

        return cacheKey;
    }

    /// <summary>
    /// Whitespace-only options are dropped. For example, type T, path "a.tif" and options ["X=1", "
    /// ", "Y=2"] give "T_a.tif|X=1|Y=2". Without usable options the key is "T_a.tif", and a null or
    /// empty path is returned unchanged.
    /// </summary>
    public static string GetCacheKey(string filePath, string[] openOptions, ResamplingTypes levelResamplingType)
    {
        string openOptionsStr = openOptions != null ? string.Join("|", openOptions.Where(s => !string.IsNullOrWhiteSpace(s))) : null;
        if (string.IsNullOrWhiteSpace(openOptionsStr))
        {
            return string.IsNullOrEmpty(filePath) ? filePath : levelResamplingType + "_" + filePath;
        }

        return levelResamplingType + "_" + filePath + "|" + openOptionsStr;
    }

    #endregion Cache Key

    public ThreadSafeCacheManager CacheManager { get; }

    public string Name { get; set; }

    #region Properties

    public string FilePath => RasterReaderWriter.FilePath;

    public string[] OpenOptions => RasterReaderWriter.OpenOptions;

    public bool IsSecretFilePath => RasterReaderWriter.IsSecretFilePath;

    /// <summary>
    /// This path or name can not be used to access the raster data, but it can be used to show the user what raster he is currently editing.
    /// </summary>
    public string NameOrPath => RasterReaderWriter.NameOrPath;

    public IRasterReaderWriter RasterReaderWriter { get; }

    public bool HasUniqueValueColors(int bandIdx)
    {
        return RasterReaderWriter.HasUniqueValueColors(bandIdx);
    }

    public UniqueValueColors GetUniqueValueColors(int bandIdx)
    {
        return RasterReaderWriter.GetUniqueValueColors(bandIdx);
    }

    public bool EditMode => RasterReaderWriter.EditMode;

    /// <summary>
    /// A raster whose reader reports a maximum pyramid level of 0 offers only level 0.
    /// </summary>
    public bool SupportsLevels
    {
        get
        {
            return MaxLevel > 0;
        }
    }

    public bool HasPyramids => RasterReaderWriter.HasPyramids;

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// This is careful and will dispose only those levels which are not used anywhere else.
    /// </summary>
    public void DisposeSubLevels()
    {
        // Level 0 is kept. Clearing each slot makes the next request for that level build a new
        // one.
        for (int i = 1; i <= MaxLevel; i++)
        {
            levels[i]?.Dispose();
            levels[i] = null;
        }
    }

    /// <summary>
    /// This clears the cache used by each sub level.
    /// </summary>
    public void ClearSubLevelsCache()
    {
        for (int i = 1; i <= MaxLevel; i++)
        {
            // Only levels that were already created are touched, and sub levels never save
            // changes.
            levels[i]?.Resource.ClearCache(false);
        }
    }

    /// <summary>
    /// This clears the cache used by any level.
    /// </summary>
    public void ClearCache(bool saveChanges)
    {
        // saveChanges applies to level 0 only.
        levels[0]?.Resource.ClearCache(saveChanges);

        ClearSubLevelsCache();
    }

    /// <summary>
    /// This clears the cached stats of any level.
    /// </summary>
    public void ClearCachedStats()
    {
        for (int i = 0; i <= MaxLevel; i++)
        {
            levels[i]?.Resource.ClearCachedStats();
        }
    }

    public int MaxLevel { get; }

    public ResamplingTypes OnTheFlyResampleType { get; private set; }

    public RasterInformation FullRasterInfo { get; }

    /// <summary>
    /// This makes use of the static UseCascadedOnTheFlyResampler
    /// </summary>
    public static void GetLevelSize(int fullWidth, int fullHeight, int newLevelIdx, out int newWidth, out int newHeight)
    {
        if (newLevelIdx < 0)
        {
            throw new Exception("Invalid Pyramid Level");
        }

        newWidth = (int)Math.Ceiling(fullWidth / (double)(1 << newLevelIdx));
        newHeight = (int)Math.Ceiling(fullHeight / (double)(1 << newLevelIdx));
    }

    public bool IsRealRawFile => RasterReaderWriter.IsRealRawFile;

    public bool OnlyLocalData => RasterReaderWriter.OnlyLocalData;

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// The Conditional attribute removes calls to this method from builds without DEBUG defined.
    /// </summary>
    [Conditional("DEBUG")]
    private void trackInstance()
    {
        UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    [Conditional("DEBUG")]
    private void stopTracking()
    {
        UndisposedObjectTracker.StopTracking(this);
    }

    /// <summary>
    /// MaxLevel, FullRasterInfo and the size of levels are fixed here from the reader, so the level
    /// count cannot change over the object's life.
    /// </summary>
    private ManagedRasterDataLevels(IRasterReaderWriter rasterReader, IRasterData fullRaster, bool hasData, ResamplingTypes levelResampleType, ThreadSafeCacheManager cacheManager)
    {
        RasterReaderWriter = rasterReader;
        this.hasData = hasData;
        CacheManager = cacheManager;

        Name = rasterReader.Name;

        if (CacheManager == null)
        {
            CacheManager = ThreadSafeCacheManager.Global;
        }

        OnTheFlyResampleType = levelResampleType;

        MaxLevel = rasterReader.GetMaxPyramidLevel();
        FullRasterInfo = new RasterInformation(rasterReader.Info);
        levels = new SharedUsage<IRasterData>[MaxLevel + 1];
        levels[0] = fullRaster != null ? SharedRasterDataPool.Default.MakeShared(fullRaster) : null;

        lock (_openedRasterDataLevels)
        {
            _openedRasterDataLevels.Add(keyObject, new WeakReference<ManagedRasterDataLevels>(this));
        }
    }

    /// <summary>
    /// Levels created later take the new type from OnTheFlyResampleType. Already created levels are
    /// updated only if they report UsesResampleType.
    /// </summary>
    public void SetOnTheFlyResampleType(ResamplingTypes resampleType)
    {
        OnTheFlyResampleType = resampleType;

        foreach (SharedUsage<IRasterData> level in levels)
        {
            if (level != null)
            {
                if (level.Resource.UsesResampleType)
                {
                    level.Resource.SetResampleType(resampleType);
                }
            }
        }
    }

    /// <summary>
    /// Returns whether FullRasterInfo accepted a change. Only then is the value pushed to every
    /// created level; levels created later get it through noDataValueWasChanged.
    /// </summary>
    public bool SetNoDataVal(double? newNoDataVal)
    {
        bool val = FullRasterInfo.SetNoDataVal(newNoDataVal);

        noDataValueWasChanged |= val;
        if (val)
        {
            foreach (SharedUsage<IRasterData> level in levels)
            {
                level?.Resource.SetNoDataVal(newNoDataVal);
            }
        }

        return val;
    }

    /// <summary>
    /// Counts halvings until a side falls below the block size or the raster reaches 1x1. The level
    /// that first falls below is still counted. For example, 1000x1000 with 256x256 blocks gives
    /// level 1 (500) and level 2 (250 &lt; 256), so it returns 2. A raster already smaller than one
    /// block returns 0.
    /// </summary>
    public static int GetMaxPyramidLevel(int width, int height, int blockSizeX, int blockSizeY)
    {
        if (width >= blockSizeX && height >= blockSizeY)
        {
            int result = 0;
            for (int i = 1; i < 30; i++) //i<30 is just a fallback, but this will never be a problem. A 100,000^2 needs only 17 levels with a blocksize of 1x1. This is a special case.
            {
                result++;
                int scaledWidth = (int)Math.Ceiling(width / (double)(1 << i));
                int scaledHeight = (int)Math.Ceiling(height / (double)(1 << i));
                if (scaledWidth < blockSizeX || scaledHeight < blockSizeY || (scaledWidth == 1 && scaledHeight == 1))
                {
                    break;
                }
            }

            return result;
        }

        return 0;
    }

    public bool IsTempRaster => RasterReaderWriter.IsTempRaster;

    bool IDisposableEx.UsageWrapped { get; set; }

    /// <summary>
    /// Converts the extent to a pixel range and clamps an empty range to zero width or height.
    /// </summary>
    public int GetSuggestedLevelForPixelCount(long maxSize, Extent extent)
    {
        FullRasterInfo.getRelevantPixelRange(extent, out int startX, out int startY, out int endX, out int endY);

        int subW = Math.Max(0, endX - startX + 1);
        int subH = Math.Max(0, endY - startY + 1);
        return GetSuggestedLevelForPixelCount(maxSize, subW, subH);
    }

    public int GetSuggestedLevelForPixelCount(long maxSize)
    {
        return GetSuggestedLevelForPixelCount(maxSize, FullRasterInfo.Width, FullRasterInfo.Height);
    }

    /// <summary>
    /// Halves both sides, rounding up, until width times height fits maxSize or MaxLevel is
    /// reached. For example, 4000x3000 with maxSize 1,000,000 goes 12M, then 3M, then 750K, so it
    /// returns 2 if MaxLevel allows.
    /// </summary>
    public int GetSuggestedLevelForPixelCount(long maxSize, int fullWidth, int fullHeight)
    {
        if (maxSize < 1)
            throw new ArgumentOutOfRangeException(nameof(maxSize));

        int level = 0;
        for (long currentW = fullWidth, currentH = fullHeight; currentW * currentH > maxSize && level < MaxLevel; level++, currentW = (int)(currentW / 2.0 + 0.5), currentH = (int)(currentH / 2.0 + 0.5))
        {
        }

        return level > MaxLevel ? MaxLevel : level;
    }

    /// <summary>
    /// Steps up while the requested cell size exceeds the threshold times the level's cell size,
    /// using only the X cell size. For example, full cell 1, request 5 and threshold 1.7: 5 &gt;
    /// 1.7 gives level 1 (cell 2), 5 &gt; 3.4 gives level 2 (cell 4), and 5 &gt; 6.8 fails, so the
    /// result is 2. minLevel is applied next, then the result is clamped to MaxLevel.
    /// </summary>
    public int GetSuggestedLevel(double cellsize, double oversamplingThreshold = 1.7, int minLevel = 0)
    {
        int level = 0;
        double levelCellsize = FullRasterInfo.CellSize.X;

        while (cellsize > oversamplingThreshold * levelCellsize && level < MaxLevel)
        {
            level++;
            levelCellsize = FullRasterInfo.CellSize.X * (1 << level);
        }

        if (level < minLevel)
            level = minLevel;

        return level > MaxLevel ? MaxLevel : level;
    }

    public int GetSuggestedLevel(Extent extent, int width)
    {
        // Map units per output pixel serve as the requested cell size.
        return GetSuggestedLevel(extent.Width / width);
    }

    public int GetSuggestedLevel(Extent extent, int width, ISpatRef spatialReference)
    {
        // Brings the extent into the raster's spatial reference before measuring its width; the
        // transform is disposed right after use.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(FullRasterInfo.SpatRef, spatialReference))
        {
            var projTrans = SpatRefHelpers.GetReprojectionTransform(spatialReference, FullRasterInfo.SpatRef);
            extent = GeometryHelpers.ProjectExtent(extent, projTrans);
            projTrans.Dispose();
        }

        return GetSuggestedLevel(extent, width);
    }

    /// <summary>
    /// The caller is responsible to dispose this raster data if it is no longer used!
    /// </summary>
    public IRasterData GetFullRaster()
    {
        return GetLevelRaster(0);
    }

    public SharedUsageOffer<IRasterData> GetFullRasterOffer()
    {
        return GetLevelRasterOffer(0);
    }

    /// <param name="lvl">a zero-based level</param>
    public IRasterData GetLevelRaster(int lvl)
    {
        // The lock covers only lookup and creation. The returned resource stays owned by the
        // shared usage in levels.
        lock (lockObject)
        {
            return getLevelRasterUsage(lvl).Resource;
        }
    }

    /// <param name="lvl">a zero-based level</param>
    public SharedUsageOffer<IRasterData> GetLevelRasterOffer(int lvl)
    {
        lock (lockObject)
        {
            // Unlike GetLevelRaster, this hands out a share the caller takes part in.
            return getLevelRasterUsage(lvl).OfferShare();
        }
    }

    /// <summary>
    /// With needsResult false, a missing sub level without a real pyramid returns null instead of
    /// being resampled, which lets the non-cascaded search skip levels not yet created. Level 0 is
    /// always built.
    /// </summary>
    private SharedUsage<IRasterData> getLevelRasterUsage(int lvl, bool needsResult = true)
    {
        if (lvl != 0)
        {
            if (!SupportsLevels)
            {
                throw new Exception("Pyramid Levels not supported");
            }
        }

        if (lvl < 0 || lvl > MaxLevel)
        {
            throw new Exception("Invalid Raster Pyramid Level");
        }

        SharedUsage<IRasterData> result = levels[lvl];

        if (result == null)
        {
            if (lvl == 0)
            {
                var mode = BandDataHelper.DetermineMode(RasterReaderWriter.Info, RasterReaderWriter.EditMode);
                result = SharedRasterDataPool.Default.MakeShared(RasterReaderWriter.GetRasterData(hasData, CacheManager, mode));
                result.Resource.Name = Name;
            }
            else
            {
                //Is there a real Level of this raster?
                IRasterReaderWriter underlyingRaster = RasterReaderWriter.GetRasterReaderForLevel(lvl, OnTheFlyResampleType);

                if (underlyingRaster == null)
                {
                    if (needsResult)
                    {
                        var levelInfo = GetLevelRasterInfo(FullRasterInfo, lvl);

                        if (UseCascadedOnTheFlyResampler)
                        {
                            // This recursion can build every level from lvl - 1 down to 0, and
                            // each one is cached in levels on the way back.
                            var nextLevel = getLevelRasterUsage(lvl - 1);
                            underlyingRaster = ResampledRasterDataReader.CreateResampledReader(levelInfo, nextLevel.OfferShare(), OnTheFlyResampleType);
                        }
                        else
                        {
                            //find an avaliable level
                            for (int i = lvl - 1; i >= 0; i--)
                            {
                                SharedUsage<IRasterData> raster = getLevelRasterUsage(i, false);
                                if (raster != null)
                                {
                                    underlyingRaster = ResampledRasterDataReader.CreateResampledReader(levelInfo, raster.OfferShare(), OnTheFlyResampleType);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                // In edit mode, sub levels load data once level 0 exists, even when hasData is
                // false.
                bool withData = hasData || (RasterReaderWriter.EditMode && levels[0] != null);

                var mode = BandDataHelper.DetermineMode(underlyingRaster.Info, underlyingRaster.EditMode);
                result = SharedRasterDataPool.Default.MakeShared(underlyingRaster.GetRasterData(withData, CacheManager, mode));
                result.Resource.Name = Name + "_Lvl" + lvl.ToString();
            }

            // Applied before caching so a level created after SetNoDataVal matches the full
            // raster.
            if (noDataValueWasChanged)
            {
                result.Resource.SetNoDataVal(FullRasterInfo.NullableNoDataValue);
            }

            levels[lvl] = result;
        }

        return result;
    }

    /// <summary>
    /// Lists the level numbers whose slot is filled, in ascending order.
    /// </summary>
    internal List<int> GetUsedLevels()
    {
        var result = new List<int>();
        for (int i = 0; i <= MaxLevel; i++)
        {
            if (levels[i] != null)
            {
                result.Add(i);
            }
        }

        return result;
    }

    internal List<IRasterData> GetUsedRasters()
    {
        var result = new List<IRasterData>();
        for (int i = 0; i <= MaxLevel; i++)
        {
            if (levels[i] != null)
            {
                result.Add(levels[i].Resource);
            }
        }

        return result;
    }

    /// <summary>
    /// This does not defend against out of array coords, so make sure to check the resulting coord.
    /// </summary>
    public DVector2 MapToOrigDPixel(DVector2 mapCoord)
    {
        return RasterReaderWriter.MapToOrigDPixel(mapCoord);
    }

    /// <summary>
    /// If pixelCoord is not DVector2.NegativeInfinity, this pixelCoord will be used as result when this iDataSet's info has HasRPC and AllowRpc set to false.
    /// </summary>
    public DVector2 OrigDPixelToMap(DVector2 pixelCoord)
    {
        return RasterReaderWriter.OrigDPixelToMap(pixelCoord);
    }

    public string[] GetMetaData(string domain)
    {
        return RasterReaderWriter.GetMetaData(domain);
    }

    public string GetMetaDataItem(string name, string domain)
    {
        return RasterReaderWriter.GetMetaDataItem(name, domain);
    }

    #endregion Public Methods

    #region IDisposable Members

    /// <summary>
    /// A wrapped instance only logs an error and returns, so its levels and registry entry remain.
    /// </summary>
    public void Dispose()
    {
        if (((IDisposableEx)this).UsageWrapped)
        {
            GlobalLog.LogError("This resource was wrapped as a usage and should not be disposed directly.", true);
            return;
        }

        // Releases the level usages from the highest level down to 0.
        for (int i = levels.Length - 1; i >= 0; i--)
        {
            if (levels[i] != null)
            {
                levels[i].Dispose();
            }
        }

        // The reader is disposed here only when no level 0 usage exists.
        if (levels[0] == null)
        {
            RasterReaderWriter.Dispose();
        }

        lock (_openedRasterDataLevels)
        {
            // Removing the key means GetOpenedRasterDataLevels no longer reports this instance.
            _openedRasterDataLevels.Remove(keyObject);
        }
    }

    #endregion IDisposable Members
}
