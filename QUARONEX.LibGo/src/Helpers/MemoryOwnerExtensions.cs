using System.Buffers;
using System.Runtime.InteropServices;
using System.Threading;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Ways to hand an <see cref="IMemoryOwner{T}"/> on: as another element type over the same memory,
/// or shared by several holders.
/// </summary>
public static class MemoryOwnerExtensions
{
    /// <summary>
    /// The same memory seen as <typeparamref name="TTo"/> elements; disposing the result disposes
    /// <paramref name="owner"/>.
    /// </summary>
    public static IMemoryOwner<TTo> Cast<TFrom, TTo>(this IMemoryOwner<TFrom> owner)
        where TFrom : unmanaged
        where TTo : unmanaged
        => new CastMemoryManager<TFrom, TTo>(owner);

    /// <summary>
    /// A holder that can hand out further holders of the same memory with Share; the memory of
    /// <paramref name="owner"/> is released when the last holder is disposed.
    /// </summary>
    public static SharedMemoryOwner<T> MakeShared<T>(this IMemoryOwner<T> owner)
        => new SharedMemoryOwner<T>(new SharedMemoryOwner<T>.Counter(owner));

    private sealed class CastMemoryManager<TFrom, TTo>(IMemoryOwner<TFrom> owner) : MemoryManager<TTo>
        where TFrom : unmanaged
        where TTo : unmanaged
    {
        private MemoryHandle handle;

        public override Span<TTo> GetSpan() => MemoryMarshal.Cast<TFrom, TTo>(owner.Memory.Span);

        public override unsafe MemoryHandle Pin(int elementIndex = 0)
        {
            handle = owner.Memory.Pin();
            return new MemoryHandle((TTo*)handle.Pointer + elementIndex, default, this);
        }

        public override void Unpin() => handle.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                owner.Dispose();
        }
    }
}

/// <summary>
/// One holder of memory shared by reference count (see MemoryOwnerExtensions.MakeShared).
/// </summary>
public sealed class SharedMemoryOwner<T> : IMemoryOwner<T>
{
    internal sealed class Counter(IMemoryOwner<T> owner)
    {
        public readonly IMemoryOwner<T> Owner = owner;
        public int Count = 1;
    }

    private Counter? counter;
    private readonly Memory<T> memory;

    internal SharedMemoryOwner(Counter counter)
    {
        this.counter = counter;
        memory = counter.Owner.Memory;
    }

    public Memory<T> Memory => counter != null ? memory : throw new ObjectDisposedException(nameof(SharedMemoryOwner<T>));

    /// <summary>A further holder of the same memory; this one must not be disposed yet.</summary>
    public SharedMemoryOwner<T> Share()
    {
        var c = counter ?? throw new ObjectDisposedException(nameof(SharedMemoryOwner<T>));
        Interlocked.Increment(ref c.Count);
        return new SharedMemoryOwner<T>(c);
    }

    public void Dispose()
    {
        var c = Interlocked.Exchange(ref counter, null);
        if (c != null && Interlocked.Decrement(ref c.Count) == 0)
            c.Owner.Dispose();
    }
}
