using System.Runtime.InteropServices;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// Wraps an array rented from the shared pool and pinned by a handle for the lifetime of this
/// object.
/// </summary>
public sealed class PooledPinnedArray<T>:PinnedData where T:unmanaged
{
    private T[]? array;

    private GCHandle handle;

    public unsafe PooledPinnedArray(int length, bool zero)
    {
        // Byte length in long, so very large lengths of wide types do not overflow.
        var byteLength = (long)length * sizeof(T);
        SizeInBytes = byteLength;
        // Rent may return a longer array; only length elements are covered by SizeInBytes.
        array = ArrayPool<T>.Shared.Rent(length);
        handle = GCHandle.Alloc(array, GCHandleType.Pinned);
        // The pointer is valid only while the handle stays allocated.
        pointer = handle.AddrOfPinnedObject();
        // Rented arrays may hold data from earlier users, so clearing is required when zero is
        // requested.
        if (zero) // must be explicitly cleared
            NativeMemory.Clear(pointer.ToPointer(), (nuint)byteLength);
    }

    protected override void Dispose(bool disposing)
    {
        // now mark the data as disposed.  If it was previously disposed, we need to just exit, as it means
        // we ran a double dispose.
        var toFree = Interlocked.Exchange(ref array, null);
        // Interlocked.Exchange lets exactly one call free the handle and return the array, even on
        // double dispose.
        if (toFree != null)
        {
            // free the handle, as this will allow it's target to be GC'd
            handle.Free();
            // Cleared so the freed handle is not used again.
            handle = default;
            
            // return the array to the pool
            ArrayPool<T>.Shared.Return(toFree);
        }
        // The base dispose runs on every call, including repeated ones.
        base.Dispose(disposing);
    }
}
