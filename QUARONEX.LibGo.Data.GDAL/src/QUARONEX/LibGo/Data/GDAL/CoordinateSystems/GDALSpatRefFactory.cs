/*
 * Implements ISpatRefFactory by forwarding creation and comparison calls to GDALSpatRef's static
 * methods. It also fits an approximate geotransform to ground control points through GDAL.
 * Priority lets the host choose among several registered factories.
 */
using QUARONEX.LibGo.Raster;
using OSGeo.GDAL;
using System;

namespace QUARONEX.LibGo.Data.GDAL.CoordinateSystems
{

    /// <summary>
    /// A factory class for creating <c>GDALSpatRef</c> instances
    /// </summary>
    public class GDALSpatRefFactory : QUARONEX.LibGo.CoordinateSystems.ISpatRefFactory
    {

        /// <inheritdoc />
        public int Priority { get; }

        /// <param name="priority">Priority used to select spatRefFactory for CreateInstance. Lowest value takes precedence.</param>
        public GDALSpatRefFactory(int priority = 1000)
        {
            Priority = priority;
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateFromWkt(string wkt, bool checkToWgs84Units = true)
        {
            return GDALSpatRef.CreateFromWkt(wkt, checkToWgs84Units);
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateFromEpsg(int epsg, bool checkToWgs84Units = true)
        {
            return GDALSpatRef.CreateFromEpsg(epsg, checkToWgs84Units);
        }

        /// <inheritdoc />
        public bool IsEqualOrCannotTransform(QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef1, QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef2)
        {
            return GDALSpatRef.IsEqualOrCannotTransform(spatRef1, spatRef2);
        }

        /// <inheritdoc />
        public bool IsEqual(QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef1, QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef2)
        {
            return GDALSpatRef.IsEqual(spatRef1, spatRef2);
        }

        /// <inheritdoc />
        public unsafe double[] GetApproxGeoTransform(RasterGCPs gcps)
        {
            // Copies each GCP into GDAL's form: map X, Y, Z followed by the file coordinate's
            // pixel X and line Y.
            var g = new OSGeo.GDAL.GDAL_GCP[gcps.Count];
            for (var i = 0; i < gcps.Count; i++)
            {
                g[i] = new GDAL_GCP(gcps.Gcps[i].MapCoordinate.X, gcps.Gcps[i].MapCoordinate.Y, gcps.Gcps[i].MapCoordinate.Z, gcps.Gcps[i].FileCoordinate.X, gcps.Gcps[i].FileCoordinate.Y);
            }
            // https://gdal.org/development/rfc/rfc72_proper_handling_of_plm_and_geotransform_in_warpedvrt.html#c-version-used-by-warper-algorithm-to-compute-virtual-geotransform-to-be-used
            var gt = new double[6];
            // Pins the managed array so the native call can read it through a pointer.
            fixed (GDAL_GCP* gp = g)
            {
                // The final 1 lets GDAL accept an approximate fit. A return of 0 means no
                // geotransform could be fitted and is turned into an exception; otherwise gt holds
                // the six coefficients in GDAL's geotransform order.
                if (Gdal.GCPsToGeoTransform(gcps.Count, gp, gt, 1) == 0) { throw new Exception("Could not create valid GeoTransform for gcps."); }
            }
            return gt;
        }
    }
}
