namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs the entries given to it on pool threads, each through a worker that is free at that moment, so each worker
/// runs one entry at a time: RunWorkItem waits while all workers are busy. WaitForAllToFinish waits for the running
/// entries and throws the first failure of an entry.
/// </summary>
public sealed class ItemWorkerWaiter<TEntry>
{
    private readonly Stack<IItemWorker<TEntry>> freeWorkers;
    private readonly SemaphoreSlim slots;
    private readonly int workerCount;
    private Exception failure;

    public ItemWorkerWaiter(IItemWorker<TEntry>[] workers)
    {
        freeWorkers = new Stack<IItemWorker<TEntry>>(workers);
        workerCount = workers.Length;
        slots = new SemaphoreSlim(workerCount, workerCount);
    }

    /// <summary>
    /// Runs the entry through a free worker; on the calling thread if <paramref name="runOnCallingThread"/> is set.
    /// </summary>
    public void RunWorkItem(TEntry entry, bool runOnCallingThread)
    {
        slots.Wait();
        IItemWorker<TEntry> worker;
        lock (freeWorkers)
            worker = freeWorkers.Pop();
        if (runOnCallingThread)
            run(worker, entry);
        else
            Task.Run(() => run(worker, entry));
    }

    private void run(IItemWorker<TEntry> worker, TEntry entry)
    {
        try
        {
            worker.RunWorkItem(entry);
        }
        catch (Exception exc)
        {
            Interlocked.CompareExchange(ref failure, exc, null);
        }
        finally
        {
            lock (freeWorkers)
                freeWorkers.Push(worker);
            slots.Release();
        }
    }

    public void WaitForAllToFinish()
    {
        for (int i = 0; i < workerCount; i++)
            slots.Wait();
        slots.Release(workerCount);
        var exc = Interlocked.Exchange(ref failure, null);
        if (exc != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(exc);
    }
}
