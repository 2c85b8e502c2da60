/*
 * Compiles the morphology kernels from an embedded source resource and launches dilate or erode
 * over a 2D grid that covers the image. The kernel names come from nameof on the C# MorphOpKernels
 * methods.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public unsafe class DeviceMorphOpProgram : DeviceProgram
    {
        private readonly DeviceKernelEx dilateKernel;
        private readonly DeviceKernelEx erodeKernel;

        public DeviceMorphOpProgram(DeviceContext context)
            : base(context, new DeviceProgramSource(DeviceProgramFlags.None, new DeviceProgramSourceEntry[] { new DeviceProgramSourceEntry(ResLibGoProcessingCorrelator.MorphOpKernels, "ResLibGoProcessingCorrelator.MorphOpKernels") })) //search "MorphOpKernels" too keep the names in sync
        {
            dilateKernel = new DeviceKernelEx(this, nameof(MorphOpKernels.dilate));
            erodeKernel = new DeviceKernelEx(this, nameof(MorphOpKernels.erode));
        }

        public override void Dispose()
        {
            dilateKernel.Dispose();
            erodeKernel.Dispose();
            base.Dispose();
        }

        public void LaunchKernel(DeviceCommandQueue commandQueue, MorphImageOp op, in (DeviceBufferPtr<byte> inputPtr, int width, int height, int size, DeviceBufferPtr<byte> outputPtr) args)
        {
            // Any op other than Dilate selects erode.
            var kernel = op == MorphImageOp.Dilate ? dilateKernel : erodeKernel;

            var totalSize = new Index2(args.width, args.height);
            var size = WorkGroupSizeHelper.GetOptimal2DWorkSize(totalSize, Context.WarpSize, kernel.PreferredWorkGroupSize);
            // Counts work groups per axis, rounded up so the grid covers every pixel; if the
            // helper picked 16 by 16 for a 2000 by 1000 image, the grid would be 125 by 63 groups,
            // the last row reaching 1008 pixels.
            var gridSize = totalSize.DivRoundUp(size);

            Context.LaunchKernel(commandQueue, kernel, new KernelGrid(gridSize, size), args);
        }
    }
}
