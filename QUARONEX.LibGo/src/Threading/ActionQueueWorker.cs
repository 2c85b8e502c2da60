using System.Runtime.ExceptionServices;

namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs queued actions on the thread pool with at most the given number of them at the same
/// time; WaitForAllToFinish blocks until every queued action has run and rethrows the first
/// exception one of them threw.
/// </summary>
public sealed class ActionQueueWorker
{
    private readonly SemaphoreSlim slots;
    private readonly object countLock = new();
    private int pending;
    private ExceptionDispatchInfo firstError;

    public ActionQueueWorker(int threadCount)
    {
        slots = new SemaphoreSlim(Math.Max(1, threadCount));
    }

    public void QueueWorkItem(Action action)
    {
        lock (countLock)
            pending++;
        Task.Run(async () =>
        {
            await slots.WaitAsync().ConfigureAwait(false);
            try
            {
                action();
            }
            catch (Exception e)
            {
                lock (countLock)
                    firstError ??= ExceptionDispatchInfo.Capture(e);
            }
            finally
            {
                slots.Release();
                lock (countLock)
                {
                    pending--;
                    Monitor.PulseAll(countLock);
                }
            }
        });
    }

    public void WaitForAllToFinish()
    {
        ExceptionDispatchInfo error;
        lock (countLock)
        {
            while (pending > 0)
                Monitor.Wait(countLock);
            error = firstError;
            firstError = null;
        }
        error?.Throw();
    }
}
