/*
 * Builds a double-precision 4x4 matrix from a flat span of exactly sixteen values, taken in row
 * order.
 */
using System;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Numerics;

public static class Matrix4X4DEx {
    public static Matrix4X4<double> Create(ReadOnlySpan<double> values) {
        // Any other length, including an empty span, throws instead of padding or truncating.
        if (values.Length != 16)
            throw new ArgumentOutOfRangeException(nameof(values), "There must be sixteen and only sixteen input values for Matrix.");

        return new Matrix4X4<double>(values[0], values[1], values[2], values[3],
            values[4], values[5], values[6], values[7],
            values[8], values[9], values[10], values[11],
            values[12], values[13], values[14], values[15]);
    }
}
