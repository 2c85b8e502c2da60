/*
 * Provider that hands out host-only morphology workers and holds nothing to release.
 */
namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public class BasicMorphImageKernelWorkerProvider : MorphImageKernelWorkerProvider
    {
        public override MorphImageKernelWorker CreateWorker() => new BasicMorphImageKernelWorker();
    }
}
