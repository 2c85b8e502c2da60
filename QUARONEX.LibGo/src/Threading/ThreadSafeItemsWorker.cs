namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs the worker on the items in parallel and hands each finished item to the receiver, one at a
/// time, so the receiver needs no locking of its own.
/// </summary>
public sealed class ThreadSafeItemsWorker<TEntry>
{
    private readonly IItemWorker<TEntry> worker;
    private readonly IItemWorker<TEntry> receiver;
    private readonly object receiverLock = new object();

    public ThreadSafeItemsWorker(IItemWorker<TEntry> worker, IItemWorker<TEntry> receiver)
    {
        this.worker = worker;
        this.receiver = receiver;
    }

    /// <summary>
    /// Returns when every item has been worked and received; a failure of either is thrown here.
    /// </summary>
    public void RunWorkItems(IEnumerable<TEntry> items, int threadCount)
    {
        Parallel.ForEach(items, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, threadCount) }, item =>
        {
            worker.RunWorkItem(item);
            lock (receiverLock)
                receiver.RunWorkItem(item);
        });
    }
}
