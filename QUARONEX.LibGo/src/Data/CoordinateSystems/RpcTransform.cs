/*
 * RpcTransform maps WGS84 longitude/latitude plus a height to pixel column and row through the
 * 20-term rational polynomials in RpcParameters, followed by a small affine correction. Transform
 * then turns those pixels into raster map coordinates with DPixelToMap. The height comes from the
 * caller, else from an optional DEM through SetHeight, else from HEIGHT_OFF. The inverse runs in
 * two ways: transformFileToMap does a Newton iteration with a finite-difference Jacobian, and
 * CreateReverse builds an IterativeCoordTransform seeded by a four-corner approximation. The DEM
 * is held as an ISharedUsage taken from the per-thread SharedRpcDemsPool; derived transforms take
 * their own shares through OfferShare, and Dispose releases this instance's share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using Index2 = QUARONEX.LibGo.Indices.Index2;

namespace QUARONEX.LibGo.Data.CoordinateSystems
{
    public sealed partial class RpcTransform : IReversibleCoordTransform, IDisposable
    {
        public readonly RasterInformation rasterInfo;
        public readonly RpcParameters rpcParameters;
        public RpcTransformDem RpcDem => rpcDem?.Resource;

        /// <summary>
        /// Null when no DEM was supplied or when building one failed; every DEM-dependent member
        /// checks this first.
        /// </summary>
        private readonly ISharedUsage<RpcTransformDem> rpcDem;
        /// <summary>
        /// When true, a failed DEM height lookup makes transformToFileCoord report failure instead
        /// of silently falling back to HEIGHT_OFF.
        /// </summary>
        public readonly bool NoDataIfDemNoData;

        public RpcTransform(RasterInformation rasterInfo, RpcParameters rpcParameters)
        {
            this.rasterInfo = rasterInfo;
            this.rpcParameters = rpcParameters;
            this.TargetSpatRef = SpatRefHelpers.GcsWgs84;
        }
        
        /// <summary>
        /// Divides the ground length of the top edge (corner 0 to 1) by Width and of the left edge
        /// (corner 0 to 3) by Height; for example, 10000 m over 5000 pixels gives 2 m.
        /// </summary>
        public static DVector2 GetMetricCellsize(RasterInformation rasterInfo, RpcParameters rpcParameters)
        {
            // Compute Metric Cellsize
            DVector2[] corners = GetCorners(rasterInfo, rpcParameters);
            double dist1 = EllipsoidalMeasurements.ComputeDistance(corners[0], corners[1]);
            double dist2 = EllipsoidalMeasurements.ComputeDistance(corners[0], corners[3]);
            DVector2 metricCellsize = new DVector2(dist1 / rasterInfo.Width, dist2 / rasterInfo.Height);
            return metricCellsize;
        }

        /// <summary>
        /// Returns the longitude/latitude of the raster extent corners, in the order of
        /// Extent.getCorners.
        /// </summary>
        public static DVector2[] GetCorners(RasterInformation rasterInfo, RpcParameters rpcParameters)
        {
            DVector2[] gcpGeoCoords = new DVector2[4];
            // The four points span the RPC validity box, offset ± scale in each axis.
            gcpGeoCoords[0] = new DVector2(-rpcParameters.LONG_SCALE + rpcParameters.LONG_OFF,
                -rpcParameters.LAT_SCALE + rpcParameters.LAT_OFF); // top left
            gcpGeoCoords[1] = new DVector2(rpcParameters.LONG_SCALE + rpcParameters.LONG_OFF,
                -rpcParameters.LAT_SCALE + rpcParameters.LAT_OFF); // top right
            gcpGeoCoords[2] = new DVector2(rpcParameters.LONG_SCALE + rpcParameters.LONG_OFF,
                rpcParameters.LAT_SCALE + rpcParameters.LAT_OFF); // bottom right
            gcpGeoCoords[3] = new DVector2(-rpcParameters.LONG_SCALE + rpcParameters.LONG_OFF,
                rpcParameters.LAT_SCALE + rpcParameters.LAT_OFF); // bottom left

            DVector2[] imageCoords = new DVector2[4];
            using (RpcTransform transform = new RpcTransform(rasterInfo, rpcParameters))
            {
                // Get Projected Image Coordinates
                for (int i = 0; i < 4; i++)
                    imageCoords[i] = transform.Transform(gcpGeoCoords[i]);

                // The four pairs fit an approximate inverse, which the IterativeCoordTransform
                // refines against the exact forward transform.
                using (ICoordTransform approxTransform = PointCoordTransform.Create(imageCoords, gcpGeoCoords,
                    PointCoordTansformType.Automatic))
                using (IterativeCoordTransform iterTransform = new IterativeCoordTransform(approxTransform, transform,
                           true, 10, CoordinatePrecision.DefaultGeographicPrecision.PointsIdenticalTol,
                           false, SpatRefHelpers.GcsWgs84))
                {
                    DVector2[] extentCorners = rasterInfo.Extent.getCorners();
                    for (int i = 0; i < 4; i++)
                        extentCorners[i] = iterTransform.Transform(extentCorners[i]);

                    return extentCorners;
                }
            }
        }

        // Can Supply a DEM
        public RpcTransform(RasterInformation rasterInfo, RpcParameters rpcParameters, ISharedUsageOffer<RpcTransformDem> rpcDemOffer,
            bool noDataIfDemNoData = false)
        {
            this.rasterInfo = rasterInfo;
            this.rpcParameters = rpcParameters;

            // Takes this instance's own share of the offered DEM; a null offer leaves the
            // transform without a DEM.
            rpcDem = rpcDemOffer?.Take();

            this.TargetSpatRef = SpatRefHelpers.GcsWgs84;
            NoDataIfDemNoData = noDataIfDemNoData;
        }

        // Can Supply a DEM
        public RpcTransform(RasterInformation rasterInfo, RpcParameters rpcParameters,
            SharedUsageOffer<ManagedRasterLevels> dem, bool highQualityDemResampling, bool geoidal,
            int demLevel = 0,
            double? ellipsoidHeightDiff = null, bool noDataIfDemNoData = false)
        {
            this.rasterInfo = rasterInfo;
            this.rpcParameters = rpcParameters;

            if (dem != null)
            {
                // This may return null, in which case the transform runs without a DEM and
                // NoDataIfDemNoData stays false.
                var demBuffer = RpcTransformDem.TryCreateRpcTransformDemData(rasterInfo, rpcParameters, dem, geoidal,
                    demLevel, highQualityDemResampling, ellipsoidHeightDiff);
                if (demBuffer != null)
                    rpcDem = SharedRpcDemsPool.Default.MakeShared(demBuffer);

                NoDataIfDemNoData = noDataIfDemNoData;
            }

            this.TargetSpatRef = SpatRefHelpers.GcsWgs84;
        }

        public bool SetSpatRef => true;
        public ISpatRef TargetSpatRef { get; }


        // Is per definition working in image coordinates
        // In theory backwards is not possible, but we have an extrapolation RemainingOffset, so we can get approx coords
        // our inverse transformation however depends on height (onyl for line) so not really usable
        // One benefit might be from orthorectification to ortho directly, but in presence of dem nearly impossible too
        // We need iterative approach
        public bool transformToFileCoord(double inX, double inY, double? inZ, out double outX, out double outY)
        {
            bool ok = true;
            var pos = new DVector3(inX, inY, rpcParameters.HEIGHT_OFF);
            if (inZ != null)
                pos.Z = inZ.Value;
            else if (!SetHeight(ref pos) && NoDataIfDemNoData)
                ok = false;

            // Normalisation maps the validity box to about [-1, 1]; for example, latitude 48.1
            // with LAT_OFF 48.0 and LAT_SCALE 0.2 gives 0.5.
            double phi = normLatitude(pos.Y);
            double lambda = normLongitude(pos.X);
            double H = normHeight(pos.Z);

            // Precomputes all products up to third order, so that each of the four 20-term
            // polynomials below reuses them.
            double lambda2 = lambda * lambda;
            double lambda_phi = lambda * phi;
            double lambda_H = lambda * H;
            double phi2 = phi * phi;
            double phi_H = phi * H;
            double H2 = H * H;
            double lambda3 = lambda2 * lambda;
            double lambda2_phi = lambda2 * phi;
            double lambda2_H = lambda2 * H;
            double lambda_phi2 = lambda * phi2;
            double lambda_H2 = lambda * H2;
            double lambda_phi_H = lambda * phi * H;
            double phi3 = phi2 * phi;
            double phi2_H = phi2 * H;
            double phi_H2 = phi * H2;
            double H3 = H2 * H;

            // Coefficient index k multiplies the k-th monomial in this fixed order; the four
            // polynomials share the same order.
            double num_ln = rpcParameters.LINE_NUM_COEFF[0] + 
                            rpcParameters.LINE_NUM_COEFF[1] * lambda +
                            rpcParameters.LINE_NUM_COEFF[2] * phi + 
                            rpcParameters.LINE_NUM_COEFF[3] * H +
                            rpcParameters.LINE_NUM_COEFF[4] * lambda_phi + 
                            rpcParameters.LINE_NUM_COEFF[5] * lambda_H +
                            rpcParameters.LINE_NUM_COEFF[6] * phi_H + 
                            rpcParameters.LINE_NUM_COEFF[7] * lambda2 +
                            rpcParameters.LINE_NUM_COEFF[8] * phi2 +
                            rpcParameters.LINE_NUM_COEFF[9] * H2 +
                            rpcParameters.LINE_NUM_COEFF[10] * lambda_phi_H +
                            rpcParameters.LINE_NUM_COEFF[11] * lambda3 +
                            rpcParameters.LINE_NUM_COEFF[12] * lambda_phi2 +
                            rpcParameters.LINE_NUM_COEFF[13] * lambda_H2 +
                            rpcParameters.LINE_NUM_COEFF[14] * lambda2_phi +
                            rpcParameters.LINE_NUM_COEFF[15] * phi3 +
                            rpcParameters.LINE_NUM_COEFF[16] * phi_H2 +
                            rpcParameters.LINE_NUM_COEFF[17] * lambda2_H +
                            rpcParameters.LINE_NUM_COEFF[18] * phi2_H +
                            rpcParameters.LINE_NUM_COEFF[19] * H3;

            double den_ln = rpcParameters.LINE_DEN_COEFF[0] + 
                            rpcParameters.LINE_DEN_COEFF[1] * lambda +
                            rpcParameters.LINE_DEN_COEFF[2] * phi + 
                            rpcParameters.LINE_DEN_COEFF[3] * H +
                            rpcParameters.LINE_DEN_COEFF[4] * lambda_phi + 
                            rpcParameters.LINE_DEN_COEFF[5] * lambda_H +
                            rpcParameters.LINE_DEN_COEFF[6] * phi_H + 
                            rpcParameters.LINE_DEN_COEFF[7] * lambda2 +
                            rpcParameters.LINE_DEN_COEFF[8] * phi2 +
                            rpcParameters.LINE_DEN_COEFF[9] * H2 +
                            rpcParameters.LINE_DEN_COEFF[10] * lambda_phi_H +
                            rpcParameters.LINE_DEN_COEFF[11] * lambda3 +
                            rpcParameters.LINE_DEN_COEFF[12] * lambda_phi2 +
                            rpcParameters.LINE_DEN_COEFF[13] * lambda_H2 +
                            rpcParameters.LINE_DEN_COEFF[14] * lambda2_phi +
                            rpcParameters.LINE_DEN_COEFF[15] * phi3 +
                            rpcParameters.LINE_DEN_COEFF[16] * phi_H2 +
                            rpcParameters.LINE_DEN_COEFF[17] * lambda2_H +
                            rpcParameters.LINE_DEN_COEFF[18] * phi2_H +
                            rpcParameters.LINE_DEN_COEFF[19] * H3;

            double num_smp = rpcParameters.SAMP_NUM_COEFF[0] + 
                             rpcParameters.SAMP_NUM_COEFF[1] * lambda +
                             rpcParameters.SAMP_NUM_COEFF[2] * phi + 
                             rpcParameters.SAMP_NUM_COEFF[3] * H +
                             rpcParameters.SAMP_NUM_COEFF[4] * lambda_phi + 
                             rpcParameters.SAMP_NUM_COEFF[5] * lambda_H +
                             rpcParameters.SAMP_NUM_COEFF[6] * phi_H + 
                             rpcParameters.SAMP_NUM_COEFF[7] * lambda2 +
                             rpcParameters.SAMP_NUM_COEFF[8] * phi2 +
                             rpcParameters.SAMP_NUM_COEFF[9] * H2 +
                             rpcParameters.SAMP_NUM_COEFF[10] * lambda_phi_H +
                             rpcParameters.SAMP_NUM_COEFF[11] * lambda3 +
                             rpcParameters.SAMP_NUM_COEFF[12] * lambda_phi2 +
                             rpcParameters.SAMP_NUM_COEFF[13] * lambda_H2 +
                             rpcParameters.SAMP_NUM_COEFF[14] * lambda2_phi +
                             rpcParameters.SAMP_NUM_COEFF[15] * phi3 +
                             rpcParameters.SAMP_NUM_COEFF[16] * phi_H2 +
                             rpcParameters.SAMP_NUM_COEFF[17] * lambda2_H +
                             rpcParameters.SAMP_NUM_COEFF[18] * phi2_H +
                             rpcParameters.SAMP_NUM_COEFF[19] * H3;

            double den_smp = rpcParameters.SAMP_DEN_COEFF[0] + 
                             rpcParameters.SAMP_DEN_COEFF[1] * lambda +
                             rpcParameters.SAMP_DEN_COEFF[2] * phi + 
                             rpcParameters.SAMP_DEN_COEFF[3] * H +
                             rpcParameters.SAMP_DEN_COEFF[4] * lambda_phi + 
                             rpcParameters.SAMP_DEN_COEFF[5] * lambda_H +
                             rpcParameters.SAMP_DEN_COEFF[6] * phi_H + 
                             rpcParameters.SAMP_DEN_COEFF[7] * lambda2 +
                             rpcParameters.SAMP_DEN_COEFF[8] * phi2 +
                             rpcParameters.SAMP_DEN_COEFF[9] * H2 +
                             rpcParameters.SAMP_DEN_COEFF[10] * lambda_phi_H +
                             rpcParameters.SAMP_DEN_COEFF[11] * lambda3 +
                             rpcParameters.SAMP_DEN_COEFF[12] * lambda_phi2 +
                             rpcParameters.SAMP_DEN_COEFF[13] * lambda_H2 +
                             rpcParameters.SAMP_DEN_COEFF[14] * lambda2_phi +
                             rpcParameters.SAMP_DEN_COEFF[15] * phi3 +
                             rpcParameters.SAMP_DEN_COEFF[16] * phi_H2 +
                             rpcParameters.SAMP_DEN_COEFF[17] * lambda2_H +
                             rpcParameters.SAMP_DEN_COEFF[18] * phi2_H +
                             rpcParameters.SAMP_DEN_COEFF[19] * H3;

            double line_f = num_ln / den_ln * rpcParameters.LINE_SCALE + rpcParameters.LINE_OFF;
            double samp_f = num_smp / den_smp * rpcParameters.SAMP_SCALE + rpcParameters.SAMP_OFF;

            // The affine correction gives outX as the sample (column) and outY as the line (row);
            // with A0, AS, AL, B0, BS and BL all zero they equal samp_f and line_f.
            outX = rpcParameters.B0 + ((1 + rpcParameters.BS) * samp_f) + (rpcParameters.BL * line_f);
            outY = rpcParameters.A0 + (rpcParameters.AS * samp_f) + ((1 + rpcParameters.AL) * line_f);
            return ok;
        }

        public DVector2 TransformMapToFileCoordinate(DVector3 pos)
        {
            // An explicit height is passed, so the DEM is not consulted.
            if (!transformToFileCoord(pos.X, pos.Y, pos.Z, out double x, out double y))
                throw new CoordTransformException(ResLibGoDataStrings.Could_not_reproject_coordinate_);

            return new DVector2(x, y);
        }

        public DVector2 TransformMapToFileCoordinate(DVector2 pos, double h)
        {
            if (!transformToFileCoord(pos.X, pos.Y, h, out double x, out double y))
                throw new CoordTransformException(ResLibGoDataStrings.Could_not_reproject_coordinate_);

            return new DVector2(x, y);
        }

        public bool HasDem => rpcDem != null;
        public bool DemIsGeoidal => HasDem && rpcDem.Resource.DemIsGeoidal;
            
        /// <summary>
        /// Without a DEM the point is left unchanged and the call counts as a success.
        /// </summary>
        public bool SetHeight(ref DVector3 point)
        {
            if (rpcDem == null)
                return true;
            return rpcDem.Resource.SetHeight(ref point);
        }


        public double normLatitude(double phi)
        {
            return (phi - rpcParameters.LAT_OFF) / rpcParameters.LAT_SCALE;
        }

        public double normLongitude(double lambda)
        {
            return (lambda - rpcParameters.LONG_OFF) / rpcParameters.LONG_SCALE;
        }

        public double normHeight(double height)
        {
            return (height - rpcParameters.HEIGHT_OFF) / rpcParameters.HEIGHT_SCALE;
        }

        public DVector2 Transform(DVector2 vec)
        {
            DVector2 outPos;
            // The success flag is ignored here; TryTransform reports it instead.
            transformToFileCoord(vec.X, vec.Y, null, out outPos.X, out outPos.Y);
            return rasterInfo.DPixelToMap(outPos);
        }

        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            var success = transformToFileCoord(inVec.X, inVec.Y, null, out outVec.X, out outVec.Y);
            // The pixel position is converted to map coordinates even when the height lookup
            // failed.
            outVec = rasterInfo.DPixelToMap(outVec);
            return success;
        }

        /// <summary>
        /// This transform is a single step, so it yields only itself.
        /// </summary>
        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public void Dispose()
        {
            rpcDem?.Dispose();
        }

        /// <summary>
        /// Convergence limit for the per-iteration correction, in the units of longitude and
        /// latitude.
        /// </summary>
        private const double maxdistErrCorr = 1e-10;

        // Iterative Reverse Problem solving
        public bool transformFileToMap(double col, double row, double height,
            out double lon, out double lat)
        {
            // The estimate starts at the centre of the RPC validity box.
            lon = rpcParameters.LONG_OFF;
            lat = rpcParameters.LAT_OFF;
            double err_cor_lon, err_cor_lat = 0;
            // Stop once the projected pixel is within 0.001 pixel of the target in both axes.
            const double threshold = 0.001;
            // Finite-difference steps are 1/1000 of the box half-size, so the Jacobian entries are
            // measured per step rather than per degree.
            double delta_lon = rpcParameters.LONG_SCALE / 1000;
            double delta_lat = rpcParameters.LAT_SCALE / 1000;
            double dist = 1;

            for (int num_iters = 0; (num_iters < 20) && (dist > maxdistErrCorr); num_iters++)
            {
                // Get error for this guess;
                if (!transformToFileCoord(lon, lat, height, out double out_col, out double out_row))
                    return false;
                    
                double err_col = out_col - col;
                double err_row = out_row - row;

                if (Math.Abs(err_col) < threshold && Math.Abs(err_row) < threshold)
                    break;

                // Get 1 row error by taking 1 step in each coordinate direction
                transformToFileCoord(lon + delta_lon, lat, height, out double step_col, out double step_row);
                // These are the column and row changes for one longitude step; the pair below
                // gives them for one latitude step.
                double inv_lon1 = step_col - out_col;
                double inv_lat1 = step_row - out_row;

                transformToFileCoord(lon, lat + delta_lat, height, out step_col, out step_row);
                double inv_lon2 = step_col - out_col;
                double inv_lat2 = step_row - out_row;

                // Perturb the loc estimate by an amount determined via jacobian of 
                // rpc.fullRPCproject_geodetic_to_imageAnalytic at current estimate of
                // (lon, lat, height)
                err_cor_lon = inv_lon2 * inv_lat1 - inv_lon1 * inv_lat2;
                if (err_cor_lon != 0)
                {
                    err_cor_lon = (
                        err_row * inv_lon2 - err_col * inv_lat2) / err_cor_lon;

                    // Where the column does not change with latitude, the row gives the latitude
                    // step.
                    if (inv_lon2 != 0)
                        err_cor_lat = (err_col - err_cor_lon * inv_lon1) / inv_lon2;
                    else
                        err_cor_lat = (err_row - err_cor_lon * inv_lat1) / inv_lat2;
                }

                // Converts the solution from step units back to degrees.
                err_cor_lon *= delta_lon;
                err_cor_lat *= delta_lat;

                dist = Math.Sqrt(err_cor_lon * err_cor_lon + err_cor_lat * err_cor_lat);

                // Correct the estimate by the determined error to get next estimate
                lon = lon - err_cor_lon;
                lat = lat - err_cor_lat;
            }

            return true;
        }

        /// <summary>
        /// pos holds pixel column and row, and h is the height used for the inversion.
        /// </summary>
        public DVector2 TransformFileToMapCoordinate(DVector2 pos, double h)
        {
            if (!transformFileToMap(pos.X, pos.Y, h, out double lon, out double lat))
                throw new CoordTransformException(ResLibGoDataStrings.Could_not_reproject_coordinate_);

            return new DVector2(lon, lat);
        }

        public DVector2 TransformFileToMapCoordinate(DVector3 pos)
        {
            return TransformFileToMapCoordinate(new DVector2(pos.X, pos.Y), pos.Z);
        }


        public DVector2[] GetCorners()
        {
            return GetCorners(rasterInfo, rpcParameters);
        }

        /// <summary>
        /// Projects the raster extent through a reverse transform built without a DEM and without
        /// failing on degradation.
        /// </summary>
        public Extent GetExtent()
        {
            using (var reverse = CreateReverse(true, false))
                return GeometryHelpers.ProjectExtent(rasterInfo.Extent, reverse);
        }
        
        public ICoordTransform CreateReverse()
        {
            return CreateReverse(false, false);
        }

        public ICoordTransform CreateReverse(bool useDEM)
        {
            return CreateReverse(useDEM, false);
        }

        /// <summary>
        /// Builds a raster-to-lon/lat transform. The extent corners in lon/lat are projected
        /// forward to their raster positions, those four pairs fit an approximate inverse, and the
        /// IterativeCoordTransform refines it against the forward transform. The forward transform
        /// gets a DEM share only when useDEM is set and a DEM exists.
        /// </summary>
        public ICoordTransform CreateReverse(bool useDEM, bool failOnDegredation)
        {
            // extract four extent corners
            var imageCoords = GetCorners();

            var geoCoords = new DVector2[4];
            RpcTransform preciseTransform = new RpcTransform(rasterInfo, rpcParameters, useDEM ? rpcDem?.OfferShare() : null);
            for (int i = 0; i < 4; i++)
                geoCoords[i] = preciseTransform.Transform(imageCoords[i]);

            var approxTransform = PointCoordTransform.Create(geoCoords, imageCoords,
                PointCoordTansformType.Automatic);

            return new IterativeCoordTransform(approxTransform, preciseTransform,
                true, 10, CoordinatePrecision.DefaultGeographicPrecision.PointsIdenticalTol,
                failOnDegredation, SpatRefHelpers.GcsWgs84);
        }

        /// <summary>
        /// Point fitting is used only without a DEM, because a DEM makes the mapping depend on
        /// terrain that four corner points cannot represent.
        /// </summary>
        public bool CanCreateFasterApproxTransform => rpcDem == null;

        /// <summary>
        /// Without a DEM, SetHeight always succeeds, so the point fit is returned with toPoints
        /// filled and mustBeUsed false. Otherwise toPoints is null, mustBeUsed is true, and a new
        /// RpcTransform sharing the same DEM is returned.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            if (rpcDem == null)
            {
                toPoints = new DVector2[fromPoints.Length];
                bool success = true;
                for(int i=0;i<fromPoints.Length;i++)
                    if (!TryTransform(fromPoints[i], out toPoints[i]))
                        success = false;

                if (success)
                {
                    mustBeUsed = false;              
                    return PointCoordTransform.Create(fromPoints, toPoints, PointCoordTansformType.Automatic);
                }                
            }

            mustBeUsed = true;
            toPoints = null;
            return new RpcTransform(rasterInfo, rpcParameters, rpcDem?.OfferShare(), NoDataIfDemNoData);
        }

        public void GetAzimuthElevation(out double azimuth, out double elevation)
        {
            GetAzimuthElevation(out azimuth, out elevation, out _);
        }

        public void GetAzimuthElevation(out double azimuth, out double elevation, out DVector2[] corners)
        {
            GetAzimuthElevation(out azimuth, out elevation, out corners, out _);
        }

        /// <summary>
        /// Direction to the sensor seen from the ground point of the image centre (lon/lat at the
        /// offset height): raising the height moves that ground point toward the sensor, the
        /// direction of the shift is the azimuth (degrees from north), its slope the elevation.
        /// </summary>
        public void GetAzimuthElevation(out double azimuth, out double elevation, out DVector2[] corners, out DVector2 center)
        {
            corners = GetCorners();
            var centerPixel = rasterInfo.Extent.Center;
            double h0 = rpcParameters.HEIGHT_OFF;
            // A second height one HEIGHT_SCALE above the offset height; the ground shift between
            // the two inversions points toward the sensor.
            double h1 = h0 + rpcParameters.HEIGHT_SCALE;
            center = TransformFileToMapCoordinate(centerPixel, h0);
            var upper = TransformFileToMapCoordinate(centerPixel, h1);
            double dist = EllipsoidalMeasurements.ComputeDistance(center, upper);
            // The longitude difference is scaled by cos(latitude) so that both components are
            // comparable before the azimuth is taken.
            var shift = new DVector2((upper.X - center.X) * Math.Cos(GeometryHelpers.DegreeToRadian(center.Y)), upper.Y - center.Y);
            azimuth = shift.GetAzimuth();
            // The elevation is the angle of the height rise over the ground shift; for example, a
            // 500 m rise over 250 m of ground distance gives atan2(500, 250) ≈ 63.4°.
            elevation = GeometryHelpers.RadianToDegree(Math.Atan2(h1 - h0, dist));
        }

        /// <summary>
        /// Builds a transform with its own DEM copy, made by CreateForOtherThread and registered in
        /// the calling thread's pool.
        /// </summary>
        public ICoordTransform CreateVersionForOtherThread()
        {                        
            ISharedUsage<RpcTransformDem> usage = null;
            if (rpcDem != null)
                usage = SharedRpcDemsPool.Default.MakeShared(rpcDem.Resource.CreateForOtherThread());

            // The local usage is disposed after the new transform has taken its share through
            // OfferShare.
            using (usage)
                return new RpcTransform(rasterInfo, rpcParameters, usage?.OfferShare(), NoDataIfDemNoData);
        }

        /// <summary>
        /// If the DEM adapts to the requested grid, the adapted DEM goes into a new transform, and
        /// the temporary usage is disposed after that transform has taken its share. If the DEM is
        /// unchanged, the existing DEM is shared. Without a DEM this same instance is returned, so
        /// disposing the result disposes this transform.
        /// </summary>
        public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            if (rpcDem != null)
            {
                var demMatching = rpcDem.Resource.CreateMatching(extent, size, spatRef);
                if (demMatching != rpcDem.Resource)
                {
                    using (var demMatchingSh = SharedRpcDemsPool.Default.MakeShared(demMatching))
                    return new RpcTransform(rasterInfo, rpcParameters, demMatchingSh.OfferShare(), NoDataIfDemNoData);
                }

                return new RpcTransform(rasterInfo, rpcParameters, rpcDem.OfferShare(), NoDataIfDemNoData);
            }

            return this;
        }
    }
}
