/*
 * Builds a MathNet DenseVector of the given length with every entry set to val; for example,
 * Create(3, 0.5) gives [0.5, 0.5, 0.5].
 */
using MathNet.Numerics.LinearAlgebra.Double;

namespace QUARONEX.LibGo.Data.Numerics
{
    public static class DenseVectorExtensions
    {
        public static DenseVector Create(int length, double val)
        {
            var ret = new double[length];
            for (var i = 0; i < ret.Length; i++)
            {
                ret[i] = val;
            }

            return new DenseVector(ret);
        }
    }
}
