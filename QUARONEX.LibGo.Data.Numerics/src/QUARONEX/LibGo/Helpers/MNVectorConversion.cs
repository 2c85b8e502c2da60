using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra;

namespace QUARONEX.LibGo.Helpers
{
    public static class MNVectorConversion
    {
        /// <summary>
        /// Konvertiert einen DVector3 in einen MathNet.Numerics.LinearAlgebra.Vector<double>.
        /// </summary>
        public static Vector<double> ToMNVector(this in DVector3 vec)
        {
            // Component order is X, Y, Z, matching FromNMVector.
            return Vector<double>.Build.Dense([vec.X, vec.Y, vec.Z]);
        }

        /// <summary>
        /// Konvertiert einen MathNet.Numerics.LinearAlgebra.Vector<double> in einen DVector3.
        /// </summary>
        public static DVector3 FromNMVector(Vector<double> vec)
        {
            // Reads only indices 0 to 2, so a vector shorter than three throws and any extra
            // elements are ignored.
            return new DVector3(vec[0], vec[1], vec[2]);
        }
    }
}
