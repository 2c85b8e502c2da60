using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Allocates plain managed arrays. The memory is left to the garbage collector, so an owner handed
/// on (for example by <see cref="BufferHandler{T}.ReleaseMemoryOwner"/>) needs no pool to return to.
/// </summary>
public sealed class ManagedMemoryBufferAllocator<T> : IBufferAllocator<T>
{
    public static readonly ManagedMemoryBufferAllocator<T> Instance = new();

    private ManagedMemoryBufferAllocator()
    {
    }

    public IMemoryOwner<T> Allocate(int minimumLength)
    {
        return new ArrayOwner(new T[minimumLength]);
    }

    private sealed class ArrayOwner(T[] array) : IMemoryOwner<T>
    {
        public Memory<T> Memory => array;

        public void Dispose()
        {
        }
    }
}
