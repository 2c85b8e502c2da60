/*
 * Wraps one item of a virtual mosaic as a cached reader that delivers the item's pixels on the
 * mosaic's grid and is built only when first needed. The constructor moves the item's clip polygon
 * into mosaic pixel space and, when feathering, also keeps a core shrunk inward by the feather
 * width. CreateUsage builds the reader on first use while holding a lock on the shared
 * OtherReaderCache, registers the item there, and hands out a share of the reader. FillBlock,
 * AdviseRead and the metadata calls each hold such a share only while they forward to the reader.
 * UnloadInternal releases the reader and the raster levels it was built from, and the next call
 * builds them again.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.CoordinateSystems;
using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

[SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
public class MosaicReaderItem<TPixelType> : CachedItem
  where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
  /// <summary>
  /// Supplies the reader pool and the cache bookkeeping; its monitor guards the first build of
  /// readerUsage in CreateUsage.
  /// </summary>
  private readonly OtherReaderCache<TPixelType> cacheManager;

  public readonly VirtualRasterItem RasterItem;

  private readonly MosaicRasterReader<TPixelType> targetReader;

  public readonly IndexExtent IndexExtent;

  public DMultiPolygon ClipPolygonInPixelSpace { get; }

  public DMultiPolygon UnFeatheredPolygonInPixelSpace { get; }

  public int FeatheringPixels { get; }

  /// <summary>
  /// The item's clip polygon (map coordinates of the mosaic) is taken into the mosaic's pixel
  /// space; with feathering, its core shrunk by the feather width is kept unblended.
  /// </summary>
  public MosaicReaderItem(OtherReaderCache<TPixelType> cacheManager, VirtualRasterItem rasterItem, MosaicRasterReader<TPixelType> targetReader,
    IndexExtent indexExtent, int featheringPixels) : base(cacheManager)
  {
    this.cacheManager = cacheManager;
    RasterItem = rasterItem;
    this.targetReader = targetReader;
    IndexExtent = indexExtent;
    FeatheringPixels = featheringPixels;
    if (rasterItem.ClipPolygon != null)
    {
      var info = targetReader.Info;
      // Origin is the lower-left corner, so a point is shifted by the centre of the top-left cell,
      // (Origin.X + 0.5·cx, Origin.Y + (Height − 0.5)·cy), and divided by the cell size with y
      // flipped. This puts cell centres on integers and row 0 at the top. Example: with origin
      // (100, 200), cell 10 and height 50, the point (105, 695) maps to (0, 0) and (115, 685) maps
      // to (1, 1).
      using var toPixel = new OffsetScaleTransform(new DVector2(-(info.Origin.X + 0.5 * info.CellSize.X), -(info.Origin.Y + (info.Height - 0.5) * info.CellSize.Y)),
        new DVector2(1 / info.CellSize.X, -1 / info.CellSize.Y));
      ClipPolygonInPixelSpace = rasterItem.ClipPolygon.CreateTransformedMultiPolygon(toPixel);
      // The core is computed only for a positive feather width; otherwise
      // UnFeatheredPolygonInPixelSpace stays null.
      if (featheringPixels > 0)
        UnFeatheredPolygonInPixelSpace = DGeometry.GetPolygonComponents(ClipPolygonInPixelSpace.ComputeBuffered(-featheringPixels));
    }
  }

  /// <summary>
  /// A TargetBand of -1 maps every target band to the same index. Otherwise only the matching
  /// target band maps, to SourceBand, and every other band gives -1. Example: with TargetBand 2 and
  /// SourceBand 0, target band 2 gives 0 and target band 1 gives -1.
  /// </summary>
  public int GetMappedSourceBandIndex(int targetBandIndex)
  {
    var sourceBand = RasterItem.TargetBand;
    if (sourceBand == -1)
      return targetBandIndex;

    return sourceBand == targetBandIndex
             ? RasterItem.SourceBand
             : -1;
  }
  /// <summary>
  /// Both are set together in CreateUsage and cleared together in UnloadInternal; the levels usage
  /// keeps the source raster levels alive while the reader built from them exists.
  /// </summary>
  private SharedUsage<IOtherRasterReaderWriter<TPixelType>>? readerUsage;
  private SharedUsage<ManagedRasterLevels>? sourceLevelsUsage;

  public override bool IsLoaded => readerUsage != null;

  /// <summary>
  /// Chooses how the item's raster reaches the mosaic grid: a shifted reader when the cells line
  /// up, a resampled reader when only the spatial reference matches, and a projected reader
  /// otherwise. The raster levels usage goes back through the out parameter for the caller to keep;
  /// if building fails, it is disposed here and the exception is rethrown.
  /// </summary>
  private IOtherRasterReaderWriter<TPixelType> createReader(out SharedUsage<ManagedRasterLevels>? rasterLevelsUsage)
  {
    IOtherRasterReaderWriter<TPixelType> inputReader;

    var targetRaster = targetReader.Info;
    var inputRaster = RasterItem.RasterInfo;


    rasterLevelsUsage = RasterItem.GetRasterUsage();

    try
    {
      var inputLevels = rasterLevelsUsage.Resource;

      if (SpatRefHelpers.IsEqualOrCannotTransform(inputRaster.SpatRef, targetRaster.SpatRef))
      {
        // Picks the source level suggested for the mosaic's cell size.
        var sourceLevel = inputLevels.GetSuggestedLevel(targetRaster.CellSize.X, 1.5);
        var sourceLevelOffer = inputLevels.GetLevelRasterOffer(sourceLevel);
        // Pixels can be copied by offset when nearest-neighbour sampling meets an equal cell size,
        // or when both cell size and cell borders match; any other case needs resampling.
        if ((targetReader.ResampleType == ResamplingTypes.NearestNeighbor && RasterHelpers.HasIdenticalCellSize(sourceLevelOffer.Resource, targetRaster)) ||
            RasterHelpers.HasIdenticalCellSizeAndCellBorders(sourceLevelOffer.Resource, targetRaster))
        {
          inputReader = (IOtherRasterReaderWriter<TPixelType>)ShiftedRasterReader.CreateShiftedReader(targetRaster, sourceLevelOffer, RasterItem.ValueAdjustments);
        }
        else
        {
          inputReader = (IOtherRasterReaderWriter<TPixelType>)ResampledRasterReader.CreateResampledReader(targetRaster, sourceLevelOffer, targetReader.ResampleType,
                                                            RasterItem.ValueAdjustments, null, 0);
        }

      }
      else
        {
        var suggestedResamplingQuality = targetReader.ProjectionQuality;
        var projectedRaster = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(inputRaster, inputRaster.NullableNoDataValue, targetRaster.SpatRef,
                                                                                               out var fwTransform, out var bwTransform,
                                                                                               out var quality);

        // A projection quality set on the mosaic reader overrides the quality suggested for this
        // raster.
        if (suggestedResamplingQuality is { } suggestedQuality)
          quality = suggestedQuality;

        var levelOffset = 0;

        var scale = projectedRaster.CellSize.X;

        // Each level doubles the projected cell size. The loop stops at the first level whose cell
        // is at least two thirds of the mosaic cell, or at MaxLevel. Example: with projected cell
        // 1 and mosaic cell 5, level 1 gives 2 (5 > 3, so it goes on) and level 2 gives 4 (5 > 6
        // fails), so level 2 is read.
        while (targetRaster.CellSize.X > 1.5 * scale && levelOffset < inputLevels.MaxLevel)
        {
          levelOffset += 1;
          scale = projectedRaster.CellSize.X * Math.Pow(2, levelOffset);
        }
        if (levelOffset > inputLevels.MaxLevel)
          levelOffset = inputLevels.MaxLevel;

        inputReader = (IOtherRasterReaderWriter<TPixelType>)ProjectedRasterReader.CreateProjectedReader(targetRaster, fwTransform, bwTransform, quality, targetReader.ResampleType,
                                                            inputLevels.GetLevelRasterOffer(levelOffset), null, levelOffset, RasterItem.ValueAdjustments,
                                                                   targetReader.UseDynamicLevelOffset);
        
      }
      
    }
    catch
    {
      rasterLevelsUsage.Dispose();
      rasterLevelsUsage = null;
      throw;
    }

    return inputReader;
  }


  public SharedUsage<IOtherRasterReaderWriter<TPixelType>> CreateUsage()
  {

    // Holding the cache lock makes the check and the build one step, so concurrent callers share
    // one reader per item.
    lock (cacheManager)
    {
      if (readerUsage == null)
      {
        readerUsage = cacheManager.Pool.MakeShared(createReader(out sourceLevelsUsage));
        cacheManager.AddCachedItem(this);
      }
      else
        cacheManager.ItemAccessed(this);

      // Every caller gets its own share and must dispose it; FillBlock and the other forwarding
      // methods do so with using.
      return readerUsage.OfferShare().Take();
    }
  }

  public void FillBlock(int sourceBandIndex, bool insertNoData, BlockPixels<TPixelType> targetBlock)
  {
    using var readerUsage = CreateUsage();
    readerUsage.Resource.FillBlock(sourceBandIndex, insertNoData, targetBlock);
  }

  internal void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> sourceBands, IEnumerable<IndexExtent> tmpList)
  {
    using var readerUsage = CreateUsage();
    readerUsage.Resource.AdviseRead(processInfo, sourceBands, tmpList);
  }

  internal string[]? GetMetaDataDomainList()
  {
    using var readerUsage = CreateUsage();
    return readerUsage.Resource.GetMetaDataDomainList();
  }

  internal string[]? GetMetaData(string domain)
  {
    using var readerUsage = CreateUsage();
    return readerUsage.Resource.GetMetaData(domain);
  }

  internal string? GetMetaDataItem(string name, string domain)
  {
    using var readerUsage = CreateUsage();
    return readerUsage.Resource.GetMetaDataItem(name, domain);
  }

  protected override void UnloadInternal()
  {
    sourceLevelsUsage!.Dispose();
    sourceLevelsUsage = null;

    readerUsage!.Dispose();
    readerUsage = null;
  }
}
