using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// An implementation of the IGeometrySimplifier interface
    /// based on the Douglas-Peucker algorithm. It is more efficient to create instances of
    /// this class once instead of creating them over and over again.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class ThreadSafeDouglasPeuckerLineSimplifier : IGeometrySimplifier {
        /// <summary>
        /// Passed to every inner simplifier; when true, heights take part in the distance test.
        /// </summary>
        private readonly bool considerZ;

        public ThreadSafeDouglasPeuckerLineSimplifier(bool considerZ = false) {
            this.considerZ = considerZ;
        }

        public void Simplify(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, double distanceTolerance,
                                bool isRing, CoordinatePrecision precision,
                                out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights) {
            // A fresh simplifier per call keeps the per-call scratch state off this shared
            // instance, which is what makes it thread-safe.
            new DouglasPeuckerLineSimplifier(considerZ).Simplify(points, pointHeights, distanceTolerance, isRing, precision,
                                                                    out newPoints, out newHeights);
        }

    }
}
