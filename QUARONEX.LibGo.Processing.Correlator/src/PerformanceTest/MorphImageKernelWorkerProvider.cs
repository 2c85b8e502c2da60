/*
 * Factory base for morphology workers; disposal does nothing unless a subclass overrides it.
 */
namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public abstract class MorphImageKernelWorkerProvider : IDisposable
    {
        public abstract MorphImageKernelWorker CreateWorker();
        public virtual void Dispose() { }
    }
}
