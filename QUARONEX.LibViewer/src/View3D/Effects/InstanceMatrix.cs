/*
 * Packs a world matrix and the matrix used to transform normals into one 112-byte per-instance
 * record for Direct3D 11 instanced drawing. The factories and the input layout work together: each
 * factory fills Matrix and derives MatrixInverseTranspose to match it, and the layout tells the
 * input assembler where both sit in the record. Pure translations and uniform scales take
 * shortcuts instead of a general 3x3 inversion.
 */
namespace QUARONEX.LibViewer.View3D.Effects
{
    using QUARONEX.LibGo.Numerics;
    using QUARONEX.LibViewer.View3D.Helpers;
    using QUARONEX.LibViewer.View3D.Mathematics;
    using System.Numerics;
    using System.Runtime.InteropServices;
    using Vortice.Direct3D11;
    using Vortice.DXGI;

    /// <summary>
    /// The 112 bytes are the 64-byte Matrix4x4 followed by three 16-byte rows at offsets 64, 80 and
    /// 96, so 96 + 16 ends exactly at 112.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 112)]
    public struct InstanceMatrix : IInstance, IVertexData
    {
        [FieldOffset(0)]
        public Matrix4x4 Matrix;

        [FieldOffset(64)]
        public Matrix3x3P MatrixInverseTranspose;

        /// <summary>
        /// These seven float4 elements read from input slot 1 and advance once per instance. Their
        /// offsets must stay equal to the FieldOffset values and row strides above, or the shader
        /// reads misaligned rows.
        /// </summary>
        [QUARONEX.LibGo.Pure]
        public static InputElementDescription[] InstanceElements =>
        [
            new("INSTANCEMATRIX", 0, Format.R32G32B32A32_Float, 0, 1, InputClassification.PerInstanceData, 1),
            new("INSTANCEMATRIX", 1, Format.R32G32B32A32_Float, 16, 1, InputClassification.PerInstanceData, 1),
            new("INSTANCEMATRIX", 2, Format.R32G32B32A32_Float, 32, 1, InputClassification.PerInstanceData, 1),
            new("INSTANCEMATRIX", 3, Format.R32G32B32A32_Float, 48, 1, InputClassification.PerInstanceData, 1),

            new("INSTANCEINVMATRIX", 0, Format.R32G32B32A32_Float, 64, 1, InputClassification.PerInstanceData, 1),
            new("INSTANCEINVMATRIX", 1, Format.R32G32B32A32_Float, 80, 1, InputClassification.PerInstanceData, 1),
            new("INSTANCEINVMATRIX", 2, Format.R32G32B32A32_Float, 96, 1, InputClassification.PerInstanceData, 1),
        ];

        /// <summary>
        /// For a pure scale, the normal matrix comes from Matrix3x3P.InverseScaling of the same
        /// vector, so no general inversion is needed.
        /// </summary>
        public static void Scaling(in Vector3 scale, out InstanceMatrix matrix)
        {
            matrix.Matrix = Matrix4x4.CreateScale(scale);
            Matrix3x3P.InverseScaling(scale, out matrix.MatrixInverseTranspose);
        }

        public static InstanceMatrix Scaling(in Vector3 scale)
        {
            Scaling(in scale, out var mat);
            return mat;
        }

        /// <summary>
        /// System.Numerics uses row vectors, so S * T scales first and then translates. With scale
        /// 2 and translation (1,0,0), the point (1,0,0) maps to (3,0,0). Translation has no effect
        /// on the normal matrix.
        /// </summary>
        public static void ScalingTranslation(in Vector3 scale, in Vector3 translation, out InstanceMatrix matrix)
        {
            var s = Matrix4x4.CreateScale(scale);
            var t = Matrix4x4.CreateTranslation(translation);
            matrix.Matrix = Matrix4x4.Multiply(s, t);
            Matrix3x3P.InverseScaling(scale, out matrix.MatrixInverseTranspose);
        }

        public static InstanceMatrix ScalingTranslation(in Vector3 scale, in Vector3 translation)
        {
            ScalingTranslation(in scale, in translation, out var mat);
            return mat;
        }

        /// <summary>
        /// A uniform scale changes the length of normals but not their direction, so identity is
        /// stored as the normal matrix.
        /// </summary>
        public static void ScalingTranslation(float scale, in Vector3 translation, out InstanceMatrix matrix)
        {
            var s = Matrix4x4.CreateScale(scale);
            var t = Matrix4x4.CreateTranslation(translation);
            matrix.Matrix = Matrix4x4.Multiply(s, t);
            matrix.MatrixInverseTranspose = Matrix3x3P.Identity;
        }

