/*
 * Represents device memory as a typed handle plus an element count, with checked views over it.
 * DeviceBuffer<T> keeps its owning DeviceContext, the pointer and the length. The 1D, 2D and 3D
 * views check a requested length or shape against that length when they are built. The buffer and
 * every view convert implicitly to DeviceBufferPtr<T> holding the buffer's start address, so that
 * conversion drops the view's length or shape. Freeing goes back to the owning context.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.ComputeDevice;

public readonly struct DeviceBufferPtr<T>(nint ptr)
    where T : unmanaged
{
    public readonly nint     Ptr = ptr;
}

public static class DeviceBuffer
{
    /// <summary>
    /// Does nothing when buffer is null. Otherwise it queues the free through the context and
    /// clears the caller's variable, so a repeated call is a no-op.
    /// </summary>
    public static void FreeAsyncAndSetNull<T>(ref DeviceBuffer<T>? buffer, DeviceCommandQueue? commandQueue)
        where T : unmanaged
    {
        if (buffer != null)
        {
            buffer.FreeAsync(commandQueue);
            buffer = null;
        }
    }

    /// <summary>
    /// Works like FreeAsyncAndSetNull but frees through Context.DisposeBuffer, with no queue.
    /// </summary>
    public static void FreeAndSetNull<T>(ref DeviceBuffer<T>? buffer)
        where T : unmanaged
    {
        if (buffer != null)
        {
            buffer.Free();
            buffer = null;
        }
    }
}

public sealed class DeviceBuffer<T>
    where T : unmanaged
{
    public readonly DeviceContext        Context;
    public readonly DeviceBufferPtr<T>   BufferPtr;
    /// <summary>
    /// This is a count of elements, not bytes. Views and the queue's copy checks compare against
    /// it.
    /// </summary>
    public readonly long                 Length;

    public static implicit operator DeviceBufferPtr<T>(DeviceBuffer<T> buffer) => buffer.BufferPtr;

    public DeviceBuffer(DeviceContext context, DeviceBufferPtr<T> bufferPtr, long length)
    {
        Context = context;
        BufferPtr = bufferPtr;
        Length = length;
    }

    public DeviceBufferView<T> AsView1D() => new(this, Length);
    public DeviceBufferView<T> AsView1D(long length) => new(this, length);

    public DeviceBufferView2D<T> AsView2D(Index2 size) => new(this, size);

    public DeviceBufferView3D<T> AsView3D(Index3 size) => new(this, size);

    public void FreeAsync(DeviceCommandQueue? commandQueue) => Context.DisposeBufferAsync(commandQueue!, this);

    public void Free() => Context.DisposeBuffer(this);
}

public readonly struct DeviceBufferView<T>
    where T : unmanaged
{
    public readonly DeviceBuffer<T> Buffer;
    public readonly long            Length;

    public static implicit operator DeviceBufferPtr<T>(DeviceBufferView<T> view) => view.Buffer.BufferPtr;
    public DeviceBufferView(DeviceBuffer<T> buffer, long length)
    {
        // Lengths from 0 up to buffer.Length are accepted. For a 100-element buffer, 0..100 pass,
        // while -1 or 101 throw.
        if(length < 0 || length > buffer.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));

        Buffer = buffer;
        Length = length;
    }
}

public readonly struct DeviceBufferView2D<T>
    where T : unmanaged
{
    public readonly DeviceBuffer<T> Buffer;
    public readonly Index2          Size;

    public static implicit operator DeviceBufferPtr<T>(DeviceBufferView2D<T> view) => view.Buffer.BufferPtr;

    public DeviceBufferView2D(DeviceBuffer<T> buffer, Index2 size)
    {
        // The product is formed in long so that large sides do not wrap. For example, 70000 x
        // 70000 = 4,900,000,000 is beyond int range but still compares correctly.
        if(((long)size.X * size.Y) > buffer.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));

        Buffer = buffer;
        Size = size;
    }
}

public readonly struct DeviceBufferView3D<T>
    where T : unmanaged
{
    public readonly DeviceBuffer<T> Buffer;
    public readonly Index3          Size;

    public static implicit operator DeviceBufferPtr<T>(DeviceBufferView3D<T> view) => view.Buffer.BufferPtr;

    public DeviceBufferView3D(DeviceBuffer<T> buffer, Index3 size)
    {
        // Uses the same long-widened product check, over three sides.
        if(((long)size.X * size.Y * size.Z) > buffer.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));

        Buffer = buffer;
        Size = size;
    }
}
