using System.Linq;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Wraps a spatial reference and keeps the string it was created from, if any.
    /// </summary>
    public class AppSpatRef
    {
        /// <summary>
        /// Cached input string in case it was passed as a string
        /// </summary>
        private readonly string inputString;

        /// <summary>
        /// The spatial reference from the xml file
        /// </summary>
        public readonly QUARONEX.LibGo.CoordinateSystems.ISpatRef SpatialReference;

        public AppSpatRef(string spatialReference)
        {
            SpatialReference = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromFileOrString(spatialReference);
            inputString = spatialReference;
        }

        public AppSpatRef(QUARONEX.LibGo.CoordinateSystems.ISpatRef spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public override string ToString()
        {
            // The input string wins so it round-trips as given. Otherwise WKT is produced, or null
            // when there is no reference.
            return inputString ?? SpatialReference?.GetSpatRefWkt();
        }
    }
}
