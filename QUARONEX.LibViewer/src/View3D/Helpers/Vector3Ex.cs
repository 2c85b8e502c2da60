using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Point transforms with the perspective divide (the result is divided by w), as used for
/// projective and affine matrices alike.
/// </summary>
public static class Vector3Ex
{
    public static Vector3 TransformCoordinate(in Vector3 coordinate, in Matrix4x4 transform)
    {
        TransformCoordinate(in coordinate, in transform, out var result);
        return result;
    }

    public static void TransformCoordinate(in Vector3 coordinate, in Matrix4x4 transform, out Vector3 result)
    {
        var v = Vector4.Transform(coordinate, transform);
        result = new Vector3(v.X, v.Y, v.Z) / v.W;
    }

    /// <summary>Transforms each source point into destination (which may be the same array).</summary>
    public static void TransformCoordinates(Vector3[] source, ref Matrix4x4 transform, Vector3[] destination)
    {
        for (int i = 0; i < source.Length; i++)
        {
            TransformCoordinate(in source[i], in transform, out destination[i]);
        }
    }
}
