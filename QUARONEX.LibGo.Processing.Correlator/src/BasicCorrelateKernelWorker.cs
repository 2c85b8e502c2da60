using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Correlates on the processor: the correlate kernel for each row of the search map, then the
    /// best match is determined on the host.
    /// </summary>
    public unsafe class BasicCorrelateKernelWorker : CorrelateKernelWorker
    {
        public BasicCorrelateKernelWorker(string name, int filtersize, int searchsizex, int searchsizey, double maxNoDataPerc)
            : base(name, filtersize, searchsizex, searchsizey, maxNoDataPerc)
        {
        }

        protected override BestResult correlateInternal(
            DataRaster<float, SimpleBandData<float>> masterRasterData,
            DataRaster<float, SimpleBandData<float>> slaveRasterData,
            in CorrelateKernelArgs args)
        {
            var a = args;
            var output = new float[a.searchsizex * a.searchsizey];
            BestResult result;
            // As on the device, the whole raster is one block of width times height floats.
            using var masterPixels = masterRasterData[0].TryGetSingleBlockPixels();
            using var slavePixels = slaveRasterData[0].TryGetSingleBlockPixels();
            fixed (float* master = masterPixels.GetSpan().CreateContinuousReadOnlySpan())
            fixed (float* slave = slavePixels.GetSpan().CreateContinuousReadOnlySpan())
            fixed (float* outputPtr = output)
            {
                float* m = master, s = slave, o = outputPtr;
                System.Threading.Tasks.Parallel.For(0, a.searchsizey,
                    y => CorrelateKernel.correlate(new IndexStartEnd(a.searchsizex), y, m, s, o, in a));
                DetermineBestKernel.determineBest(outputPtr, a.searchsizex, a.searchsizey, &result);
            }

            return result;
        }
    }
}
