/*
 * A factory with a settable priority creates the spline from 3-D points. The spline returns a
 * surface value at x, y from its control points and weights.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Factorization;
using System;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class ThinPlateSplineInterpolationFactory : IThinPlateSplineInterpolationFactory
    {
        public int Priority { get; }

        public ThinPlateSplineInterpolationFactory(int priority = 100)
        {
            Priority = priority;
        }

        public IInterpolator CreateThinPlateSplineInterpolation(DVector3[] points)
        {
            return new ThinPlateSpline(points);
        }
    }

    public partial class ThinPlateSpline : IInterpolator, IDisposable
    {
        private readonly DVector3[] control_points;
        private readonly int p;
        private readonly double[] weights;

        /// <summary>
        /// Takes the squared distance s and returns s·ln s, which equals 2·d²·ln d. An s of 0
        /// returns 0 to avoid 0·ln 0, an s of 1 also gives 0, and an s of 4 gives about 5.545.
        /// </summary>
        private static double tps_base_func(double r)
        {
            if (r == 0)
                return 0;
            else
                return r * Math.Log(r);
        }

        /// <summary>
        /// weights holds p kernel weights followed by the constant, x and y terms, so it needs p+3
        /// entries. The call always returns true.
        /// </summary>
        public bool TryGetInterpolated(double x, double y, out double interpolated)
        {
            interpolated = weights[p] + weights[p + 1] * x + weights[p + 2] * y;
            for (int i = 0; i < p; i++)
            {
                var dist_x = control_points[i].X - x;
                var dist_y = control_points[i].Y - y;
                interpolated += weights[i] * tps_base_func((dist_x * dist_x) + (dist_y * dist_y));
            }

            return true;
        }

        public void Dispose()
        {
        }
    }
}
