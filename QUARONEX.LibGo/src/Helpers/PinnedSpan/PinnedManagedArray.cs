/*
 * Pins an existing managed array through a pinned GCHandle and exposes its fixed address and byte
 * size.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// Wraps around any managed T[] data.
/// </summary>
public class PinnedManagedArray<T> : PinnedData where T : unmanaged
{
    private T[]? array;
    private GCHandle gcHandle;
    public unsafe PinnedManagedArray(T[] array)
    {
        this.array = array;
        gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
        pointer = gcHandle.AddrOfPinnedObject();
        SizeInBytes = (long)array.Length * sizeof(T);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The exchange ensures that a repeated Dispose frees the handle only once.
        if (Interlocked.Exchange<T[]?>(ref array, null)!=null) {
            gcHandle.Free();
            gcHandle = new GCHandle();
        }
    }
}
