/*
 * Combinable bit flags for device-side and host-side access to a compute-device buffer.
 */
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.ComputeDevice;

[Flags]
public enum DeviceBufferFlags : uint
{
	MemReadWrite = 1u,
	MemWriteOnly = 2u,
	MemReadOnly = 4u,
	MemHostWriteOnly = 0x80u,
	MemHostReadOnly = 0x100u,
	MemHostNoAccess = 0x200u
}
