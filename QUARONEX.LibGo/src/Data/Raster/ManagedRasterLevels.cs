/*
 * Manages the pyramid of resolution levels for one raster source, creating each level's DataRaster
 * lazily on first request and caching it in a level-number dictionary guarded by an instance lock.
 * Level 0 comes from the reader itself. Higher levels use a native pyramid reader when the source
 * has one; otherwise they are resampled on the fly from a lower level. Static factories wrap plain
 * readers or projected readers built over another instance's levels. Helpers pick a level from a
 * pixel budget, cell size or extent. Every instance registers in a static weak-reference table
 * until Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster
{
  public sealed partial class ManagedRasterLevels : IDisposableEx
  {
    #region static/global
    private readonly object lockObject = new object();
    public static bool UseCascadedOnTheFlyResampler = true;

    /// <summary>
    /// Registry of live instances keyed by each instance's private keyObject. The constructor adds
    /// the entry and Dispose removes it, so an entry whose target has been collected belongs to an
    /// instance that was never disposed.
    /// </summary>
    private static readonly Dictionary<KeyObject, WeakReference<ManagedRasterLevels>> _openedRasterLevels = new Dictionary<KeyObject, WeakReference<ManagedRasterLevels>>();
    public static bool CollectStackTrace = true;
    /// <summary>
    /// Snapshots the registry under its lock and returns the instances still alive. Entries whose
    /// weak target is gone are counted in notCleanlyDisposed rather than returned.
    /// </summary>
    public static List<ManagedRasterLevels> GetOpenedRasterLevels(out int notCleanlyDisposed)
    {
      lock (_openedRasterLevels)
      {
        var list = new List<ManagedRasterLevels>(_openedRasterLevels.Count);
        notCleanlyDisposed = 0;
        foreach (var weakReference in _openedRasterLevels.Values)
        {
          ManagedRasterLevels mrl;
          if (weakReference.TryGetTarget(out mrl))
            list.Add(mrl);
          else
            notCleanlyDisposed++;
        }
        return list;
      }
    }
    private readonly KeyObject keyObject = new KeyObject();

    /// <summary>
    /// Passes the given full raster through so the constructor can store it as level 0 rather than
    /// building it later from the reader.
    /// </summary>
    public static ManagedRasterLevels Create(DataRaster fullRaster, bool hasData, ResamplingTypes levelResampleType, ThreadSafeCacheManager cacheManager)
    {
      return new ManagedRasterLevels(fullRaster.RasterReaderWriter, fullRaster, hasData, levelResampleType, cacheManager);
    }
    public static ManagedRasterLevels Create(IRasterReaderWriter rasterReader, bool hasData, ResamplingTypes levelResampleType, ThreadSafeCacheManager cacheManager)
    {
      return new ManagedRasterLevels(rasterReader, null, hasData, levelResampleType, cacheManager);
    }
    /// <summary>
    /// Uses hasData true and a null cache manager, which the constructor replaces with
    /// ThreadSafeCacheManager.Global.
    /// </summary>
    public static ManagedRasterLevels Create(IRasterReaderWriter rasterReader, ResamplingTypes levelResampleType)
    {
      return new ManagedRasterLevels(rasterReader, null, true, levelResampleType, null);
    }

    /// <summary>
    /// Builds target raster info from the source's full info and transformed no-data value. It then
    /// creates a projected reader that pulls pixels from the offered source levels, shifted by
    /// levelOffset, and wraps that reader in a new instance.
    /// </summary>
    public static ManagedRasterLevels CreateTransformedLevels(SharedUsageOffer<ManagedRasterLevels> levels,
      int levelOffset,
      ISpatRef targetSpatRef, ICoordTransform fwTransform,
      ICoordTransform bwTransform, ProjectionQuality qual, ResamplingTypes resampleType,
      ThreadSafeCacheManager cacheManager, bool useDynamicLevelOffset = false)
    {
      var transformedRasterInfo = ProjectedRasterReader.CreateTransformedRasterInfo(
        levels.Resource.FullRasterInfo,
        DataRaster.GetTransformedNoDataValue(levels.Resource.GetFullRaster()),
        fwTransform, bwTransform, targetSpatRef, null, null);
      var projReader = ProjectedRasterReader.CreateProjectedReader(
        transformedRasterInfo, fwTransform, bwTransform, qual, resampleType,
        levels.Resource.GetFullRasterOffer(), levels, levelOffset, null, useDynamicLevelOffset);

      return new ManagedRasterLevels(projReader, null, true, resampleType, cacheManager);
    }

    public static ManagedRasterLevels CreateProjectedLevelsIfNeededAndPossible(SharedUsageOffer<ManagedRasterLevels> levels,
      int levelOffset,
      ISpatRef targetSpatRef, ProjectionQuality? overrideQual, ResamplingTypes resampleType,
      ThreadSafeCacheManager cacheManager,
      out ICoordTransform fwTransform, out ICoordTransform bwTransform)
    {
      return CreateProjectedLevelsIfNeededAndPossible(levels, levelOffset, targetSpatRef, false, null, false, false, false, overrideQual, resampleType, false, cacheManager, out fwTransform, out bwTransform);
    }
    /// <summary>
    /// Returns null when GetProjectedRasterInfoIfNeededAndPossible yields no projected info; the
    /// out transforms are whatever that call set. A supplied overrideQual replaces the quality it
    /// computed.
    /// </summary>
    public static ManagedRasterLevels CreateProjectedLevelsIfNeededAndPossible(SharedUsageOffer<ManagedRasterLevels> levels,
      int levelOffset,
      ISpatRef targetSpatRef, bool allowRpc, SharedUsageOffer<ManagedRasterLevels> dem, bool highQualityDemResampling, bool demIsGeoidal, bool noDataIfDemNoData, ProjectionQuality? overrideQual, ResamplingTypes resampleType, bool useDynamicLevelOffset,
      ThreadSafeCacheManager cacheManager,
      out ICoordTransform fwTransform, out ICoordTransform bwTransform)
    {
      ProjectionQuality qual;
      var projectedInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(levels.Resource.FullRasterInfo, DataRaster.GetTransformedNoDataValue(levels.Resource.GetFullRaster()), targetSpatRef, allowRpc, dem, highQualityDemResampling, demIsGeoidal, noDataIfDemNoData, out fwTransform, out bwTransform, out qual);
      if (projectedInfo == null)
      {
        return null;
      }
      if (overrideQual.HasValue)
        qual = overrideQual.Value;
      var projReader = ProjectedRasterReader.CreateProjectedReader(
        projectedInfo, fwTransform, bwTransform, qual, resampleType,
        levels.Resource.GetFullRasterOffer(), levels, levelOffset, null, useDynamicLevelOffset);
      return new ManagedRasterLevels(projReader, null, true, resampleType, cacheManager);
    }
    #endregion

    /// <summary>
    /// Computed once from the reader's path, open options and the resample type current at first
    /// call, then reused.
    /// </summary>
    public string GetCacheKey()
    {
      if (cacheKey == null)
      {
        cacheKey = GetCacheKey(FilePath, OpenOptions, OnTheFlyResampleType);
      }
      return cacheKey;
    }

    /// <summary>
    /// Blank options are dropped before joining. For example, options {"A", " ", "B"} on path p
    /// give "&lt;type&gt;_p|A|B". With no usable options and a null or empty path, the path is
    /// returned unchanged, so no type prefix is added.
    /// </summary>
    public static string GetCacheKey(string filePath, string[] openOptions, ResamplingTypes levelResamplingType)
    {
      var openOptionsStr = openOptions != null ? string.Join("|", openOptions.Where(s => !string.IsNullOrWhiteSpace(s) )) : null;
      if (string.IsNullOrWhiteSpace(openOptionsStr))
      {
        if (string.IsNullOrEmpty(filePath))
          return filePath;
        else
          return levelResamplingType + "_" + filePath;
      }
      else
        return levelResamplingType + "_" + filePath+ "|" + openOptionsStr;
    }

#region fields

    private readonly bool hasData;
    private readonly Dictionary<int, SharedUsage<DataRaster>> levels;

#endregion
    private bool noDataValueWasChanged = false;
    public ThreadSafeCacheManager CacheManager { get; }

    public string Name { get; set; }

    private string cacheKey;

    /// <summary>
    /// if its a real file
    /// </summary>
    public string FilePath
    {
      get { return RasterReaderWriter.FilePath; }
    }

    public string[] OpenOptions
    {
      get { return RasterReaderWriter.OpenOptions; }
    }

    public bool IsSecretFilePath
    {
      get { return RasterReaderWriter.IsSecretFilePath; }
    }

    public string NameOrPath
    {
      get { return RasterReaderWriter.NameOrPath; }
    }

    public IRasterReaderWriter RasterReaderWriter { get; }

    public bool HasUniqueValueColors(int bandIdx)
    {
      return RasterReaderWriter.HasUniqueValueColors(bandIdx);
    }

    public UniqueValueColors GetUniqueValueColors(int bandIdx)
    {
      return RasterReaderWriter.GetUniqueValueColors(bandIdx);
    }

    public bool EditMode
    {
      get { return RasterReaderWriter.EditMode; }
    }

    public bool HasPyramids
    {
      get { return RasterReaderWriter.HasPyramids; }
    }

    /// <summary>
    /// Disposes every level except 0 and removes it from the cache. The ToList snapshot is required
    /// because removing entries while enumerating the dictionary itself would throw.
    /// </summary>
    public void DisposeSubLevels()
    {
      lock (lockObject)
      {
        foreach (var usage in levels.Where(p => p.Key != 0).ToList())
        {
          levels.Remove(usage.Key);
          usage.Value.Dispose();
        }
      }
    }



    /// <summary>
    /// Clears pixel caches of levels above 0 only; level rasters stay in the dictionary.
    /// </summary>
    public void ClearSubLevelsCache()
    {
      lock (lockObject)
      {
        foreach (var usage in this.levels)
        {
          if (usage.Key == 0)
            continue;
          usage.Value.Resource.ClearCache();
        }
      }
    }

    public void ClearCache()
    {
      lock (lockObject)
      {
        foreach (var usage in this.levels.Values)
        {
          usage.Resource.ClearCache();
        }
      }
    }

    public void ClearCachedStats()
    {
      lock (lockObject)
      {
        foreach (var usage in this.levels.Values)
        {
          usage.Resource.ClearCachedStats();
        }
      }
    }

    public int MinLevel { get; }
    public int MaxLevel { get; }
    public ResamplingTypes OnTheFlyResampleType { get; private set; }

    public RasterInformation FullRasterInfo { get; }

    public bool IsRealRawFile
    {
      get { return RasterReaderWriter.IsRealRawFile; }
    }


    public bool OnlyLocalData
    {
      get
      {
        return RasterReaderWriter.OnlyLocalData;
      }
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless ENABLE_DEBUG_CHECKS is defined.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    void trackInstance()
    {
      UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    void stopTracking()
    {
      UndisposedObjectTracker.StopTracking(this);
    }

    #region constructor

    /// <summary>
    /// Records level bounds and a copy of the reader's info, and seeds level 0 only when a full
    /// raster was supplied. Registration in the static table happens last, under that table's lock.
    /// </summary>
    private ManagedRasterLevels(IRasterReaderWriter rasterReader, DataRaster fullRaster, bool hasData, ResamplingTypes levelResampleType, ThreadSafeCacheManager cacheManager)
    {
      RasterReaderWriter = rasterReader;
      this.hasData = hasData;

      CacheManager = cacheManager;
      this.Name = rasterReader.Name;
      if (CacheManager == null)
      {
        CacheManager = ThreadSafeCacheManager.Global;
      }

      OnTheFlyResampleType = levelResampleType;

      MaxLevel = rasterReader.GetMaxPyramidLevel();
      MinLevel = rasterReader.GetMinPyramidLevel();

      FullRasterInfo = new RasterInformation(rasterReader.Info);
      

      levels = new Dictionary<int, SharedUsage<DataRaster>>();

      if (fullRaster != null)
      {
        levels.Add(0, SharedRastersPool.Default.MakeShared(fullRaster));
      }

      lock (_openedRasterLevels)
      {
        _openedRasterLevels.Add(this.keyObject, new WeakReference<ManagedRasterLevels>(this));
      }
    }

    /// <summary>
    /// The property is set before the lock, so levels created later pick up the new type through
    /// GetRasterReaderForLevel and the resampled readers. Existing levels are updated only when
    /// they use a resample type. The root reader is skipped in edit mode.
    /// </summary>
    public void SetOnTheFlyResampleType(ResamplingTypes resampleType)
    {
      OnTheFlyResampleType = resampleType;

      lock (lockObject)
      {
        foreach (var level in levels.Values)
        {
          if (level.Resource.UsesResampleType) //for editable rasters it might be false
            level.Resource.SetResampleType(resampleType);
        }
      }

      if (RasterReaderWriter.UsesResampleType && !RasterReaderWriter.EditMode) //for editable rasters it might be false
        RasterReaderWriter.SetResampleType(resampleType);
    }

    /// <summary>
    /// Acts only when the reader reports the offset as relevant and the flag actually changes. In
    /// that case, existing levels are updated first and the reader flag is set last.
    /// </summary>
    public void SetDynamicProjectedLevelOffset(bool enabled)
    {
      lock (lockObject)
      {
        if (RasterReaderWriter.IsDynamicLevelOffsetRelevant && RasterReaderWriter.UseDynamicLevelOffset != enabled)
        {
          foreach (var levelUsage in levels.Values)
          {
            levelUsage.Resource.SetDynamicProjectedLevelOffset(enabled);
          }
          RasterReaderWriter.UseDynamicLevelOffset = enabled;
        }
      }
    }

    /// <summary>
    /// The flag is sticky (|=), so levels created after any change also receive the current no-data
    /// value in GetLevelRasterUsage.
    /// </summary>
    public bool SetNoDataVal(double? newNoDataVal)
    {
      var changed = FullRasterInfo.SetNoDataVal(newNoDataVal);

      noDataValueWasChanged |=changed;

      if (changed)
      {
        lock (lockObject)
        {
          foreach (var level in levels.Values)
            level.Resource.SetNoDataVal(newNoDataVal);
        }
      }

      return changed;
    }

    public bool IsTempRaster
    {
      get { return RasterReaderWriter.IsTempRaster; }
    }
    #endregion

    #region level functions

    bool IDisposableEx.UsageWrapped { get; set; } = false;

    #endregion

    #region level helper functions
    /// <summary>
    /// Narrows the full size using the pixel range that getRelevantPixelRange returns for the
    /// extent, clamping each dimension at zero, then applies the pixel-count search.
    /// </summary>
    public int GetSuggestedLevelForPixelCount(long maxSize, Extent extent)
    {
      int start, end, fullWidth, fullHeight;
      this.FullRasterInfo.getRelevantPixelRange(extent, out start, out end, out fullWidth, out fullHeight);
      fullWidth = Math.Max(0, fullWidth - start + 1);
      fullHeight = Math.Max(0, fullHeight - end + 1);

      return GetSuggestedLevelForPixelCount(maxSize, fullWidth, fullHeight);
    }
    //returns the lvl for a certain max Pixel count;
    public int GetSuggestedLevelForPixelCount(long maxSize)
    {
      return GetSuggestedLevelForPixelCount(maxSize, this.FullRasterInfo.Width, this.FullRasterInfo.Height);
    }

    /// <summary>
    /// Halves both dimensions per level, rounding half up, until the pixel count fits or MaxLevel
    /// is reached. Example: 1000x800 with maxSize 100000 gives 800000 at level 0, then
    /// 500x400=200000 at level 1, then 250x200=50000 at level 2, which fits, so 2 is returned. Odd
    /// sizes round up, so 125 becomes 63.
    /// </summary>
    public int GetSuggestedLevelForPixelCount(long maxSize, int fullWidth, int fullHeight)
    {
      if (maxSize < 1)
        throw new ArgumentOutOfRangeException(nameof(maxSize));

      int level = 0;
      for (long totalSize = fullWidth, totalHeight = fullHeight;
          totalSize * totalHeight > maxSize && level < this.MaxLevel;
          level++, totalSize = (int)(totalSize / 2.0 + 0.5), totalHeight = (int)(totalHeight / 2.0 + 0.5)
          ) ;

      if (level > this.MaxLevel)
      {
        return (this.MaxLevel);
      }
      return (level);
    }

    /// <summary>
    /// Clamps to 0 through MaxLevel; MinLevel is not used here.
    /// </summary>
    public int GetClampedLevel(int requestedLevel)
    {
      return MiscHelpers.Clamp(requestedLevel, 0, MaxLevel);
    }

    /// <summary>
    /// returns the lowest level whose cell size is not oversampled by the requested cell size, at most the highest level
    /// </summary>
    /// <returns>the suggested level</returns>
    public int GetSuggestedLevel(double cellsizeX, double oversamplingThreshold = 1.7, int minLevel = 0)
    {
      // A negative minLevel is raised to MinLevel when MinLevel is larger.
      if (minLevel < 0)
      {
        minLevel = Math.Max(minLevel, this.MinLevel);
      }

      int level = minLevel;
      var levelCellsize = this.FullRasterInfo.CellSize.X * Math.Pow(2, level);
      // Level cell size doubles per step, and the loop stops once the requested size is within
      // threshold times it. Example: full cell 10, request 50, threshold 1.7. Level 0 allows 17,
      // level 1 allows 34, and level 2 allows 68, so 2 is chosen.
      while (cellsizeX > oversamplingThreshold * levelCellsize && level < this.MaxLevel)
      {
        level++;
        levelCellsize = this.FullRasterInfo.CellSize.X * Math.Pow(2, level);
      }

      if (level > this.MaxLevel)
      {
        return (this.MaxLevel);
      }
      return (level);
    }

    public int GetSuggestedLevelFromFactor(double cellsizeFactor, double oversamplingThreshold = 1.7, int minLevel = 0)
    {
      if (minLevel < 0)
      {
        minLevel = Math.Max(minLevel, this.MinLevel);
      }

      int level = minLevel;
      // Same search as the cell-size variant but on a dimensionless factor. Example: factor 5
      // exceeds 1.7 and 3.4 but not 6.8, giving level 2.
      for (var levelCellsizeFactor = Math.Pow(2, level);
           cellsizeFactor > oversamplingThreshold * levelCellsizeFactor && level < this.MaxLevel;
           level++, levelCellsizeFactor = Math.Pow(2, level)) ;

      if (level > this.MaxLevel)
      {
        return (this.MaxLevel);
      }
      return (level);
    }

    /// <summary>
    /// Same spatial Reference required as points
    /// </summary>
    public int GetSuggestedLevel(Extent extent, Index2 size)
    {
      // Factor is the number of full-resolution cells per output pixel. Taking the minimum of the
      // X and Y ratios favours the finer level. Example: width 2000, cell 10, 100 pixels gives 2,
      // while height 1000 over 100 pixels gives 1, so factor 1 selects level 0. If neither axis is
      // usable, the factor stays double.MaxValue and the search climbs to MaxLevel.
      double cellsizeFactor = double.MaxValue;

      if (extent.Width > 0 && size.X > 0)
        cellsizeFactor = Math.Min(cellsizeFactor, extent.Width / FullRasterInfo.CellSize.X / size.X);

      if (extent.Height > 0 && size.Y > 0)
        cellsizeFactor = Math.Min(cellsizeFactor, extent.Height / FullRasterInfo.CellSize.Y / size.Y);

      return GetSuggestedLevelFromFactor(cellsizeFactor);
    }

    /// <summary>
    /// Level for showing the area the points span (in the raster's reference system) on size
    /// pixels.
    /// </summary>
    public int GetSuggestedLevel(Span<DVector2> points, Index2 size)
    {
      return GetSuggestedLevel(new Extent(points), size);
    }

    public int GetSuggestedLevel(Extent extent, Index2 size, ISpatRef spatialReference)
    {
      // When the reference systems differ and a transform can be built, the extent is reprojected
      // into the raster's system first. The transform is disposed after use.
      if (!FullRasterInfo.SpatRef.IsEqualOrCannotTransform(spatialReference))
      {
        using (var transform = spatialReference.GetReprojectionTransform(FullRasterInfo.SpatRef))
          return this.GetSuggestedLevel(extent, size, transform);
      }
      else
      {
        return GetSuggestedLevel(extent, size);
      }
    }

    /// <summary>
    /// Transforms the four extent corners and measures the level from their bounding extent. The
    /// latitude hint is set only when the transform's target reference is geographic.
    /// </summary>
    public int GetSuggestedLevel(Extent extent, Index2 size, ICoordTransform transform)
    {
      Span<DVector2> nativePoints = stackalloc DVector2[4];
      extent.getCorners(in nativePoints);
      double averageProjectedLatitude = double.NaN;
      if (transform != null && transform.SetSpatRef && transform.TargetSpatRef != null &&
        transform.TargetSpatRef.IsGeographic())
      {
        averageProjectedLatitude = this.FullRasterInfo.Extent.Center.X;
      }

      Span<DVector2> transformedPoints = stackalloc DVector2[4];
      QUARONEX.LibGo.Vector.Helpers.GeometryHelpers.TransformPoints(nativePoints, transformedPoints, transform, averageProjectedLatitude);

      return GetSuggestedLevel(transformedPoints, size);
    }

    #endregion

    #region GetLevels
    public DataRaster GetFullRaster()
    {
      return GetLevelRaster(0);
    }

    public SharedUsageOffer<DataRaster> GetFullRasterOffer()
    {
      return GetLevelRasterOffer(0);
    }

    /// <summary>
    /// Returns the cached raster without taking a share on it; callers that must keep it alive
    /// should use GetLevelRasterOffer.
    /// </summary>
    public DataRaster GetLevelRaster(int lvl)
    {
      lock (lockObject)
      {
        return GetLevelRasterUsage(lvl).Resource;
      }
    }

    public SharedUsageOffer<DataRaster> GetLevelRasterOffer(int lvl)
    {
      lock (lockObject)
      {
        return GetLevelRasterUsage(lvl).OfferShare();
      }
    }


    /// <summary>
    /// Callers must hold lockObject; this method reads and adds to the levels dictionary and
    /// recurses without locking. When needsResult is false, it returns null instead of resampling
    /// for a level that is neither cached nor natively readable.
    /// </summary>
    private SharedUsage<DataRaster> GetLevelRasterUsage(int lvl, bool needsResult = true)
    {
      // Out-of-range levels throw before any cache lookup.
      if (lvl < MinLevel || lvl > MaxLevel)
      {
        throw new Exception("Invalid Raster Pyramid Level");
      }

      SharedUsage<DataRaster> levelUsage;
      if (!levels.TryGetValue(lvl, out levelUsage))
      {
        if (lvl == 0)
        {
          // Level 0 is built from the root reader regardless of needsResult, so recursive searches
          // always end with a result there.
          var bandDataMode = BandDataHelper.DetermineMode(RasterReaderWriter.Info, RasterReaderWriter.EditMode);

          levelUsage = SharedRastersPool.Default.MakeShared(RasterReaderWriter.GetRaster(hasData, CacheManager, bandDataMode));
          levelUsage.Resource.Name = this.Name;
        }
        else
        {
          IRasterReaderWriter levelReaderWriter = RasterReaderWriter.GetRasterReaderForLevel(lvl, OnTheFlyResampleType);
          if (levelReaderWriter == null)
          {
            if (needsResult)
            {
              var levelInfo = RasterInformation.GetLevelRasterInfo(FullRasterInfo, lvl);
              if (UseCascadedOnTheFlyResampler)
              {
                // Cascaded mode builds each missing level from the one directly below it.
                // Resolving level 3 with no native pyramids therefore creates and caches levels 2
                // and 1 first.
                var prefUsage = GetLevelRasterUsage(lvl - 1);
                levelReaderWriter = ResampledRasterReader.CreateResampledReader(levelInfo, prefUsage.OfferShare(), OnTheFlyResampleType);
              }
              else
              {
                // Non-cascaded mode walks downward to the nearest level that is cached or natively
                // readable, passing needsResult false. Because level 0 always yields a raster, the
                // loop always finds a source.
                for (int prefLvl = lvl - 1; prefLvl >= 0; prefLvl--)
                {
                  var prefUsage = GetLevelRasterUsage(prefLvl, false);
                  if (prefUsage != null)
                  {
                    levelReaderWriter = ResampledRasterReader.CreateResampledReader(levelInfo, prefUsage.OfferShare(), OnTheFlyResampleType);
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

          bool createData = hasData || (RasterReaderWriter.EditMode && levels.ContainsKey(0)); // if the full level has BaseData (bitmask etc) then every level needs to have Basedata
          var bandDataMode = BandDataHelper.DetermineMode(levelReaderWriter.Info, levelReaderWriter.EditMode);
          levelUsage = SharedRastersPool.Default.MakeShared(levelReaderWriter.GetRaster(createData, CacheManager, bandDataMode));
          levelUsage.Resource.Name = this.Name + "_Lvl" + lvl;
        }
        // Applies a no-data override that was made before this level existed.
        if (noDataValueWasChanged)
        {
          levelUsage.Resource.SetNoDataVal(FullRasterInfo.NullableNoDataValue);
        }

        levels.Add(lvl, levelUsage);
      }

      return levelUsage;
    }

    /// <summary>
    /// Returns the level numbers materialized so far, copied under the lock.
    /// </summary>
    internal List<int> GetUsedLevels()
    {
      lock (lockObject)
      {
        return levels.Keys.ToList();
      }
    }

    internal List<DataRaster> GetUsedRasters()
    {
      lock (lockObject)
      {
        return levels.Values.Select(u => u.Resource).ToList();
      }
    }


    #endregion

    public DVector2 MapToOrigDPixel(DVector2 mapCoord)
    {
      return RasterReaderWriter.MapToOrigDPixel(mapCoord);
    }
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

    /// <summary>
    /// A usage-wrapped instance refuses direct disposal, logging an error and returning without
    /// releasing anything.
    /// </summary>
    public void Dispose()
    {
      if (((IDisposableEx)this).UsageWrapped)
      {
        GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
        return;
      }
      lock (lockObject)
      {
        // Sub-levels are released before level 0, since resampled levels may read from lower
        // levels.
        foreach (var level in levels)
        {
          if (level.Key != 0)
            level.Value.Dispose();
        }
        // When level 0 was never created, the root reader is disposed directly instead.
        if (levels.TryGetValue(0, out var baseUsage))
        {
          baseUsage.Dispose();
        }
        else
        {
          RasterReaderWriter.Dispose();
        }

        levels.Clear();
      }

      // Unregistering last keeps the instance out of the not-cleanly-disposed count in
      // GetOpenedRasterLevels.
      lock (_openedRasterLevels)
      {
        _openedRasterLevels.Remove(keyObject);
      }
    }

  }
}
