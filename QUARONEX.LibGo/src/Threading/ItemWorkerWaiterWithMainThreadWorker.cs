using System.Collections.Concurrent;

namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs the entries on pool threads, each through a worker that is free at that moment (so each worker runs one
/// entry at a time), and each finished entry then through the main-thread worker on the calling thread, so what that
/// worker does needs no locking. RunWorkItems returns when all entries are done; after a failure no further entries
/// are started and the first failure is thrown once the running ones are done.
/// </summary>
public sealed class ItemWorkerWaiterWithMainThreadWorker<TEntry>
{
    private readonly IItemWorker<TEntry>[] workers;
    private readonly IItemWorker<TEntry> mainThreadWorker;

    public ItemWorkerWaiterWithMainThreadWorker(IItemWorker<TEntry>[] workers, IItemWorker<TEntry> mainThreadWorker)
    {
        this.workers = workers;
        this.mainThreadWorker = mainThreadWorker;
    }

    public void RunWorkItems(TEntry[] entries)
    {
        using var freeWorkers = new BlockingCollection<IItemWorker<TEntry>>(new ConcurrentQueue<IItemWorker<TEntry>>(workers));
        using var finished = new BlockingCollection<(TEntry Entry, Exception Failure)>();
        Exception failure = null;
        int started = 0, done = 0;
        while (true)
        {
            while (failure == null && started < entries.Length && freeWorkers.TryTake(out var worker))
            {
                var entry = entries[started++];
                Task.Run(() =>
                {
                    Exception exc = null;
                    try
                    {
                        worker.RunWorkItem(entry);
                    }
                    catch (Exception e)
                    {
                        exc = e;
                    }
                    freeWorkers.Add(worker);
                    finished.Add((entry, exc));
                });
            }
            if (done == started)
                break;

            var (finishedEntry, entryFailure) = finished.Take();
            done++;
            if (entryFailure != null)
                failure ??= entryFailure;
            else if (failure == null)
            {
                try
                {
                    mainThreadWorker.RunWorkItem(finishedEntry);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }
        }
        if (failure != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(failure);
    }
}
