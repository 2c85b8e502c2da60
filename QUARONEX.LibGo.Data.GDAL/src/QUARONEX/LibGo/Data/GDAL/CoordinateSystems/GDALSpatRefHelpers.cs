namespace QUARONEX.LibGo.Data.GDAL.CoordinateSystems
{

    /// <summary>
    /// Helper methods for creating, identifying and checking spatial references
    /// </summary>
    public static class GDALSpatRefHelpers
    {

        /// <summary>
        /// Gets underlying OSGeo.OSR SpatialReference object
        /// </summary>
        public static OSGeo.OSR.SpatialReference GetOsrSpatialReference(this QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef)
        {
            // Non-GDAL implementations are converted from WKT; a null input gives null.
            return GDALSpatRef.GetGDALSpatRef(spatRef)?.OsrSpatialReference;
        }

    }
}
