/*
 * Builds the correlate kernel from the shared correlator source plus the kernel source, with the
 * filter size compiled in as the FILTERSIZE definition, so each filter size needs its own program.
 * LaunchCorrelateKernel runs one work item for each cell of the searchsizex by searchsizey map,
 * reading the master and slave buffers and writing output. The grid is shaped from the context's
 * warp size and the kernel's preferred work group size.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.ComputeDevice
{
    /// <summary>
    /// The correlate kernel built for a device context; one work item per cell of the search map.
    /// </summary>
    public class DeviceCorrelateProgram : DeviceProgram
    {
        private readonly DeviceKernelEx correlateKernel;

        public DeviceCorrelateProgram(DeviceContext context, int filterSize)
            : base(context, new DeviceProgramSource(DeviceProgramFlags.None,
                new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.CorrelateShared, "ResLibGoProcessingCorrelator.CorrelateShared"),
                new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.CorrelateKernel, "ResLibGoProcessingCorrelator.CorrelateKernel")),
                ["-D FILTERSIZE=" + ToDefinitionString(filterSize)])
        {
            correlateKernel = new DeviceKernelEx(this, nameof(CorrelateKernel.correlate));
        }

        public override void Dispose()
        {
            // The kernel is released before the program it was created from.
            correlateKernel.Dispose();
            base.Dispose();
        }

        public void LaunchCorrelateKernel(DeviceCommandQueue commandQueue, DeviceBuffer<float> master, DeviceBuffer<float> slave, DeviceBuffer<float> output, in CorrelateKernelArgs args)
        {
            var grid = KernelGrid.ComputeOptimal2D(new Index2(args.searchsizex, args.searchsizey), Context.WarpSize, correlateKernel.PreferredWorkGroupSize);
            // The tuple's order (master, slave, output, args) must match the kernel's parameter
            // list.
            Context.LaunchKernel(commandQueue, correlateKernel, grid, ((DeviceBufferPtr<float>)master, (DeviceBufferPtr<float>)slave, (DeviceBufferPtr<float>)output, args));
        }
    }
}
