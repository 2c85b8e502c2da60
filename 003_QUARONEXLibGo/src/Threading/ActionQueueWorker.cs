using System;
using System.Collections.Generic;
using System.Threading;

namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs queued actions on up to threadCount thread-pool threads at a time; WaitForAllToFinish
/// blocks until the queue is empty and nothing runs, then throws the first failure of an action.
/// </summary>
public sealed class ActionQueueWorker
{
    private readonly int threadCount;
    private readonly Queue<Action> queue = new();
    private readonly object lockObj = new();
    private int running;
    private Exception? error;

    public ActionQueueWorker(int threadCount)
    {
        this.threadCount = Math.Max(1, threadCount);
    }

    public void QueueWorkItem(Action action)
    {
        lock (lockObj)
        {
            queue.Enqueue(action);
            if (running < threadCount)
            {
                running++;
                ThreadPool.QueueUserWorkItem(_ => work());
            }
        }
    }

    public void WaitForAllToFinish()
    {
        lock (lockObj)
        {
            while (running > 0 || queue.Count > 0)
                Monitor.Wait(lockObj);
            if (error != null)
            {
                var e = error;
                error = null;
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e);
            }
        }
    }

    private void work()
    {
        while (true)
        {
            Action action;
            lock (lockObj)
            {
                if (queue.Count == 0)
                {
                    running--;
                    Monitor.PulseAll(lockObj);
                    return;
                }
                action = queue.Dequeue();
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                lock (lockObj)
                    error ??= ex;
            }
        }
    }
}
