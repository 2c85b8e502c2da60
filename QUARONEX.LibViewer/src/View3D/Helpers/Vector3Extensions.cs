using System.Numerics;

// In the namespace the callers import (QUARONEX.LibGo.Numerics); only the 3D viewer uses these.
namespace QUARONEX.LibGo.Numerics;

/// <summary>
/// Small value operations on System.Numerics vectors used by the 3D viewer.
/// </summary>
public static class Vector3Extensions
{
    /// <summary>The unit vector in the same direction, or the zero vector for a zero-length vector (no NaN).</summary>
    public static Vector3 NormalizedSafe(this Vector3 vector)
    {
        var length = vector.Length();
        return length > 0 ? vector / length : Vector3.Zero;
    }

    /// <summary>Z multiplied by the factor, e.g. a metric vector to local with the vertical exaggeration.</summary>
    public static Vector3 ScaledZ(this Vector3 vector, float factor) => new(vector.X, vector.Y, vector.Z * factor);

    /// <summary>Z divided by the factor (inverse of ScaledZ).</summary>
    public static Vector3 InvScaledZ(this Vector3 vector, float factor) => new(vector.X, vector.Y, vector.Z / factor);

    public static Vector3 ReplacedZ(this Vector3 vector, float z) => new(vector.X, vector.Y, z);

    /// <summary>The unit vector in the same direction.</summary>
    public static Vector3 Normalized(this Vector3 vector) => Vector3.Normalize(vector);

    public static Vector3 AddedZ(this Vector3 vector, float dz) => new(vector.X, vector.Y, vector.Z + dz);

    /// <summary>The point transformed by the matrix, with the perspective divide.</summary>
    public static Vector3 TransformCoordinate(this Vector3 coordinate, ref Matrix4x4 transform)
        => QUARONEX.LibViewer.View3D.Helpers.Vector3Ex.TransformCoordinate(in coordinate, in transform);

    public static void TransformCoordinate(this Vector3 coordinate, ref Matrix4x4 transform, ref Vector3 result)
        => result = QUARONEX.LibViewer.View3D.Helpers.Vector3Ex.TransformCoordinate(in coordinate, in transform);

    public static float GetMaxComponent(this Vector3 vector) => MathF.Max(vector.X, MathF.Max(vector.Y, vector.Z));

    /// <summary>The vector with d added to each component.</summary>
    public static Vector3 Added(this Vector3 vector, float d) => vector + new Vector3(d);

    /// <summary>The vector with d subtracted from each component.</summary>
    public static Vector3 Subtracted(this Vector3 vector, float d) => vector - new Vector3(d);

    public static Vector3 SubtractedZ(this Vector3 vector, float z) => new(vector.X, vector.Y, vector.Z - z);
}
