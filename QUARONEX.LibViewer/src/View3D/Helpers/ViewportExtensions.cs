using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class ViewportExtensions
{
    /// <summary>
    /// Maps a point in viewport pixels (top-left origin) with viewport depth back through an
    /// already inverted (view-)projection matrix, with the perspective divide.
    /// </summary>
    public static void UnprojectWithInverted(in Viewport viewport, in Vector3 source, in Matrix4x4 inverted, out Vector3 result)
    {
        var clip = new Vector4(
            (source.X - viewport.X) / viewport.Width * 2f - 1f,
            -((source.Y - viewport.Y) / viewport.Height * 2f - 1f),
            (source.Z - viewport.MinDepth) / (viewport.MaxDepth - viewport.MinDepth),
            1f);
        var transformed = Vector4.Transform(clip, inverted);
        result = new Vector3(transformed.X, transformed.Y, transformed.Z) / transformed.W;
    }
}
