using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Mathematics;

/// <summary>
/// View frustum as six inward-facing, normalized planes taken from a view-projection matrix
/// (row vectors, Direct3D clip space 0 &lt;= z &lt;= w); <see cref="Collision"/> tests against it.
/// </summary>
public readonly struct BoundingFrustumEx
{
    public readonly Matrix4x4 Matrix;

    public readonly Plane Left;
    public readonly Plane Right;
    public readonly Plane Bottom;
    public readonly Plane Top;
    public readonly Plane Near;
    public readonly Plane Far;

    public BoundingFrustumEx(in Matrix4x4 matrix)
    {
        Matrix = matrix;
        // Clip-space inequalities -w <= x <= w, -w <= y <= w, 0 <= z <= w written as planes on the
        // matrix columns; a reversed depth range only swaps which of Near/Far is the far one.
        Left = Make(matrix.M14 + matrix.M11, matrix.M24 + matrix.M21, matrix.M34 + matrix.M31, matrix.M44 + matrix.M41);
        Right = Make(matrix.M14 - matrix.M11, matrix.M24 - matrix.M21, matrix.M34 - matrix.M31, matrix.M44 - matrix.M41);
        Bottom = Make(matrix.M14 + matrix.M12, matrix.M24 + matrix.M22, matrix.M34 + matrix.M32, matrix.M44 + matrix.M42);
        Top = Make(matrix.M14 - matrix.M12, matrix.M24 - matrix.M22, matrix.M34 - matrix.M32, matrix.M44 - matrix.M42);
        Near = Make(matrix.M13, matrix.M23, matrix.M33, matrix.M43);
        Far = Make(matrix.M14 - matrix.M13, matrix.M24 - matrix.M23, matrix.M34 - matrix.M33, matrix.M44 - matrix.M43);
    }

    public Plane GetPlane(int index) => index switch
    {
        0 => Left,
        1 => Right,
        2 => Bottom,
        3 => Top,
        4 => Near,
        _ => Far,
    };

    private static Plane Make(float a, float b, float c, float d) => Plane.Normalize(new Plane(a, b, c, d));
}
