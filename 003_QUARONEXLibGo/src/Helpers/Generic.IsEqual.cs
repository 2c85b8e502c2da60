using System.Numerics;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers;

public static partial class Generic
{
    /// <summary>
    /// Equality without boxing; two NaN values count as equal, so a NaN no-data marker matches.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsEqual<T>(T left, T right) where T : unmanaged, IBinaryNumber<T>
        => left == right || (T.IsNaN(left) && T.IsNaN(right));
}
