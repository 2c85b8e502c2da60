using System.Collections;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Owns a set of disposables plus a child Disposables per keyed object, so a value's resources can
/// be released when the value is replaced.
/// </summary>
public sealed class Disposables : IDisposable
{
    private readonly HashSet<IDisposable> disposables = new();
    private readonly Dictionary<object, Disposables> subDisposables = new();

    public bool Add(IDisposable disposable)
    {
        return disposables.Add(disposable);
    }

    public void AddRange(IEnumerable<IDisposable> disposables)
    {
        foreach (var disposable in disposables)
            this.disposables.Add(disposable);
    }

    public bool RemoveAndDispose(IDisposable disposable)
    {
        // Remove() won't call the IDisposable.Dispose() method, so, with a success Remove() we Dispose explicitly.
        if (disposables.Remove(disposable))
        {
            disposable.Dispose();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps ownership in step with a value change: old disposables and their sub-disposables are
    /// released, new ones are taken over. For lists, only elements that differ are touched; an
    /// element in both lists keeps its registration.
    /// </summary>
    public void Replace(object oldValue, object newValue)
    {
        UniqueList<object> oldValues = null;
        if (oldValue is IList oldList)
        {
            var v = new UniqueList<object>();
            // Nulls are dropped so they never reach Contains or the sub-disposables lookup.
            v.AddRange(oldList.Cast<object>().Where(static o => o != null));
            oldValues = v;
        }

        // Don't replace, if the values are the same.
        if (oldValue != newValue)
        {
            // Old IDisposable value?
            // Remove IDisposable.
            if (oldValue is IDisposable oldIDisposable)
            {
                RemoveAndDispose(oldIDisposable);
            }

            // Remove any sub-disposables.
            if (oldValue is not null)
            {
                RemoveAndDisposeSubDisposables(oldValue);
            }

            if (newValue is IDisposable newIDisposable)
            {
                Add(newIDisposable);
            }
        }
        
        UniqueList<object> newValues = null;
        if (newValue is IList newList)
        {
            var v = new UniqueList<object>();
            v.AddRange(newList.Cast<object>().Where(static o => o != null));
            newValues = v;
        }

        if (oldValues != null)
        {
            foreach (var v in oldValues)
            {
                if(newValues == null || !newValues.Contains(v))
                {
                    // Old IDisposable value in list was not in new list?
                    // Remove IDisposable.
                    if (v is IDisposable vIDisposable)
                    {
                        RemoveAndDispose(vIDisposable);
                    }

                    // Remove any sub-disposables.
                    RemoveAndDisposeSubDisposables(v);
                }
            }
        }

        if (newValues != null)
        {
            foreach (var v in newValues)
            {
                if(oldValues == null || !oldValues.Contains(v))
                {
                    // New IDisposable value in list was not in old list?
                    // Add IDisposable.
                    if (v is IDisposable vIDisposable)
                    {
                        Add(vIDisposable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates a sub-<see cref="Disposables"/> for the given object.
    /// </summary>
    /// <remarks>
    /// The sub-disposables will be disposed if <see cref="Replace(object, object)"/> is called before <see cref="Dispose()"/>.
    /// </remarks>
    public Disposables CreateSubDisposables(object obj)
    {
        var subDispose = new Disposables();
        // Throws if obj already has sub-disposables; use GetOrCreateSubDisposables when that may
        // happen.
        subDisposables.Add(obj, subDispose);
        return subDispose;
    }

    /// <summary>
    /// Gets or creates a sub-<see cref="Disposables"/> for the given object.
    /// </summary>
    public Disposables GetOrCreateSubDisposables(object obj)
    {
        return subDisposables.TryGetValue(obj, out var subDispose) ? subDispose : CreateSubDisposables(obj);
    }

    /// <summary>
    /// Removes and disposes a sub-<see cref="Disposables"/>.
    /// </summary>
    public bool RemoveAndDisposeSubDisposables(object obj)
    {
        if (subDisposables.TryGetValue(obj, out var disposables))
        {
            disposables.Dispose();
            // Removed after disposing so the lookup key stays valid during Dispose.
            subDisposables.Remove(obj);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Disposes own items before children; the collections are cleared so a second call disposes
    /// nothing again.
    /// </summary>
    public void Dispose()
    {
        foreach (var disposable in disposables)
        {
            disposable.Dispose();
        }
        disposables.Clear();
        foreach (var disposable in subDisposables.Values)
        {
            disposable.Dispose();
        }
        subDisposables.Clear();
    }
}
