/*
 * Interpolates a value at (x, y) from scattered 3D points using an ordinary-kriging system.
 * Pairwise and query-to-point distances are turned into covariances by one of five models. The
 * covariance matrix is bordered with ones so the weights sum to one, and the system is solved by
 * inversion. The solved weights are clipped to non-negative values, renormalised and applied to
 * the point heights. The constructor only stores the points and parameters, and all solving
 * happens on each query.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class Kriging : IInterpolator
    {
        public enum ModelType
        {
            Linear=0,
            Power=1,
            Exponential=2,
            Gaussian=3,
            Spherical=4
        }

        /// <summary>
        /// n×1 column of point heights, filled once in the constructor and multiplied by the
        /// weights on each query.
        /// </summary>
        private readonly Matrix<double> V;

        private readonly ModelType model;

        /// <summary>
        /// Model parameters read by Fill: c1 - c0 scales every covariance, and r is the range
        /// beyond which Linear, Power and Spherical give 0. omega is the Power exponent and the
        /// decay factor for Exponential and Gaussian.
        /// </summary>
        private readonly double r;
        private readonly double c0;
        private readonly double c1;
        private readonly double omega;

        private readonly int n;
        private DVector3[] points;


        public Kriging(DVector3[] points, ModelType model, double r=100,double c0=0, double c1=100, double omega=1)
        {
            this.points = points;
            n = points.Length;

            this.model = model;
            this.r = r;
            this.c0 = c0;
            this.c1 = c1;
            this.omega = omega;

            V = new DenseMatrix(n, 1);
            for (int i=0; i<n;i++)
            {
                V[i, 0] = points[i].Z;
            }
        }

        public void Dispose()
        {
        }

        public bool TryGetInterpolated(double x, double y, out double interpolated)
        {
            // A holds pairwise point distances and keeps a zero diagonal. The local r shadows the
            // range field here and holds query-to-point distances, while Fill still reads the
            // field.
            var A = new DenseMatrix(n, n);
            var r = new DenseMatrix(n, 1);

            for(int i=0;i<n;i++)
            {
                var xx = x - points[i].X;
                var yy = y - points[i].Y;
                r[i, 0] = Math.Sqrt(xx * xx + yy * yy);

                for(int i2=i+1;i2<n;i2++)
                {
                    var xx2 = points[i2].X - points[i].X;
                    var yy2 = points[i2].Y - points[i].Y;
                    A[i, i2] = Math.Sqrt(xx2 * xx2 + yy2 * yy2);
                    A[i2, i] = A[i, i2];
                }
            }

            var C = new DenseMatrix(n + 1, n + 1);
            var D = new DenseMatrix(n+1, 1);

            for(int i=0;i<n;i++)
            {
                Fill(D, r, i, 0);
                for (int i2 = i+1; i2 < n; i2++)
                {
                    Fill(C, A, i, i2);
                    C[i2, i] = C[i, i2];
                }
                Fill(C, A, i, i);
            }

            var one = new DenseVector(n + 1);
            for(int i=0;i<n;i++)
            {
                one[i] = 1;
            }
            // Because one ends in 0, C is bordered with ones while C[n, n] stays 0. Together with
            // D[n, 0] = 1 this forces the weights to sum to 1. The last entry of the solution is
            // the Lagrange multiplier, which the loops below skip.
            C.SetRow(n, one);
            C.SetColumn(n, one);
            D[n, 0] = 1;
            var Dout = C.Inverse().Multiply(D);

            double s = 0;
            for(int i=0;i<Dout.RowCount-1;i++)
            {
                if(Dout.At(i,0) <=0)
                {
                    Dout.At(i, 0, 0);
                }

                if(Dout.At(i,0)>0)
                {
                    s += Dout.At(i, 0);
                }
            }

            // Negative weights have already been zeroed, and the rest are rescaled to sum to 1;
            // for example 0.7, 0.5 and -0.2 become 0.583, 0.417 and 0. If no weight is positive, s
            // stays 0, nothing is divided and the result is 0.
            for (int i = 0; i < Dout.RowCount - 1; i++)
            {
                if (Dout.At(i, 0) > 0)
                {
                    var val = Dout.At(i,0) / s;
                    Dout.At(i, 0, val);
                }
            }

            var C_w = Dout.SubMatrix(0, n, 0, 1);

            interpolated = V.Transpose().Multiply(C_w).At(0, 0);
            return true;
        }

        /// <summary>
        /// Writes the model covariance for dist[i, j] into C[i, j]. With c0 = 0, c1 = 100, r = 100
        /// and d = 50, Linear gives 50, Spherical gives 31.25 and Exponential gives about 60.7. A
        /// ModelType outside the five leaves the entry at 0.
        /// </summary>
        private void Fill(Matrix<double> C, Matrix<double> dist, int i, int j)
        {
            if(model == ModelType.Linear)
            {
                if(dist[i,j] > r)
                {
                    C[i, j] = 0;
                }
                else
                {
                    C[i, j] = (c1 - c0) * (1 - dist[i, j] / r);
                }
            }
            else if(model == ModelType.Power)
            {
                if (dist[i, j] > r)
                {
                    C[i, j] = 0;
                }
                else
                {
                    var d2 = dist[i, j] / r;

                    C[i, j] = (c1 - c0) * (1 - Math.Pow(d2, omega));
                }
            }
            else if(model == ModelType.Exponential)
            {
                var w = -omega * dist[i, j] / r;

                C[i, j] = (c1 - c0) * Math.Exp(w);
            }
            else if(model == ModelType.Gaussian)
            {
                var dist2 = Math.Abs(dist[i, j]) * Math.Abs(dist[i, j])/(r*r);
                var w = -omega * dist2;

                C[i, j] = (c1 - c0) * Math.Exp(w);
            }
            else if(model == ModelType.Spherical)
            {
                if(dist[i,j] > r)
                {
                    C[i, j] = 0;
                }
                else
                {
                    C[i,j] = (c1-c0)*(1-1.5*dist[i,j]/r + 0.5 * Math.Pow(dist[i, j], 3) / Math.Pow(r, 3));
                }
            }
        }
    }
}
