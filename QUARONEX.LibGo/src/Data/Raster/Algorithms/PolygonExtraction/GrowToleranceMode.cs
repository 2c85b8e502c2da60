namespace QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction
{
    /// <summary>
    /// decides to which mode the GrowTolerance refers
    /// </summary>
    public enum GrowToleranceMode
    {
        /// <summary>
        /// pixel with error smaller to init pixel is added
        /// </summary>
        GlobalTolerance,

        /// <summary>
        /// pixel with error smaller to neighbor pixel is added
        /// </summary>
        LocalTolerance,

        /// <summary>
        /// pixel with error smaller to init pixel and smaller to neighbor pixel is added
        /// </summary>
        GlobalAndLocalTolerance,
    }
}
