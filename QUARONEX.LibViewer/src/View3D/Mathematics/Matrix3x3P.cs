using System.Numerics;
using System.Runtime.InteropServices;
using Silk.NET.Maths;

namespace QUARONEX.LibViewer.View3D.Mathematics;

/// <summary>
/// Single-precision 3x3 matrix laid out as three 16-byte rows (the last float of each row is padding),
/// as HLSL reads a float3x3 from constant and instance buffers.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct Matrix3x3P
{
    [FieldOffset(0)] public float M11;
    [FieldOffset(4)] public float M12;
    [FieldOffset(8)] public float M13;
    [FieldOffset(16)] public float M21;
    [FieldOffset(20)] public float M22;
    [FieldOffset(24)] public float M23;
    [FieldOffset(32)] public float M31;
    [FieldOffset(36)] public float M32;
    [FieldOffset(40)] public float M33;

    public Matrix3x3P(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
    {
        this = default;
        M11 = m11; M12 = m12; M13 = m13;
        M21 = m21; M22 = m22; M23 = m23;
        M31 = m31; M32 = m32; M33 = m33;
    }

    public static readonly Matrix3x3P Identity = new Matrix3x3P(1, 0, 0, 0, 1, 0, 0, 0, 1);

    /// <summary>
    /// Takes the upper-left 3x3 of the matrix (rotation and scale, without translation).
    /// </summary>
    public static void Create(in Matrix4x4 matrix, out Matrix3x3P result)
    {
        result = new Matrix3x3P(matrix.M11, matrix.M12, matrix.M13,
                                matrix.M21, matrix.M22, matrix.M23,
                                matrix.M31, matrix.M32, matrix.M33);
    }

    /// <summary>
    /// Inverse of a scaling matrix: the diagonal of 1/scale.
    /// </summary>
    public static void InverseScaling(in Vector3 scale, out Matrix3x3P result)
    {
        result = new Matrix3x3P(1f / scale.X, 0, 0, 0, 1f / scale.Y, 0, 0, 0, 1f / scale.Z);
    }

    /// <summary>
    /// Inverts through the adjugate; result may be the same variable as matrix. A singular matrix gives
    /// infinite or NaN entries.
    /// </summary>
    public static void Invert(in Matrix3x3P matrix, out Matrix3x3P result)
    {
        float c11 = matrix.M22 * matrix.M33 - matrix.M23 * matrix.M32;
        float c12 = matrix.M23 * matrix.M31 - matrix.M21 * matrix.M33;
        float c13 = matrix.M21 * matrix.M32 - matrix.M22 * matrix.M31;
        float invDet = 1f / (matrix.M11 * c11 + matrix.M12 * c12 + matrix.M13 * c13);

        var res = new Matrix3x3P(
            c11 * invDet,
            (matrix.M13 * matrix.M32 - matrix.M12 * matrix.M33) * invDet,
            (matrix.M12 * matrix.M23 - matrix.M13 * matrix.M22) * invDet,
            c12 * invDet,
            (matrix.M11 * matrix.M33 - matrix.M13 * matrix.M31) * invDet,
            (matrix.M13 * matrix.M21 - matrix.M11 * matrix.M23) * invDet,
            c13 * invDet,
            (matrix.M12 * matrix.M31 - matrix.M11 * matrix.M32) * invDet,
            (matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21) * invDet);
        result = res;
    }

    /// <summary>
    /// result must not be the same variable as matrix.
    /// </summary>
    public static void TransposeUnsafe(in Matrix3x3P matrix, out Matrix3x3P result)
    {
        result = new Matrix3x3P(matrix.M11, matrix.M21, matrix.M31,
                                matrix.M12, matrix.M22, matrix.M32,
                                matrix.M13, matrix.M23, matrix.M33);
    }

    /// <summary>
    /// Row-vector product left * right; result must not be the same variable as left or right.
    /// </summary>
    public static void MultiplyUnsafe(in Matrix3x3P left, in Matrix3x3P right, out Matrix3x3P result)
    {
        result = new Matrix3x3P(
            left.M11 * right.M11 + left.M12 * right.M21 + left.M13 * right.M31,
            left.M11 * right.M12 + left.M12 * right.M22 + left.M13 * right.M32,
            left.M11 * right.M13 + left.M12 * right.M23 + left.M13 * right.M33,
            left.M21 * right.M11 + left.M22 * right.M21 + left.M23 * right.M31,
            left.M21 * right.M12 + left.M22 * right.M22 + left.M23 * right.M32,
            left.M21 * right.M13 + left.M22 * right.M23 + left.M23 * right.M33,
            left.M31 * right.M11 + left.M32 * right.M21 + left.M33 * right.M31,
            left.M31 * right.M12 + left.M32 * right.M22 + left.M33 * right.M32,
            left.M31 * right.M13 + left.M32 * right.M23 + left.M33 * right.M33);
    }

    public readonly Matrix3X3<double> ToDouble()
    {
        return new Matrix3X3<double>(M11, M12, M13, M21, M22, M23, M31, M32, M33);
    }
}
