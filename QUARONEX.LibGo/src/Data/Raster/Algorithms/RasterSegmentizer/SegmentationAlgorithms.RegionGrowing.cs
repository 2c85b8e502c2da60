using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers.BorderInfo;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer;

public static partial class SegmentationAlgorithms
{
  /// <summary>
  /// Grows the region the segmentizer has just started at (x, y): the start pixel and every
  /// neighbour (by the given offsets) of a region pixel that the segmentizer accepts, given the
  /// neighbour's mask value, are labelled regionIdx in the mask. Returns the region's pixels (the
  /// caller disposes them), or null when the segmentizer drops the region, whose pixels are then
  /// unlabelled again. Growth stops early when the process is cancelled.
  /// </summary>
  private static UnlimitedIndexList? tryGrowRegionWithMask<TMaskPixel, TBandData>(ProcessInfo processInfo,
    BandPixels<TMaskPixel, TBandData> maskPixels, IRasterSegmentizer segmentizer, int regionIdx, int x, int y, Index2[] neighbors,
    out IndexExtent regionExtent)
    where TMaskPixel : unmanaged, IBinaryNumber<TMaskPixel> where TBandData : struct, IBandData<TMaskPixel>
  {
    TMaskPixel label = TMaskPixel.CreateTruncating(regionIdx);
    UnlimitedIndexList region = new();
    Index2 start = new(x, y);
    maskPixels[start] = label;
    region.Add(start);
    regionExtent = new IndexExtent(start, start);

    // The region list is also the queue: the neighbours of each pixel are tried once, in the order
    // the pixels joined.
    for (long i = 0; i < region.Count; i++)
    {
      if ((i & 0xFFF) == 0 && processInfo.Canceled) break;
      Index2 current = region[i];
      foreach (Index2 offset in neighbors)
      {
        int nX = current.X + offset.X;
        int nY = current.Y + offset.Y;
        if (!maskPixels.IsValidIndex(nX, nY)) continue;
        int nRegionIdx = int.CreateTruncating(maskPixels[nX, nY]);
        // A pixel of this region is never added twice.
        if (nRegionIdx == regionIdx) continue;
        if (!segmentizer.TryAddToRegion(current.X, current.Y, nX, nY, nRegionIdx)) continue;

        Index2 neighbor = new(nX, nY);
        maskPixels[neighbor] = label;
        region.Add(neighbor);
        regionExtent.Include(new IndexExtent(neighbor, neighbor));
      }
    }

    segmentizer.RegionFinished(region, out bool keepRegion);
    if (keepRegion)
      return region;

    for (long i = 0; i < region.Count; i++)
      maskPixels[region[i]] = TMaskPixel.Zero;
    region.Dispose();
    regionExtent = IndexExtent.Empty;
    return null;
  }

  /// <summary>
  /// Outlines of the labelled (positive) pixels of the mask band inside extent, keyed by ring id as
  /// DataMasks.maskToPolygons gives them.
  /// </summary>
  private static Dictionary<int, DMultiPolygonWithBorderInfo> CreatePolygons<TBandData>(ProcessInfo processInfo, Band<int, TBandData> maskBand,
    IndexExtent extent, double minPolyArea, double minHoleArea, bool weed) where TBandData : struct, IBandData<int>
  {
    using BandPixels<int, TBandData> maskPixels = maskBand.GetPixels();
    return polygonsOfRegion<TBandData>(processInfo, maskBand.Info, extent, minPolyArea, minHoleArea, weed, regionMask =>
    {
      for (int y = extent.Start.Y; y <= extent.End.Y; ++y)
        for (int x = extent.Start.X; x <= extent.End.X; ++x)
          if (maskPixels[x, y] > 0)
            regionMask[x - extent.Start.X + 1, y - extent.Start.Y + 1] = 1;
    });
  }

  /// <summary>
  /// Outlines of the pixels (of the raster, inside regionExtent) in pixelIndices.
  /// </summary>
  private static Dictionary<int, DMultiPolygonWithBorderInfo> CreatePolygonsFromPixelIndices<TBandData>(ProcessInfo processInfo,
    UnlimitedIndexList pixelIndices, DataRaster raster, IndexExtent regionExtent, double minPolyArea, double minHoleArea, bool weed)
    where TBandData : struct, IBandData<int>
  {
    return polygonsOfRegion<TBandData>(processInfo, raster, regionExtent, minPolyArea, minHoleArea, weed, regionMask =>
    {
      for (long i = 0; i < pixelIndices.Count; i++)
      {
        Index2 idx = pixelIndices[i];
        regionMask[idx.X - regionExtent.Start.X + 1, idx.Y - regionExtent.Start.Y + 1] = 1;
      }
    });
  }

  /// <summary>
  /// Traces the pixels fill marks with 1 in a temporary mask of extent (georeferenced through info)
  /// with a one-pixel border of 0, as DataMasks.maskToPolygons needs.
  /// </summary>
  private static Dictionary<int, DMultiPolygonWithBorderInfo> polygonsOfRegion<TBandData>(ProcessInfo processInfo, RasterInformation info,
    IndexExtent extent, double minPolyArea, double minHoleArea, bool weed, Action<BandPixels<int, TBandData>> fill)
    where TBandData : struct, IBandData<int>
  {
    processInfo.ThrowIfCancellationRequested();
    // The mask's lower left corner is one cell left of and below the extent's.
    DVector2 origin = info.getExtent(extent).Min - info.CellSize;
    RasterInformation maskInfo = new(extent.End.X - extent.Start.X + 3, extent.End.Y - extent.Start.Y + 3, RasterPixelType.PT_LONG, null, 1,
      origin, info.CellSize, info.SpatRef);
    DataRaster<int, TBandData> regionMask = RasterCreator.CreateTmpRaster<int, TBandData>(maskInfo);
    try
    {
      using (BandPixels<int, TBandData> regionPixels = regionMask[0].GetPixels())
      {
        // New blocks start as the no-data value, so the border and the unmarked pixels are set to 0.
        for (int y = 0; y < maskInfo.Height; ++y)
          for (int x = 0; x < maskInfo.Width; ++x)
            regionPixels[x, y] = 0;
        fill(regionPixels);
      }
      return DataMasks.maskToPolygons(regionMask[0], null, minPolyArea, minHoleArea, weed, BorderInfoMode.None);
    }
    finally
    {
      regionMask.Discard();
    }
  }
}
