/*
 * Holds a double-precision ray as an origin and a direction. It can narrow the ray to a float Ray,
 * or move it by a 4x4 double matrix that treats the origin as a point and the direction as a
 * vector.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Silk.NET.Maths;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

public readonly struct DRay
{
    public readonly DVector3 Position;

    public readonly DVector3 Direction;

    public DRay(DVector3 position, DVector3 direction)
    {
        Position = position;
        Direction = direction;
    }

    public Ray ToFloat() => new (Position.ToVector(), Direction.ToVector());

    /// <summary>The ray with its position transformed as a point and its direction as a vector.</summary>
    public static void Transform(in DRay ray, in Silk.NET.Maths.Matrix4X4<double> matrix, out DRay result)
    {
        var d = ray.Direction;
        // Only the upper-left 3x3 block is used, so translation never changes the direction, and
        // nothing rescales the result to unit length: a scale of 2 turns (1,0,0) into (2,0,0).
        var direction = new DVector3(
            d.X * matrix.M11 + d.Y * matrix.M21 + d.Z * matrix.M31,
            d.X * matrix.M12 + d.Y * matrix.M22 + d.Z * matrix.M32,
            d.X * matrix.M13 + d.Y * matrix.M23 + d.Z * matrix.M33);
        result = new DRay(DVector3.TransformCoordinate(in ray.Position, in matrix), direction);
    }
}
