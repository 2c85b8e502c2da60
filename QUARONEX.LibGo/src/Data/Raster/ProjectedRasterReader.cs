/*
 * Decides when a raster must be projected onto another spatial reference and builds the forward
 * and backward coordinate transforms and the information of the projected raster. It also creates
 * typed projected readers. A raster needs projection when it has skew, when its spatial reference
 * differs and can be transformed, or, if allowed, when it carries RPC parameters. The transform
 * builder tries these cases in the order RPC, skew, reprojection, and suggests Full or Medium
 * quality. Reader creation turns plain transforms into shared offers, then resolves pixel,
 * converter and band data types at runtime and calls one generic helper.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public static partial class ProjectedRasterReader
{
  public static bool CheckIfProjectionNeededAndPossible(RasterInformation origRaster, ISpatRef targetSpatRef)
  {
    // Skew alone forces a projection even when the spatial references match.
    return (origRaster.Skew != null || !SpatRefHelpers.IsEqualOrCannotTransform(origRaster.SpatRef, targetSpatRef));
  }

  public static bool CheckIfProjectionNeededAndPossible(RasterInformation origRaster, ISpatRef targetSpatRef, bool allowRpc)
  {
    // RPC parameters count only when allowRpc is set.
    return (origRaster.Skew != null || !SpatRefHelpers.IsEqualOrCannotTransform(origRaster.SpatRef, targetSpatRef) || allowRpc && origRaster.RpcParameters != null);
  }


  public static RasterInformation? GetProjectedRasterInfoIfNeededAndPossible(
    RasterInformation origRaster, double? newNoDataValue, ISpatRef targetSpatRef,  out ICoordTransform? fwTransform, out ICoordTransform? bwTransform, out ProjectionQuality suggestedQuality)
  {
    // This short form passes no RPC and no DEM, so only the skew and reprojection cases can apply.
    return GetProjectedRasterInfoIfNeededAndPossible(origRaster, newNoDataValue, targetSpatRef,
                                                      false, null, false, false, false,
                                                      out fwTransform, out bwTransform, out suggestedQuality);
  }

  public static IRasterReaderWriter CreateProjectedReader(RasterInformation info, SharedUsageOffer<ICoordTransform> fwTransformOffer,
                                                          SharedUsageOffer<ICoordTransform> bwTransformOffer, ProjectionQuality suggestedQuality, ResamplingTypes resampleType,
                                                          UsageOffer<DataRaster> origRasterOffer, SharedUsageOffer<ManagedRasterLevels?> levels, int levelOffset,
                                                          ValueAdjustments valueAdjustments, bool useDynamicLevelOffset = false)
  {
    // The value adjustments are split into per-band adjustments and converters from the source to
    // the target pixel type. The type of converter[0] drives the generic dispatch, so the
    // converter array must hold at least one element.
    AdjustedValueConverter.GetSimpleAdjustments(valueAdjustments, info, origRasterOffer.Resource.PixelType,out var valueAdjustment, out var converter);

    // The dummy type arguments are replaced, in order, by the target pixel type, the converter
    // type, the source pixel type and the source band data type.
    return (IRasterReaderWriter)Generics.Call(createProjectedReaderGenHelper<DummyNumber, DummyPixelConverter<DummyNumber, DummyNumber>, DummyNumber, DummyBandData<DummyNumber>>,
                                                 info, fwTransformOffer, bwTransformOffer, suggestedQuality, 
                                                 resampleType, origRasterOffer, levels, levelOffset, useDynamicLevelOffset, converter, valueAdjustment,
                                              [RasterInformation.GetPixelType(info.PixelType), converter[0].GetType(),
                                                origRasterOffer.Resource.GetPixelType(), origRasterOffer.Resource.GetBandDataType()]);
  }

  private static ProjectedRasterReader<TPixelType,TConverter,TSourcePixelType,TSourceBandData>
    createProjectedReaderGenHelper<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
                    (RasterInformation info, SharedUsageOffer<ICoordTransform> fwTransformOffer,
                                                          SharedUsageOffer<ICoordTransform> bwTransformOffer, ProjectionQuality suggestedQuality, ResamplingTypes resampleType,
                                                          UsageOffer<DataRaster> origRasterOffer, SharedUsageOffer<ManagedRasterLevels?> levels, int levelOffset, bool useDynamicLevelOffset,
                                                           object[]? converter, IValueAdjustment[]? valueAdjustment)
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
    where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
    where TSourceBandData  : struct, IBandData<TSourcePixelType>
  {
    // Rejects a dispatch whose target pixel type differs from the one in info.
    if (typeof(TPixelType) != RasterInformation.GetPixelType(info.PixelType))
      throw new Exception("PixelType does not match generic parameter.");

    var typedConverter = converter.GetTypedArray<TConverter>();
    return new ProjectedRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(info, fwTransformOffer,
                                                                           bwTransformOffer, suggestedQuality, resampleType, origRasterOffer,
                                                                           levels, levelOffset, useDynamicLevelOffset, typedConverter, valueAdjustment);
  }


  public static RasterInformation? GetProjectedRasterInfoIfNeededAndPossible(
    RasterInformation origRaster, double? newNoDataValue, ISpatRef targetSpatRef, bool allowRpc,
    SharedUsageOffer<ManagedRasterLevels?>? dem, bool highQualityDemResampling, bool demIsGeoidal,
    bool noDataIfDemNoData, out ICoordTransform? fwTransform, out ICoordTransform? bwTransform, out ProjectionQuality suggestedQuality)
  {
    // The RPC model serves as the backward transform and its reverse as the forward one. With a
    // DEM, demBwTransform and demFwTransform are built only to widen the projected extent, and the
    // finally block disposes them.
    if (allowRpc && origRaster.RpcParameters != null)
    {
      var rpc = new RpcTransform(origRaster, origRaster.RpcParameters, dem, highQualityDemResampling, demIsGeoidal, -1, null, noDataIfDemNoData);
      ICoordTransform? demFwTransform = null, demBwTransform = null;
      try
      {
        bwTransform = rpc;
        fwTransform = rpc.CreateReverse(true);
        demBwTransform = rpc.HasDem ? rpc.CreateReverse(false) : null;
        if (rpc.HasDem)
        {
          var ext = new Extent(rpc.GetCorners());
          var diag = ext.Diag;
          var diagLen = diag.Length();
          // The matching RPC grid gets about 300 pixels along its diagonal, split by the extent's
          // aspect ratio. Example: a 3 by 4 extent has a diagonal of 5, giving a size of (180,
          // 240).
          var cellsize = 300; // fixed number of pixels along the diagonal

          var size = new Index2((int)(cellsize * (ext.Width / diagLen)), (int)(cellsize * (ext.Height / diagLen)));


          using var matchingRpc = (RpcTransform)rpc.CreateMatching(ext, size, SpatRefHelpers.GcsWgs84);
          demFwTransform = matchingRpc.CreateReverse(true);
        }
        suggestedQuality = ProjectionQuality.Medium;
        // RPC coordinates are taken as WGS84 geographic. For any other target, the reprojection
        // from WGS84 is appended after each forward transform, and the reprojection to WGS84 is
        // put before the backward transform.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84, targetSpatRef))
        {
          var fwGcsWgs84 = SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, targetSpatRef);
          var bwGcsWgs84 = SpatRefHelpers.GetReprojectionTransform(targetSpatRef, SpatRefHelpers.GcsWgs84);
          fwTransform = new CombinedCoordTransform(fwTransform, fwGcsWgs84);
          bwTransform = new CombinedCoordTransform(bwGcsWgs84, bwTransform);
          if (demBwTransform != null)
            demBwTransform = new CombinedCoordTransform(demBwTransform, SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, targetSpatRef)); 
          if (demFwTransform != null)
            demFwTransform = new CombinedCoordTransform(demFwTransform, SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, targetSpatRef));

        }
        return CreateTransformedRasterInfo(origRaster, newNoDataValue, fwTransform, bwTransform, targetSpatRef, demBwTransform, demFwTransform);
      }
      finally
      {
        demBwTransform?.Dispose();
        demFwTransform?.Dispose();
      }
    }
    else if (origRaster.Skew != null)
    {
      // The skew transforms alone keep Full quality; an added reprojection lowers it to Medium.
      origRaster.GetSkewTransforms(out bwTransform, out fwTransform);
      suggestedQuality = ProjectionQuality.Full;
      if (!SpatRefHelpers.IsEqualOrCannotTransform(origRaster.SpatRef, targetSpatRef))
      {
        var toMapTransformation = SpatRefHelpers.GetReprojectionTransform(origRaster.SpatRef, targetSpatRef);
        var toRasterTransformation = SpatRefHelpers.GetReprojectionTransform(targetSpatRef, origRaster.SpatRef);
        suggestedQuality = ProjectionQuality.Medium;
        // Forward goes raster, skew, then target reference; backward goes target reference, source
        // reference, then raster.
        fwTransform = new CombinedCoordTransform(fwTransform, toMapTransformation);
        bwTransform = new CombinedCoordTransform(toRasterTransformation, bwTransform);
      }
      return CreateTransformedRasterInfo(origRaster, newNoDataValue, fwTransform, bwTransform, targetSpatRef, null, null);
    }
    else if (!SpatRefHelpers.IsEqualOrCannotTransform(origRaster.SpatRef, targetSpatRef))
    {
      fwTransform = SpatRefHelpers.GetReprojectionTransform(origRaster.SpatRef, targetSpatRef);
      bwTransform = SpatRefHelpers.GetReprojectionTransform(targetSpatRef, origRaster.SpatRef);
      suggestedQuality = ProjectionQuality.Medium;
      return CreateTransformedRasterInfo(origRaster, newNoDataValue, fwTransform, bwTransform, targetSpatRef, null, null);
    }
    else
    {
      // Nothing to project: no transforms and no projected raster information.
      fwTransform = null;
      bwTransform = null;
      suggestedQuality = ProjectionQuality.Full;
      return null;
    }
  }

  /// <summary>
  /// Information of the projected raster: the source extent projected forward (widened by the
  /// footprints of the extra forward transforms where given, e.g. with and without DEM heights),
  /// square cells of the projected diagonal over the source's pixel diagonal, same pixel type and
  /// band count, no skew, GCPs or RPC.
  /// </summary>
  public static RasterInformation CreateTransformedRasterInfo(RasterInformation origRaster, double? newNoDataValue,
    ICoordTransform fwTransform, ICoordTransform bwTransform, ISpatRef targetSpatRef,
    ICoordTransform? demBwTransform = null, ICoordTransform? demFwTransform = null)
  {
    var extent = GeometryHelpers.ProjectExtent(origRaster.Extent, fwTransform);
    if (demBwTransform != null)
      extent.Union(GeometryHelpers.ProjectExtent(origRaster.Extent, demBwTransform));
    if (demFwTransform != null)
      extent.Union(GeometryHelpers.ProjectExtent(origRaster.Extent, demFwTransform));

    // Example: a projected extent of 1000 × 750 (diagonal 1250) for a 400 × 300 source (pixel
    // diagonal 500) gives cell 2.5, width 400 and height 300.
    var cell = extent.Diag.Length() / Math.Sqrt((double)origRaster.Width * origRaster.Width + (double)origRaster.Height * origRaster.Height);
    // Rounding up keeps the grid covering the extent, and Math.Max guarantees at least one pixel
    // in each direction.
    var width = Math.Max(1, (int)Math.Ceiling(extent.Width / cell));
    var height = Math.Max(1, (int)Math.Ceiling(extent.Height / cell));
    // The grid is anchored at the extent's top-left corner, so rounding up can push its lower edge
    // below extent.Min.Y.
    var origin = new DVector2(extent.Min.X, extent.Max.Y - height * cell);
    return new RasterInformation(width, height, origRaster.PixelType, newNoDataValue, origRaster.BandCount,
      origin, new DVector2(cell, cell), targetSpatRef);
  }

  public static IRasterReaderWriter CreateProjectedReader(RasterInformation info, ICoordTransform fwTransform,
                                                          ICoordTransform bwTransform, ProjectionQuality suggestedQuality, ResamplingTypes resampleType,
                                                          UsageOffer<DataRaster> origRasterOffer, SharedUsageOffer<ManagedRasterLevels?> levels = null, int levelOffset = 0,
                                                          ValueAdjustments valueAdjustments = null, bool useDynamicLevelOffset = false)
  {
    // The plain transforms go into a new pool, and offers of them are passed to the offer-based
    // overload; the local usages are released when this method returns.
    var pool = new SharedResourcePool<ICoordTransform>();
    using var fwTransformUsage = pool.MakeShared(fwTransform);
    using var bwTransformUsage = pool.MakeShared(bwTransform);

    return CreateProjectedReader(info, fwTransformUsage.OfferShare(), bwTransformUsage.OfferShare(), suggestedQuality, resampleType, origRasterOffer, levels, levelOffset, valueAdjustments, useDynamicLevelOffset);
  }
}