        public static InstanceMatrix ScalingTranslation(float scale, in Vector3 translation)
        {
            ScalingTranslation(scale, in translation, out var mat);
            return mat;
        }

        /// <summary>
        /// The upper 3x3 part of a translation is identity, so the normal matrix is identity too.
        /// </summary>
        public static void Translation(in Vector3 translation, out InstanceMatrix instanceMatrix)
        {
            instanceMatrix.Matrix = Matrix4x4.CreateTranslation(translation);
            instanceMatrix.MatrixInverseTranspose = Matrix3x3P.Identity;
        }

        public static InstanceMatrix Translation(in Vector3 translation)
        {
            Translation(in translation, out var mat);
            return mat;
        }

        /// <summary>
        /// This takes the general path of invert then transpose. For a pure rotation, the result
        /// equals the rotation's own 3x3 part.
        /// </summary>
        public static void RotationAxis(in Vector3 axis, float angleRad, out InstanceMatrix instanceMatrix)
        {
            instanceMatrix.Matrix = Matrix4x4.CreateFromAxisAngle(axis, angleRad);
            Matrix3x3P.Create(in instanceMatrix.Matrix, out var normalMatrix);
            Matrix3x3P.Invert(in normalMatrix, out normalMatrix);
            Matrix3x3P.TransposeUnsafe(in normalMatrix, out instanceMatrix.MatrixInverseTranspose);
        }

        public static InstanceMatrix RotationAxis(in Vector3 axis, float angleRad)
        {
            RotationAxis(in axis, angleRad, out var mat);
            return mat;
        }

        public static readonly InstanceMatrix Identity = new InstanceMatrix
        {
            Matrix = Matrix4x4.Identity,
            MatrixInverseTranspose = Matrix3x3P.Identity,
        };

        /// <summary>
        /// Use this for arbitrary matrices. It derives the normal matrix from the upper 3x3 of the
        /// given matrix by inverting and then transposing it.
        /// </summary>
        public static void Create(in Matrix4x4 matrix, out InstanceMatrix instanceMatrix)
        {
            instanceMatrix.Matrix = matrix;
            Matrix3x3P.Create(in instanceMatrix.Matrix, out var normalMatrix);
            Matrix3x3P.Invert(in normalMatrix, out normalMatrix);
            Matrix3x3P.TransposeUnsafe(in normalMatrix, out instanceMatrix.MatrixInverseTranspose);
        }

        public static InstanceMatrix Create(in Matrix4x4 matrix)
        {
            Create(in matrix, out var mat);
            return mat;
        }

        /// <summary>
        /// The product goes into a local before it is copied, so result may alias left or right.
        /// </summary>
        [QUARONEX.LibGo.SafeMultiRef]
        public static void Multiply(in InstanceMatrix left, in InstanceMatrix right, out InstanceMatrix result)
        {
            MultiplyUnsafe(in left, in right, out var res);
            result = res;
        }

        /// <summary>
        /// The normal matrices are multiplied in the same order, because (AB)^-T = A^-T B^-T.
        /// Result is written field by field, so it should not alias an input.
        /// </summary>
        [QUARONEX.LibGo.UnsafeMultiRef]
        public static void MultiplyUnsafe(in InstanceMatrix left, in InstanceMatrix right, out InstanceMatrix result)
        {
            result.Matrix = Matrix4x4.Multiply(left.Matrix, right.Matrix);
            Matrix3x3P.MultiplyUnsafe(left.MatrixInverseTranspose, right.MatrixInverseTranspose, out result.MatrixInverseTranspose);
        }

        /// <summary>
        /// This is safe to call unchecked, because the output is a fresh local and cannot alias an
        /// operand.
        /// </summary>
        public static InstanceMatrix operator *(in InstanceMatrix left, in InstanceMatrix right)
        {
            MultiplyUnsafe(in left, in right, out var result);
            return result;
        }

        public readonly DInstanceMatrix ToDouble()
        {
            DInstanceMatrix result;
            result.Matrix = Matrix.ToDouble();
            result.MatrixInverseTranspose = MatrixInverseTranspose.ToDouble();
            return result;
        }
    }

    public static class InstanceMatrixExtensions
    {
        /// <summary>
        /// Call this after editing Matrix in place through a ref, so the normal matrix matches the
        /// matrix again.
        /// </summary>
        public static void ComputeInverseTranspose(this ref InstanceMatrix _this)
        {
            Matrix3x3P.Create(in _this.Matrix, out var mat);
            Matrix3x3P.Invert(in mat, out mat);
            Matrix3x3P.TransposeUnsafe(in mat, out _this.MatrixInverseTranspose);
        }
    }
}
