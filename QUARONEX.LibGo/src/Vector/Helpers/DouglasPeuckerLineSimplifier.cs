/*
 * Simplifies a point sequence with the Douglas-Peucker algorithm, optionally measuring distances
 * in 3D with heights. Simplify stores its inputs in instance fields and runs a recursive section
 * pass from the first to the last index. That pass marks interior points to drop in a flag array
 * that is created only when needed. Simplify then copies the kept points and heights into new
 * arrays. The fields are reset in a finally block after each call, so an instance holds per-call
 * state and serves one caller at a time.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// An implementation of the IGeometrySimplifier interface
    /// based on the Douglas-Peucker algorithm. It is more efficient to create instances of
    /// this class once instead of creating them over and over again.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public class DouglasPeuckerLineSimplifier : IGeometrySimplifier {
        /// <summary>
        /// Per-call inputs, set at the start of Simplify and reset in its finally block; the
        /// recursive section methods read them instead of taking parameters.
        /// </summary>
        ImmutableArray<DVector2> points;
        ImmutableArray<double> pointHeights;
        double distanceTolerance;
        /// <summary>
        /// Allocated only when a section is first collapsed; true marks an index to drop. If it
        /// stays null, no point was dropped and the inputs are returned as they are.
        /// </summary>
        private bool[] discardInfo = null;
        private CoordinatePrecision precision;
        private readonly bool considerZ;

        public DouglasPeuckerLineSimplifier(bool considerZ = false) {
            this.considerZ = considerZ;
        }
        
        
        
        public void Simplify(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, double distanceTolerance,
                                bool isRing, CoordinatePrecision precision,
                                out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights) {
            this.points = points;
            this.pointHeights = pointHeights;
            this.distanceTolerance = distanceTolerance;
            this.precision = precision;
            try {
                // Starts with the whole sequence; indices 0 and Length-1 are never marked, so the
                // endpoints always survive. The 3D pass reads pointHeights at every index, so
                // heights must be supplied when considerZ is set.
                if (considerZ)
                    SimplifySection3D(0, this.points.Length - 1);
                else
                    SimplifySection(0, this.points.Length - 1);
                if (discardInfo == null) {
                    newPoints = this.points;
                    newHeights = this.pointHeights;
                } else {
                    // Two passes: the first counts survivors so the fixed-size builder gets the
                    // exact length, and the second copies them in their original order.
                    int newLen = 0;
                    for (int i = 0; i < discardInfo.Length; ++i)
                        if (!discardInfo[i])
                            ++newLen;
                    ImmutableArrayFixedSizeBuilder<DVector2> newPnts = new ImmutableArrayFixedSizeBuilder<DVector2>(newLen);
                    int newPnts_i = 0;
                    for (int i = 0; i < discardInfo.Length; ++i)
                        if (!discardInfo[i])
                            newPnts[newPnts_i++] = this.points[i];
                    // Heights are optional; a default array in gives a default array out.
                    if (this.pointHeights.IsNotDefault()) {
                        ImmutableArrayFixedSizeBuilder<double> newHghts = new ImmutableArrayFixedSizeBuilder<double>(newLen);
                        newPnts_i = 0;
                        for (int i = 0; i < discardInfo.Length; ++i)
                            if (!discardInfo[i])
                                newHghts[newPnts_i++] = this.pointHeights[i];
                        newHeights = newHghts.MoveToImmutable();
                    } else {
                        newHeights = default(ImmutableArray<double>);
                    }
                    // If only two points remain and the precision treats them as the same point,
                    // the line has collapsed, so both outputs become default arrays.
                    if (newPnts.Length == 2 && precision.PointsDuplicate(newPnts[0], newPnts[1])) {
                        newPoints = default(ImmutableArray<DVector2>);
                        newHeights = default(ImmutableArray<double>);
                    } else
                        newPoints = newPnts.MoveToImmutable();
                }
            } finally {
                this.points = default(ImmutableArray<DVector2>);
                this.pointHeights = default(ImmutableArray<double>);
                discardInfo = null;
            }
        }

        private void SimplifySection3D(int i, int j) {
            if (i + 1 == j)
                return;
            // Heights are scaled by the precision's ZConversionFactor so that z contributes to the
            // distance in the same units as x and y.
            DVector3 firstPoint = new DVector3(points[i], pointHeights[i] * precision.ZConversionFactor);
            DVector3 endPoint = new DVector3(points[j], pointHeights[j] * precision.ZConversionFactor);
            // Starting below any real distance makes the first interior point the initial farthest
            // one.
            double maxDistance = -1;
            int maxIdx = i;
            for (int k = i + 1; k < j; k++) {
                DVector3 currPoint = new DVector3(points[k], pointHeights[k] * precision.ZConversionFactor);
                double distance = GeometryHelpers.GetDistPointSegment(firstPoint, endPoint, currPoint,
                                                                        out _, out _);
                if (distance > maxDistance) {
                    maxDistance = distance;
                    maxIdx = k;
                }
            }
            // Example: for (0,0),(1,0.1),(2,0) with tolerance 0.5 the farthest distance is 0.1, so
            // the middle point is marked and two points remain. With tolerance 0.05 the section
            // splits at index 1, both halves have no interior point, and all three points stay.
            if (maxDistance <= distanceTolerance) {
                if (discardInfo == null)
                    discardInfo = new bool[points.Length];
                for (int k = i + 1; k < j; k++) {
                    discardInfo[k] = true;
                }
            } else {
                // The farthest point is an endpoint of both halves and is therefore kept.
                SimplifySection3D(i, maxIdx);
                SimplifySection3D(maxIdx, j);
            }
        }

        private void SimplifySection(int i, int j) {
            if (i + 1 == j)
                return;
            DVector2 firstPoint = points[i];
            DVector2 endPoint = points[j];
            double maxDistance = -1;
            int maxIdx = i;
            for (int k = i + 1; k < j; k++) {
                double distance = GeometryHelpers.GetDistPointSegment(firstPoint, endPoint, points[k],
                                                                        out _, out _);
                if (distance > maxDistance) {
                    maxDistance = distance;
                    maxIdx = k;
                }
            }
            if (maxDistance <= distanceTolerance) {
                if (discardInfo == null)
                    discardInfo = new bool[points.Length];
                for (int k = i + 1; k < j; k++) {
                    discardInfo[k] = true;
                }
            } else {
                SimplifySection(i, maxIdx);
                SimplifySection(maxIdx, j);
            }
        }
    }
}
