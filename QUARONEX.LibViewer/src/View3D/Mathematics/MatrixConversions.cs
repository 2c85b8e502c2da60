/*
 * Copies matrices element by element between Silk.NET double matrices and single-precision ones,
 * keeping M11 through M44 in the same slots, so nothing is transposed.
 */
using System.Numerics;
using Silk.NET.Maths;

namespace QUARONEX.LibViewer.View3D.Mathematics;

/// <summary>
/// Narrows double-precision matrices for the GPU and widens single-precision ones back.
/// </summary>
public static class MatrixConversions
{
    /// <summary>
    /// Each cast rounds to about seven significant digits, so large values such as world-scale
    /// coordinates lose detail, and values beyond the float range become infinity.
    /// </summary>
    public static Matrix4x4 ToFloat(this in Matrix4X4<double> m)
    {
        return new Matrix4x4((float)m.M11, (float)m.M12, (float)m.M13, (float)m.M14,
                             (float)m.M21, (float)m.M22, (float)m.M23, (float)m.M24,
                             (float)m.M31, (float)m.M32, (float)m.M33, (float)m.M34,
                             (float)m.M41, (float)m.M42, (float)m.M43, (float)m.M44);
    }

    public static Matrix4X4<double> ToDouble(this in Matrix4x4 m)
    {
        return new Matrix4X4<double>(m.M11, m.M12, m.M13, m.M14,
                                     m.M21, m.M22, m.M23, m.M24,
                                     m.M31, m.M32, m.M33, m.M34,
                                     m.M41, m.M42, m.M43, m.M44);
    }

    public static Matrix3x3P ToFloatP(this in Matrix3X3<double> m)
    {
        return new Matrix3x3P((float)m.M11, (float)m.M12, (float)m.M13,
                              (float)m.M21, (float)m.M22, (float)m.M23,
                              (float)m.M31, (float)m.M32, (float)m.M33);
    }
}
