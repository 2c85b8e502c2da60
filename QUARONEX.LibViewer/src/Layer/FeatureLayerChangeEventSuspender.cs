/*
 * Batches change objects while one or more suspensions are active and processes them straight away
 * otherwise. When the last suspension ends, the collected list is taken under a lock and
 * StopCollecting is called on each entry; ProcessChanges and a single ChangesProcessedEvent for
 * the whole batch then run outside the lock. Base CollectableChanges members are empty virtual
 * hooks for subclasses.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Layer;

public class ChangeEventSuspender
{
    /// <summary>
    /// Suspension depth. Suspend and Resume calls nest, so each Suspend needs a matching Resume.
    /// </summary>
    private volatile int suspended;

    public event Action<CollectableChanges[]> ChangesProcessedEvent;

    private readonly object lockObject = new();
    private readonly List<CollectableChanges> collectedChanges = new();

    public ChangeEventSuspender()
    {
    }

    public bool IsSuspended => suspended > 0;

    public void Suspend()
    {
        _ = Interlocked.Increment(ref suspended);
    }

    /// <summary>
    /// Example: Suspend twice, then Resume once leaves the depth at 1 and nothing is raised. A
    /// second Resume brings it to 0 and flushes the batch. An extra Resume goes below 0, which is
    /// reset to 0 and logged.
    /// </summary>
    public void Resume()
    {
        _ = Interlocked.Decrement(ref suspended);
        if (suspended == 0)
        {
            RaiseCollectedChangesEvents();
        }
        if (suspended < 0)
        {
            suspended = 0;
            GlobalLog.LogError("ChangeEventSuspender.Resume called too many times.");
        }
    }

    internal void RaiseCollectedChangesEvents()
    {
        CollectableChanges[] changesArray = null;
        lock (lockObject)
        {
            if (collectedChanges.Count > 0)
            {
                changesArray = collectedChanges.ToArray();
                collectedChanges.Clear();
                foreach (CollectableChanges change in changesArray)
                {
                    change.StopCollecting();
                }
            }
        }
        if (changesArray is not null)
        {
            foreach (CollectableChanges change in changesArray)
            {
                change.ProcessChanges();
            }
            ChangesProcessedEvent?.Invoke(changesArray);
        }
    }

    /// <summary>
    /// Changes whose Collected flag is already true are ignored. The base class never sets that
    /// flag; only subclasses can.
    /// </summary>
    public void HandleChanges(CollectableChanges changes)
    {
        CollectableChanges changesToProcessNow = null;
        lock (lockObject)
        {
            if (!changes.Collected)
            {
                if (IsSuspended)
                {
                    changes.StartCollecting();
                    collectedChanges.Add(changes);
                }
                else
                {
                    changesToProcessNow = changes;
                }
            }
        }
        if (changesToProcessNow is not null)
        {
            changesToProcessNow.ProcessChanges();
            ChangesProcessedEvent?.Invoke(new[] { changesToProcessNow });
        }
    }
}
public class CollectableChanges
{
    public bool Collected { get; protected set; }

    public virtual void StartCollecting()
    {
    }

    public virtual void StopCollecting()
    {
    }

    public virtual void ProcessChanges()
    {
    }
}
