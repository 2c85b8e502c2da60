/*
 * Builds owned 2D views over pinned memory. It either wraps an existing managed array, optionally
 * reading its bytes as a different element type, or allocates new storage. Both paths use a
 * row-major stride of (1, width) and hand the PinnedData to PinnedMemory2D<T>, which keeps it
 * alive until Dispose.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static class PinnedMemory2D
{
    public static PinnedMemory2D<T> Wrap<T>(T[] array, Index2 size) where T : unmanaged => WrapOf<T, T>(array, size);

    public static unsafe PinnedMemory2D<T> WrapOf<T, TS>(TS[] array, Index2 size) where T : unmanaged where TS : unmanaged
    {
        // Capacity is counted in T elements. For example, a 10-byte array viewed as float gives 10
        // * 1 / 4 = 2, because integer division drops the remainder; size 2x1 passes and 3x1
        // throws.
        var length = (long)array.Length * sizeof(TS) / sizeof(T);
        if (((long)size.X * size.Y) > length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));

        return new PinnedMemory2D<T>(new PinnedManagedArray<TS>(array), size, new(1, size.X));
    }

    public static PinnedMemory2D<T> Create<T>(Index2 size, bool zero, PinnedAllocatorMode mode = PinnedAllocatorMode.Default)
        where T : unmanaged =>
        new(PinnedAllocator.Allocate<T>((long)size.X * size.Y, zero, mode), size, new(1, size.X));
}

public sealed unsafe class PinnedMemory2D<T> : IDisposable where T : unmanaged
{
    PinnedData data;
    PinnedSpan2D<T> span;

    public Index2 Size => span.Size;

    public PinnedSpan2D<T> GetSpan2D() => span;

    public PinnedMemory2D(PinnedData data, Index2 size, LongIndex2 stride)
    {
        this.data = data;
        this.span = new PinnedSpan2D<T>((T*)this.data.Pointer.ToPointer(), size, stride);
    }

    public void Dispose()
    {
        // The span is cleared before the data is disposed, so GetSpan2D hands out a default span
        // instead of a pointer into released memory.
        span = default;
        MiscHelpers.Dispose(ref data);
    }
}
