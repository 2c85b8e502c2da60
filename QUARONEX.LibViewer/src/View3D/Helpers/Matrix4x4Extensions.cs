using System.Numerics;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// In-place operations on System.Numerics matrices.
/// </summary>
public static class Matrix4x4Extensions
{
    /// <summary>Replaces the matrix by its inverse; a singular matrix becomes all NaN.</summary>
    public static void Invert(ref this Matrix4x4 matrix)
    {
        Matrix4x4.Invert(matrix, out matrix);
    }

    public static void Transpose(ref Matrix4x4 matrix)
    {
        matrix = Matrix4x4.Transpose(matrix);
    }

    public static Matrix4X4<double> ToDouble(ref Matrix4x4 matrix) => matrix.ToDouble();
}
