using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public readonly partial struct PinnedSpan2D<T> where T : unmanaged
{
    /// <summary>
    /// The element at (x, y) by reference, with the bounds check of GetRefValue.
    /// </summary>
    public ref T this[int x, int y]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => ref GetRefValue(x, y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe ref T GetRefValue(int x, int y)
    {
        CheckIndex(x, y);
        return ref *(Pointer + x * Stride.X + y * Stride.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe ref T GetRefValue(Index2 index)
    {
        CheckIndex(index);
        return ref *(Pointer + index.X * Stride.X + index.Y * Stride.Y);
    }

    /// <summary>
    /// No bounds check here; an index outside Size refers to memory outside the view.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe ref T GetRefValueUnsafe(int x, int y)
    {
        return ref *(Pointer + x * Stride.X + y * Stride.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe ref T GetRefValueUnsafe(Index2 index)
    {
        return ref *(Pointer + index.X * Stride.X + index.Y * Stride.Y);
    }
}
