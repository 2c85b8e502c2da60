/*
 * Estimates a value between two neighbouring elements of a strided span by linear interpolation at
 * a fractional position p. Each overload reads the elements at floor(p) and floor(p)+1, stepping
 * by Stride, and blends them by the fractional part, with no bounds check.
 */
using System.Numerics;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>Stride aware extension methods for <see cref="PinnedSpanL{T}"/>.</summary>
public static class PinnedSpanL
{
    /// <summary>
    /// p must be at least 0 and below Length - 1, because the element after index is read even when
    /// p is a whole number, where its weight is 0.
    /// </summary>
    public static unsafe float GetLinearUnsafe(this in PinnedSpanL<float> image, double p)
    {
        var index = (long)p;
        var nextIndex = index + 1;
        // Example: p = 2.25 gives index 2 and sigma 0.25, so the result is 0.75 * element 2 + 0.25
        // * element 3.
        var sigma = (float)(p - index);
        return (1 - sigma) * *(image.Pointer + index * image.Stride)
               + sigma * *(image.Pointer + nextIndex * image.Stride);
    }

    public static unsafe Vector2 GetLinearUnsafe(this in PinnedSpanL<Vector2> image, double p)
    {
        var index = (long)p;
        var nextIndex = index + 1;
        var sigma = (float)(p - index);
        return (1 - sigma) * *(image.Pointer + index * image.Stride)
               + sigma * *(image.Pointer + nextIndex * image.Stride);
    }

    public static unsafe Vector3 GetLinearUnsafe(this in PinnedSpanL<Vector3> image, double p)
    {
        var index = (long)p;
        var nextIndex = index + 1;
        var sigma = (float)(p - index);
        return (1 - sigma) * *(image.Pointer + index * image.Stride)
               + sigma * *(image.Pointer + nextIndex * image.Stride);
    }

    public static unsafe double GetLinearUnsafe(this in PinnedSpanL<double> image, double p)
    {
        var index = (long)p;
        var nextIndex = index + 1;
        // Sigma stays double here, so the weight is not rounded to float as in the other
        // overloads.
        var sigma = p - index;
        return (1 - sigma) * *(image.Pointer + index * image.Stride)
               + sigma * *(image.Pointer + nextIndex * image.Stride);
    }
}
