using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.GDAL.CoordinateSystems
{
    /// <summary>
    /// Factory class which can be registered as CoordinatesServices.OtherReprojectionFactories to be able to calculate GDAL style reprojections
    /// </summary>
    public class GDALReprojectionFactory : IReprojectionFactory
    {
        /// <summary>
        /// Position among the registered reprojection factories; the constructor documents 10000 as
        /// the boundary relative to the exact TransformationData.
        /// </summary>
        public int Priority { get; }

        /// <summary>
        /// Factory class which can be registered as CoordinatesServices.OtherReprojectionFactories to be able to calculate GDAL style reprojections
        /// </summary>
        /// <param name="priority">Priority of this factory in CoordinateServices.OtherReprojectionFactories;
        /// should be lower then 10000 if the more exact TransformationData should be used when applicable;
        /// should be higher if the TransformationData is more exact and should be only used if nothing else is available</param>
        public GDALReprojectionFactory(int priority = 1000)
        {
            this.Priority = priority;
        }

        /// <summary>
        /// All three members delegate to GDALSpatRef, so this factory adds no reprojection logic of
        /// its own beyond exposing its priority.
        /// </summary>
        public IReprojectionTransform? GetReprojectionTransformIfNeededAndPossible(ISpatRef fromSR, ISpatRef toSR, out bool isNotNeeded)
            => GDALSpatRef.GetReprojectionTransformIfNeededAndPossible(fromSR, toSR, out isNotNeeded);

        public IReprojectionTransform? GetReprojectionTransform(ISpatRef fromSR, ISpatRef toSR)
            => GDALSpatRef.GetReprojectionTransform(fromSR, toSR);


        /// <summary>
        /// Options, direction and area of interest are passed through unchanged to GDALSpatRef.
        /// </summary>
        public IReprojectionTransform? GetReprojectionTransform(ISpatRef fromSR, ISpatRef toSR, string? options, bool reverse, LibGo.Vector.Extent areaOfInterest)
            => GDALSpatRef.GetReprojectionTransform(fromSR, toSR, options, reverse, areaOfInterest);
    }
}
