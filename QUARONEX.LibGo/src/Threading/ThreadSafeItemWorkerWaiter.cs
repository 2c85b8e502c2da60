using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs the entries given to it on pool threads through the worker, at most maxParallel at a
/// time: RunWorkItem waits while that many are running. An entry that fails is logged.
/// </summary>
public sealed class ThreadSafeItemWorkerWaiter<TEntry>
{
    private readonly IItemWorker<TEntry> worker;
    private readonly SemaphoreSlim slots;
    private readonly int maxParallel;

    public ThreadSafeItemWorkerWaiter(IItemWorker<TEntry> worker, int maxParallel)
    {
        this.worker = worker;
        this.maxParallel = Math.Max(1, maxParallel);
        slots = new SemaphoreSlim(this.maxParallel, this.maxParallel);
    }

    public void RunWorkItem(TEntry entry)
    {
        slots.Wait();
        Task.Run(() =>
        {
            try
            {
                worker.RunWorkItem(entry);
            }
            catch (Exception exc)
            {
                GlobalLog.LogError(exc, "A queued work item failed.");
            }
            finally
            {
                slots.Release();
            }
        });
    }

    /// <summary>
    /// Waits until every entry given so far has been run.
    /// </summary>
    public void WaitForAllToFinish()
    {
        for (int i = 0; i < maxParallel; i++)
            slots.Wait();
        slots.Release(maxParallel);
    }
}
