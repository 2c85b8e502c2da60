using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Mathematics;

public static class RayEx
{
    /// <summary>
    /// Moves a ray into another space: the position as a point, the direction as a vector, so a
    /// distance along the ray keeps its meaning in units of the direction length.
    /// </summary>
    public static void Transform(in Ray ray, in Matrix4x4 transform, out Ray result)
    {
        var position = Vector3.Transform(ray.Position, transform);
        var direction = Vector3.TransformNormal(ray.Direction, transform);
        result = new Ray(position, direction);
    }
}
