/*
 * Looks up terrain heights for points going through an RPC transform by sampling one DEM band and
 * turning the sample into an ellipsoidal height. TryCreateRpcTransformDemData prepares the DEM and
 * builds an instance that holds a shared usage of the DEM levels. Preparing means reprojecting
 * projected DEMs to WGS84, picking a pyramid level and finding an ellipsoid offset. CreateMatching
 * and CreateForOtherThread derive more instances over the same data, at another level or with a
 * fresh pixel accessor. SetHeight does the per-point work, and Dispose releases the accessor and
 * whichever shared resource the instance holds.
 */
using System.Diagnostics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.CoordinateSystems
{
    public sealed class RpcTransformDem : IDisposableEx
    {
        /// <summary>
        /// Exactly one of dem and demRaster is set: the pyramid constructor fills dem, and the
        /// single-raster constructor used by CreateForOtherThread fills demRaster.
        /// </summary>
        private SharedUsage<ManagedRasterLevels> dem;
        private int demLevel;

        private SharedUsage<DataRaster> demRaster;
        /// <summary>
        /// Pixel accessor and geometry of band 0 of the chosen level; SetHeight reads only these
        /// two, so they are always replaced together.
        /// </summary>
        private IBandPixels demBandPixels;
        private QUARONEX.LibGo.Raster.RasterInformation demBandInfo;

        /// <summary>
        /// Added to every sampled height when the DEM is not geoidal; it is zero unless passed in
        /// or computed in TryCreateRpcTransformDemData.
        /// </summary>
        private readonly double ellipsoidHeightDiff;
        public readonly bool demIsGeoidal;
        public readonly bool highQualityDemResampling;

        /// <summary>
        /// Calls to this method and to stopTracking exist only in builds that define
        /// ENABLE_DEBUG_CHECKS.
        /// </summary>
        [Conditional("ENABLE_DEBUG_CHECKS")]
        private void trackInstance()
        {
            UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
        }

        [Conditional("ENABLE_DEBUG_CHECKS")]
        private void stopTracking()
        {
            UndisposedObjectTracker.StopTracking(this);
        }

        /// <param name="geoidal">Set this to true only if the dem is a geoidal model. Otherwise this method 
        /// will add the ellipsoidHeightDiff to the DEM. It it there to convert geoid relative dem to the
        /// corresponding elipsoidal dem.</param>
        /// <param name="ellipsoidHeightDiff">If not explicitely passed this value will get computed once at the center of the raster corners.
        /// It is the difference between the provided dem and the ellipsoid. Remember for most standard DEMs like SRTM and ASTER
        /// the dem input is not ellipsoidal!</param>
        public static RpcTransformDem TryCreateRpcTransformDemData(RasterInformation rasterInfo, RpcParameters rpcParameters, SharedUsageOffer<ManagedRasterLevels> dem, bool geoidal, int level, bool highQualityDemResampling, double? ellipsoidHeightDiff = null)
        {
            // With no difference passed, one is derived only for non-geoidal DEMs whose geographic
            // system can be transformed to WGS84. The center of the scene's RPC corner extent, at
            // height 0, is transformed, and the returned Z becomes the offset. For example, a
            // returned Z of 30 raises every later sample by 30. In every other case the offset
            // stays 0.
            double _ellipsoidHeightDiff = 0;
            Vector.DVector2[] corners = null;
            
            if (ellipsoidHeightDiff != null)
            {
                _ellipsoidHeightDiff = ellipsoidHeightDiff.Value;
            }
            else if (!geoidal)
            {
                if (!dem.Resource.FullRasterInfo.SpatRef.GetGcs().IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84))
                {
                    using (var demTransform = dem.Resource.FullRasterInfo.SpatRef.GetGcs().GetReprojectionTransform(SpatRefHelpers.GcsWgs84))
                    {
                        corners = RpcTransform.GetCorners(rasterInfo, rpcParameters);
                        _ellipsoidHeightDiff = demTransform.Transform3D(new DVector3(new Extent(corners).Center, 0)).Z;
                    }
                }
            }

            //reproject via cache, since reprojecting the dem with high odds the RPCs will be used
            SharedUsage<ManagedRasterLevels> _dem = null;
            // Geographic DEMs are used as offered. Projected ones are reprojected to WGS84 first,
            // with finer quality and bilinear resampling when highQualityDemResampling is set.
            if (dem.Resource.FullRasterInfo.SpatRef.IsGeographic())
            {
                //more demanding to do on the fly reprojection due to required inverse
                //transformation
            }
            else
            {
                var transformedDem = ManagedRasterLevels.CreateProjectedLevelsIfNeededAndPossible(dem, 0, SpatRefHelpers.GcsWgs84, highQualityDemResampling ? ProjectionQuality.NearlyExact : ProjectionQuality.Quarter, highQualityDemResampling ? ResamplingTypes.Bilinear : ResamplingTypes.SinglePixel, null, out var _, out var __);
                // The incoming offer is dropped here, so if no projected levels come back the
                // method returns null without building an instance.
                dem = null;
                if (transformedDem != null)
                {
                    _dem = SharedRasterLevelsPool.Default.MakeShared(transformedDem);
                    dem = _dem.OfferShare();
                }
            }

            // _dem is null for geographic DEMs; otherwise it is released when this block ends,
            // after the constructor has taken its own share from the offer made from it.
            using (_dem)
            {
                if (dem != null)
                {
                    // A negative level asks for the level suggested for the scene's corners and
                    // pixel size; the corners are computed only once, even if the offset step
                    // already needed them.
                    if (level < 0)
                    {
                        if (corners == null)
                        {
                            corners = RpcTransform.GetCorners(rasterInfo, rpcParameters);
                        }
                        level = dem.Resource.GetSuggestedLevel(corners, rasterInfo.Size);
                    }
                    return new RpcTransformDem(dem, level, geoidal, highQualityDemResampling, _ellipsoidHeightDiff);
                }
            }
            return null;
        }

        public bool DemIsGeoidal
        {
            get
            {
                return demIsGeoidal;
            }
        }

	    bool IDisposableEx.UsageWrapped { get; set; }

        private RpcTransformDem(SharedUsageOffer<ManagedRasterLevels> dem, int level, bool isGeoidal, bool highQualityDemResampling, double ellipsoidHeightDiff)
        {
            this.dem = dem.Take();
            demIsGeoidal = isGeoidal;
            this.highQualityDemResampling = highQualityDemResampling;
            this.ellipsoidHeightDiff = ellipsoidHeightDiff;
            SetDemLevel(level);
        }

        private RpcTransformDem(SharedUsageOffer<DataRaster> demRaster, int level, bool isGeoidal, bool highQualityDemResampling, double ellipsoidHeightDiff)
        {
            this.demRaster = demRaster.Take();
            demIsGeoidal = isGeoidal;
            this.highQualityDemResampling = highQualityDemResampling;
            this.ellipsoidHeightDiff = ellipsoidHeightDiff;
            demLevel = level;
            var band =  this.demRaster.Resource[0];
            demBandPixels = band.GetPixels();
            demBandInfo = band.Info;
        }

        private void SetDemLevel(int level)
        {
            if (dem != null)
            {
                // Releases the accessor of any earlier level before replacing it; the level read
                // is capped at MaxLevel, while demLevel keeps the requested value.
                QUARONEX.LibGo.Helpers.MiscHelpers.Dispose(ref demBandPixels);
                demLevel = level;
                var band = dem.Resource.GetLevelRaster(Math.Min(demLevel, dem.Resource.MaxLevel))[0];
                demBandPixels = band.GetPixels();
                demBandInfo = band.Info;
            }
        }

        public RpcTransformDem CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            // An instance built around a single raster has no pyramid to choose from, so it is
            // returned as is. The same happens when the suggested level equals the current one, so
            // callers may get back this very object.
            if (dem == null)
            {
                return this;
            }
            var _level = Math.Min(dem.Resource.GetSuggestedLevel(extent, size, spatRef), dem.Resource.MaxLevel);
            if (_level == demLevel)
            {
                return this;
            }
            return new RpcTransformDem(dem.OfferShare(), _level, demIsGeoidal, highQualityDemResampling, ellipsoidHeightDiff);
        }

        public RpcTransformDem CreateForOtherThread()
        {
            // The new instance gets its own band accessor over a shared usage of only the current
            // level raster, not a share of the whole pyramid.
            SharedUsageOffer<DataRaster> levelRasterOffer;
            if (dem != null)
            {
                levelRasterOffer = dem.Resource.GetLevelRasterOffer(demLevel);
            }
            else
            {
                levelRasterOffer = demRaster.OfferShare();
            }
            return new RpcTransformDem(levelRasterOffer, demLevel, demIsGeoidal, highQualityDemResampling, ellipsoidHeightDiff);
        }

        public void Dispose()
        {
            // A wrapped instance only logs an error here and keeps all of its resources.
            if (((IDisposableEx)this).UsageWrapped)
            {
                GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
                return;
            }
            // dem and demRaster are set to null after release, so a second call skips them.
            QUARONEX.LibGo.Helpers.MiscHelpers.Dispose(ref demBandPixels);
            if (dem != null)
            {
                dem.Dispose();
            }
            dem = null;
            if (demRaster != null)
            {
                demRaster.Dispose();
            }
            demRaster = null;
        }

        /// <summary>
        /// Expects point X and Y in the DEM band's map coordinates. High quality samples bilinearly
        /// at fractional pixel positions; otherwise the containing pixel is read with
        /// GetDoubleSafe. A no-data sample returns false and leaves point unchanged. A valid one
        /// sets Z and converts it to ellipsoidal height, through the geoid model for geoidal DEMs
        /// or by adding ellipsoidHeightDiff.
        /// </summary>
        public bool SetHeight(ref DVector3 point)
        {
            if (demBandPixels != null)
            {
                double h;
                if (highQualityDemResampling)
                {
                    h = demBandPixels.GetBilinear(demBandInfo.MapToDPixelX(point.X), demBandInfo.MapToDPixelY(point.Y));
                }
                else
                {
                    h = demBandPixels.GetDoubleSafe(demBandInfo.MapToPixelX(point.X), demBandInfo.MapToPixelY(point.Y));
                }
                if (h != demBandInfo.DoubleNoDataValue)
                {
                    point.Z = h;
                    if (demIsGeoidal)
                    {
                        point = GeoidHelpers.GeoidToEllipsoid(point);
                    }
                    else
                    {
                        point.Z += ellipsoidHeightDiff;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Read by the debug tracking; when false, instances are tracked without a stack trace.
        /// </summary>
        public static bool CollectStackTrace = true;
    }
}
