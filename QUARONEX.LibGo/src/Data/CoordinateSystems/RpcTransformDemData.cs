/*
 * Samples terrain heights from a DEM for points and turns them into ellipsoidal heights, either
 * through a geoid conversion or by adding one fixed offset. The static factory works out that
 * offset, reprojects a non-geographic DEM into WGS84 levels, picks a resolution level and builds
 * an instance that takes its own share of the level pyramid. Each instance holds one band's pixel
 * reader and a lock object, and SetHeight reads under that lock. CreateMatching derives an
 * instance at another level of the same pyramid, and CreateForOtherThread derives one over a
 * single level raster with its own reader and lock. Dispose releases the shares and the reader.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Diagnostics;

namespace QUARONEX.LibGo.Data.CoordinateSystems
{
  public sealed class RpcTransformDemData : IRpcTransformDem, IDisposableEx, IDisposable
  {
    #region vars

    /// <summary>
    /// Level pyramid shared with the factory and with instances made by CreateMatching; it is null
    /// for instances made by CreateForOtherThread, which hold demRaster instead.
    /// </summary>
    SharedUsage<ManagedRasterDataLevels> dem;
    int demLevel;
    SharedUsage<IRasterData> demRaster;
    IRasterBandPixels demBandPixels;
    /// <summary>
    /// Lock used around reads of demBandPixels; a new one is made whenever the reader is replaced.
    /// </summary>
    object pixelThreadLock;
    RasterInformation demBandInfo;
    /// <summary>
    /// Added to every sampled height when demIsGeoidal is false.
    /// </summary>
    readonly double ellipsoidHeightDiff;
    public readonly bool demIsGeoidal;
    public readonly bool highQualityDemResampling;

    #endregion

    #region Disposable Instance Tracking

    /// <summary> Returns whether to collect the stack trace for any newly created disposable instances <br/>(only DEBUG)</summary>
    public static bool CollectStackTrace = true;

    /// <summary> Tracks an instance of any disposable that shouldn't be disposed and should stay global until App is closed (only DEBUG COMPILER!!!)</summary>
    [Conditional("DEBUG")]
    private void trackInstance()
    {
      UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    /// <summary> Stops tracking a previously tracked global disposable (only DEBUG COMPILER!!!)</summary>
    [Conditional("DEBUG")]
    private void stopTracking()
    {
      UndisposedObjectTracker.StopTracking(this);
    }

    #endregion Disposable Instance Tracking

    #region Method

    /// <inheritdoc cref="IRpcTransformDem.DemIsGeoidal"/>
    public bool DemIsGeoidal => demIsGeoidal;

    #region create/dispose

    public static RpcTransformDemData TryCreateRpcTransformDemData(RasterInformation rasterInfo, RpcParameters rpcParameters, SharedUsageOffer<ManagedRasterDataLevels> dem, bool geoidal, int level, bool highQualityDemResampling, double? ellipsoidHeightDiff = default)
    {

      // The offset stays 0 when no difference is given and the DEM is geoidal, or when its GCS
      // already equals WGS84 or cannot be transformed.
      double heightOffsetToUse = 0;
      Extent? localExtent = default;
      if (ellipsoidHeightDiff.HasValue)
      {
        heightOffsetToUse = ellipsoidHeightDiff.Value;
      }
      else if (!geoidal &&
               !SpatRefHelpers.IsEqualOrCannotTransform(dem.Resource.FullRasterInfo.SpatRef.GetGcs(), SpatRefHelpers.GcsWgs84))
      {
        // The offset is the Z that a point at height 0 in the DEM's GCS gets in WGS84, sampled
        // once at the centre of the RPC image footprint, so one constant serves the whole image.
        using (IReprojectionTransform reprojTransform = SpatRefHelpers.GetReprojectionTransform(dem.Resource.FullRasterInfo.SpatRef.GetGcs(), SpatRefHelpers.GcsWgs84))
        {
          localExtent = new Extent(RpcTransform.GetCorners(rasterInfo, rpcParameters));
          heightOffsetToUse = reprojTransform.Transform3D(new DVector3(localExtent.Value.Center, 0)).Z;
        }
      }

      // Create temp, projected Dem Levels if needed
      SharedUsage<ManagedRasterDataLevels> newDem = null;
      // A projected DEM is resampled into temporary WGS84 levels from level 0; the flag picks high
      // quality projection with bilinear resampling, or straightforward projection with nearest
      // neighbour.
      if (!dem.Resource.FullRasterInfo.SpatRef.IsGeographic())
      {
        Data.Raster.ManagedRasterDataLevels newDemLevels = Data.Raster.ManagedRasterDataLevels.CreateProjectedLevelsIfNeededAndPossible(dem, 0, SpatRefHelpers.GcsWgs84, highQualityDemResampling ? Data.Raster.ProjectionQuality.HighQuality : Data.Raster.ProjectionQuality.StraightForward, highQualityDemResampling ? ResamplingTypes.Bilinear : ResamplingTypes.NearestNeighbor, null, out _, out _);
        // If projection is not possible, dem stays null and the factory returns null.
        dem = null;
        if (newDemLevels != null)
        {
          newDem = SharedRasterDataLevelsPool.Default.MakeShared(newDemLevels);
          dem = newDem.OfferShare();
        }
      }

      if (dem != null)
      {
        // A negative level asks for a suggested level from the image footprint and pixel width;
        // the footprint is reused if the offset step already built it.
        if (level < 0)
        {
          if (!localExtent.HasValue)
            localExtent = new Extent(RpcTransform.GetCorners(rasterInfo, rpcParameters));
          level = dem.Resource.GetSuggestedLevel(localExtent.Value, rasterInfo.Width);
        }

        // The constructor runs inside the using, so its Take() happens before the temporary share
        // newDem is disposed.
        using (newDem)
        {
          return new RpcTransformDemData(dem, level, geoidal, highQualityDemResampling, heightOffsetToUse);
        }
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Set when the instance is wrapped as a usage; Dispose then only logs an error and releases
    /// nothing.
    /// </summary>
    bool QUARONEX.LibGo.Helpers.IDisposableEx.UsageWrapped { get; set; }

    private RpcTransformDemData(SharedUsageOffer<ManagedRasterDataLevels> dem, int level, bool isGeoidal, bool highQualityDemResampling, double ellipsoidHeightDiff)
    {
      this.dem = dem.Take();
      this.demIsGeoidal = isGeoidal;
      this.highQualityDemResampling = highQualityDemResampling;
      this.ellipsoidHeightDiff = ellipsoidHeightDiff;
      SetDemLevel(level);
    }

    /// <summary>
    /// Used by CreateForOtherThread: it reads band 0 of a single raster and leaves dem null, so
    /// SetDemLevel does nothing and CreateMatching returns this for it.
    /// </summary>
    private RpcTransformDemData(SharedUsageOffer<IRasterData> demRaster, int level, bool isGeoidal, bool highQualityDemResampling, double ellipsoidHeightDiff)
    {
      this.demRaster = demRaster.Take();
      this.demIsGeoidal = isGeoidal;
      this.highQualityDemResampling = highQualityDemResampling;
      this.ellipsoidHeightDiff = ellipsoidHeightDiff;
      this.demLevel = level;
      IRasterBand band = this.demRaster.Resource[0];
      this.demBandPixels = band.GetPixels();
      this.demBandInfo = band.Info;
      this.pixelThreadLock = new object();
    }

    /// <summary> Disposes this object
    /// </summary>
    public void Dispose()
    {
      if (((IDisposableEx)this).UsageWrapped)
      {
        GlobalLog.LogError("This resource was wrapped as a usage and should not be disposed directly.", true);
        return;
      }

      dem?.Dispose();
      dem = null;
      demRaster?.Dispose();
      demRaster = null;
      MiscHelpers.Dispose<IRasterBandPixels>(ref demBandPixels);
    }

    #endregion create/dispose

    /// <summary>
    /// The old reader is disposed before the new one is opened. demLevel keeps the requested value
    /// and only the lookup is clamped: level 7 with MaxLevel 5 reads level 5 while demLevel stays
    /// 7.
    /// </summary>
    private void SetDemLevel(int level)
    {
      if (dem != null)
      {
        MiscHelpers.Dispose<IRasterBandPixels>(ref demBandPixels);
        demLevel = level;
        IRasterBand band = dem.Resource.GetLevelRaster(Math.Min(demLevel, dem.Resource.MaxLevel))[0];
        demBandPixels = band.GetPixels();
        demBandInfo = band.Info;
        pixelThreadLock = new object();
      }
    }

    /// <inheritdoc cref="IRpcTransformDem.CreateMatching(Extent, int, ISpatRef)"/>
    public IRpcTransformDem CreateMatching(QUARONEX.LibGo.Vector.Extent extent, int width, QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef)
    {
      if (dem == null)
        return this;
      // When the suggested level, clamped to MaxLevel, equals the current one, this instance is
      // reused; otherwise a new instance shares the same pyramid.
      int newDemLevel = Math.Min(dem.Resource.GetSuggestedLevel(extent, width, spatRef), dem.Resource.MaxLevel);
      if (newDemLevel == demLevel)
        return this;
      return new RpcTransformDemData(dem.OfferShare(), newDemLevel, demIsGeoidal, highQualityDemResampling, ellipsoidHeightDiff);
    }

    /// <inheritdoc cref="IRpcTransformDem.CreateForOtherThread()"/>
    public IRpcTransformDem CreateForOtherThread()
    {
      // The new instance gets its own reader and lock, so its reads do not go through this
      // instance's lock.
      SharedUsageOffer<IRasterData> newDemRaster;
      if (dem != null)
        newDemRaster = dem.Resource.GetLevelRasterOffer(demLevel);
      else
        newDemRaster = demRaster.OfferShare();
      return new RpcTransformDemData(newDemRaster, demLevel, demIsGeoidal, highQualityDemResampling, ellipsoidHeightDiff);
    }

    /// <inheritdoc cref="IRpcTransformDem.SetHeight(ref DVector3)"/>
    public bool SetHeight(ref DVector3 point)
    {
      // Returns false without touching point when no reader is open, for example after Dispose.
      if (demBandPixels != null)
      {
        bool wasMonitorObj = pixelThreadLock != null;
        if (wasMonitorObj)
          System.Threading.Monitor.Enter(pixelThreadLock);
        double value;
        try
        {
          // Bilinear sampling uses fractional pixel coordinates; the other branch reads the single
          // pixel at integer coordinates through GetDoubleSafe.
          if (highQualityDemResampling)
            value = demBandPixels.GetBilinear(demBandInfo.MapToDPixelX(point.X), demBandInfo.MapToDPixelY(point.Y));
          else
            value = demBandPixels.GetDoubleSafe(demBandInfo.MapToPixelX(point.X), demBandInfo.MapToPixelY(point.Y));
        }
        finally
        {
          if (wasMonitorObj)
            System.Threading.Monitor.Exit(pixelThreadLock);
        }
        // A no-data sample leaves point unchanged and returns false. Otherwise Z becomes the DEM
        // value and then gets the geoid conversion or the fixed offset: with offset 1.5, a sample
        // of 100 gives Z 101.5.
        if (value != demBandInfo.DoubleNoDataValue)
        {
          point.Z = value;
          if (demIsGeoidal)
            point = GeoidHelpers.GeoidToEllipsoid(point);
          else
            point.Z += ellipsoidHeightDiff;
          return true;
        }
      }
      return false;
    }

    #endregion Method
  }
}
