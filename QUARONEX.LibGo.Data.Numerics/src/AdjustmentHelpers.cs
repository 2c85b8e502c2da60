/*
 * Supplies the matrix steps of a weighted least-squares adjustment, built on MathNet.Numerics
 * matrices. Weights come from an a-priori covariance through createQll and createP, and the normal
 * equations from createMatrixN and createRechteSeite. Their solution is applied with
 * createVectorDeltaX and createX, then quality is measured with calculateM0aposteriori and the
 * standard-deviation helpers. netzAnalyse chains the cofactor, trace-check and normalized-residual
 * methods in a fixed order. The remaining methods turn residuals and redundancy numbers into
 * blunder estimates, detection limits and 90/95 percent error figures.
 */
using MathNet.Numerics.LinearAlgebra;
using QUARONEX.LibGo.Helpers;
using System;
using System.IO;

namespace QUARONEX.LibGo.Data.Numerics
{
    public static class AdjustmentHelpers
    {
        /// <summary>
        /// Only the diagonal is inverted and all off-diagonal weights stay zero, so a Qll diagonal
        /// of 4 gives a weight of 0.25. A zero on the diagonal yields an infinite weight.
        /// </summary>
        public static Matrix<double> createP(Matrix<double> Qll)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(Qll.RowCount,
                Qll.ColumnCount);
            for (int i = 0; i < Qll.ColumnCount; i++)
            {
                matrix.At(i, i, 1.0 / Qll.At(i, i));
            }

            return matrix;
        }

        public static Matrix<double> createDeltaL(Matrix<double> lGem, Matrix<double> lGer)
        {
            return lGem.Subtract(lGer);
        }

