/*
 * Small stateless structs that each combine a current value with an incoming one by max, min or
 * addition, for int, float and double, through the IAtomicOperation<T> Operation(current, value)
 * shape.
 */
using System;

namespace QUARONEX.LibGo.Helpers.AtomicOperations;

public readonly struct MaxInt
    : IAtomicOperation<int> {
    public int Operation(int current, int value) {
        return Math.Max(current, value);
    }
}

public readonly struct MinInt
    : IAtomicOperation<int> {
    public int Operation(int current, int value) {
        return Math.Min(current, value);
    }
}

public readonly struct AddFloat
    : IAtomicOperation<float> {
    /// <summary>
    /// Float addition never throws; a sum past the float range becomes infinity.
    /// </summary>
    public float Operation(float current, float value) {
        return current + value;
    }
}

public readonly struct MaxFloat
    : IAtomicOperation<float> {
    /// <summary>
    /// MathF.Max and Math.Max on floating point return NaN when either argument is NaN, so a single
    /// NaN stays in a running max or min.
    /// </summary>
    public float Operation(float current, float value) {
        return MathF.Max(current, value);
    }
}

public readonly struct MinFloat
    : IAtomicOperation<float> {
    public float Operation(float current, float value) {
        return MathF.Min(current, value);
    }
}

public readonly struct AddDouble
    : IAtomicOperation<double> {
    public double Operation(double current, double value) {
        return current + value;
    }
}

public readonly struct MaxDouble
    : IAtomicOperation<double> {
    public double Operation(double current, double value) {
        return Math.Max(current, value);
    }
}

public readonly struct MinDouble
    : IAtomicOperation<double> {
    public double Operation(double current, double value) {
        return Math.Min(current, value);
    }
}
