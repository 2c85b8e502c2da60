using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra.Double;
using System;

namespace QUARONEX.LibGo.Data.Numerics
{
    public partial class ThinPlateSpline
    {
        /// <summary>
        /// Solves the spline through the points (X, Y position, Z value): p kernel weights, then
        /// the constant, X and Y weights of the affine part.
        /// </summary>
        public ThinPlateSpline(DVector3[] points)
        {
            if (points.Length < 3)
                throw new ArgumentException($"A thin plate spline needs at least 3 points, {points.Length} given.");

            control_points = points;
            p = points.Length;

            var l = new DenseMatrix(p + 3, p + 3);
            var v = new DenseVector(p + 3);
            for (int i = 0; i < p; i++)
            {
                for (int j = 0; j < p; j++)
                {
                    double dx = points[i].X - points[j].X, dy = points[i].Y - points[j].Y;
                    l[i, j] = tps_base_func(dx * dx + dy * dy);
                }
                l[i, p] = l[p, i] = 1;
                l[i, p + 1] = l[p + 1, i] = points[i].X;
                l[i, p + 2] = l[p + 2, i] = points[i].Y;
                v[i] = points[i].Z;
            }

            weights = l.Solve(v).ToArray();
        }
    }
}
