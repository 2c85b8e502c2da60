/*
 * Runs one correlation of two float rasters on a compute device and returns the best match. Each
 * worker owns its command queue, an output buffer the size of the search window and, for large
 * windows, a one-element result buffer. Input rasters are uploaded once and kept in a per-worker
 * cache until ClearCache. correlateInternal launches the correlate kernel into the output buffer.
 * It then finds the best value either with a device kernel or by copying the whole plane back and
 * searching it on the host.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibGo.Processing.Correlator.ComputeDevice
{
    public unsafe class DeviceCorrelateKernelWorker : CorrelateKernelWorker
    {
        private readonly DeviceCorrelateKernelWorkerProvider provider;
        private readonly DeviceCorrelateProgram correlateProgram;
        /// <summary>
        /// Set once in the constructor; true means the best value is found on the device and only
        /// one BestResult is copied back.
        /// </summary>
        private readonly bool useDetermineBestKernel;
        private readonly DeviceDetermineBestProgram? determineBestProgram;
        private readonly DeviceDetermineBestReduceProgram? determineBestReduceProgram;

        public readonly DeviceCommandQueue CommandQueue;
        public readonly DeviceBuffer<float> OutputBuffer;
        public readonly DeviceBuffer<BestResult>? ResultBuffer;

        /// <summary>
        /// Host copy of the output plane, allocated only when the device search is not used and
        /// null otherwise.
        /// </summary>
        private readonly float[]? Output;

        /// <summary>
        /// Keyed by raster instance; each entry is a read-only device copy of band 0 that stays
        /// until ClearCache.
        /// </summary>
        private readonly Dictionary<DataRaster<float, SimpleBandData<float>>, DeviceBuffer<float>> deviceCache;

        public DeviceCorrelateKernelWorker(DeviceCorrelateKernelWorkerProvider provider, string name, int filtersize, int searchsizex, int searchsizey, double maxNoDataPerc)
            : base(name, filtersize, searchsizex, searchsizey, maxNoDataPerc)
        {
            this.provider = provider;
            this.CommandQueue = this.provider.Context.CreateCommandQueue();
            // The correlate program is chosen by filter size, so workers with the same filter size
            // ask the provider for the same key.
            this.correlateProgram = provider.CorrelatePrograms.GetProgram(filtersize);

            // Example: a 120 by 90 search window gives 10800 output cells, which reaches the
            // threshold below and uses the device search; 50 by 50 gives 2500 and uses the host
            // search.
            int outputSize = this.Searchsize.X * this.Searchsize.Y;

            this.useDetermineBestKernel = outputSize >= 10000; // the overhead of allocating/borring 'result' should be more expensive than the copy of outputSize floats

            if (this.useDetermineBestKernel)
            {
                // The provider builds exactly one of the two search program sets, so a null here
                // means the reduce variant is the one that exists.
                if (provider.DetermineBestPrograms != null)
                {
                    this.determineBestProgram = provider.DetermineBestPrograms.GetProgram(Searchsize);
                }
                else
                {
                    this.determineBestReduceProgram = provider.DetermineBestReducePrograms!.GetProgram(Searchsize);
                }
            }
            else
                this.Output = new float[outputSize];

            // The device buffer flags hold no host-mapping hint, so the output buffer is a plain
            // read-write buffer whichever search reads it.
            this.OutputBuffer = CommandQueue.AllocateBuffer<float>(
                DeviceBufferFlags.MemReadWrite,
                outputSize,
                RunType.Blocking
            );
            if (this.useDetermineBestKernel)
            {
                // Single BestResult slot that the device search kernels write and
                // correlateInternal copies back.
                this.ResultBuffer = CommandQueue.AllocateBuffer<BestResult>(DeviceBufferFlags.MemReadWrite, 1, RunType.Blocking);
            }

            this.deviceCache = new Dictionary<DataRaster<float, SimpleBandData<float>>, DeviceBuffer<float>>();
        }

        protected override BestResult correlateInternal(
            DataRaster<float, SimpleBandData<float>> masterRasterData,
            DataRaster<float, SimpleBandData<float>> slaveRasterData,
            in CorrelateKernelArgs args
        )
        {
            // Both rasters go through GetDeviceData, so only the first call for a raster pays for
            // an upload.
            correlateProgram.LaunchCorrelateKernel(
                CommandQueue,
                GetDeviceData(masterRasterData),
                GetDeviceData(slaveRasterData),
                OutputBuffer,
                in args
            );

            // Waits for the correlate kernel so the output plane is complete before either search
            // reads it.
            CommandQueue.Finish();

            BestResult results;
            if (this.useDetermineBestKernel)
            {
                if (this.determineBestProgram != null)
                {
                    determineBestProgram.LaunchKernel(
                        CommandQueue,
                        OutputBuffer,
                        ResultBuffer!
                    );
                }
                else
                {
                    determineBestReduceProgram!.LaunchKernel(
                        CommandQueue,
                        OutputBuffer,
                        ResultBuffer!
                    );
                }
                // Second wait makes sure the search kernel has written ResultBuffer before the
                // blocking copy reads it.
                CommandQueue.Finish();

                CommandQueue.CopyToHost(&results, ResultBuffer!, 1, RunType.Blocking);
            }
            else
            {
                // Output is pinned so the blocking copy and the host search can use a raw pointer;
                // the host search writes the best result straight into the local.
                fixed (float* ptr = Output)
                {
                    CommandQueue.CopyToHost(ptr, OutputBuffer, Output!.Length, RunType.Blocking);
                    DetermineBestKernel.determineBest(ptr, Searchsize.X, Searchsize.Y, &results);
                }
            }

            return results;
        }

        /// <summary>
        /// Copies DataRaster data to device or returns cached instance
        /// </summary>
        /// <param name="raster">Instance to copy</param>
        /// <returns>Device buffer</returns>
        public DeviceBuffer<float> GetDeviceData(DataRaster<float, SimpleBandData<float>> raster)
        {
            // A raster already in the cache is returned without copying again, so pixel changes
            // made after the first upload are not seen until ClearCache empties the cache.
            if (!this.deviceCache.TryGetValue(raster, out var buffer))
            {
                int size = raster.Width * raster.Height;

                buffer = this.CommandQueue.AllocateBuffer<float>(
                    DeviceBufferFlags.MemReadOnly,
                    size,
                    RunType.Blocking
                );
                // Only band 0 is uploaded, read as one contiguous block of Width times Height
                // floats.
                using var pixels = raster[0].TryGetSingleBlockPixels();
                fixed (float* ptr = pixels.GetSpan().CreateContinuousReadOnlySpan())
                {
                    this.CommandQueue.CopyFromHost(buffer, ptr, size, RunType.Blocking);
                }

                this.deviceCache.Add(raster, buffer);
            }
            return buffer;
        }

        public override void ClearCache()
        {
            base.ClearCache();

            // Frees are queued on this worker's queue, then the dictionary is emptied so the next
            // GetDeviceData call uploads afresh.
            foreach (var buffer in deviceCache.Values)
            {
                buffer.FreeAsync(CommandQueue);
            }
            this.deviceCache.Clear();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Buffers are freed through the queue before that queue is disposed.
            OutputBuffer.FreeAsync(CommandQueue);
            ResultBuffer?.FreeAsync(CommandQueue);
            CommandQueue.Dispose();
        }
    }
}
