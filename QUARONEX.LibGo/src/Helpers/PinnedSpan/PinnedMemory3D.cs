/*
 * Builds 3D views over element storage. Wrap and WrapOf take an existing array, and Create asks
 * PinnedAllocator for new storage. Each passes that storage, with X as the fastest axis, to the
 * instance class. The instance class turns the storage's pointer into a PinnedSpan3D and clears
 * that span on Dispose before disposing the storage.
 */
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static class PinnedMemory3D
{
    public static PinnedMemory3D<T> Wrap<T>(T[] array, Index3 size) where T : unmanaged
    {
        return WrapOf<T, T>(array, size);
    }

    public static unsafe PinnedMemory3D<T> WrapOf<T, TS>(TS[] array, Index3 size) where T : unmanaged where TS : unmanaged
    {
        // Counts how many whole T fit in the array's bytes; e.g. 10 two-byte elements read as
        // four-byte T give 20 / 4 = 5.
        long maxT = ((long)array.Length * sizeof(TS)) / sizeof(T);
        if (((long)size.X * size.Y * size.Z) > maxT)
        {
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));
        }
        
        return new PinnedMemory3D<T>(
            new PinnedManagedArray<TS>(array),
            size,
            new LongIndex3(1, size.X, (long)size.X * size.Y));
    }
    
    public static PinnedMemory3D<T> Create<T>(Index3 size, bool zero, PinnedAllocatorMode mode = PinnedAllocatorMode.Default) where T : unmanaged
    {
        return new PinnedMemory3D<T>(
            PinnedAllocator.Allocate<T>((long)size.X * size.Y * size.Z, zero, mode),
            size,
            new LongIndex3(1, size.X, (long)size.X * size.Y));
    }
}

public sealed class PinnedMemory3D<T>: IDisposable where T : unmanaged
{
    private PinnedData data;
    private PinnedSpan3D<T> span;
    
    public Index3 Size => span.Size;

    public PinnedSpan3D<T> GetSpan3D() => span;

    public unsafe PinnedMemory3D(PinnedData data, Index3 size, LongIndex3 stride)
    {
        this.data = data;
        this.span = new PinnedSpan3D<T>((T*) this.data.Pointer, size, stride);
    }

    public void Dispose()
    {
        // Clearing the span first keeps GetSpan3D from handing out a pointer into disposed
        // storage.
        span = default;
        MiscHelpers.Dispose(ref data);
    }
}
