using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Wraps memory that someone else owns as an <see cref="IMemoryOwner{T}"/> whose Dispose frees
/// nothing; unsafe because the memory must outlive the wrapper.
/// </summary>
public static class DummyMemoryOwner
{
    public static IMemoryOwner<T> CreateUnsafe<T>(Memory<T> memory) => new Owner<T>(memory);

    private sealed class Owner<T>(Memory<T> memory) : IMemoryOwner<T>
    {
        public Memory<T> Memory => memory;

        public void Dispose()
        {
        }
    }
}
