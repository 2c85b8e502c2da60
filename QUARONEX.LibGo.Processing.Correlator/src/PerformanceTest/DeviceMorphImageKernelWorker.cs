/*
 * Runs the morphology benchmark on a compute device through the provider's shared program. Each
 * worker keeps its own queue plus an input and an output byte buffer sized for the last image.
 * MorphImage reallocates them only when width or height changes. It then uploads the input,
 * launches the kernel, waits and downloads the result.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public unsafe class DeviceMorphImageKernelWorker : MorphImageKernelWorker
    {
        private readonly DeviceMorphImageKernelWorkerProvider provider;
        private readonly DeviceCommandQueue commandQueue;

        private DeviceBuffer<byte> imgInBuf;
        private DeviceBuffer<byte> imgOutBuf;

        /// <summary>
        /// -1 never matches a real size, so the first call always allocates.
        /// </summary>
        private int lastWidth = -1;
        private int lastHeight = -1;

        public DeviceMorphImageKernelWorker(DeviceMorphImageKernelWorkerProvider provider)
        {
            this.provider = provider;
            this.commandQueue = provider.Context.CreateCommandQueue();
        }


        public override unsafe void MorphImage(byte* inputPtr, int width, int height, MorphImageOp op, int size, byte* outputPtr)
        {
            if (width != lastWidth || height != lastHeight)
            {
                // The old buffers are freed first; ClearCache also resets the remembered size,
                // which is set again just below.
                ClearCache();
                // One byte per pixel; a 2000 by 1000 image needs 2,000,000 bytes in each buffer.
                imgInBuf = commandQueue.AllocateBuffer<byte>(DeviceBufferFlags.MemReadOnly, width * height, RunType.Blocking);
                imgOutBuf = commandQueue.AllocateBuffer<byte>(DeviceBufferFlags.MemWriteOnly, width * height, RunType.Blocking);
                lastWidth = width;
                lastHeight = height;
            }

            //fillup buffers
            commandQueue.CopyFromHost(imgInBuf, inputPtr, width * height, RunType.Blocking);

            provider.Program.LaunchKernel(commandQueue, op, (imgInBuf, width, height, size, imgOutBuf));

            commandQueue.Finish(); //sync

            commandQueue.CopyToHost(outputPtr, imgOutBuf, width * height, RunType.Blocking);
        }

        public void ClearCache()
        {
            if (imgInBuf != null)
            {
                imgInBuf.FreeAsync(commandQueue);
                imgInBuf = null;
            }
            if (imgOutBuf != null)
            {
                imgOutBuf.FreeAsync(commandQueue);
                imgOutBuf = null;
            }
            // Resetting the remembered size makes the next MorphImage allocate new buffers instead
            // of using the freed ones.
            lastWidth = -1;
            lastHeight = -1;
        }

        public override void Dispose()
        {
            base.Dispose();
            ClearCache();
            this.commandQueue.Dispose();
        }
    }
}
