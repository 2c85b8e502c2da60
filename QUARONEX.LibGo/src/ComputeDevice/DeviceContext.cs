/*
 * Defines the backend-neutral surface of a compute device: RunType's blocking test, launch
 * geometry in KernelGrid, and the abstract DeviceContext that backends implement. Buffers, queues,
 * programs and kernels each hold a context. They forward every operation to a matching abstract
 * method here, passing themselves along. As a result, allocation, copies, compilation, launches
 * and disposal all end in a backend override. Device limits are init-only properties set during
 * object initialization. GetCombinedOptions is the one concrete helper; subclasses can use it to
 * merge compiler option arrays.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

#pragma warning disable 108

namespace QUARONEX.LibGo.ComputeDevice;

public static class RunTypeExtensions
{
    /// <summary>
    /// RunType is treated as flags: a call counts as blocking whenever the Blocking bit is set,
    /// whatever other bits are present.
    /// </summary>
    public static bool IsBlocking(this RunType runType) => (runType & RunType.Blocking) != 0;
}

/// <summary>
/// Describes a launch. From ComputeOptimal1D, GridSize counts blocks and BlockSize counts threads
/// per block. Both are stored as Index3, with unused dimensions set to 1, along with launch flags
/// and a shared buffer size in bytes.
/// </summary>
public readonly struct KernelGrid
{
    /// <summary>
    /// Set to 1, 2 or 3 by whichever constructor built the value, while GridSize and BlockSize keep
    /// three components in every case.
    /// </summary>
    public readonly int               Dimensions;
    public readonly Index3            GridSize;
    public readonly Index3            BlockSize;
    public readonly KernelGridFlags   Flags;
    public readonly int               SharedBufferSizeInBytes;

    /// <summary>
    /// Uses warpSize as the block size and MiscHelpers.DivRoundUp(totalSize, warpSize) as the block
    /// count, giving a one-dimensional grid.
    /// </summary>
    public static KernelGrid ComputeOptimal1D(int totalSize, int warpSize, int maxThreadCount)
    {
        return new KernelGrid(
            MiscHelpers.DivRoundUp(totalSize, warpSize),
            warpSize);
    }

    /// <summary>
    /// The block shape comes from WorkGroupSizeHelper for the total size and limits. The grid is
    /// totalSize divided per axis by that shape through Index2.DivRoundUp.
    /// </summary>
    public static KernelGrid ComputeOptimal2D(Index2 totalSize, int warpSize, int maxThreadCount)
    {
        var blockSize = WorkGroupSizeHelper.GetOptimal2DWorkSize(totalSize, warpSize, maxThreadCount);
        return new KernelGrid(
            totalSize.DivRoundUp(blockSize),
            blockSize);
    }

    /// <summary>
    /// In the one-dimensional form, Y and Z are 1. So 4 blocks of 64 threads become grid (4,1,1)
    /// and block (64,1,1).
    /// </summary>
    public KernelGrid(int gridSize, int blockSize, KernelGridFlags flags = KernelGridFlags.None, int sharedBufferSizeInBytes = 0)
    {
        Dimensions = 1;
        GridSize = new Index3(gridSize, 1, 1);
        BlockSize = new Index3(blockSize, 1, 1);
        Flags = flags;
        SharedBufferSizeInBytes = sharedBufferSizeInBytes;
    }

    /// <summary>
    /// In the two-dimensional form, each Index2 is widened to an Index3 with 1 passed as the third
    /// component.
    /// </summary>
    public KernelGrid(Index2 gridSize, Index2 blockSize, KernelGridFlags flags = KernelGridFlags.None, int sharedBufferSizeInBytes = 0)
    {
        Dimensions = 2;
        GridSize = new Index3(gridSize, 1);
        BlockSize = new Index3(blockSize, 1);
        Flags = flags;
        SharedBufferSizeInBytes = sharedBufferSizeInBytes;
    }

    /// <summary>
    /// The three-dimensional form stores both sizes exactly as given.
    /// </summary>
    public KernelGrid(Index3 gridSize, Index3 blockSize, KernelGridFlags flags = KernelGridFlags.None, int sharedBufferSizeInBytes = 0)
    {
        Dimensions = 3;
        GridSize = gridSize;
        BlockSize = blockSize;
        Flags = flags;
        SharedBufferSizeInBytes = sharedBufferSizeInBytes;
    }
}

/// <summary>
/// Abstract base for a device backend. The wrapper objects created from it hold a reference to it
/// and call back into it for every operation, passing themselves as arguments.
/// </summary>
public abstract class DeviceContext : IDisposable
{
    /// <summary>
    /// Device limits and identity, settable only during object initialization. The shown base code
    /// never reads them; KernelGrid's ComputeOptimal helpers take warp size and thread limits as
    /// plain arguments, so callers pass values such as WarpSize and MaxNumThreadsPerGroup.
    /// </summary>
    public          int              NumMultiprocessors { get; init; }
    public          int              WarpSize { get; init; }
    public          int              MaxNumThreadsPerGroup { get; init; }
    public          Index3           MaxGridDim { get; init; }
    public          Index3           MaxGroupDim { get; init; }
    public          long             LocalMemSize { get; init; }
    public          long             GlobalMemSize { get; init; }
    public          long             MaxAllocSize { get; init; }
    public          ComputeDeviceId  Device { get; init; }

    /// <summary>
    /// FinishQueue is the target of DeviceCommandQueue.Finish, and receives that queue.
    /// </summary>
    public abstract DeviceCommandQueue  CreateCommandQueue();
    public abstract void                FinishQueue(DeviceCommandQueue commandQueue);

    /// <summary>
    /// Called from DeviceCommandQueue.AllocateBuffer, with that queue as the first argument.
    /// </summary>
    public abstract DeviceBuffer<T>     AllocateBuffer<T>(DeviceCommandQueue commandQueue, DeviceBufferFlags flags, long length, RunType runType)
        where T : unmanaged;

    /// <summary>
    /// DeviceCommandQueue checks copy counts against buffer lengths before calling these. Code that
    /// calls the context directly bypasses those checks.
    /// </summary>
    public abstract unsafe void         CopyFromHost<T>(DeviceCommandQueue commandQueue, DeviceBuffer<T> buffer, T* hostPtr, long length, RunType runType) where T : unmanaged;
    public abstract unsafe void         CopyToHost<T>(DeviceCommandQueue commandQueue, T* hostPtr, DeviceBuffer<T> buffer, long length, RunType runType) where T : unmanaged;
    public abstract void                CopyOnDevice<T>(DeviceCommandQueue commandQueue, DeviceBuffer<T> target, DeviceBuffer<T> source, long length, RunType runType)
        where T : unmanaged;

    /// <summary>
    /// The DeviceProgram constructor calls CompileProgram and the DeviceKernel constructor calls
    /// CreateKernel, each storing the returned handle. DeviceKernelEx calls
    /// GetKernelPreferredBlockSize after its kernel handle is set.
    /// </summary>
    public abstract DeviceProgramPtr    CompileProgram(DeviceProgramSource source, string[]? additionalOptions);
    public abstract DeviceKernelPtr     CreateKernel(DeviceProgram program, string kernelName);
    public abstract int                 GetKernelPreferredBlockSize(DeviceKernel kernel);

    /// <summary>
    /// There are fifteen launch overloads, taking from zero to fourteen kernel arguments as a tuple
    /// of unmanaged values. Each argument's type is therefore known at compile time, and each arity
    /// is a separate override. The grid and tuple are passed as in parameters, so by reference.
    /// </summary>
    public abstract void                LaunchKernel(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid);
    public abstract void                LaunchKernel<T1>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in ValueTuple<T1> args)
        where T1 : unmanaged;
    public abstract void                LaunchKernel<T1, T2>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2) args)
        where T1 : unmanaged where T2 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8, T9>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8, T9) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged where T9 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged where T9 : unmanaged where T10 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged where T9 : unmanaged where T10 : unmanaged where T11 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged where T9 : unmanaged where T10 : unmanaged where T11 : unmanaged where T12 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged where T9 : unmanaged where T10 : unmanaged where T11 : unmanaged where T12 : unmanaged where T13 : unmanaged;
    public abstract void                LaunchKernel<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(DeviceCommandQueue commandQueue, DeviceKernel kernel, in KernelGrid grid, in (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14) args)
        where T1 : unmanaged where T2 : unmanaged where T3 : unmanaged where T4 : unmanaged where T5 : unmanaged where T6 : unmanaged where T7 : unmanaged where T8 : unmanaged where T9 : unmanaged where T10 : unmanaged where T11 : unmanaged where T12 : unmanaged where T13 : unmanaged where T14 : unmanaged;

    /// <summary>
    /// One fill overload exists per supported element type: byte, sbyte, ushort, short, uint, int
    /// and float.
    /// </summary>
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<byte> buffer, byte val, long length);
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<sbyte> buffer, sbyte val, long length);
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<ushort> buffer, ushort val, long length);
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<short> buffer, short val, long length);
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<uint> buffer, uint val, long length);
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<int> buffer, int val, long length);
    public abstract void                LaunchFillBuffer(DeviceCommandQueue commandQueue, DeviceBuffer<float> buffer, float val, long length);

    /// <summary>
    /// DeviceBuffer.Free and FreeAsync, DeviceCommandQueue.Dispose, DeviceKernel.Dispose and
    /// DeviceProgram.Dispose each call one of these with the object itself.
    /// </summary>
    public abstract void                DisposeBuffer<T>(DeviceBuffer<T> buffer) where T : unmanaged;
    public abstract void                DisposeBufferAsync<T>(DeviceCommandQueue commandQueue, DeviceBuffer<T> buffer) where T : unmanaged;
    public abstract void                DisposeCommandQueue(DeviceCommandQueue commandQueue);
    public abstract void                DisposeKernel(DeviceKernel kernel);
    public abstract void                DisposeProgram(DeviceProgram program);
    public abstract void                Dispose();

    // helper functions

    protected static string[]? GetCombinedOptions(string[]? compileOptions, string[]? baseOptions, string[]? additionalOptions, string? extra)
    {
        // Concatenates in a fixed order: compileOptions, baseOptions, additionalOptions, then
        // extra. Null arrays add nothing. If everything is null or empty, the result is null
        // rather than an empty array. For example, compileOptions ["-a","-b"], baseOptions null,
        // additionalOptions ["-c"] and extra "-d" give totalCount 4 and ["-a","-b","-c","-d"].
        var totalCount = (compileOptions?.Length ?? 0) + (baseOptions?.Length ?? 0) + (additionalOptions?.Length ?? 0) + (extra != null ? 1 : 0);
        string[]? options = null;
        if (totalCount > 0)
        {
            options = new string[totalCount];
            // i is the next free slot, shared by all three loops and the extra entry, so it ends
            // equal to totalCount.
            var i = 0;
            if (compileOptions != null)
            {
                for(var j=0;j<compileOptions.Length;j++)
                    options[i++] = compileOptions[j];
            }
            if (baseOptions != null)
            {
                for (var j = 0; j < baseOptions.Length; j++)
                    options[i++] = baseOptions[j];
            }
            if (additionalOptions != null)
            {
                for (var j = 0; j < additionalOptions.Length; j++)
                    options[i++] = additionalOptions[j];
            }
            if (extra != null)
                options[i++]= extra;
        }

        return options;
    }
}
