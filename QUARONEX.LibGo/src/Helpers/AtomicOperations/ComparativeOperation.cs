/*
 * Wraps Interlocked.CompareExchange for int, float and double behind ICompareExchangeOperation<T>.
 * Each struct also supplies an equality test for comparing a returned value with the expected one.
 */
using System.Threading;

namespace QUARONEX.LibGo.Helpers.AtomicOperations;

public readonly struct CompareExchangeInt
    : ICompareExchangeOperation<int> {
    public int CompareExchange(ref int target, int compare, int value) {
        // Interlocked takes the new value before the comparand, so the arguments are swapped here.
        // The return is the value target held before the call.
        return Interlocked.CompareExchange(ref target, value, compare);
    }

    public bool IsSame(int left, int right) {
        return left == right;
    }
}

public readonly struct CompareExchangeFloat
    : ICompareExchangeOperation<float> {
    public float CompareExchange(ref float target, float compare, float value) {
        return Interlocked.CompareExchange(ref target, value, compare);
    }

    public bool IsSame(float left, float right) {
        // NaN never equals itself under ==, so the IsNaN check lets two NaNs count as the same.
        return left == right || (float.IsNaN(left) && float.IsNaN(right));
    }
}

public readonly struct CompareExchangeDouble
    : ICompareExchangeOperation<double> {
    public double CompareExchange(
        ref double target, double compare, double value) {
        return Interlocked.CompareExchange(ref target, value, compare);
    }

    public bool IsSame(double left, double right) {
        return left == right || (double.IsNaN(left) && double.IsNaN(right));
    }
}
