/*
 * Plain struct grouping a center vector, three semi-axis vectors and a rotation matrix.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace QUARONEX.LibGo.Data.Numerics
{

    public struct EllipsoidParameters
    {
        /// <summary>
        /// These fields stay null in a default instance.
        /// </summary>
        public Vector<Double> Center;
        public Vector<Double> SemiAxis1;
        public Vector<Double> SemiAxis2;
        public Vector<Double> SemiAxis3;
        public Matrix<Double> RotationMatrix;
    }
}
