using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// Unmanaged Memory allocated via <see cref="NativeMemory.Alloc(nuint)"/>.
/// </summary>
public sealed class NativeData : PinnedData
{
    private readonly bool addedMemoryPressure;
    
    /// <summary>
    /// Create new Unmanaged Memory allocated via <see cref="NativeMemory.Alloc(nuint)"/>.
    /// </summary>
    /// <param name="size">The size in bytes.</param>
    /// <param name="zero">If true, the data is cleared ("zeroed").</param>
    /// <param name="addMemoryPressure">If true, the size of memory is added via <see cref="GC.AddMemoryPressure"/> and removed
    /// when <see cref="Dispose"/> is called.</param>
    public unsafe NativeData(long size, bool zero, bool addMemoryPressure)
    {
        // The size is cast to nuint unchecked, so a negative size becomes a very large request.
        pointer = new IntPtr(zero ? NativeMemory.AllocZeroed((nuint) size) : NativeMemory.Alloc((nuint) size));
        SizeInBytes = size;
        // The flag is recorded so Dispose removes exactly the pressure that was added here.
        if (addMemoryPressure) {
            GC.AddMemoryPressure(size);
            addedMemoryPressure = true;
        }
    }

    protected override unsafe void Dispose(bool disposing)
    {
        // The exchange makes the memory free only once, even across repeated or concurrent Dispose
        // calls.
        var p = Interlocked.Exchange(ref pointer, IntPtr.Zero);
        if (p != IntPtr.Zero) {
            NativeMemory.Free(p.ToPointer());
            if (addedMemoryPressure) {
                GC.RemoveMemoryPressure(SizeInBytes);
            }
        }
        base.Dispose(disposing);
    }
}
