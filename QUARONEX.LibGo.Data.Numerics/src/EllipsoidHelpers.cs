/*
 * Fits a general ellipsoid to 3D points by least squares, then uses the resulting
 * EllipsoidParameters to intersect rays with it and to sample the height range of its surface.
 * FitEllipsoid produces a Center, three semi-axis vectors and a RotationMatrix whose columns are
 * the axis directions. The two intersection methods move a ray into that frame, where the
 * ellipsoid is axis-aligned, and solve a quadratic in the ray parameter.
 * CalculateEllipsoidHeightRange walks a θ/φ grid over the surface in world coordinates and
 * converts each point with Wgs84EcefTransformation.FromEcef. The methods share no state and pass
 * data only through EllipsoidParameters.
 */
using static QUARONEX.LibGo.CoordinateSystems.EcefTransformation;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Data.Numerics
{
    public static class EllipsoidHelpers
    {
        /// <summary>
        ///  Anpassung eines allgemeine Ellipsoids an eine Gruppe von Punkten im R3
        /// </summary>
        public static EllipsoidParameters FitEllipsoid(List<Vector<double>> points)
        {
            // The fit has nine unknown coefficients, so at least nine points are needed.
            if (points == null || points.Count < 9)
            {
                throw new ArgumentException("Insufficient points to fit an ellipsoid.");
            }

            int n = points.Count;

            // Construct matrix of coefficients
            Matrix<double> A = Matrix<double>.Build.Dense(n, 9);
            Vector<double> b = Vector<double>.Build.Dense(n);

            for (int i = 0; i < n; i++)
            {
                double x = points[i][0];
                double y = points[i][1];
                double z = points[i][2];

                // Row i encodes c0·x²+c1·y²+c2·z²+2c3·xy+2c4·xz+2c5·yz+2c6·x+2c7·y+2c8·z = 1; the
                // factors of 2 let the coefficients drop straight into the symmetric matrix M
                // below.
                A[i, 0] = x * x;
                A[i, 1] = y * y;
                A[i, 2] = z * z;
                A[i, 3] = 2 * x * y;
                A[i, 4] = 2 * x * z;
                A[i, 5] = 2 * y * z;
                A[i, 6] = 2 * x;
                A[i, 7] = 2 * y;
                A[i, 8] = 2 * z;

                b[i] = 1;
            }

            // With exactly nine points the system is square; with more, MathNet solves the n×9
            // system in the least-squares sense.
            Vector<double> coeffs = A.Solve(b);

            // Construct the general equation for the ellipsoid
            Matrix<double> M = Matrix<double>.Build.Dense(4, 4);

            // M is the symmetric form with [x y z 1]·M·[x y z 1]ᵀ = 0 on the surface; M[3,3] = -1
            // moves the right-hand side 1 across.
            M[0, 0] = coeffs[0];
            M[1, 1] = coeffs[1];
            M[2, 2] = coeffs[2];
            M[0, 1] = M[1, 0] = coeffs[3];
            M[0, 2] = M[2, 0] = coeffs[4];
            M[1, 2] = M[2, 1] = coeffs[5];
            M[0, 3] = M[3, 0] = coeffs[6];
            M[1, 3] = M[3, 1] = coeffs[7];
            M[2, 3] = M[3, 2] = coeffs[8];
            M[3, 3] = -1;

            // the center of the ellipsoid
            Matrix<double> subM = M.SubMatrix(0, 3, 0, 3);
            // The centre is where the gradient vanishes, so subM·c + (c6,c7,c8) = 0. For example,
            // x²+y²+z²−2x = 3 gives c0..c2 = 1/3 and c6 = −1/3, and the centre comes out as
            // (1,0,0).
            Vector<double> center = -subM.Inverse() * M.Column(3).SubVector(0, 3);

            // translate to center
            Matrix<double> T = Matrix<double>.Build.DenseIdentity(4);
            T[0, 3] = center[0];
            T[1, 3] = center[1];
            T[2, 3] = center[2];

            // After this translation, the 3×3 block keeps the quadratic form. The constant term
            // M1[3,3] sets the scale of the axis lengths.
            Matrix<double> M1 = T.Transpose() * M * T;


            // Eigenvalues and eigenvectors
            var muh = M1.SubMatrix(0, 3, 0, 3).Evd();
            // The symmetric 3×3 block has real eigenvalues, so Real() loses no information.
            var eigenValues = muh.EigenValues.Real();
            var eigenVectors = muh.EigenVectors;

            // Sort eigenvalues and eigenvectors
            List<(double, int)> indexedEigenValues = new List<(double, int)>();
            for (int i = 0; i < eigenValues.Count; i++)
            {
                indexedEigenValues.Add((eigenValues[i], i));
            }

            // Sorted by |λ| in descending order. Because each length is sqrt(|k/λ|), the largest
            // |λ| gives the shortest axis, so SemiAxis1 is the shortest and SemiAxis3 the longest;
            // λ = 4 and 1 with k = −1 give lengths 0.5 and then 1. The order among equal |λ| is
            // not fixed.
            indexedEigenValues.Sort((a, b) => Math.Abs(b.Item1).CompareTo(Math.Abs(a.Item1)));

            Vector<double> sortedEigenValues = Vector<double>.Build.Dense(3);
            Matrix<double> sortedEigenVectors = Matrix<double>.Build.Dense(3, 3);

            for (int i = 0; i < 3; i++)
            {
                sortedEigenValues[i] = indexedEigenValues[i].Item1;
                sortedEigenVectors.SetColumn(i, eigenVectors.Column(indexedEigenValues[i].Item2));
            }

            // Semi-axes lengths
            Vector<double> axis1 = sortedEigenVectors.Column(0) * Math.Sqrt(Math.Abs(M1[3, 3] / sortedEigenValues[0]));
            // Each axis vector is its eigenvector column scaled by sqrt(|M1[3,3]/λ|). In the
            // sphere example, M1[3,3] = 1/3 − 2/3 − 1 = −4/3 and λ = 1/3, giving 2, the radius.
            // The intersection methods use SemiAxis·SemiAxis as the squared length, which holds
            // only for unit eigenvector columns.
            Vector<double> axis2 = sortedEigenVectors.Column(1) * Math.Sqrt(Math.Abs(M1[3, 3] / sortedEigenValues[1]));
            Vector<double> axis3 = sortedEigenVectors.Column(2) * Math.Sqrt(Math.Abs(M1[3, 3] / sortedEigenValues[2]));

            // RotationMatrix columns are the axis directions in SemiAxis1..3 order; its transpose
            // serves as its inverse only while those columns stay orthonormal.
            return new EllipsoidParameters
            {
                Center = center,
                SemiAxis1 = axis1,
                SemiAxis2 = axis2,
                SemiAxis3 = axis3,
                RotationMatrix = sortedEigenVectors,
            };
        }

        /// <summary>
        ///  Berechnung des Schnittpunktes eines Ellipsoiden mit einem Strahl
        /// </summary>
        /// <param name="ellipsoid"></param>
        /// <param name="rayOrigin"></param>
        /// <param name="rayDirection"></param>
        /// <returns></returns>
        public static Vector<double> IntersectRayEllipsoidClosest(EllipsoidParameters ellipsoid, Vector<double> rayOrigin, Vector<double> rayDirection)
        {
            // The ray is moved into the ellipsoid frame by translating and then multiplying by
            // the transpose of RotationMatrix.
            Vector<double> relativeOrigin = rayOrigin - ellipsoid.Center;
            Vector<double> rotatedRayOrigin = ellipsoid.RotationMatrix.Transpose() * relativeOrigin;
            Vector<double> rotatedRayDirection = ellipsoid.RotationMatrix.Transpose() * rayDirection;

            // With q the origin and d the direction in the axis frame, Σ(q_k + t·d_k)²/a_k² = 1
            // expands to A·t² + B·t + C = 0; C < 0 means the origin lies inside the ellipsoid.
            double A = (rotatedRayDirection[0] * rotatedRayDirection[0]) / ellipsoid.SemiAxis1.DotProduct(ellipsoid.SemiAxis1)
                       + (rotatedRayDirection[1] * rotatedRayDirection[1]) / ellipsoid.SemiAxis2.DotProduct(ellipsoid.SemiAxis2)
                       + (rotatedRayDirection[2] * rotatedRayDirection[2]) / ellipsoid.SemiAxis3.DotProduct(ellipsoid.SemiAxis3);

            double B = 2.0 * ((rotatedRayOrigin[0] * rotatedRayDirection[0]) / ellipsoid.SemiAxis1.DotProduct(ellipsoid.SemiAxis1)
                              + (rotatedRayOrigin[1] * rotatedRayDirection[1]) / ellipsoid.SemiAxis2.DotProduct(ellipsoid.SemiAxis2)
                              + (rotatedRayOrigin[2] * rotatedRayDirection[2]) / ellipsoid.SemiAxis3.DotProduct(ellipsoid.SemiAxis3));

            double C = (rotatedRayOrigin[0] * rotatedRayOrigin[0]) / ellipsoid.SemiAxis1.DotProduct(ellipsoid.SemiAxis1)
                       + (rotatedRayOrigin[1] * rotatedRayOrigin[1]) / ellipsoid.SemiAxis2.DotProduct(ellipsoid.SemiAxis2)
                       + (rotatedRayOrigin[2] * rotatedRayOrigin[2]) / ellipsoid.SemiAxis3.DotProduct(ellipsoid.SemiAxis3) - 1.0;

            // A zero discriminant means a tangent ray, where t1 equals t2. A zero rayDirection
            // makes A zero, and the divisions below then yield infinite or NaN values.
            var discriminant = B * B - 4 * A * C;
            if (discriminant < 0)
            {
                throw new Exception("Ray does not intersect the ellipsoid.");
            }

            // A > 0 for any non-zero direction, so t1 ≥ t2. Example: a unit sphere at the origin
            // with identity rotation, origin (0,0,−3) and direction (0,0,1) give A = 1, B = −6, C
            // = 8, discriminant 4, t1 = 4 and t2 = 2.
            double t1 = (-B + Math.Sqrt(discriminant)) / (2 * A);
            double t2 = (-B - Math.Sqrt(discriminant)) / (2 * A);

            // t is used at full double precision, which matters for Earth-sized distances.
            Vector<double> intersection1 = rotatedRayOrigin + t1 * rotatedRayDirection;
            Vector<double> intersection2 = rotatedRayOrigin + t2 * rotatedRayDirection;

            var closestIntersection1 = ellipsoid.RotationMatrix * intersection1;
            var closestIntersection2 = ellipsoid.RotationMatrix * intersection2;

            // When both roots lie ahead, the nearer one is returned; in the example t2 = 2 gives
            // (0,0,−1).
            if (t1 >= 0 && t2 >= 0)
            {
                return t1 < t2 ? closestIntersection1 + ellipsoid.Center : closestIntersection2 + ellipsoid.Center;
            }

            // Only t1 ≥ 0 means the origin is inside, so the exit point is returned; from (0,0,0)
            // in the unit sphere, t1 = 1 gives (0,0,1).
            if (t1 >= 0)
            {
                return closestIntersection1 + ellipsoid.Center;
            }

            if (t2 >= 0)
            {
                return closestIntersection2 + ellipsoid.Center;
            }

            // Both roots are negative, so the ellipsoid lies entirely behind the ray origin.
            throw new Exception("Ray does not intersect the ellipsoid.");
        }

        /// <summary>
        ///  Berechnung der Schnittpunkte eines Ellipsoiden mit einem Strahl
        /// </summary>
        public static double[] IntersectRayEllipsoid(EllipsoidParameters ellipsoid, Vector<double> rayOrigin, Vector<double> rayDirection)
        {
            // Returns both ray parameters unfiltered, the larger first for a non-zero direction;
            // negative values lie behind the origin. Because the frame change is a rotation plus a
            // shift, the world point for a root is simply rayOrigin + t·rayDirection, with t
            // measured in multiples of the direction's length.
            Vector<double> relativeOrigin = rayOrigin - ellipsoid.Center;
            Vector<double> rotatedRayOrigin = ellipsoid.RotationMatrix.Transpose() * relativeOrigin;
            Vector<double> rotatedRayDirection = ellipsoid.RotationMatrix.Transpose() * rayDirection;

            double A = (rotatedRayDirection[0] * rotatedRayDirection[0]) / ellipsoid.SemiAxis1.DotProduct(ellipsoid.SemiAxis1)
                       + (rotatedRayDirection[1] * rotatedRayDirection[1]) / ellipsoid.SemiAxis2.DotProduct(ellipsoid.SemiAxis2)
                       + (rotatedRayDirection[2] * rotatedRayDirection[2]) / ellipsoid.SemiAxis3.DotProduct(ellipsoid.SemiAxis3);

            double B = 2.0 * ((rotatedRayOrigin[0] * rotatedRayDirection[0]) / ellipsoid.SemiAxis1.DotProduct(ellipsoid.SemiAxis1)
                              + (rotatedRayOrigin[1] * rotatedRayDirection[1]) / ellipsoid.SemiAxis2.DotProduct(ellipsoid.SemiAxis2)
                              + (rotatedRayOrigin[2] * rotatedRayDirection[2]) / ellipsoid.SemiAxis3.DotProduct(ellipsoid.SemiAxis3));

            double C = (rotatedRayOrigin[0] * rotatedRayOrigin[0]) / ellipsoid.SemiAxis1.DotProduct(ellipsoid.SemiAxis1)
                       + (rotatedRayOrigin[1] * rotatedRayOrigin[1]) / ellipsoid.SemiAxis2.DotProduct(ellipsoid.SemiAxis2)
                       + (rotatedRayOrigin[2] * rotatedRayOrigin[2]) / ellipsoid.SemiAxis3.DotProduct(ellipsoid.SemiAxis3) - 1.0;

            var discriminant = B * B - 4 * A * C;
            if (discriminant < 0)
            {
                throw new Exception("Ray does not intersect the ellipsoid.");
            }

            double t1 = (-B + Math.Sqrt(discriminant)) / (2 * A);
            double t2 = (-B - Math.Sqrt(discriminant)) / (2 * A);

            return new[] { t1, t2 };
        }

        /// <summary>
        ///  Ermittlung Height Z Wertebereich eines Ellipsoiden 
        /// </summary>
        public static (double minHeight, double maxHeight) CalculateEllipsoidHeightRange(EllipsoidParameters ellipsoid, int numPoints = 1000)
        {
            // Define the range for theta and phi values
            double thetaMin = 0;
            double thetaMax = Math.PI;
            double phiMin = 0;
            double phiMax = 2 * Math.PI;

            // Both start at the opposite extremes so the first sample sets them; with numPoints ≤
            // 0 the loops never run and (double.MaxValue, double.MinValue) is returned.
            double minHeight = double.MaxValue;
            double maxHeight = double.MinValue;

            // Theta and phi each take numPoints steps over a full grid. numPoints must be at
            // least 2, because 1 divides by zero.
            for (int i = 0; i < numPoints; i++)
            for (int j = 0; j < numPoints; j++)
            {
                // θ spans 0..π and φ spans 0..2π inclusive; the default of 1000 gives steps of
                // π/999 and 2π/999 rad and 1,000,000 conversions, and the extremes found are only
                // as fine as that grid.
                double theta = thetaMin + (thetaMax - thetaMin) * i / (numPoints - 1);
                double phi = phiMin + (phiMax - phiMin) * j / (numPoints - 1);

                // sinθcosφ·a1 + sinθsinφ·a2 + cosθ·a3 lies on the surface when the axis vectors
                // are mutually perpendicular; each of these lines builds one world coordinate, and
                // θ = 0 gives the tip of SemiAxis3.
                double xStd = ellipsoid.SemiAxis1[0] * Math.Sin(theta) * Math.Cos(phi) + ellipsoid.SemiAxis2[0] * Math.Sin(theta) * Math.Sin(phi) + ellipsoid.SemiAxis3[0] * Math.Cos(theta);
                double yStd = ellipsoid.SemiAxis1[1] * Math.Sin(theta) * Math.Cos(phi) + ellipsoid.SemiAxis2[1] * Math.Sin(theta) * Math.Sin(phi) + ellipsoid.SemiAxis3[1] * Math.Cos(theta);
                double zStd = ellipsoid.SemiAxis1[2] * Math.Sin(theta) * Math.Cos(phi) + ellipsoid.SemiAxis2[2] * Math.Sin(theta) * Math.Sin(phi) + ellipsoid.SemiAxis3[2] * Math.Cos(theta);

                Vector<double> point = Vector<double>.Build.Dense(new[] { xStd, yStd, zStd });


                // The semi-axis vectors are already in the world frame, so only the centre is
                // added.
                var correct = point + ellipsoid.Center;

                // Only the Z component of the converted DVector3 is kept as the height.
                var height = Wgs84EcefTransformation.FromEcef(new DVector3(correct.ToArray())).Z;

                minHeight = Math.Min(minHeight, height);
                maxHeight = Math.Max(maxHeight, height);
            }



            return (minHeight, maxHeight);
        }
    }
}
