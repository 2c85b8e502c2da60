/*
 * Pairs a double-precision 4x4 transform with the transpose of the inverse of its upper-left 3x3
 * part, the form usually applied to normals. Creation, multiplication and conversion to the float
 * InstanceMatrix keep the two parts in step.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using Silk.NET.Maths;

namespace QUARONEX.LibViewer.View3D.Mathematics;

public struct DInstanceMatrix
{
    public Matrix4X4<double> Matrix;
    public Matrix3X3<double> MatrixInverseTranspose;
   
    public static void Create(in Matrix4X4<double> matrix, out DInstanceMatrix instanceMatrix)
    {
        instanceMatrix.Matrix = matrix;
        Matrix4X4.Invert(matrix, out Matrix4X4<double> invMatrix);

        // The Matrix3X3 constructor keeps only the upper-left 3x3 of the inverse and drops
        // translation. For example, a uniform scale of 2 gives 0.5 on the diagonal here.
        instanceMatrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(invMatrix));
    }

    public static DInstanceMatrix Create(in Matrix4X4<double> matrix)
    {
        Create(in matrix, out DInstanceMatrix value);
        return value;
    }
    
    public static void Multiply(in DInstanceMatrix left,  in DInstanceMatrix right, out DInstanceMatrix result)
    {
        // Because (L·R)⁻ᵀ = L⁻ᵀ·R⁻ᵀ, the stored 3x3 parts can be multiplied in the same order as
        // the full matrices. No new inversion is needed, and this holds while the matrices are
        // affine.
        result.Matrix = left.Matrix * right.Matrix;
        result.MatrixInverseTranspose = left.MatrixInverseTranspose * right.MatrixInverseTranspose;
    }

    public static DInstanceMatrix operator *(in DInstanceMatrix left, in DInstanceMatrix right)
    {
        DInstanceMatrix result;
        // This is the same arithmetic as Multiply, but it returns the result by value.
        result.Matrix = left.Matrix * right.Matrix;
        result.MatrixInverseTranspose = left.MatrixInverseTranspose * right.MatrixInverseTranspose;
        return result;
    }

    public readonly InstanceMatrix ToFloat()
    {
        InstanceMatrix instanceMatrix;
        // Both parts are narrowed to single precision, so large translations lose precision.
        instanceMatrix.Matrix = Matrix.ToFloat();
        instanceMatrix.MatrixInverseTranspose = MatrixInverseTranspose.ToFloatP();
        return instanceMatrix;
    }
    
    /// <summary>
    /// Identity is its own inverse transpose, so both parts stay consistent.
    /// </summary>
    public static readonly DInstanceMatrix Identity = new DInstanceMatrix()
    {
        Matrix = Matrix4X4<double>.Identity,
        MatrixInverseTranspose = Matrix3X3<double>.Identity
    };


    public static void Translation(in DVector3 translation , out DInstanceMatrix instanceMatrix)
    {
        instanceMatrix.Matrix = Matrix4X4.CreateTranslation(translation.ToVec3D());
        // Translation leaves the upper-left 3x3 as identity, and its inverse transpose is identity
        // too. For example, a translation of (5, 0, 0) has an inverse translation of (-5, 0, 0)
        // with an identity 3x3 part.
        instanceMatrix.MatrixInverseTranspose = Matrix3X3<double>.Identity;
    }
}
