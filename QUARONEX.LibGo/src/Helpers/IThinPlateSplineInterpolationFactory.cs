using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Factory for thin plate spline interpolators built from 3D sample points.
    /// </summary>
    public interface IThinPlateSplineInterpolationFactory
    {
        /// <summary>
        ///   The higher, the better. Lower than 0 is ignored
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Each point carries X and Y as position and Z as the value to interpolate.
        /// </summary>
        IInterpolator CreateThinPlateSplineInterpolation(DVector3[] points);
    }
}
