using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

public static class BufferAllocator<T>
{
    /// <summary>
    /// For short-lived buffers: rents from the shared memory pool (a buffer may be longer than
    /// asked for); disposing the owner returns it.
    /// </summary>
    public static readonly IBufferAllocator<T> DefaultTempBufferAllocator = new PooledAllocator();

    private sealed class PooledAllocator : IBufferAllocator<T>
    {
        public IMemoryOwner<T> Allocate(int minimumLength) => MemoryPool<T>.Shared.Rent(minimumLength);
    }
}
