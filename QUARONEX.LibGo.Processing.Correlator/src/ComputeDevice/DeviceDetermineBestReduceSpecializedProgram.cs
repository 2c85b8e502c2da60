using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.ComputeDevice
{
    /// <summary>
    /// One determineBestReduce program per search size for a device context.
    /// </summary>
    public class DeviceDetermineBestReduceSpecializedProgram(DeviceContext context)
        : DeviceSpecializedProgram<Index2, DeviceDetermineBestReduceProgram>(context, (c, searchSize) => new DeviceDetermineBestReduceProgram(c, searchSize));
}
