/*
 * Owns the device context and compiled morphology program shared by all workers it creates; each
 * worker makes its own queue from that context. Dispose releases the program before the context it
 * was built in.
 */
using QUARONEX.LibGo.ComputeDevice;

namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public class DeviceMorphImageKernelWorkerProvider : MorphImageKernelWorkerProvider
    {
        public readonly DeviceContext Context;
        public readonly DeviceMorphOpProgram Program;

        public DeviceMorphImageKernelWorkerProvider(ComputeDeviceId deviceId)
        {
            Context = deviceId.CreateContext();
            Program = new DeviceMorphOpProgram(Context);
        }

        public override MorphImageKernelWorker CreateWorker() => new DeviceMorphImageKernelWorker(this);

        public override void Dispose()
        {
            base.Dispose();
            Program.Dispose();
            Context.Dispose();
        }
    }
}
