using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// Contains methods that help to smooth lines.
    /// </summary>
    public static partial class LineInterpolationHelpers {
        /// <summary>
        /// Calculates the interpolation of the control points that lie in the middle of a curve.
        /// </summary>
        /// <param name="amount">Specifies the amount of interpolation where values in range [0.0, 1.0] map to [c1, c2]</param>
        public static DVector2 InterpolateWithNeighbours(in DVector2 prev2, in DVector2 prev1,
                                                         in DVector2 next1, in DVector2 next2,
                                                         double amount) {
            /* get the tangents at point1 and point2 from the surrounding points */
            GetTangents(prev2, prev1, next1, next2, out DVector2 startTangent, out DVector2 endTangent);
            /* calculate cardinal spline */
            return InterpolateWithTangents(startTangent, prev1, next1, endTangent, amount);
        }

        /// <summary>
        /// 3D overload of the cardinal spline interpolation: amount 0 gives prev1 and 1 gives
        /// next1; prev2 and next2 only shape the tangents.
        /// </summary>
        public static DVector3 InterpolateWithNeighbours(in DVector3 prev2, in DVector3 prev1,
                                                         in DVector3 next1, in DVector3 next2,
                                                         double amount) {
            /* get the tangents at point1 and point2 from the surrounding points */
            GetTangents(prev2, prev1, next1, next2, out DVector3 firstTangent, out DVector3 secondTangent);
            /* calculate cardinal spline */
            return InterpolateWithTangents(firstTangent, prev1, next1, secondTangent, amount);
        }
    }
}
