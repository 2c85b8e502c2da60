using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public sealed class PinnedArray<T> : PinnedData where T : unmanaged
{
    private T[]? array;
    public unsafe PinnedArray(int length, bool zero)
    {
        // Allocating on the pinned heap keeps the address stable, so the pointer stays valid while
        // the array is referenced.
        array = zero ? GC.AllocateArray<T>(length, true) : GC.AllocateUninitializedArray<T>(length, true);
        // Reading element 0 throws when length is 0.
        pointer = new IntPtr(Unsafe.AsPointer(ref array[0]));
        // The product is computed in long, so arrays above 2 GB get their full size.
        SizeInBytes = (long)length * sizeof(T);
    }

    protected override void Dispose(bool disposing)
    {
        // Dropping the array reference lets the GC reclaim the pinned memory.
        array = null;
        base.Dispose(disposing);
    }
}
