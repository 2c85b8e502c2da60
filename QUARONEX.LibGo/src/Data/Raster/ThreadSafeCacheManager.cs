/*
 * Keeps cached blocks in a doubly linked list between two sentinel nodes, together with a running
 * byte count, and asks blocks at the front to unload whenever the count exceeds the limit.
 * RegisterBlock adds the block's size and appends it before End, so new blocks join at the end
 * while eviction starts at the front; UnregisterBlock unlinks it and subtracts its size. List
 * links change only under lockObject, while byte counts use Interlocked operations. Separately,
 * the manager records its users and, while it has at least one, lists itself in a static registry
 * of weak references that GetUsedCacheManagers reports.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class ThreadSafeCacheManager
    {
        /// <summary>
        /// Limit of the shared Global manager.
        /// </summary>
        public const int MAX_GLOBAL_CACHE_IN_MB = 1000;

        private long maxCachedBytes;
        private readonly string name;


        /// <summary>
        /// Keyed by each manager's own KeyObject; weak references let a registered manager still be
        /// collected.
        /// </summary>
        private static readonly Dictionary<KeyObject, WeakReference<ThreadSafeCacheManager>> _usedCacheManagers = new Dictionary<KeyObject, WeakReference<ThreadSafeCacheManager>>();

        /// <summary>
        /// Managers collected while still registered, which happens when their users were never all
        /// removed, are counted in finalizedButUsedCacheManagers instead of being returned.
        /// </summary>
        public static List<ThreadSafeCacheManager> GetUsedCacheManagers(out int finalizedButUsedCacheManagers)
        {
            lock (_usedCacheManagers)
            {
                finalizedButUsedCacheManagers = 0;
                List<ThreadSafeCacheManager> managers = new List<ThreadSafeCacheManager>(_usedCacheManagers.Count);
                foreach (var weakManager in _usedCacheManagers.Values)
                {
                    if (weakManager.TryGetTarget(out var manager))
                        managers.Add(manager);
                    else
                        finalizedButUsedCacheManagers++;
                }
                return managers;
            }
        }

        public static readonly ThreadSafeCacheManager Global = new ThreadSafeCacheManager("Global CacheManager", MAX_GLOBAL_CACHE_IN_MB);

        public readonly CachedBlockSentinelStart Start;
        public readonly CachedBlockSentinelEnd End;

        public readonly object lockObject = new object();

        public ThreadSafeCacheManager(string name, int maxCachedMB)
        {
            this.name = name;
            // The long literals keep the product out of int range: 1000 MB gives 1000 * 1024 *
            // 1024 = 1,048,576,000 bytes.
            maxCachedBytes = maxCachedMB * 1024L * 1024L;

            Start = new CachedBlockSentinelStart();
            End = new CachedBlockSentinelEnd();
            Start.next = End;
            End.prev = Start;
        }

        public int MaxCachedMB
        {
            // Integer division truncates, so 1.5 MB of limit reads back as 1.
            get => (int)(Interlocked.Read(ref maxCachedBytes) / 1024 / 1024);
            set
            {
                Interlocked.Exchange(ref maxCachedBytes, (long)value * 1024 * 1024);
                // Adding zero bytes runs the eviction loop at once, so lowering the limit below
                // the current usage unloads blocks immediately.
                AddBytes(0);
            }
        }

        /// <summary>
        /// The lock is held across each yield, from the first MoveNext until the enumeration ends
        /// or the enumerator is disposed, and must be released on the thread that took it.
        /// </summary>
        public IEnumerable<BaseCachedBlock> EntriesFromStart
        {
            get
            {
                lock (lockObject)
                {
                    BaseCachedBlock tmp = Start.next;
                    while (!ReferenceEquals(tmp, End))
                    {
                        yield return tmp;
                        tmp = tmp.next;
                    }
                }
            }
        }

        public IEnumerable<BaseCachedBlock> EntriesFromEnd
        {
            get
            {
                lock (lockObject)
                {
                    BaseCachedBlock tmp = End.prev;
                    while (!ReferenceEquals(tmp, Start))
                    {
                        yield return tmp;
                        tmp = tmp.prev;
                    }
                }
            }
        }

        public long CachedBytes => Interlocked.Read(ref cachedBytes);

        public int CachedMB => (int)(Interlocked.Read(ref cachedBytes) / 1024 / 1024);

        private long cachedBytes = 0;

        private readonly KeyObject cacheManagerKeyObject = new KeyObject();
        private readonly Dictionary<KeyObject, WeakReference> _usedBy = new Dictionary<KeyObject, WeakReference>();

        /// <summary>
        /// Bytes are added before the check; each pass re-reads the front block and the limit under
        /// the lock, and the loop ends once the count is within the limit or the list is empty.
        /// TryUnloadBlock runs outside the lock. Example: limit 100 MB, 99 MB cached, a 2 MB block
        /// registers, giving 101 MB, so front blocks are unloaded until at most 100 MB remain.
        /// </summary>
        private void AddBytes(int bytes)
        {
            Interlocked.Add(ref cachedBytes, bytes);
            bool overLimit = CachedBytes > Interlocked.Read(ref maxCachedBytes);
            while (overLimit)
            {
                BaseCachedBlock toRemove;
                lock (lockObject)
                {
                    toRemove = Start.next;
                    overLimit = CachedBytes > Interlocked.Read(ref maxCachedBytes) && !ReferenceEquals(toRemove, End);
                }
                if (overLimit)
                    toRemove.TryUnloadBlock();
            }
        }

        /// <summary>
        /// Subtracting never triggers eviction.
        /// </summary>
        private void RemoveBytes(int bytes)
        {
            Interlocked.Add(ref cachedBytes, -bytes);
        }

        public void RegisterBlock(BaseCachedBlock block)
        {
            // Bytes are counted before the block is linked, so eviction triggered by this
            // registration cannot pick the new block itself.
            AddBytes(block.SizeInBytes);
            lock (lockObject)
            {
                // Inserts just before the End sentinel.
                block.prev = End.prev;
                block.next = End;
                block.prev.next = block;
                End.prev = block;
            }
        }

        public void UnregisterBlock(BaseCachedBlock block)
        {
            lock (lockObject)
            {
                // Requires the block to be currently linked; its links are cleared afterwards.
                block.prev.next = block.next;
                block.next.prev = block.prev;
                block.prev = null;
                block.next = null;
            }
            RemoveBytes(block.SizeInBytes);
        }

        /// <summary>
        /// A repeated key is ignored; the first user puts this manager into the static registry.
        /// lockObject is always taken before the registry lock, as in RemoveUser.
        /// </summary>
        public void AddUser(KeyObject keyObject, object user)
        {
            lock (lockObject)
            {
                if (!_usedBy.ContainsKey(keyObject))
                {
                    if (_usedBy.Count == 0)
                    {
                        lock (_usedCacheManagers)
                            _usedCacheManagers.Add(cacheManagerKeyObject, new WeakReference<ThreadSafeCacheManager>(this));
                    }
                    _usedBy.Add(keyObject, new WeakReference(user));
                }
            }
        }

        /// <summary>
        /// Removing an unknown key still runs the empty check, and once no users remain the manager
        /// leaves the registry, logging a warning if blocks are still cached.
        /// </summary>
        public void RemoveUser(KeyObject keyObject)
        {
            lock (lockObject)
            {
                _usedBy.Remove(keyObject);
                if (_usedBy.Count == 0)
                {
                    lock (_usedCacheManagers)
                        _usedCacheManagers.Remove(cacheManagerKeyObject);

                    if (!ReferenceEquals(Start.next, End))
                        GlobalLog.LogWarning("CacheManager is not used any more, but still has cached entries!");
                }
            }
        }

        public string Name => name;

        /// <summary>
        /// Walks the whole list under the lock, so the cost grows with the number of cached blocks.
        /// </summary>
        public int GetEntryCnt()
        {
            int entryCnt = 0;
            lock (lockObject)
            {
                for (BaseCachedBlock e = Start.next; !ReferenceEquals(e, End); e = e.next)
                    entryCnt++;
            }
            return entryCnt;
        }

        /// <summary>
        /// Users are held weakly; those already collected are counted in notCleanlyDisposed instead
        /// of being returned.
        /// </summary>
        public List<object> GetUsedBy(out int notCleanlyDisposed)
        {
            lock (lockObject)
            {
                notCleanlyDisposed = 0;
                List<object> list = new List<object>(_usedBy.Count);
                foreach (var weak in _usedBy.Values)
                {
                    var o = weak.Target;
                    if (o != null)
                        list.Add(o);
                    else
                        notCleanlyDisposed++;
                }
                return list;
            }
        }

        public int UsedByCount
        {
            get
            {
                lock (lockObject)
                    return _usedBy.Count;
            }
        }


    }
}
