/*
 * Builds typed PinnedMemory views over pinned storage. Wrap pins a caller's array, WrapOf pins an
 * array of one element type and views it as another, and Create allocates through PinnedAllocator.
 * Each keeps the PinnedData owner and a PinnedSpan over its pointer. Dispose clears the span, then
 * disposes the owner.
 */
using System;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static class PinnedMemory 
{
    public static PinnedMemory<T> Wrap<T>(T[] array) where T : unmanaged
    {
        return new PinnedMemory<T>(new PinnedManagedArray<T>(array), array.Length, 1L);
    }

    public static unsafe PinnedMemory<T> WrapOf<T, TS>(TS[] array) where T : unmanaged where TS : unmanaged
    {
        // The byte size is divided by sizeof(T) and truncated; for example, three ints (12 bytes)
        // viewed as longs (8 bytes) give 1.
        var memOfBytes = ((long) array.Length*sizeof(TS)/sizeof(T));
        if (memOfBytes > PinnedAllocator.MaxManagedLength)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(array));
        return new PinnedMemory<T>(new PinnedManagedArray<TS>(array), (int) memOfBytes, 1L);
    }

    public static PinnedMemory<T> Create<T>(int length, bool zero, PinnedAllocatorMode mode = PinnedAllocatorMode.Default) where T : unmanaged
    {
        return new PinnedMemory<T>(PinnedAllocator.Allocate<T>(length, zero, mode), length, 1L);
    }
}
public sealed class PinnedMemory<T> : IDisposable where T : unmanaged
{
    private PinnedData data;
    private PinnedSpan<T> span;
    public int Length => span.Length;

    public unsafe PinnedMemory(PinnedData data, int length, long stride)
    {
        this.data = data;
        // The span points into data's memory, so it is only usable until data is disposed.
        span = new PinnedSpan<T>((T*) this.data.Pointer.ToPointer(), length, stride);
    }

    public void Dispose()
    {
        span = default;
        MiscHelpers.Dispose(ref data);
    }
}
