/*
 * Adds to a shared double and raises a shared int to a maximum through one generic retry loop;
 * both return the value they stored, not the one they replaced.
 */
using QUARONEX.LibGo.Helpers.AtomicOperations;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Lock-free updates of shared values, run as compare-exchange loops over the AtomicOperations structs.
/// </summary>
public static class Atomic
{
    public static double Add(ref double target, double value)
    {
        return apply<double, AddDouble, CompareExchangeDouble>(ref target, value);
    }

    public static int Max(ref int target, int value)
    {
        return apply<int, MaxInt, CompareExchangeInt>(ref target, value);
    }

    private static T apply<T, TOperation, TCompareExchange>(ref T target, T value)
        where T : unmanaged
        where TOperation : struct, IAtomicOperation<T>
        where TCompareExchange : struct, ICompareExchangeOperation<T>
    {
        T current = target;
        while (true)
        {
            T result = default(TOperation).Operation(current, value);
            T found = default(TCompareExchange).CompareExchange(ref target, current, result);
            // When found equals current, target was unchanged and now holds result; otherwise
            // another thread wrote first, so the operation is redone on found.
            if (default(TCompareExchange).IsSame(found, current))
                return result;
            current = found;
        }
    }
}
