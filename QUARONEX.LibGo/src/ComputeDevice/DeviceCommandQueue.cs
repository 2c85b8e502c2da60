/*
 * Binds a native command-queue handle to its DeviceContext. Each queue method becomes a context
 * call that passes the queue itself first. Before forwarding, the copy methods check sizes. The
 * pinned-span overloads need a contiguous span exactly as long as the view, while the raw-pointer
 * overloads only limit the count to the buffer length. Blocking behaviour is carried by RunType
 * and left to the context.
 */
using System;
using System.Collections.Concurrent;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.ComputeDevice;

public readonly struct DeviceCommandQueuePtr(nint ptr)
{
    public readonly nint Ptr = ptr;
}

public sealed class DeviceCommandQueue(DeviceContext context, DeviceCommandQueuePtr commandQueuePtr) : IDisposable
{
    public readonly DeviceContext        Context         = context;
    public readonly DeviceCommandQueuePtr CommandQueuePtr = commandQueuePtr;

    public void Dispose() => Context.DisposeCommandQueue(this);

    public DeviceBuffer<T> AllocateBuffer<T>(DeviceBufferFlags flags, long length, RunType runType)
        where T : unmanaged => Context.AllocateBuffer<T>(this, flags, length, runType);

    #region CopyFromHost

    public unsafe void CopyFromHost<T>(in DeviceBufferView<T> view, in PinnedSpan<T> span, RunType runType)
        where T : unmanaged
    {
        // A copy hands the context one raw pointer and one count. So the span must be contiguous
        // and match view.Length exactly: a 10-element view needs a contiguous 10-element span.
        if (span.Length != view.Length || !span.IsContinuous)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(span));

        // Copies view.Length elements starting at the buffer's start, since a view carries no
        // offset.
        Context.CopyFromHost(this, view.Buffer, span.Pointer, view.Length, runType);
    }

    #endregion

    #region CopyToHost

    public unsafe void CopyToHost<T>(in PinnedSpan<T> span, in DeviceBufferView<T> view, RunType runType)
        where T : unmanaged
    {
        // Applies the same checks as the upload, with the host span as the destination.
        if (span.Length != view.Length || !span.IsContinuous)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(span));

        Context.CopyToHost(this, span.Pointer, view.Buffer, view.Length, runType);
    }

    #endregion

    #region CopyFromHost

    /// <summary>
    /// This PinnedSpanL overload keeps the same exact-length and contiguity rules.
    /// </summary>
    public unsafe void CopyFromHost<T>(in DeviceBufferView<T> view, in PinnedSpanL<T> span, RunType runType)
        where T : unmanaged
    {
        if (span.Length != view.Length || !span.IsContinuous)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(span));

        Context.CopyFromHost(this, view.Buffer, span.Pointer, view.Length, runType);
    }

    #endregion

    #region CopyToHost

    public unsafe void CopyToHost<T>(in PinnedSpanL<T> span, in DeviceBufferView<T> view, RunType runType)
        where T : unmanaged
    {
        if (span.Length != view.Length || !span.IsContinuous)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(span));

        Context.CopyToHost(this, span.Pointer, view.Buffer, view.Length, runType);
    }

    #endregion

    #region CopyFromHost

    /// <summary>
    /// Only length &gt; buffer.Length is rejected here. hostPtr must stay valid for length elements
    /// of T.
    /// </summary>
    public unsafe void CopyFromHost<T>(DeviceBuffer<T> buffer, T* hostPtr, long length, RunType runType)
        where T : unmanaged
    {
        if (length > buffer.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));

        Context.CopyFromHost(this, buffer, hostPtr, length, runType);
    }

    #endregion

    #region CopyToHost

    public unsafe void CopyToHost<T>(T* hostPtr, DeviceBuffer<T> buffer, long length, RunType runType)
        where T : unmanaged
    {
        if (length > buffer.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));

        Context.CopyToHost(this, hostPtr, buffer, length, runType);
    }

    #endregion

    /// <summary>
    /// Both buffers must hold at least length elements. For example, copying 50 into a 40-element
    /// target throws.
    /// </summary>
    public void CopyOnDevice<T>(in DeviceBuffer<T> target, in DeviceBuffer<T> source, long length, RunType runType)
        where T : unmanaged
    {
        if (length > target.Length || length > source.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));

        Context.CopyOnDevice(this, target, source, length, runType);
    }

    public void Finish() => Context.FinishQueue(this);
}
