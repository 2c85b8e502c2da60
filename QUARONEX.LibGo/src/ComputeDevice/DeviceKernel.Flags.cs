/*
 * Flags for kernel grid sizing, and a choice between blocking and asynchronous runs.
 */
using System;

namespace QUARONEX.LibGo.ComputeDevice;

[Flags]
public enum KernelGridFlags : uint
{
	None = 0u,
	MustUseExactBlockSize = 1u
}

[Flags]
public enum RunType : byte
{
	Async = 0,
	Blocking = 1
}
