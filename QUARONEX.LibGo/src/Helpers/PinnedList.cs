using System;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Helpers;

public static class PinnedList
{
    /// <summary>
    /// A list for short-lived use, its memory taken in PinnedAllocator.TempMemMode.
    /// </summary>
    public static PinnedList<T> CreateTemp<T>(int capacity) where T : unmanaged
        => new PinnedList<T>(capacity, PinnedAllocator.TempMemMode);
}

/// <summary>
/// A growing list of unmanaged values in pinned memory; the memory is released on Dispose.
/// </summary>
public sealed unsafe class PinnedList<T> : IDisposable where T : unmanaged
{
    private readonly PinnedAllocatorMode mode;
    private PinnedData data;
    private int capacity;

    public int Count { get; private set; }

    public PinnedList(int capacity, PinnedAllocatorMode mode)
    {
        this.mode = mode;
        this.capacity = Math.Max(capacity, 1);
        data = PinnedAllocator.Allocate<T>(this.capacity, false, mode);
    }

    public void Add(T item)
    {
        if (Count == capacity)
        {
            // Doubles the capacity and moves the values into the new memory.
            var newData = PinnedAllocator.Allocate<T>(2L * capacity, false, mode);
            GetSpanUnsafe().CopyTo(new Span<T>((void*)newData.Pointer, 2 * capacity));
            data.Dispose();
            data = newData;
            capacity *= 2;
        }
        ((T*)data.Pointer)[Count++] = item;
    }

    /// <summary>
    /// The values added so far; valid until the next Add or Dispose.
    /// </summary>
    public Span<T> GetSpanUnsafe() => new Span<T>((void*)data.Pointer, Count);

    public void Dispose()
    {
        data?.Dispose();
        data = null;
        Count = 0;
    }
}
