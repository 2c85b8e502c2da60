namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Supplies processor workers for correlation, used when no compute device is registered.
    /// </summary>
    public class BasicCorrelateKernelWorkerProvider : CorrelateKernelWorkerProvider
    {
        private int createdWorkerCount;

        public override CorrelateKernelWorker CreateWorker(int filtersize, int searchsizex, int searchsizey, double maxNoDataPerc)
        {
            return new BasicCorrelateKernelWorker($"CPU Worker [{Interlocked.Increment(ref createdWorkerCount)}]", filtersize, searchsizex, searchsizey, maxNoDataPerc);
        }
    }
}
