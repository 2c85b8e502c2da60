using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers
{
    public static class ThinPlateSplineHelpers
    {
        private static IThinPlateSplineTransformationFactory? thinPlateSplineTransformationFactory;
        private static IThinPlateSplineInterpolationFactory? thinPlateSplineInterpolationFactory;

        /// <summary>
        /// Keeps, for each factory kind, the registered factory with the lowest Priority value. A
        /// null argument leaves that slot unchanged. On equal priority the first registered factory
        /// stays.
        /// </summary>
        public static void Initialize(IThinPlateSplineTransformationFactory? _thinPlateSplineTransformationFactory,
                                      IThinPlateSplineInterpolationFactory? _thinPlateSplineInterpolationFactory)
        {
            if (_thinPlateSplineTransformationFactory != null)
            {
                if (thinPlateSplineTransformationFactory == null ||
                    _thinPlateSplineTransformationFactory.Priority < thinPlateSplineTransformationFactory.Priority)
                {
                    thinPlateSplineTransformationFactory = _thinPlateSplineTransformationFactory;
                }
            }

            if (_thinPlateSplineInterpolationFactory != null)
            {
                if (thinPlateSplineInterpolationFactory == null ||
                    _thinPlateSplineInterpolationFactory.Priority < thinPlateSplineInterpolationFactory.Priority)
                {
                    thinPlateSplineInterpolationFactory = _thinPlateSplineInterpolationFactory;
                }
            }
        }

        /// <summary>
        /// Creates a Thin plate spline transformation between fromPoints and toPoints.
        /// If reverse is true, then the conversion is reversed (i.e. performs the backward conversion from 'to' coordinates to 'from' coordinate space).
        /// </summary>
        /// <param name="fromPoints"></param>
        /// <param name="toPoints"></param>
        /// <param name="reverse"></param>
        public static ICoordTransform CreateThinPlateSplineTransform(DVector2[] fromPoints,
                                                                     DVector2[] toPoints,
                                                                     bool reverse = false)
        {
            // Initialize must have supplied a transformation factory before this is called.
            // Otherwise the field is null and the call throws NullReferenceException.
            return thinPlateSplineTransformationFactory.CreateThinPlateSplineTransform(fromPoints, toPoints, reverse);
        }

        /// <summary>
        /// Creates a Thin plate spline interpolation between the provided points.
        /// </summary>
        /// <param name="points"></param>
        public static IInterpolator CreateThinPlateInterpolation(DVector3[] points)
        {
            // Initialize must have supplied an interpolation factory first. Otherwise this throws
            // NullReferenceException.
            return thinPlateSplineInterpolationFactory.CreateThinPlateSplineInterpolation(points);
        }
    }
}
