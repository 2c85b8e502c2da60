/*
 * Shares one device context among correlate workers and holds the compiled programs they draw
 * from. The constructor creates the context and a correlate program set built per filter size. It
 * also creates exactly one best-value program set: a reduce variant for GPU devices and a
 * per-search-size variant for other device types. CreateWorker hands this provider to each new
 * worker, which takes its queue and programs from here.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.ComputeDevice
{
    public class DeviceCorrelateKernelWorkerProvider : CorrelateKernelWorkerProvider
    {
        public readonly string DeviceName;
        public readonly DeviceContext Context;
        public readonly DeviceSpecializedProgram<int, DeviceCorrelateProgram> CorrelatePrograms;
        public readonly DeviceSpecializedProgram<Index2, DeviceDetermineBestProgram>? DetermineBestPrograms;
        public readonly DeviceDetermineBestReduceSpecializedProgram? DetermineBestReducePrograms;

        /// <summary>
        /// Incremented through Interlocked so workers created from several threads still get
        /// distinct numbers, starting at 1.
        /// </summary>
        private int createdWorkerCount;

        public DeviceCorrelateKernelWorkerProvider(ComputeDeviceId deviceId)
        {
            try
            {
                this.DeviceName = deviceId.FullName;
                this.Context = deviceId.CreateContext();
                this.CorrelatePrograms = new DeviceSpecializedProgram<int, DeviceCorrelateProgram>(
                    Context,
                    (context, filterSize) => new DeviceCorrelateProgram(context, filterSize)
                );
                if (deviceId.Type == ComputeDeviceType.GPU)
                {
                    DetermineBestReducePrograms = new DeviceDetermineBestReduceSpecializedProgram(Context);
                }
                else
                {
                    DetermineBestPrograms = new DeviceSpecializedProgram<Index2, DeviceDetermineBestProgram>(
                        Context,
                        (context, searchSize) => new DeviceDetermineBestProgram(context, searchSize)
                    );
                }
            }
            catch
            {
                // On any failure the partly built objects are released before the exception is
                // passed on; Dispose uses null checks because some fields may not be set yet.
                Dispose();
                throw;
            }
        }

        public override DeviceCorrelateKernelWorker CreateWorker(int filtersize, int searchsizex, int searchsizey, double maxNoDataPerc)
        {
            return new DeviceCorrelateKernelWorker(this, $"{DeviceName} Worker [{Interlocked.Increment(ref createdWorkerCount)}]", filtersize, searchsizex, searchsizey, maxNoDataPerc);
        }

        public override void Dispose()
        {
            base.Dispose();
            DetermineBestPrograms?.Dispose();
            DetermineBestReducePrograms?.Dispose();
            CorrelatePrograms?.Dispose();
            Context?.Dispose();
        }
    }
}
