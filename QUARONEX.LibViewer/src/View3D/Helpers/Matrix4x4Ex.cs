using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Right-handed view and projection matrices for row vectors and Direct3D clip space (depth 0..1).
/// Unlike System.Numerics the near distance may exceed the far one, which gives the reversed depth
/// range the 3D view passes (zFar, zNear).
/// </summary>
public static class Matrix4x4Ex
{
    /// <summary>Sixteen values in glTF (column-major) order, which is row order for row vectors.</summary>
    public static Matrix4x4 Create(ReadOnlySpan<float> values)
    {
        if (values.Length != 16)
            throw new ArgumentOutOfRangeException(nameof(values), "There must be sixteen and only sixteen input values for Matrix.");

        return new Matrix4x4(values[0], values[1], values[2], values[3],
            values[4], values[5], values[6], values[7],
            values[8], values[9], values[10], values[11],
            values[12], values[13], values[14], values[15]);
    }

    public static Matrix4x4 LookAtRH(ref Vector3 eye, ref Vector3 target, ref Vector3 up)
    {
        return Matrix4x4.CreateLookAt(eye, target, up);
    }

    public static Matrix4x4 PerspectiveFovRH(float fov, float aspect, float znear, float zfar)
    {
        float yScale = 1f / MathF.Tan(fov * 0.5f);
        float xScale = yScale / aspect;
        float halfWidth = znear / xScale;
        float halfHeight = znear / yScale;
        return PerspectiveOffCenterRH(-halfWidth, halfWidth, -halfHeight, halfHeight, znear, zfar);
    }

    /// <summary>
    /// Maps view depth -znear to 0 and -zfar to 1; the bounds are given at the znear distance.
    /// </summary>
    public static Matrix4x4 PerspectiveOffCenterRH(float left, float right, float bottom, float top, float znear, float zfar)
    {
        float zRange = zfar / (zfar - znear);
        var result = new Matrix4x4();
        result.M11 = 2f * znear / (right - left);
        result.M22 = 2f * znear / (top - bottom);
        result.M31 = (left + right) / (right - left);
        result.M32 = (top + bottom) / (top - bottom);
        result.M33 = -zRange;
        result.M34 = -1f;
        result.M43 = -znear * zRange;
        return result;
    }

    public static Matrix4x4 OrthoRH(float width, float height, float znear, float zfar)
    {
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;
        return OrthoOffCenterRH(-halfWidth, halfWidth, -halfHeight, halfHeight, znear, zfar);
    }

    /// <summary>
    /// Maps view depth -znear to 0 and -zfar to 1.
    /// </summary>
    public static Matrix4x4 OrthoOffCenterRH(float left, float right, float bottom, float top, float znear, float zfar)
    {
        float zRange = 1f / (zfar - znear);
        var result = Matrix4x4.Identity;
        result.M11 = 2f / (right - left);
        result.M22 = 2f / (top - bottom);
        result.M33 = -zRange;
        result.M41 = (left + right) / (left - right);
        result.M42 = (top + bottom) / (bottom - top);
        result.M43 = -znear * zRange;
        return result;
    }
}
