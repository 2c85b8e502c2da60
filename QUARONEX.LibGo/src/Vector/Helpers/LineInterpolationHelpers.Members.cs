using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers {
    public static partial class LineInterpolationHelpers {
        /// <summary>Catmull-Rom tangents at prev1 and next1.</summary>
        private static void GetTangents(in DVector2 prev2, in DVector2 prev1, in DVector2 next1, in DVector2 next2,
                                        out DVector2 startTangent, out DVector2 endTangent) {
            startTangent = (next1 - prev2) * 0.5;
            endTangent = (next2 - prev1) * 0.5;
        }

        private static void GetTangents(in DVector3 prev2, in DVector3 prev1, in DVector3 next1, in DVector3 next2,
                                        out DVector3 startTangent, out DVector3 endTangent) {
            startTangent = (next1 - prev2) * new DVector3(0.5, 0.5, 0.5);
            endTangent = (next2 - prev1) * new DVector3(0.5, 0.5, 0.5);
        }

        /// <summary>Cubic Hermite curve from p1 (amount 0) to p2 (amount 1) with the given tangents.</summary>
        private static DVector2 InterpolateWithTangents(in DVector2 t1, in DVector2 p1, in DVector2 p2, in DVector2 t2, double amount) {
            double s = amount, s2 = s * s, s3 = s2 * s;
            return p1 * (2 * s3 - 3 * s2 + 1) + t1 * (s3 - 2 * s2 + s) + p2 * (-2 * s3 + 3 * s2) + t2 * (s3 - s2);
        }

        private static DVector3 InterpolateWithTangents(in DVector3 t1, in DVector3 p1, in DVector3 p2, in DVector3 t2, double amount) {
            double s = amount, s2 = s * s, s3 = s2 * s;
            DVector3 w(double f) => new DVector3(f, f, f);
            return p1 * w(2 * s3 - 3 * s2 + 1) + t1 * w(s3 - 2 * s2 + s) + p2 * w(-2 * s3 + 3 * s2) + t2 * w(s3 - s2);
        }

        /// <summary>
        /// The line through the points as a cardinal spline: every segment is split into parts no longer than
        /// <paramref name="tolerance"/>. A closed line (first point identical to the last) stays closed and smooth
        /// across its start.
        /// </summary>
        public static IEnumerable<DVector2> DoSmoothing(CoordinatePrecision precision, ImmutableArray<DVector2> points, double tolerance) {
            int n = points.Length;
            if (n < 3 || !(tolerance > 0)) {
                foreach (var p in points)
                    yield return p;
                yield break;
            }
            bool closed = precision.PointsIdentical(points[0], points[n - 1]);
            DVector2 at(int i) {
                if (closed) {
                    int m = n - 1;
                    return points[((i % m) + m) % m];
                }
                return points[Math.Clamp(i, 0, n - 1)];
            }
            for (int i = 0; i < n - 1; i++) {
                DVector2 p1 = points[i], p2 = points[i + 1];
                int parts = Math.Clamp((int)Math.Ceiling((p2 - p1).Length() / tolerance), 1, 1000);
                yield return p1;
                for (int k = 1; k < parts; k++)
                    yield return InterpolateWithNeighbours(at(i - 1), p1, p2, at(i + 2), (double)k / parts);
            }
            yield return points[n - 1];
        }
    }
}
