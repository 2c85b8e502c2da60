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

    /// <summary>
    /// The ray under the matrix: its start as a point, its direction as a vector (no translation),
    /// so distances along it keep their meaning as fractions of the direction.
    /// </summary>
    public static void Transform(in DRay ray, in Matrix4X4<double> matrix, out DRay result)
    {
        var direction = Vector3D.TransformNormal(ray.Direction.ToVec3D(), matrix);
        result = new DRay(DVector3.TransformCoordinate(in ray.Position, in matrix), new DVector3(direction.X, direction.Y, direction.Z));
    }
}