        /// <summary>
        /// The copied covariance is divided by the squared a-priori standard deviation: with
        /// m0apriori 2, an entry of 8 becomes 2.
        /// </summary>
        public static Matrix<double> createQll(double m0apriori, Matrix<double> Cll)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(Cll.RowCount,
                Cll.ColumnCount);
            Cll.CopyTo(matrix);
            matrix *= (1.0 / (m0apriori * m0apriori));
            return matrix;
        }

        public static Matrix<double> createX(Matrix<double> X0, Matrix<double> dX)
        {
            return X0.Add(dX);
        }

        public static Matrix<double> createVectorDeltaX(Matrix<double> Qxx, Matrix<double> rechteSeite)
        {
            return Qxx.Multiply(rechteSeite);
        }

        /// <summary>
        /// Forms AᵀP·dl, the right-hand side that createVectorDeltaX multiplies by Qxx, the inverse
        /// of createMatrixN's AᵀPA.
        /// </summary>
        public static Matrix<double> createRechteSeite(Matrix<double> A, Matrix<double> P, Matrix<double> dl, int n)
        {
            return A.Transpose().Multiply(P.Multiply(dl));
        }

        public static Matrix<double> createInverse(Matrix<double> matrixIn)
        {
            return matrixIn.Inverse();
        }

        public static Matrix<double> createMatrixN(Matrix<double> A, Matrix<double> P)
        {
            return A.Transpose().Multiply(P.Multiply(A));
        }

        /// <summary>
        /// Each unknown's value is m0aposteriori·√Qxx_ii, written into column 0 of the result.
        /// </summary>
        public static Matrix<double> calculateStdDevUnknowns(Matrix<double> Qxx, double m0aposteriori)
        {
            Matrix<double> stdDevs = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(Qxx.RowCount);
            for (int i = 0; i < Qxx.ColumnCount; i++)
            {
                stdDevs.At(i, 0, m0aposteriori * Math.Sqrt(Qxx.At(i, i)));
            }

            return stdDevs;
        }

        public static Matrix<double> calculateAtPv(Matrix<double> Aneu, Matrix<double> P, Matrix<double> v)
        {
            return Aneu.Transpose().Multiply(P.Multiply(v));
        }

        /// <summary>
        /// Computes √(vᵀPv / redundanz), so vᵀPv = 18 and redundanz = 2 give 3. A redundanz of zero
        /// produces an infinite or NaN result instead of an exception.
        /// </summary>
        public static double calculateM0aposteriori(Matrix<double> v, Matrix<double> P, double redundanz)
        {
            Matrix<double> Pv = P.Multiply(v);
            Matrix<double> vtPv = v.Transpose().Multiply(Pv);
            return Math.Sqrt((vtPv * (1 / redundanz)).At(0, 0));
        }

        public static Matrix<double> createVectorV(Matrix<double> lger, Matrix<double> lgem)
        {
            return lger.Subtract(lgem);
        }

        /// <summary>
        /// The order matters: Qlqlq is needed both for its own trace check and to form Qvv = Qll −
        /// Qlqlq, which feeds the second check and the normalized residuals. Both checks only write
        /// to the log and never change the returned values. The redundancy numbers returned by the
        /// second check are not used here.
        /// </summary>
        public static Matrix<double> netzAnalyse(Matrix<double> A, Matrix<double> Qxx, Matrix<double> P,
            Matrix<double> Qll, Matrix<double> v, int u, int n, double redundanz, double m0apriori, TextWriter log)
        {
            Matrix<double> Qlqlq = createQlqlq(A, Qxx);
            kontrolleSpurQlqlqPnurElementeDiag(Qlqlq, P, u, n, log);
            Matrix<double> Qvv = createMatrixQvv(Qll, Qlqlq);
            kontrolleSpurQvvPnurElementeDiag(Qvv, P, n, redundanz, log);
            return calculateNormierteVerbesserungen(Qvv, v, m0apriori, n);
        }

        public static Matrix<double> createQlqlq(Matrix<double> A, Matrix<double> Qxx)
        {
            return A.Multiply(Qxx.Multiply(A.Transpose()));
        }

        public static Matrix<double> calculateNormierteVerbesserungen(Matrix<double> Qvv, Matrix<double> v,
            double m0apriori, int n)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(n, 1);
            for (int i = 0; i < n; i++)
            {
                // Normalized residual |v_i| / (m0apriori·√Qvv_ii). For example, v = 0.03,
                // m0apriori = 1 and Qvv_ii = 0.0001 give 3.
                matrix.At(i, 0, Math.Abs(v.At(i, 0)) / (m0apriori * Math.Sqrt(Qvv.At(i, i))));
            }

            return matrix;
        }

        /// <summary>
        /// Each redundancy number is Qvv_ii·P_ii, using only diagonal elements. Their sum is
        /// compared with redundanz within a tolerance of 0.01, and a mismatch is only logged when
        /// log is non-null.
        /// </summary>
        public static Matrix<double> kontrolleSpurQvvPnurElementeDiag(Matrix<double> Qvv, Matrix<double> P, int n,
            double redundanz, TextWriter log)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(n, 1);
            double redundancyNumber = 0.0;
            double trace = 0.0;
            for (int i = 0; i < n; i++)
            {
                redundancyNumber = Qvv.At(i, i) * P.At(i, i);
                matrix.At(i, 0, redundancyNumber);
                trace += redundancyNumber;
            }

            if ((log != null) && (Math.Abs(trace - redundanz) > 0.01))
            {
                log.WriteLine("Kontrolle: SpurQvvP ungleich r ");
            }

            return matrix;
        }

        public static Matrix<double> createMatrixQvv(Matrix<double> Qll, Matrix<double> Qlqlq)
        {
            return Qll.Subtract(Qlqlq);
        }

        /// <summary>
        /// Uses the same diagonal-only trace as the Qvv check, but compares the sum of
        /// Qlqlq_ii·P_ii with the unknown count u.
        /// </summary>
        public static void kontrolleSpurQlqlqPnurElementeDiag(Matrix<double> Qlqlq, Matrix<double> P, int u, int n,
            TextWriter log)
        {
            double diagonalProduct = 0.0;
            double trace = 0.0;
            for (int i = 0; i < n; i++)
            {
                diagonalProduct = Qlqlq.At(i, i) * P.At(i, i);
                trace += diagonalProduct;
            }

            if ((log != null) && (Math.Abs(trace - u) > 0.01))
            {
                log.WriteLine("Kontrolle: SpurQllquerP ungleich u ");
            }
        }

        public static Matrix<double> createMatrixClqlq(Matrix<double> Qlqlq, double m0aposteriori)
        {
            return Qlqlq * (m0aposteriori * m0aposteriori);
        }

        /// <summary>
        /// Returns one square root of a diagonal element per row; a negative diagonal element gives
        /// NaN.
        /// </summary>
        public static Matrix<double> StandardDeviationErrorFromCovarianceMatrix(Matrix<double> C)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(C.RowCount, 1);
            for (int i = 0; i < C.RowCount; i++)
            {
                matrix.At(i, 0, Math.Sqrt(C.At(i, i)));
            }

            return matrix;
        }

        /// <summary>
        /// Starts from the first element's magnitude, so the vector needs at least one row. Only
        /// column 0 is scanned: [-3, 2] gives 3.
        /// </summary>
        public static double maximumAbs(Matrix<double> vector)
        {
            double val = Math.Abs(vector.At(0, 0));
            for (int i = 0; i < vector.RowCount; i++)
            {
                if (Math.Abs(vector.At(i, 0)) > val)
                {
                    val = Math.Abs(vector.At(i, 0));
                }
            }

            return val;
        }

        /// <summary>
        /// Estimates each observation's gross error as −v_i / R_i. A residual of 0.02 with
        /// redundancy number 0.5 gives −0.04.
        /// </summary>
        public static Matrix<double> calculateVermutlicherGroberFehler(Matrix<double> v, Matrix<double> R)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(v.RowCount);
            for (int i = 0; i < v.RowCount; i++)
            {
                matrix.At(i, 0, (v.At(i, 0) / R.At(i, 0)) * -1.0);
            }

            return matrix;
        }

        /// <summary>
        /// Computes thresholdMaxNV·|m0apriori|·√Qll_ii / √R_i. With threshold 4, m0apriori 1,
        /// Qll_ii 0.0001 and R_i 0.25, this is 4·0.01/0.5 = 0.08.
        /// </summary>
        public static Matrix<double> calculateGrenzwertNichtErkennbarerBeobachtungsfehler(Matrix<double> R,
            Matrix<double> Qll, double m0apriori, double thresholdMaxNV)
        {
            Matrix<double> matrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(R.RowCount);
            for (int i = 0; i < R.RowCount; i++)
            {
                matrix.At(i, 0,
                    ((thresholdMaxNV * Math.Sqrt(m0apriori * m0apriori * Qll.At(i, i))) / Math.Sqrt(R.At(i, 0))));
            }

            return matrix;
        }

        /// <summary>
        /// Returns true when no element of AᵀPv reaches 0.01 in magnitude. Mx supplies only the row count.
        /// </summary>
        public static bool kontrolleAtPv(Matrix<double> AtPv, Matrix<double> Mx)
        {
            int largeCount = 0;
            // The loop is bounded by Mx's row count, so AtPv must have at least that many rows.
            for (int i = 0; i < Mx.RowCount; i++)
            {
                if (Math.Abs(AtPv.At(i, 0)) >= 0.01)
                {
                    largeCount++;
                }
            }

            if (largeCount <= 0)
            {
                return true;
            }

            return false;
        }

        public static double StadardDeviationFromQxx(double qii, double m0aposteriori)
        {
            return (m0aposteriori * Math.Sqrt(qii));
        }

        public static double MeanSquarePositionError(double sx, double sy)
        {
            return Math.Sqrt((sx * sx) + (sy * sy));
        }

        /// <summary>
        /// Scales the combined horizontal value from MeanSquarePositionError by a fixed factor;
        /// CircularError95 uses a larger one.
        /// </summary>
        public static double CircularError90(double sx, double sy)
        {
            return MeanSquarePositionError(sx, sy) * 1.5175;
        }

        public static double CircularError95(double sx, double sy)
        {
            return MeanSquarePositionError(sx, sy) * 1.7308;
        }

        /// <summary>
        /// 1.6449 and 1.96 are the two-sided 90 and 95 percent standard normal quantiles applied to
        /// a single-axis deviation.
        /// </summary>
        public static double LinearError90(double sz)
        {
            return (sz * 1.6449);
        }

        public static double calculateLinearError95(double sz)
        {
            return (sz * 1.96);
        }
    }
}
