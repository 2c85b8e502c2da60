/*
 * Wraps the determineBest kernel. It is built from the same shared source as the correlate kernel,
 * and its search size is fixed when it is constructed. LaunchKernel runs a single work item that
 * reads the output buffer as a searchSize.X by searchSize.Y map and writes one BestResult into
 * result. Because the search size is fixed, a different search size needs a new instance.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.ComputeDevice
{
    /// <summary>
    /// The determineBest kernel for one search size: a single work item scans the search map.
    /// </summary>
    public class DeviceDetermineBestProgram : DeviceProgram
    {
        private readonly DeviceKernelEx determineBestKernel;
        /// <summary>
        /// Passed to the kernel as two separate ints, X then Y, on every launch.
        /// </summary>
        private readonly Index2 searchSize;

        public DeviceDetermineBestProgram(DeviceContext context, Index2 searchSize)
            : base(context, new DeviceProgramSource(DeviceProgramFlags.None,
                new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.CorrelateShared, "ResLibGoProcessingCorrelator.CorrelateShared"),
                new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.DetermineBestKernel, "ResLibGoProcessingCorrelator.DetermineBestKernel")))
        {
            this.searchSize = searchSize;
            determineBestKernel = new DeviceKernelEx(this, nameof(DetermineBestKernel.determineBest));
        }

        public override void Dispose()
        {
            // The kernel is released before the program it came from.
            determineBestKernel.Dispose();
            base.Dispose();
        }

        public void LaunchKernel(DeviceCommandQueue commandQueue, DeviceBuffer<float> output, DeviceBuffer<BestResult> result)
        {
            // A 1 by 1 grid leaves the whole scan to one thread.
            Context.LaunchKernel(commandQueue, determineBestKernel, new KernelGrid(1, 1),
                ((DeviceBufferPtr<float>)output, searchSize.X, searchSize.Y, (DeviceBufferPtr<BestResult>)result));
        }
    }
}
