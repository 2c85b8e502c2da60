using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// Like <see cref="NativeData"/> but aligns the memory to a specific number of bytes.
/// </summary>
public sealed class AlignedNativeData : PinnedData
{
    private readonly bool addedMemoryPressure;

    /// <param name="size">Size of memory in bytes</param>
    /// <param name="alignment">Alignment in bytes.</param>
    public unsafe AlignedNativeData(long size, int alignment, bool zero, bool addMemoryPressure)
    {
        // The size and alignment are cast to nuint without range checks, so a negative size wraps
        // to a huge request.
        pointer = new IntPtr(NativeMemory.AlignedAlloc((nuint) size, (nuint) alignment));
        if (zero) {
            // Clear the data in chunks just like arrays do, explanation see https://github.com/dotnet/runtime/blob/530b2a7f7a72cbdcaf908527c57d9e44a9740619/src/libraries/System.Private.CoreLib/src/System/GC.cs#L1041
            byte* ptr = (byte*) pointer.ToPointer();
            // One chunk stays below the maximum Span<byte> length, because a span takes an int
            // length; e.g. 5e9 bytes are cleared as two full chunks plus 705,129,856 bytes.
            const int size_chunk = 2146435072;
            long dataBytesRemaining = size;
            for (; dataBytesRemaining > size_chunk; dataBytesRemaining -= size_chunk) {
                new Span<byte>(ptr, size_chunk).Clear();
                ptr += size_chunk;
            }
            if (dataBytesRemaining > 0)
                new Span<byte>(ptr, (int) dataBytesRemaining).Clear();
        }
        SizeInBytes = size;
        // The flag is recorded so Dispose removes pressure only when it was added, keeping GC
        // accounting balanced.
        if (addMemoryPressure) {
            GC.AddMemoryPressure(size);
            addedMemoryPressure = true;
        }
    }
    protected override unsafe void Dispose(bool disposing)
    {
        // The swap makes freeing happen only once, even if Dispose runs twice or on two threads.
        var p = Interlocked.Exchange(ref pointer, IntPtr.Zero);
        if (p!=IntPtr.Zero) {
            NativeMemory.AlignedFree(p.ToPointer());
            if (addedMemoryPressure) {
                GC.RemoveMemoryPressure(SizeInBytes);
            }
        }
        base.Dispose(disposing);
    }
}
