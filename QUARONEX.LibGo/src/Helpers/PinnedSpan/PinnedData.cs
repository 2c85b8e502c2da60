using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// Base class for all Pinned Data Implementation.
/// Must not be a struct due to finalizer.
/// </summary>
public abstract class PinnedData : IDisposable
{
    /// <summary>
    /// Calls to this method are compiled in only when TRACKPINNEDDATA is defined.
    /// </summary>
    [Conditional("TRACKPINNEDDATA")]
    private void trackInstance()
    {
        UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    [Conditional("TRACKPINNEDDATA")]
    private void stopTracking()
    {
        UndisposedObjectTracker.StopTracking(this);
    }

    public static bool CollectStackTrace = true;

    /// <summary>
    /// Subclasses set this in their constructors and zero it when they release the memory.
    /// </summary>
    protected nint pointer; // size of IntPtr is platform dependent (either 4 bytes or 8 bytes).
    public nint Pointer => pointer;
    public long SizeInBytes { get; protected set; }

    /// <summary>
    /// Clear needs a live allocation; after Dispose the pointer is zero.
    /// </summary>
    public unsafe void Clear()
    {
        NativeMemory.Clear(Pointer.ToPointer(), (nuint) SizeInBytes);
    }

    protected PinnedData()
    {
    }

    /// <summary>
    /// Subclasses free their memory first and then call this to reset the pointer and size.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        pointer = IntPtr.Zero;
        SizeInBytes = 0;
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
