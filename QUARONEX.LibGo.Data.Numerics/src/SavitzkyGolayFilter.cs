/*
 * Smooths a 1-D sample array by fitting a polynomial of the given order by least squares to each
 * window of 2·sidePoints+1 samples and taking the fitted value. The constructor builds the whole
 * fitting matrix once. Process reuses its columns: the centre column for interior samples, and the
 * off-centre columns for the sidePoints samples at each end, which are fitted on the first or last
 * full window.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace QUARONEX.LibGo.Data.Numerics
{
    /// <summary>
    /// 1-d Savitzky-Golay filter.
    /// </summary>
    public class SavitzkyGolayFilter
    {
        private readonly int sidePoints;

        private Matrix<double> coefficients;

        /// <summary>
        /// polynomialOrder+1 must not exceed 2·sidePoints+1, or the normal matrix cannot be
        /// inverted. For example, sidePoints 2 with order 2 gives the centre weights (-3, 12, 17,
        /// 12, -3)/35.
        /// </summary>
        public SavitzkyGolayFilter(int sidePoints, int polynomialOrder)
        {
            this.sidePoints = sidePoints;
            Design(polynomialOrder);
        }

        /// <summary>
        /// The input must hold at least 2·sidePoints+1 samples, or the first copy fails. The result
        /// has the same length as the input.
        /// </summary>
        public double[] Process(double[] samples)
        {
            var length = samples.Length;
            var result = new double[length];
            var sampleCount = (sidePoints << 1) + 1;
            var sampleVector = new double[sampleCount];

            Array.Copy(samples, sampleVector, sampleCount);
            for (var i = 0; i < sidePoints; i++)
            {
                result[i] = coefficients.Column(i).DotProduct(Vector<double>.Build.DenseOfArray(sampleVector));
            }

            for (var i = sidePoints; i < length - sidePoints; i++)
            {
                Array.ConstrainedCopy(samples, i - sidePoints, sampleVector, 0, sampleCount);
                result[i] = coefficients.Column(sidePoints).DotProduct(Vector<double>.Build.DenseOfArray(sampleVector));
            }

            Array.ConstrainedCopy(samples, length - sampleCount, sampleVector, 0, sampleCount);
            for (var i = 0; i < sidePoints; i++)
            {
                result[length - sidePoints + i] =
                    coefficients.Column(sidePoints + 1 + i).DotProduct(Vector<double>.Build.Dense(sampleVector));
            }

            return result;
        }

        private void Design(int polynomialOrder)
        { 
            // Build Vandermonde matrix
            var vandermondeMatrix = new double[(sidePoints << 1) + 1, polynomialOrder + 1];
            for (var i = -sidePoints; i <= sidePoints; i++)
            {
                for (var j = 0; j <= polynomialOrder; j++)
                {
                    vandermondeMatrix[i + sidePoints, j] = Math.Pow(i, j);
                }
            }
            
            // Calculate the coefficients for order
            var a = Matrix<double>.Build.DenseOfArray(vandermondeMatrix);
            // A·(AᵀA)⁻¹·Aᵀ is the symmetric projection onto polynomials over the window, so column
            // k holds the weights that give the fitted value at window position k.
            coefficients = a.Multiply(a.TransposeThisAndMultiply(a).Inverse()).Multiply(a.Transpose());
        }
    }
}
