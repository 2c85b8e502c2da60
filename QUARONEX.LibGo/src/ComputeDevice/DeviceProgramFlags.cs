/*
 * Bit flags for building a device program; None requests no options.
 */
using System;
using System.Collections.Concurrent;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.ComputeDevice;

[Flags]
public enum DeviceProgramFlags
{
	None = 0,
	UseFastMath = 1
}
