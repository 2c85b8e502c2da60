using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class AverageNearestLineSimplifier
    {
        /// <summary>
        /// As <see cref="AverageLineSimplifier"/>, but each run of close points becomes the run's point nearest to
        /// their mean, so only original vertices remain.
        /// </summary>
        public void Simplify(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, double distanceTolerance,
                                bool isRing, CoordinatePrecision precision,
                                out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
        {
            AverageLineSimplifier.SimplifyRuns(points, pointHeights, distanceTolerance, precision, true, out newPoints, out newHeights);
        }
    }
}
