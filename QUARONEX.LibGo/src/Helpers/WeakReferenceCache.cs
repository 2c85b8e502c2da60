/*
 * Interns instances of T. Cached returns a live, Equals-equal instance already cached, and
 * otherwise records the given item through a weak reference and returns it. Entries are bucketed
 * by GetHashCode in a dictionary, each bucket a singly linked chain of nodes, and every access
 * locks that dictionary. Dead references are pruned by Remove, by CleanUp, and after every
 * cleanupEvery insertions when that value is positive. RemoveSafely wraps Remove, skipping null
 * arguments and logging any exception instead of throwing it.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Helpers;

public static class WeakReferenceCache
{
    public static void RemoveSafely<T>(WeakReferenceCache<T>? cache, T? item)
        where T : class, IEquatable<T>
    {
        try
        {
            if (cache != null && item != null)
                cache.Remove(item);
        }
        catch (Exception ex)
        {
            // A failure while logging is also swallowed, so the helper does not throw.
            try { GlobalLog.LogWarning(ex); }
            catch { /* ignore */ }
        }
    }
}

public class WeakReferenceCache<T> where T : class, IEquatable<T>
{
    #region Class
    /// <summary>
    /// One link of a bucket chain; removals copy the successor into a node, so the head object
    /// stored in the dictionary stays the same.
    /// </summary>
    private class Node
    {
        public System.WeakReference<T> Reference;
        public Node? Next;
    }
    #endregion

    #region Vars
    /// <summary>
    /// Zero or negative disables automatic cleanup.
    /// </summary>
    private readonly int cleanupEvery;
    /// <summary>
    /// Insertions since the last cleanup, counted only when cleanupEvery is positive.
    /// </summary>
    private int cacheCount = 0;
    private readonly Dictionary<int, Node> references = new(); 
    #endregion

    #region ctor
    public WeakReferenceCache(int cleanupEvery = 0)
    {
        this.cleanupEvery = cleanupEvery;
    } 
    #endregion

    /// <summary>
    /// Counts distinct hash-code buckets, not cached items.
    /// </summary>
    public int HashCodeCount { get { lock (references) return references.Count; } }

    public T Cached(T item)
    {
        int key = item.GetHashCode();
        lock (references)
        {
            if (references.TryGetValue(key, out var node))
            {
                var current = node;
                do
                {
                    // Dead entries are skipped here but not removed.
                    if (current.Reference.TryGetTarget(out var cached) && item.Equals(cached))
                        return cached;

                    current = current.Next;
                }
                while (current != null);
                // The new item takes over the head node, and the old head's contents move into a
                // new second node, so a chain A→B becomes item→A→B.
                Node n = new()
                {
                    Reference = node.Reference,
                    Next = node.Next
                };
                node.Reference = new WeakReference<T>(item);
                node.Next = n;
            }
            else
            {
                references.Add(key, new Node() { Reference = new WeakReference<T>(item) });
            }

            // Only misses reach this point; with cleanupEvery 100, every 100th new item triggers a
            // prune.
            if (cleanupEvery > 0)
            {
                cacheCount++;
                if (cacheCount >= cleanupEvery)
                    cleanUp();
            }            
        }

        return item;
    }

    /// <summary>
    /// The caller must hold the lock on references.
    /// </summary>
    private void cleanUp()
    {
        List<int>? emptyReferences = null;
        foreach (var reference in references)
        {
            Node? root = reference.Value;
            Node? last = null;
            var current = root;
            do
            {
                // A dead node is overwritten with its successor, and current is not advanced, so
                // the copied reference is checked next.
                if (!current.Reference.TryGetTarget(out _))
                {
                    var next = current.Next;
                    if (next != null)
                    {
                        current.Reference = next.Reference;
                        current.Next = next.Next;
                    }
                    else
                    {
                        // A dead tail is unlinked from its predecessor; if it is the only node
                        // left, the key is collected and removed after the loop, because the
                        // dictionary cannot change while it is being enumerated.
                        if (last != null)
                            last.Next = null;
                        else
                        {
                            emptyReferences ??= [];
                            emptyReferences.Add(reference.Key);
                        }
                        break;
                    }
                }
                else
                {
                    last = current;
                    current = last.Next;
                }
            }
            while (current != null);
        }

        if (emptyReferences != null)
        {
            foreach (var key in emptyReferences)
                references.Remove(key);
        }

        cacheCount = 0;
    }

    public void CleanUp()
    {
        lock (references)
            cleanUp();
    }

    public void Remove(T item)
    {
        int key = item.GetHashCode();
        lock (references)
        {
            if (references.TryGetValue(key, out var node))
            {
                Node? last = null;
                var current = node;
                do
                {
                    // The == on a class-constrained generic compares references, so an equal but
                    // distinct instance is not removed; dead nodes met along the way are pruned
                    // too.
                    if (!current.Reference.TryGetTarget(out var cached) || item == cached)
                    {
                        var next = current.Next;
                        if (next != null)
                        {
                            current.Reference = next.Reference;
                            current.Next = next.Next;
                        }
                        else
                        {
                            // Outside enumeration, an emptied bucket can be removed at once.
                            if (last != null)
                                last.Next = null;
                            else
                                references.Remove(key);
                            break;
                        }
                    }
                    else
                    {
                        last = current;
                        current = last.Next;
                    }
                }
                while (current != null);
            }
        }
    }
}
