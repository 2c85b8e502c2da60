/*
 * Wraps the determineBestReduce kernel for a search size fixed when it is constructed.
 * LaunchKernel starts one work group of threadsX by threadsY threads. Each thread scans a tile of
 * perThreadX by perThreadY cells of the output map, and the threads combine their best positions
 * in shared memory into one BestResult. Changing either thread count changes the tile size, the
 * group shape and the shared memory size together.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.ComputeDevice
{
    /// <summary>
    /// The determineBestReduce kernel for one search size: one work group of 2 x 2 threads, each
    /// scanning a tile, their maxima reduced in shared memory.
    /// </summary>
    public unsafe class DeviceDetermineBestReduceProgram : DeviceProgram
    {
        private const int threadsX = 2;
        private const int threadsY = 2;

        private readonly DeviceKernelEx determineBestReduceKernel;
        private readonly Index2 searchSize;

        public DeviceDetermineBestReduceProgram(DeviceContext context, Index2 searchSize)
            : base(context, new DeviceProgramSource(DeviceProgramFlags.None,
                new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.CorrelateShared, "ResLibGoProcessingCorrelator.CorrelateShared"),
                new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.DetermineBestReduceKernel, "ResLibGoProcessingCorrelator.DetermineBestReduceKernel")))
        {
            this.searchSize = searchSize;
            determineBestReduceKernel = new DeviceKernelEx(this, nameof(DetermineBestReduceKernel.determineBestReduce));
        }

        public override void Dispose()
        {
            determineBestReduceKernel.Dispose();
            base.Dispose();
        }

        public void LaunchKernel(DeviceCommandQueue commandQueue, DeviceBuffer<float> output, DeviceBuffer<BestResult> result)
        {
            // Rounds up so the tiles cover the whole map. For example, a 7 by 5 search gives tiles
            // of 4 by 3, which together cover 8 by 6 cells, so the last tile in each direction
            // reaches past the map.
            int perThreadX = (searchSize.X + threadsX - 1) / threadsX;
            int perThreadY = (searchSize.Y + threadsY - 1) / threadsY;
            // Shared memory holds one CorrPos per thread, 4 here; sizeof on that struct is why the
            // class is unsafe.
            var grid = new KernelGrid(new Index2(1, 1), new Index2(threadsX, threadsY), KernelGridFlags.None,
                threadsX * threadsY * sizeof(DetermineBestReduceKernel.CorrPos));
            Context.LaunchKernel(commandQueue, determineBestReduceKernel, grid,
                ((DeviceBufferPtr<float>)output, searchSize.X, searchSize.Y, (DeviceBufferPtr<BestResult>)result, perThreadX, perThreadY));
        }
    }
}
