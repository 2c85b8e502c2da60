using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Helpers for two-component vectors, in the manner of Vector3Ex.
/// </summary>
public static class Vector2Ex
{
    /// <summary>
    /// The point at barycentric coordinates (u, v) of the triangle (a, b, c): u weighs b and v
    /// weighs c, as the ray/triangle test reports them.
    /// </summary>
    public static void Barycentric(in Vector2 a, in Vector2 b, in Vector2 c, float u, float v, ref Vector2 result)
    {
        result = a + u * (b - a) + v * (c - a);
    }
}
