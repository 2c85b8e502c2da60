/*
 * Factory contract that builds a coordinate transform from matched source and target point arrays,
 * ranked by Priority.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers
{
    public interface IThinPlateSplineTransformationFactory
    {
        int                Priority { get; }

        ICoordTransform CreateThinPlateSplineTransform(DVector2[] fromPoints, DVector2[] toPoints, bool reverse);
    }
}
