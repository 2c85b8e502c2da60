using System;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Allocates managed arrays on the pinned object heap and hands out a slice that starts on the
/// given byte alignment; the array never moves, so the alignment holds for the buffer's lifetime.
/// </summary>
public sealed class AlignedManagedMemoryBufferAllocator<T> : IBufferAllocator<T> where T : unmanaged
{
    public static readonly AlignedManagedMemoryBufferAllocator<T> Align16 = new(16);

    private readonly int alignment;

    private AlignedManagedMemoryBufferAllocator(int alignment)
    {
        this.alignment = alignment;
    }

    public unsafe IMemoryOwner<T> Allocate(int minimumLength)
    {
        // Up to alignment - 1 extra bytes are needed to move the start onto the boundary.
        int extra = (alignment + sizeof(T) - 1) / sizeof(T);
        var array = GC.AllocateUninitializedArray<T>(minimumLength + extra, pinned: true);
        var address = (nint)Unsafe.AsPointer(ref array[0]);
        int offsetBytes = (int)((alignment - address % alignment) % alignment);
        return new ArrayOwner(array.AsMemory(offsetBytes / sizeof(T), minimumLength));
    }

    private sealed class ArrayOwner(Memory<T> memory) : IMemoryOwner<T>
    {
        public Memory<T> Memory => memory;

        public void Dispose()
        {
        }
    }
}
