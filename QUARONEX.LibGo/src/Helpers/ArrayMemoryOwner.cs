using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Hands an array (or part of it) on as an <see cref="IMemoryOwner{T}"/>; nothing is returned to a
/// pool on Dispose.
/// </summary>
public static class ArrayMemoryOwner
{
    public static IMemoryOwner<T> Create<T>(T[] array) => new Owner<T>(array);

    public static IMemoryOwner<T> Create<T>(T[] array, int start, int length) => new Owner<T>(new Memory<T>(array, start, length));

    private sealed class Owner<T>(Memory<T> memory) : IMemoryOwner<T>
    {
        public Memory<T> Memory => memory;

        public void Dispose()
        {
        }
    }
}
