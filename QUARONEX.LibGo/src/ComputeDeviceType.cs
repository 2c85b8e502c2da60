/*
 * Names the two kinds of compute device: CPU and GPU.
 */
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo;

public enum ComputeDeviceType
{
	CPU,
	GPU
}
