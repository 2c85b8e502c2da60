namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// An extent option of an app, with the spatial reference its coordinates are given in.
    /// </summary>
    public class AppExtent
    {
        public readonly QUARONEX.LibGo.Vector.Extent Extent;

        public readonly QUARONEX.LibGo.CoordinateSystems.ISpatRef SpatialReference;

        public AppExtent(QUARONEX.LibGo.Vector.Extent extent, QUARONEX.LibGo.CoordinateSystems.ISpatRef spatialReference)
        {
            Extent = extent;
            SpatialReference = spatialReference;
        }
    }
}
