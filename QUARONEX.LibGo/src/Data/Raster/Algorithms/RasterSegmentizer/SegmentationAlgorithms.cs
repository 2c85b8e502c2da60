/*
 * Finds connected regions in raster bands by flood-filling from seed pixels, using a mask band to
 * remember which pixels are already taken. Seed loops scan pixels and ask an IRasterSegmentizer
 * whether a region may start there. The shared grow routine then returns the region's pixel
 * indices and extent, or null. GetSmallRegions keeps only equal-value regions up to a pixel limit
 * and returns their polygons, and CreateSegmentationMask numbers every region in an int raster.
 * GrowRegions and GrowRegion turn grown mask areas into polygons and pass them through the
 * shrink/buffer/generalize/smooth pipeline. ComputeMaskRegionStats gathers per-label statistics of
 * an image band under a label mask.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Vector.Helpers.BorderInfo;
using QUARONEX.LibGo.Indices;


namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer;

public static partial class SegmentationAlgorithms
{
  /// <summary>
  /// Offsets to the four edge-sharing neighbours, used by GetSmallRegions when neighbor8 is false.
  /// </summary>
  private static readonly Index2[] Neighbors4 =
  [
    new Index2(-1, 0), new Index2(1, 0), new Index2(0, -1), new Index2(0, 1)
  ];

  /// <summary>
  /// Offsets to all eight surrounding pixels; mask creation and the GrowRegion(s) methods always
  /// use these.
  /// </summary>
  private static readonly Index2[] Neighbors8 =
  [
    new Index2(-1, -1), new Index2(-1, 0), new Index2(-1, 1), new Index2(0, -1),
    new Index2(0, 1), new Index2(1, -1), new Index2(1, 0), new Index2(1, 1)
  ];

  /// <summary>
  /// Walks image pixels, maps each one through map coordinates onto the mask grid, and adds its
  /// value to the stats of the mask label found there. Because of this mapping the two bands may
  /// have different resolutions or origins. Invalid image values, unreadable mask pixels and labels
  /// of 0 or below are skipped. The result is keyed by label and is empty when nothing overlaps.
  /// </summary>
  public static Dictionary<int, SimpleStats> ComputeMaskRegionStats(IBand maskBand, IBand imageBand)
  {
    RasterInformation maskBandInfo = maskBand.Info;
    RasterInformation imageBandInfo = imageBand.Info;
    // The range is in image pixel coordinates, clipped to the mask's extent; its End is inclusive,
    // as the <= loops show.
    IndexExtent maskRange = imageBandInfo.getRelevantPixelRange(maskBand.Info.Extent);
    Dictionary<int, SimpleStats> regionStats = [];
    using IBandPixels pixelsA = maskBand.GetPixels();
    using IBandPixels imagePixels = imageBand.GetPixels();

    for (int imageY = maskRange.Start.Y; imageY <= maskRange.End.Y; ++imageY)
      for (int imageX = maskRange.Start.X; imageX <= maskRange.End.X; ++imageX)
      {
        if (!imagePixels.TryGetValidDouble(imageX, imageY, out double value)) continue;
        // Several image pixels can land on the same mask pixel when the mask is coarser, so one
        // mask cell may feed many values into a label's stats.
        maskBandInfo.MapToPixel(imageBandInfo.PixelToMap(imageX, imageY), out int maskX, out int maskY);
        if (!pixelsA.TryGetInt(maskX, maskY, out int maskValue) || maskValue <= 0) continue;

        // A label's stats object is created on its first valid pixel, so every entry has pixelCnt
        // of at least 1 before Normalize runs.
        if (!regionStats.TryGetValue(maskValue, out SimpleStats? stats))
        {
          stats = new SimpleStats();
          regionStats.Add(maskValue, stats);
        }

        stats.AddValue(value);
      }

    // Normalization runs once, after every sum is complete; until then mean and stdDev hold raw
    // sums.
    foreach (SimpleStats simpleStats in regionStats.Values)
      simpleStats.Normalize();

    return regionStats;
  }


  #region GetSmallRegions

  /// <summary>
  /// Chooses the concrete generic overload at run time from the raster's pixel type and band data
  /// type; the dummy type arguments only name the method to call. The result has one tuple per kept
  /// region: its polygon, its pixel value and its pixel count.
  /// </summary>
  public static List<Tuple<DMultiPolygon, double, int>> GetSmallRegions(ProcessInfo processInfo, DataRaster raster, UniqueList<double>? skipValues,
    IndexExtent seedIndexExtent, int maxPixelCount, bool neighbor8, string? maskPath, RasterCreationOptions? maskCreationOptions, bool keepMaskRaster,
    ThreadSafeCacheManager? cacheManager = null)
  {
    return (List<Tuple<DMultiPolygon, double, int>>)Generics.Call(getSmallRegionsGenHelper<DummyNumber, DummyBandData<DummyNumber>>,
      processInfo, raster, skipValues, seedIndexExtent, maxPixelCount, neighbor8, maskPath, maskCreationOptions, keepMaskRaster, cacheManager,
      [raster.GetPixelType(), raster.GetBandDataType()])!;
  }

  /// <summary>
  /// The cast succeeds only if the runtime types match the ones Generics.Call was given.
  /// </summary>
  private static List<Tuple<DMultiPolygon, double, int>> getSmallRegionsGenHelper<TPixelType, TBandData>(ProcessInfo processInfo, DataRaster raster, UniqueList<double>? skipValues,
    IndexExtent seedIndexExtent, int maxPixelCount, bool neighbor8, string? maskPath, RasterCreationOptions? maskCreationOptions, bool keepMaskRaster,
    ThreadSafeCacheManager? cacheManager = null) where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
  {
    return GetSmallRegions(processInfo, (DataRaster<TPixelType, TBandData>)raster, skipValues, seedIndexExtent, maxPixelCount, neighbor8,
      maskPath, maskCreationOptions, keepMaskRaster, cacheManager);
  }

  /// <summary>
  /// Scans the seed extent block by block and grows equal-value regions from unvisited, non-skipped
  /// pixels. Regions of at most maxPixelCount pixels that were not flagged too large are turned
  /// into polygons. Every grown pixel is recorded in a byte mask, so no region is grown twice.
  /// </summary>
  public static List<Tuple<DMultiPolygon, double, int>> GetSmallRegions<TPixelType, TBandData>(ProcessInfo processInfo, DataRaster<TPixelType, TBandData> raster,
    UniqueList<double>? skipValues, IndexExtent seedIndexExtent, int maxPixelCount, bool neighbor8, string? maskPath,
    RasterCreationOptions? maskCreationOptions, bool keepMaskRaster, ThreadSafeCacheManager? cacheManager = null)
    where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
  {
    // A compressed mask needs a file. Without a given path it goes to a temporary .tif, which is
    // always deleted afterwards whatever keepMaskRaster said.
    if (string.IsNullOrEmpty(maskPath) && maskCreationOptions != null && RasterCreationOptions.HasCompression(maskCreationOptions.Compression))
    {
      maskPath = RasterHelpers.getNewTempRasterFilePath(".tif");
      keepMaskRaster = false;
    }

    // The mask only ever holds 0 (untouched) or the three codes below, which fit the PT_U2 pixel
    // type.
    RasterInformation maskInfo = new(raster, RasterPixelType.PT_U2);
    DataRaster<byte, DictBandData<byte>> maskRaster =
      RasterCreator.CreateRaster<byte, DictBandData<byte>>(maskPath, maskInfo, maskCreationOptions, cacheManager);
    Band<byte, DictBandData<byte>> maskBand = maskRaster[0];

    const byte processedRegion = 1;
    const byte skippedRegion = 2;
    const byte foundRegion = 3;
    int foundRegionCount = 0;
    long processedRegionCount = 0;

    IProgressBar? progressBar = processInfo.Pbc?.Create(ResLibGoDataStrings.Growing_Regions___, ProgressStyle.Continuous);
    try
    {
      List<Tuple<DMultiPolygon, double, int>> foundPolygons = [];
      Band<TPixelType, TBandData> rasterBand = raster[0];
      IndexExtent foundExtent = IndexExtent.Empty;
      Index2[] neighbors = neighbor8 ? Neighbors8 : Neighbors4;
      using BandPixels<TPixelType, TBandData> rasterPixels = rasterBand.GetPixels();
      BaseFindSmallRegionsSegmentizer regionSeg;
      {
        // The segmentizer follows the number of skip values. The grow limit is
        // max(2*maxPixelCount, 65535): for maxPixelCount 100 it is 65535, for 50000 it is 100000.
        // Reaching it stops growth and sets IsTooLarge, which caps the work spent on large uniform
        // areas.
        if (skipValues == null || skipValues.Count == 0)
          regionSeg = new BaseFindSmallRegionsSegmentizer(rasterPixels, Math.Max(2 * maxPixelCount, 65535));
        else if (skipValues.Count == 1)
          regionSeg = new FindSmallRegionsSegmentizer(rasterPixels, Math.Max(2 * maxPixelCount, 65535), skipValues.First());
        else
          regionSeg = new FindSmallRegionsSegmentizerMultiSkip(rasterPixels, Math.Max(2 * maxPixelCount, 65535), skipValues);
      }

      using BandPixels<byte, DictBandData<byte>> maskPixels = maskBand.GetPixels();

      // relStep makes the per-block increments add up to 1, e.g. 4 blocks give steps of 0.25.
      BlockIndexExtentParts blockExtentParts = rasterBand.GetRelevantBlocks(seedIndexExtent, SplitBlockMode.None);
      double relStep = 1.0 / blockExtentParts.GetPartCount();
      foreach ((Index2 blockSize, IndexExtent blockExtent) in blockExtentParts.EnumerateParts())
      {
        for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; ++y)
          for (int x = blockExtent.Start.X; x <= blockExtent.End.X; ++x)
          {
            // Pixels whose mask value is already non-zero belong to an earlier region and cannot
            // start a new one.
            if (!regionSeg.TryStartRegion(processedRegion, x, y, maskPixels[x, y])) continue;
            UnlimitedIndexList? foundIndices = tryGrowRegionWithMask(processInfo, maskPixels, regionSeg, processedRegion, x, y, neighbors, out IndexExtent regionExtent);
            // A null result means no region was formed from this seed, so nothing is counted or
            // marked.
            if (foundIndices == null) continue;

            processedRegionCount++;
            // With maxPixelCount 10, a complete region of 7 pixels is kept and marked 3, while one
            // of 12 pixels is marked 2. Either way its pixels are never seeded again.
            bool keep = !regionSeg.IsTooLarge && foundIndices.Count <= maxPixelCount;
            byte maskValue = keep ? foundRegion : skippedRegion;
            // Every grown pixel is rewritten with its final code, so later growth sees a non-zero
            // index there.
            for (long foundIdx = 0; foundIdx < foundIndices.Count; foundIdx++)
            {
              Index2 foundIdx2 = foundIndices[foundIdx];
              maskPixels[foundIdx2.X, foundIdx2.Y] = maskValue;
            }

            if (keep)
            {
              foundRegionCount++;
              foundExtent.Include(regionExtent);
              // Only this region's indices within its extent are polygonized. If that yields
              // several parts, their single polygons are flattened into one multipolygon.
              Dictionary<int, DMultiPolygonWithBorderInfo> polyParts = CreatePolygonsFromPixelIndices<DictBandData<int>>(ProcessInfo.NoDialog, foundIndices,
                raster, regionExtent, 0.0, 0.0, false);
              DMultiPolygon poly;
              if (polyParts.Count > 1)
                poly = DMultiPolygon.Create(polyParts.Values.SelectMany(p => p.Polygon.Polygons).ToImmutableArray());
              else
                poly = polyParts.Values.First().Polygon;
              // currentValue is the seed's value, which every pixel in the region shares.
              foundPolygons.Add(Tuple.Create(poly, regionSeg.currentValue, (int)foundIndices.Count));
            }

            foundIndices.Dispose();
          }

        // Cancellation is checked once per block; the regions found so far are still returned.
        if (processInfo.Canceled) break;


        if (progressBar != null) progressBar.IncrementProgress(relStep);
      }

      // Releases the pooled index lists once no more growing will happen.
      UnlimitedList<Index2>.ClearStaticCache();
      return foundPolygons;
    }
    finally
    {
      // A kept mask is only disposed. Otherwise it is discarded and, when it was written to a
      // path, its files are removed.
      if (keepMaskRaster)
        maskRaster.Dispose();
      else
      {
        maskRaster.Discard();
        if (maskPath != null)
          FS.DeleteRasterFiles(maskPath);
      }

      progressBar?.Dispose();
    }
  }

  /// <summary>Simple Stats</summary>
  public class SimpleStats
  {
    /// <summary>
    /// min and max start at the opposite extremes, so the first value sets both of them.
    /// </summary>
    public double min = double.MaxValue;
    public double max = double.MinValue;
    public double mean;
    public double stdDev;
    public long pixelCnt;

    /// <summary>
    /// Accumulates the sum into mean and the sum of squares into stdDev; both become real
    /// statistics only after Normalize.
    /// </summary>
    public void AddValue(double val)
    {
      if (val < min)
        min = val;
      if (val > max)
        max = val;
      mean += val;
      stdDev += val * val;
      ++pixelCnt;
    }

    /// <summary>
    /// Turns the sums into the mean and the population standard deviation sqrt(E[x²] − mean²). For
    /// values 2 and 4: sum 6, squares 20, n 2, so mean 3 and 20/2 − 9 = 1, giving a standard
    /// deviation of 1.
    /// </summary>
    public void Normalize()
    {
      mean /= pixelCnt;
      stdDev = (stdDev / pixelCnt - mean * mean).SqrtSafe();
    }
  }

  #endregion


  /// <summary>
  /// Like the base class, except that seeds whose value is in skipValues are rejected. Skipped
  /// pixels also never join a region, because joining needs the seed's value, which is never a skip
  /// value.
  /// </summary>
  internal class FindSmallRegionsSegmentizerMultiSkip(IBandPixels band, int cancelCount, UniqueList<double> skipValues) : BaseFindSmallRegionsSegmentizer(band, cancelCount)
  {
    public override bool TryStartRegion(int regionIdx, int x, int y, int oldRegionIdx)
    {
      if (oldRegionIdx != 0)
        return false;
      currentValue = band.GetDouble(x, y);
      if (skipValues.Contains(currentValue))
        return false;

      currentRegionIdx = regionIdx;
      currentCount = 1;
      IsTooLarge = false;
      return true;
    }
  }

  /// <summary>
  /// Rejects seeds whose value exactly equals skipValue under double equality.
  /// </summary>
  internal class FindSmallRegionsSegmentizer(IBandPixels band, int cancelCount, double skipValue) : BaseFindSmallRegionsSegmentizer(band, cancelCount)
  {
    public override bool TryStartRegion(int regionIdx, int x, int y, int oldRegionIdx)
    {
      if (oldRegionIdx != 0)
        return false;
      currentValue = band.GetDouble(x, y);
      if (currentValue == skipValue)
        return false;

      currentRegionIdx = regionIdx;
      currentCount = 1;
      IsTooLarge = false;
      return true;
    }
  }

  /// <summary>
  /// Region rule: a pixel joins when its value exactly equals the seed value and its mask index is
  /// 0. cancelCount caps the region size.
  /// </summary>
  internal class BaseFindSmallRegionsSegmentizer(IBandPixels band, int cancelCount) : IRasterSegmentizer
  {
    protected readonly IBandPixels band = band;
    protected readonly int cancelCount = cancelCount;
    public int currentRegionIdx;
    public int currentCount;
    public double currentValue;
    public bool IsTooLarge;

    /// <summary>
    /// Only a pixel with mask index 0 starts a region. The per-region state is reset here, so it
    /// has to be called before each growth.
    /// </summary>
    public virtual bool TryStartRegion(int regionIdx, int x, int y, int oldRegionIdx)
    {
      if (oldRegionIdx != 0)
        return false;
      currentValue = band.GetDouble(x, y);
      currentRegionIdx = regionIdx;
      currentCount = 1;
      IsTooLarge = false;
      return true;
    }

    /// <summary>
    /// The size limit is checked before the mask index: once currentCount reaches cancelCount, any
    /// further equal neighbour flags IsTooLarge. An equal neighbour carrying a different non-zero
    /// index means the region touches another labelled area of the same value, and it is flagged
    /// too. An equal neighbour already carrying this region's own index is simply not added.
    /// </summary>
    public bool TryAddToRegion(int cX, int cY, int nX, int nY, int nRegionIdx)
    {
      if (band.GetDouble(nX, nY) == currentValue)
      {
        if (currentCount >= cancelCount)
        {
          IsTooLarge = true;
          return false;
        }

        if (nRegionIdx != 0)
        {
          if (nRegionIdx != currentRegionIdx)
            IsTooLarge = true;
          return false;
        }

        ++currentCount;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Every finished region is accepted; size filtering happens in the caller through IsTooLarge.
    /// </summary>
    public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion) => keepRegion = true;
  }

  #region Create Segmentation Mask

  /// <summary>
  /// Uses the given band data mode or derives one from rasterInfo, then calls the generic overload
  /// with the matching int band data type.
  /// </summary>
  public static DataRaster CreateSegmentationMask(ProcessInfo processInfo, string? filePath, RasterInformation rasterInfo,
    ThreadSafeCacheManager? cacheManager, IRasterSegmentizer segmentizer, RasterCreationOptions? creationOptions, BandDataMode? mode = null)
  {
    BandDataMode modeReal = mode ?? BandDataHelper.DetermineMode(rasterInfo, true);
    return (DataRaster)Generics.Call(CreateSegmentationMask<DummyBandData<int>>,
      processInfo, filePath, rasterInfo, cacheManager, segmentizer, creationOptions, new[] { BandDataHelper.GetBandDataType<int>(modeReal) });
  }

  /// <summary>
  /// Creates an int (PT_LONG) mask and scans every pixel row by row. The segmentizer decides which
  /// pixels start and join regions, and growth uses 8-connectivity. On any failure the new raster
  /// is discarded and the exception is rethrown; on success the caller owns the returned raster.
  /// </summary>
  public static DataRaster<int, TBandData> CreateSegmentationMask<TBandData>(ProcessInfo processInfo, string? filePath, RasterInformation rasterInfo,
    ThreadSafeCacheManager? cacheManager, IRasterSegmentizer segmentizer, RasterCreationOptions? creationOptions)
    where TBandData : struct, IBandData<int>
  {
    using IProgressBar? progressBar = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Segmentation_Mask, ProgressStyle.Continuous);

    RasterInformation newRasterInfo = new(rasterInfo, RasterPixelType.PT_LONG);
    DataRaster<int, TBandData> newRaster = RasterCreator.CreateRaster<int, TBandData>(filePath, newRasterInfo, creationOptions, cacheManager);
    try
    {
      int width = newRasterInfo.Width;
      int height = newRasterInfo.Height;

      using BandPixels<int, TBandData> maskPixels = newRaster[0].GetPixels();

      int usedIndices = 0; // index 0 is unused, regions are numbered from 1
      for (int y = 0; y < height; ++y)
      {
        for (int x = 0; x < width; ++x)
          if (segmentizer.TryStartRegion(usedIndices + 1, x, y, maskPixels[x, y]))
          {
            UnlimitedIndexList? foundIndices = tryGrowRegionWithMask<int, TBandData>(processInfo, maskPixels, segmentizer,
              usedIndices + 1, x, y, Neighbors8, out _);
            // usedIndices grows only when a region was actually formed, so labels run without gaps
            // from 1 to the region count.
            if (foundIndices != null)
            {
              usedIndices++;
              foundIndices.Dispose();
            }
          }

        // Throwing here leads to the catch block, which discards the partly written raster.
        processInfo.ThrowIfCancellationRequested();

        progressBar?.SetProgress((double)y / (height - 1));
      }

      return newRaster;
    }
    catch
    {
      // A failure while discarding is only logged, so the original exception is the one that
      // propagates.
      try
      {
        newRaster.Discard();
      }
      catch (Exception e)
      {
        GlobalLog.LogWarning(e, "Exception while cleanup.");
      }

      throw;
    }
    finally
    {
      // Pooled index lists are released on success and on failure alike.
      UnlimitedList<Index2>.ClearStaticCache();
    }
  }

  #endregion


  #region Grow Regions

  public static List<DMultiPolygon>? GrowRegions(ProcessInfo processInfo,
    RasterInformation rasterInfo, IndexExtent seedIndexExtent, IRasterSegmentizer segmentizer,
    double minPolyArea, double minHoleArea, bool weed, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor, ThreadSafeCacheManager? cacheManager = null, BandDataMode? bandDataMode = null)
  {
    // The mask's unwritten pixels read as its no-data value, which must be 0 (no region yet), not the input's.
    var maskInfo = new RasterInformation(rasterInfo, RasterPixelType.PT_LONG);
    maskInfo.SetNoDataVal(0);
    DataRaster maskRaster = RasterCreator.CreateTmpRaster(maskInfo, cacheManager, bandDataMode);
    IBand maskBand = maskRaster[0];
    // Every seed is grown with the same region index 1.
    List<DMultiPolygon>? result = (List<DMultiPolygon>?)Generics.Call(growRegionsWithMaskGenHelper<DummyBandData<int>>,
      processInfo, maskBand, seedIndexExtent, segmentizer, 1, minPolyArea, minHoleArea, weed, shrink, buffer, generalizeTolerance, smoothFactor,
      new[] { maskBand.GetBandDataType() });
    maskRaster.Dispose();
    return result;
  }

  /// <summary>
  /// Casts the mask band to the concrete band data type chosen by Generics.Call.
  /// </summary>
  private static List<DMultiPolygon>? growRegionsWithMaskGenHelper<TBandData>(ProcessInfo processInfo,
    IBand maskBand, IndexExtent seedIndexExtent, IRasterSegmentizer segmentizer, int regionIdx,
    double minPolyArea, double minHoleArea, bool weed, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor) where TBandData : struct, IBandData<int>
  {
    return GrowRegionsWithMask(processInfo, (Band<int, TBandData>)maskBand, seedIndexExtent, segmentizer, regionIdx, minPolyArea, minHoleArea,
      weed, shrink, buffer, generalizeTolerance, smoothFactor);
  }

  /// <summary>
  /// Seeds regions over seedIndexExtent into the given mask, using the union of their extents as
  /// the area to polygonize. Returns null when no region formed, when cancelled, or when
  /// polygonizing yields nothing; otherwise it returns the post-processed single-part polygons.
  /// </summary>
  public static List<DMultiPolygon>? GrowRegionsWithMask<TBandData>(ProcessInfo processInfo,
    Band<int, TBandData> maskBand, IndexExtent seedIndexExtent, IRasterSegmentizer segmentizer, int regionIdx,
    double minPolyArea, double minHoleArea, bool weed, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor)
    where TBandData : struct, IBandData<int>
  {
    int foundRegionCount = 0;

    using IProgressBar? progressBar1 = processInfo.Pbc?.Create(ResLibGoDataStrings.Growing_Regions___, ProgressStyle.Marquee);

    // Fill mask to define new regions.
    IndexExtent foundExtent = IndexExtent.Empty;
    {
      using IProgressBar? seedingMessage = processInfo.Pbc?.Create(ResLibGoDataStrings.Seeding___, ProgressStyle.Continuous);
      using (BandPixels<int, TBandData> maskPixels = maskBand.GetPixels())
      {
        // Progress per row is (y − Start.Y) / Height, e.g. a height of 4 gives 0, 0.25, 0.5 and
        // 0.75.
        double yStep = 1.0 / seedIndexExtent.Height;
        for (int y = seedIndexExtent.Start.Y; y <= seedIndexExtent.End.Y; ++y)
        {
          for (int x = seedIndexExtent.Start.X; x <= seedIndexExtent.End.X; ++x)
            if (segmentizer.TryStartRegion(regionIdx, x, y, maskPixels[x, y]))
            {
              UnlimitedIndexList? foundIndices = tryGrowRegionWithMask(processInfo, maskPixels, segmentizer,
                regionIdx, x, y, Neighbors8, out IndexExtent regionExtent);
              if (foundIndices != null)
              {
                foundRegionCount++;
                foundIndices.Dispose();
                foundExtent.Include(regionExtent);
              }
            }

          if (processInfo.Canceled) break;
          if (seedingMessage != null) seedingMessage.SetProgress((y - seedIndexExtent.Start.Y) * yStep);
        }

        UnlimitedList<Index2>.ClearStaticCache();
      }
    }

    // Cancelling during seeding also returns null, discarding any regions found.
    if (foundRegionCount == 0 || processInfo.Canceled)
      return null;

    // Get all polygons
    Dictionary<int, DMultiPolygonWithBorderInfo> polygons =
      CreatePolygons(processInfo, maskBand, foundExtent, minPolyArea, minHoleArea, weed);
    if (polygons.Count == 0)
      return null;

    return GetSimplifiedGeneralizedSmoothedSinglePartPolygons(processInfo, shrink, buffer, generalizeTolerance, smoothFactor, polygons.Values);
  }

  /// <summary>
  /// Grows one region from (startX, startY) into a temporary int mask whose no-data value is 0, and
  /// returns the polygon at that seed, or null.
  /// </summary>
  public static DMultiPolygon? GrowRegion(ProcessInfo processInfo,
    RasterInformation rasterInfo, IRasterSegmentizer segmentizer, int startX, int startY,
    double minPolyArea, double minHoleArea, bool weed, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor, ThreadSafeCacheManager? cacheManager = null, BandDataMode? bandDataMode = null)
  {
    // The mask's unwritten pixels read as its no-data value, which must be 0 (no region yet), not the input's.
    var maskInfo = new RasterInformation(rasterInfo, RasterPixelType.PT_LONG);
    maskInfo.SetNoDataVal(0);
    DataRaster maskRaster = RasterCreator.CreateTmpRaster(maskInfo, cacheManager, bandDataMode);
    IBand maskBand = maskRaster[0];
    DMultiPolygon? result = (DMultiPolygon?)Generics.Call(growRegionWithMaskGenHelper<DummyBandData<int>>,
      processInfo, maskBand, segmentizer, 1, startX, startY, minPolyArea, minHoleArea, weed, shrink, buffer, generalizeTolerance, smoothFactor,
      new[] { maskBand.GetBandDataType() });
    maskRaster.Dispose();
    return result;
  }

  private static DMultiPolygon? growRegionWithMaskGenHelper<TBandData>(ProcessInfo processInfo,
    IBand maskBand, IRasterSegmentizer segmentizer, int regionIdx, int startX, int startY,
    double minPolyArea, double minHoleArea, bool weed, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor) where TBandData : struct, IBandData<int>
  {
    return GrowRegionWithMask(processInfo, (Band<int, TBandData>)maskBand, segmentizer, regionIdx, startX, startY, minPolyArea, minHoleArea,
      weed, shrink, buffer, generalizeTolerance, smoothFactor);
  }

  public static DMultiPolygon? GrowRegionWithMask<TBandData>(ProcessInfo processInfo,
    Band<int, TBandData> maskBand, IRasterSegmentizer segmentizer, int regionIdx, int startX, int startY,
    double minPolyArea, double minHoleArea, bool weed, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor) where TBandData : struct, IBandData<int>
  {
    using BandPixels<int, TBandData> maskPixels = maskBand.GetPixels();
    // A rejected seed, for instance one whose mask pixel is already set, gives no region.
    if (!segmentizer.TryStartRegion(regionIdx, startX, startY, maskPixels[startX, startY]))
      return null;

    // Grow mask to define new region.
    UnlimitedIndexList? foundIndices = tryGrowRegionWithMask(processInfo, maskPixels, segmentizer,
      regionIdx, startX, startY, Neighbors8, out IndexExtent regionExtent);
    if (foundIndices == null)
      return null;
    // On cancellation the index list and the pooled cache are released before returning, just as
    // on the normal path.
    if (processInfo.Canceled)
    {
      foundIndices.Dispose();
      UnlimitedList<Index2>.ClearStaticCache();
      return null;
    }

    Dictionary<int, DMultiPolygonWithBorderInfo> polyParts = CreatePolygons(processInfo, maskBand, regionExtent, minPolyArea, minHoleArea, weed);
    foundIndices.Dispose();
    UnlimitedList<Index2>.ClearStaticCache();

    if (polyParts.Count == 0)
      return null;

    // Get all polygons
    List<DMultiPolygon>? polygons =
      GetSimplifiedGeneralizedSmoothedSinglePartPolygons(processInfo, shrink, buffer, generalizeTolerance, smoothFactor, polyParts.Values);
    // Shrinking, buffering or generalizing may split the region, so the polygon containing the
    // seed's map position is picked, or else the nearest one within 1.5 × generalizeTolerance. A
    // tolerance of 2 allows a distance of up to 3.
    DVector2 pos = maskBand.Info.PixelToMap(startX, startY);
    return GetPolygonAt(polygons, pos, 1.5 * generalizeTolerance);
  }

  /// <summary>
  /// Returns the first polygon at distance 0 right away. Otherwise maxDist shrinks to each accepted
  /// distance, so the closest polygon wins, and on a tie the later one. Returns null for a null
  /// sequence or when none lies within maxDist; a maxDist of 0 accepts only containing polygons.
  /// </summary>
  public static DMultiPolygon? GetPolygonAt(IEnumerable<DMultiPolygon>? polygons, DVector2 pos, double maxDist)
  {
    if (polygons == null)
      return null;

    DMultiPolygon? nextPoly = null;

    foreach (DMultiPolygon poly in polygons)
    {
      double distance = poly.getDistanceToPoint(pos, out _);
      if (distance > maxDist) continue;


      if (distance == 0.0)
        return poly;


      maxDist = distance;
      nextPoly = poly;
    }

    return nextPoly;
  }

  /// <summary>
  /// Post-processing order: when shrink or buffer is non-zero, generalize first, then shrink and
  /// buffer; after that generalize again, then smooth. Each step is skipped when its parameter is
  /// not positive (or zero, for shrink/buffer). Multipart results are then split into one
  /// multipolygon per single polygon. Returns null as soon as cancellation is seen.
  /// </summary>
  public static List<DMultiPolygon>? GetSimplifiedGeneralizedSmoothedSinglePartPolygons(ProcessInfo processInfo, double shrink, double buffer,
    double generalizeTolerance, double smoothFactor, ICollection<DMultiPolygonWithBorderInfo> polygons)
  {
    // Entries are nullable so that stages can skip parts that hold no polygon.
    DMultiPolygon?[] polygonParts = new DMultiPolygon[polygons.Count];
    int partsUsed = 0;
    foreach (DMultiPolygonWithBorderInfo dP1 in polygons)
      polygonParts[partsUsed++] = dP1.Polygon;

    // One progress bar is reused across stages by changing its status, and it is disposed in
    // finally even on an early return.
    IProgressBar? generalizingProcessMessage = null;
    try
    {
      if (shrink != 0 || buffer != 0)
      {
        // Buffer and shrink do not perform good in some cases. Basically shrink is wrong for holes after buffer.
        // Therefore be must simplify first to avoid generating many holes while shrinking and later remove all holes.
        // Shrinking after buffer is intended!

        // Generalize.
        if (generalizeTolerance > 0)
        {
          generalizingProcessMessage = processInfo.Pbc?.Create(ResLibGoDataStrings.Generalizing_Polygon_s____, ProgressStyle.Marquee);
          IGeometrySimplifier lineSimplifier = new DouglasPeuckerLineSimplifier(false);
          for (int i = 0; i < polygonParts.Length; ++i)
          {
            if (processInfo.Canceled)
              return null;
            DMultiPolygon? part = polygonParts[i];
            if (part != null)
              polygonParts[i] = part.CreateGeneralizedMultiPolygon(generalizeTolerance, lineSimplifier);
          }
        }

        // Shrink and buffer.
        if (processInfo.Pbc != null)
        {
          if (generalizingProcessMessage != null)
            generalizingProcessMessage.SetStatus(ResLibGoDataStrings.Buffering_Polygon_s____);
          else
            generalizingProcessMessage = processInfo.Pbc?.Create(ResLibGoDataStrings.Buffering_Polygon_s____, ProgressStyle.Marquee);
        }

        // Each part becomes the polygon components of its shrunk-and-buffered geometry.
        for (int i = 0; i < polygonParts.Length; ++i)
        {
          if (processInfo.Canceled)
            return null;
          DMultiPolygon? part = polygonParts[i];
          if (part != null)
            polygonParts[i] =
              DGeometry.GetPolygonComponents(GeometryOperator.ComputeShrinkedAndBuffered(part, shrink, buffer));
        }
      }

      // Generalize.
      if (generalizeTolerance > 0)
      {
        if (processInfo.Pbc != null)
        {
          if (generalizingProcessMessage != null)
            generalizingProcessMessage.SetStatus(ResLibGoDataStrings.Generalizing_Polygon_s____);
          else
            generalizingProcessMessage = processInfo.Pbc?.Create(ResLibGoDataStrings.Generalizing_Polygon_s____, ProgressStyle.Marquee);
        }

        IGeometrySimplifier lineSimplifier = new DouglasPeuckerLineSimplifier(false);
        for (int i = 0; i < polygonParts.Length; ++i)
        {
          if (processInfo.Canceled)
            return null;
          DMultiPolygon? part = polygonParts[i];
          if (part != null)
            polygonParts[i] = part.CreateGeneralizedMultiPolygon(generalizeTolerance, lineSimplifier);
        }
      }

      if (smoothFactor > 0)
      {
        if (processInfo.Pbc != null)
        {
          if (generalizingProcessMessage != null)
            generalizingProcessMessage.SetStatus(ResLibGoDataStrings.Smoothing_Polygon_s____);
          else
            generalizingProcessMessage = processInfo.Pbc?.Create(ResLibGoDataStrings.Smoothing_Polygon_s____, ProgressStyle.Marquee);
        }

        for (int i = 0; i < polygonParts.Length; ++i)
        {
          if (processInfo.Canceled)
            return null;
          DMultiPolygon? part = polygonParts[i];
          if (part != null)
            polygonParts[i] = part.CreateSmoothedVersion(smoothFactor);
        }
      }

      // A part holding three polygons adds three entries, so the list may end up longer than its
      // initial capacity.
      List<DMultiPolygon> newPolygons = new(polygons.Count);
      foreach (DMultiPolygon? part in polygonParts)
      {
        if (part == null) continue;
        if (part.Polygons.Length > 1)
        {
          foreach (DSinglePolygon onePoly in part.Polygons)
            newPolygons.Add(new DMultiPolygon(onePoly));
        }
        else
          newPolygons.Add(part);
      }

      return newPolygons;
    }
    finally
    {
      generalizingProcessMessage?.Dispose();
    }
  }

  #endregion
}
