using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Memory over unmanaged or pinned items given by a pointer, e.g. to read straight into a pinned
/// block through a <see cref="BufferHandler{T}"/>. The caller keeps the items alive and pinned while
/// the memory is used.
/// </summary>
public static class PointerMemoryManager
{
    public static unsafe MemoryManager<T> CreateUnsafe<T>(T* pointer, int length) where T : unmanaged
    {
        return new PointerMemoryManager<T>(pointer, length);
    }
}

public sealed unsafe class PointerMemoryManager<T> : MemoryManager<T> where T : unmanaged
{
    private readonly T* pointer;
    private readonly int length;

    internal PointerMemoryManager(T* pointer, int length)
    {
        this.pointer = pointer;
        this.length = length;
    }

    public override Span<T> GetSpan() => new(pointer, length);

    public override MemoryHandle Pin(int elementIndex = 0) => new(pointer + elementIndex);

    public override void Unpin()
    {
    }

    protected override void Dispose(bool disposing)
    {
    }
}
