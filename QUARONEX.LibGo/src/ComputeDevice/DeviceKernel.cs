/*
 * Wraps a device kernel. The constructor asks the program's context to create the kernel by name
 * and keeps the handle, and Dispose returns the kernel to that same context.
 */
using System;
using System.Collections.Concurrent;

namespace QUARONEX.LibGo.ComputeDevice;

public readonly struct DeviceKernelPtr(nint ptr)
{
    public readonly nint Ptr = ptr;
}

public class DeviceKernel : IDisposable
{
    public readonly DeviceProgram       Program;
    public readonly DeviceKernelPtr     KernelPtr;

    public DeviceKernel(DeviceProgram program, string kernelName)
    {
        Program = program;
        KernelPtr = program.Context.CreateKernel(program, kernelName);
    }

    public void Dispose() => Program.Context.DisposeKernel(this);
}

public class DeviceKernelEx : DeviceKernel
{
    public readonly int                 PreferredWorkGroupSize;

    public DeviceKernelEx(DeviceProgram program, string kernelName)
        :base(program, kernelName)
    {
        // Runs after the base constructor, so KernelPtr is already set when this object is handed
        // to the context.
        PreferredWorkGroupSize = program.Context.GetKernelPreferredBlockSize(this);
    }
}
