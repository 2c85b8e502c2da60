/*
 * Host implementation of the morphology benchmark: each image row is one parallel task, capped at
 * the configured worker thread count. It uses the MorphOpKernels routines whose names the device
 * program also uses for its kernels. Any operation other than Dilate runs the erode kernel.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public class BasicMorphImageKernelWorker : MorphImageKernelWorker
    {
        public override unsafe void MorphImage(byte* inputPtr, int width, int height, MorphImageOp op, int size, byte* outputPtr)
        {
            //determine if dilatie or erosion
            if (op == MorphImageOp.Dilate)
            {
                // Each task writes only its own row of outputPtr, so threads never write the same
                // pixels, while inputPtr is only read.
                Parallel.For(
                    0,
                    height,
                    new ParallelOptions() { MaxDegreeOfParallelism = ApplicationInfo.WorkerThreadCount },
                    y => MorphOpKernels.dilate(new IndexStartEnd(width), y, inputPtr, width, height, size, outputPtr)
                );
            }
            else
            {
                Parallel.For(
                    0,
                    height,
                    new ParallelOptions() { MaxDegreeOfParallelism = ApplicationInfo.WorkerThreadCount },
                    y => MorphOpKernels.erode(new IndexStartEnd(width), y, inputPtr, width, height, size, outputPtr)
                );
            }
        }
    }
}
