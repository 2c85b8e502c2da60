/*
 * Extension methods converting between System.Numerics float vectors, Vector.DVector2 and
 * Vector.DVector3 double vectors, and Silk.NET Vector3D<double>. Conversions from double to float
 * narrow precision, while conversions from float to double are exact.
 */
using Silk.NET.Maths;
using System.Numerics;

namespace QUARONEX.LibGo.Helpers;

public static class VectorConversion
{
    /// <summary>
    /// Drops the Z component.
    /// </summary>
    public static Vector2 ToVector2(this in Vector3 vec) =>
        new Vector2(vec.X, vec.Y);

    public static Vector2 ToVector(this in Vector.DVector2 vec) =>
        new Vector2((float)vec.X, (float)vec.Y);

    public static Vector3 ToVector(this in Vector.DVector3 vec) =>
        new Vector3((float)vec.X, (float)vec.Y, (float)vec.Z);

    public static Vector.DVector2 ToDVector(this in Vector2 vec) =>
        new Vector.DVector2(vec.X, vec.Y);
    
    public static Vector.DVector3 ToDVector(this in Vector3 vec) =>
        new Vector.DVector3(vec.X, vec.Y, vec.Z);

    /// <summary>
    /// This method and the one after copy double components with no narrowing.
    /// </summary>
    public static Vector3D<double> ToVec3D(this Vector.DVector3 vec) =>
        new Vector3D<double>(vec.X, vec.Y, vec.Z);

    public static Vector.DVector3 ToDVector(this Vector3D<double> vec) =>
        new Vector.DVector3(vec.X, vec.Y, vec.Z);
}
