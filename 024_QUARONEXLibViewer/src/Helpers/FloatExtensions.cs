// In the namespace the callers import (QUARONEX.LibGo.Numerics), beside Vector3Extensions.
namespace QUARONEX.LibGo.Numerics;

/// <summary>
/// Tolerant comparisons of float values (unit vector components and the like).
/// </summary>
public static class FloatExtensions
{
    /// <summary>The tolerance within which a float counts as equal to a value.</summary>
    public const float ZeroTolerance = 1e-6f;

    /// <summary>Whether the value lies within <see cref="ZeroTolerance"/> of one.</summary>
    public static bool IsNearOne(this float value) => Math.Abs(value - 1f) < ZeroTolerance;
}
