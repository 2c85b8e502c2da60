namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs the worker on many entries in parallel and hands each finished entry to the receiver, one
/// at a time, so the receiver need not be thread safe (the union workers of the geometry operators
/// gather their partial results this way).
/// </summary>
public sealed class ThreadSafeItemsWorker<TEntry>
{
    private readonly IItemWorker<TEntry> worker;
    private readonly IItemWorker<TEntry> receiver;
    private readonly object receiverLock = new();

    public ThreadSafeItemsWorker(IItemWorker<TEntry> worker, IItemWorker<TEntry> receiver)
    {
        this.worker = worker;
        this.receiver = receiver;
    }

    /// <summary>
    /// Returns when every entry has been worked and received; at most maxThreads entries are
    /// worked at a time.
    /// </summary>
    public void RunWorkItems(IEnumerable<TEntry> entries, int maxThreads)
    {
        Parallel.ForEach(entries, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, maxThreads) }, entry =>
        {
            worker.RunWorkItem(entry);
            lock (receiverLock)
            {
                receiver.RunWorkItem(entry);
            }
        });
    }
}
