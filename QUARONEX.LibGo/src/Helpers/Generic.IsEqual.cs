using System.Numerics;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers;

public static partial class Generic
{
    /// <summary>
    /// Equality without boxing; two NaN values count as equal, so a NaN no-data marker matches.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsEqual<T>(this T left, T right) where T : unmanaged, IBinaryNumber<T>
        => left == right || (T.IsNaN(left) && T.IsNaN(right));

    /// <summary>
    /// The negation of IsEqual.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsDifferent<T>(this T left, T right) where T : unmanaged, IBinaryNumber<T>
        => !IsEqual(left, right);

    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsGreaterOrEqual<T>(this T left, T right) where T : unmanaged, IBinaryNumber<T>
        => left >= right;
}
