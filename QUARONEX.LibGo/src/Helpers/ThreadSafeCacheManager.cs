using System;
using System.Collections.Generic;
using System.Threading;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Base class of a block that is cached and managed by a <see cref="ThreadSafeCacheManager"/>.
    /// </summary>
    public abstract class BaseCachedBlock
    {
        /// <summary>
        /// The links are read and changed only under the owning manager's lockObject. An
        /// unregistered block has both set to null.
        /// </summary>
        public BaseCachedBlock? next;
        public BaseCachedBlock? prev;
        public readonly int SizeInBytes;

        public abstract bool TryUnloadBlock();

        protected BaseCachedBlock(int sizeInBytes)
        {
            SizeInBytes = sizeInBytes;
        }
    }

    /// <summary>
    /// The list head. It is never unloaded, so TryUnloadBlock throws.
    /// </summary>
    public sealed class CachedBlockSentinelStart : BaseCachedBlock
    {
        public CachedBlockSentinelStart() : base(0)
        {
        }

        public override bool TryUnloadBlock()
        {
            throw new NotSupportedException();
        }
    }

    public sealed class CachedBlockSentinelEnd : BaseCachedBlock
    {
        public CachedBlockSentinelEnd() : base(0)
        {
        }

        public override bool TryUnloadBlock()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Used to manage the cached instances of <see cref="BaseCachedBlock"/>, and manage the maximum
    /// amount of memory used by cached instances.
    ///
    /// Currently held cached instances can be used via the EntriesFromStart and EntriesFromEnd properties. 
    ///
    /// The current cached amount of memory can be obtained via the CachedMB property, and the maximum cached
    /// amount can be determined via the MaxCachedMB property.
    /// </summary>
    public sealed class ThreadSafeCacheManager
    {
        /// <summary>
        /// Weak references, so that tracking a user does not keep it alive. A dead target counts as
        /// a user that did not call RemoveUser.
        /// </summary>
        private readonly Dictionary<KeyObject, WeakReference> _usedBy = new Dictionary<KeyObject, WeakReference>();

        /// <summary>
        /// Static registry of managers that have at least one user. Entries are added on the first
        /// AddUser and removed when the last user leaves.
        /// </summary>
        private static readonly Dictionary<KeyObject, WeakReference<ThreadSafeCacheManager>>
            _usedCacheManagers = new Dictionary<KeyObject, WeakReference<ThreadSafeCacheManager>>();

        private readonly KeyObject cacheManagerKeyObject = new KeyObject();

        private long cachedBytes;
        private long maxCachedBytes;
        private readonly string name;

        public readonly CachedBlockSentinelEnd End;
        public readonly object lockObject = new object();
        public readonly CachedBlockSentinelStart Start;

        /// <summary>
        /// Returns the live managers. It also counts registry entries whose manager was collected
        /// while still marked as used.
        /// </summary>
        public static List<ThreadSafeCacheManager> GetUsedCacheManagers(out int finalizedButUsedCacheManagers)
        {
            lock (_usedCacheManagers)
            {
                finalizedButUsedCacheManagers = 0;
                var result =
                    new List<ThreadSafeCacheManager>(_usedCacheManagers.Count);

                foreach (var cacheManagerRef in _usedCacheManagers.Values)
                {
                    ThreadSafeCacheManager? cacheManager;
                    if (cacheManagerRef.TryGetTarget(out cacheManager))
                    {
                        result.Add(cacheManager);
                    }
                    else
                    {
                        finalizedButUsedCacheManagers++;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Creates a <see cref="ThreadSafeCacheManager"/> with the specified amount of maximum allowed
        /// cached memory.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="maxCachedMB"></param>
        public ThreadSafeCacheManager(string name, int maxCachedMB)
        {
            this.name = name;
            // Stored as a long so that large MB budgets do not overflow. Example: 4096 MB gives
            // 4,294,967,296 bytes.
            maxCachedBytes = maxCachedMB * 1024L * 1024L;
            Start = new CachedBlockSentinelStart();
            End = new CachedBlockSentinelEnd();
            // Start and End sentinels mean that an empty list is Start.next == End. Insert and
            // remove then never need null checks at the ends.
            Start.next = End;
            End.prev = Start;
        }

        private static int GetDefaultGlobalMaxCachedMB()
        {
            var minValue = 512; // 512 mb is the default minimum used, if the available memory can not be queried.
            try
            {
                var constInfo = MemoryMetrics.GetMetrics();

                // One tenth of total memory in MB, but at least 512. Example: 16,384 MB total
                // gives 1638.
                return Math.Max(minValue, (int) (constInfo.Total / 1024 / 1024 / 10));
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Could not determine memory metrics.");
                return minValue;
            }
        }

        /// <summary>
        /// Returns a global <see cref="ThreadSafeCacheManager"/> that should be used to maintain global
        /// caches.
        /// Default value for maximum allowed memory is 1/10 of total RAM.
        /// </summary>
        public static readonly ThreadSafeCacheManager Global =
            new ThreadSafeCacheManager("Global CacheManager", GetDefaultGlobalMaxCachedMB());

        public int MaxCachedMB
        {
            get { return (int) (Interlocked.Read(ref maxCachedBytes) / 1024 / 1024); }
            set
            {
                Interlocked.Exchange(ref maxCachedBytes, value * 1024L * 1024L);
                // Adding zero bytes re-checks the new budget, so lowering the limit evicts blocks
                // right away.
                AddBytes(0);
            }
        }

        /// <summary>
        /// Returns all currently held cached <see cref="BaseCachedBlock"/> items, enumerated from start to end
        /// </summary>
        public IEnumerable<BaseCachedBlock> EntriesFromStart
        {
            get
            {
                // The lock is held while the caller enumerates. An unfinished enumeration keeps
                // the lock until it is disposed.
                lock (lockObject)
                {
                    var tmp = Start.next;
                    while (tmp != End)
                    {
                        yield return tmp;
                        tmp = tmp.next;
                    }
                }
            }
        }

        /// <summary>
        /// Returns all currently held cached <see cref="BaseCachedBlock"/> items, enumerated from end to start
        /// </summary>
        public IEnumerable<BaseCachedBlock> EntriesFromEnd
        {
            get
            {
                lock (lockObject)
                {
                    var tmp = End.prev;
                    while (tmp != Start)
                    {
                        yield return tmp;
                        tmp = tmp.prev;
                    }
                }
            }
        }

        public long CachedBytes
        {
            get { return Interlocked.Read(ref cachedBytes); }
        }

        public int CachedMB
        {
            get { return (int) (Interlocked.Read(ref cachedBytes) / 1024 / 1024); }
        }

        /// <summary>
        /// Evicts the oldest blocks (Start.next) until usage fits the budget or the list is empty.
        /// TryUnloadBlock is called outside the lock, because a block is expected to call
        /// UnregisterBlock, which takes the lock itself.
        /// </summary>
        private void AddBytes(int bytes)
        {
            Interlocked.Add(ref cachedBytes, bytes);
            var removeCached = Interlocked.Read(ref cachedBytes) > Interlocked.Read(ref maxCachedBytes);
            while (removeCached)
            {
                BaseCachedBlock next;
                lock (lockObject)
                {
                    next = Start.next;
                    removeCached = (Interlocked.Read(ref cachedBytes) > Interlocked.Read(ref maxCachedBytes)) &&
                                   (next != End);
                }

                if (removeCached)
                {
                    // If the block does not unregister, Start.next stays the same and the loop
                    // retries that block.
                    next.TryUnloadBlock();
                }
            }
        }

        private void RemoveBytes(int bytes)
        {
            Interlocked.Add(ref cachedBytes, -bytes);
        }

        /// <summary>
        /// This is called by a new cached block to get registered to this cache manager.
        /// </summary>
        /// <param name="block"></param>
        public void RegisterBlock(BaseCachedBlock block)
        {
            // Bytes are counted before linking, so eviction can run before the new block is in the
            // list. The new block is then not a candidate during its own registration.
            AddBytes(block.SizeInBytes);
            lock (lockObject)
            {
                // New blocks are appended before End. The list therefore runs from oldest (Start
                // side) to newest.
                block.prev = End.prev;
                block.next = End;
                block.prev!.next = block;
                End.prev = block;
            }
        }

        /// <summary>
        /// This is called by a cached block, before it gets unloaded in order to remove it from the
        /// cache-manager.
        /// </summary>
        /// <param name="block">
        /// Block to unregister. Must be a block that is currently registered or an exception might be thrown.
        /// </param>
        public void UnregisterBlock(BaseCachedBlock block)
        {
            lock (lockObject)
            {
                block.prev!.next = block.next;
                block.next!.prev = block.prev;
                block.prev = null;
                block.next = null; // this is just used to help debugging.
            }

            // Runs outside the lock. The counter is changed with Interlocked, so this is atomic on
            // its own.
            RemoveBytes(block.SizeInBytes);
        }

        public void AddUser(KeyObject keyObject, object user)
        {
            lock (lockObject)
            {
                // A duplicate key is ignored, and the original user reference is kept.
                if (!_usedBy.ContainsKey(keyObject))
                {
                    // The first user registers this manager in the global registry. The lock order
                    // is lockObject then _usedCacheManagers, and RemoveUser uses the same order.
                    if (_usedBy.Count == 0)
                    {
                        lock (_usedCacheManagers)
                        {
                            _usedCacheManagers.Add(cacheManagerKeyObject,
                                                   new WeakReference<ThreadSafeCacheManager>(this));
                        }
                    }

                    _usedBy.Add(keyObject, new WeakReference(user));
                }
            }
        }

        public void RemoveUser(KeyObject keyObject)
        {
            lock (lockObject)
            {
                // Removing an unknown key is a no-op. If the count is already 0, the registry
                // removal below also finds nothing.
                _usedBy.Remove(keyObject);
                if (_usedBy.Count == 0)
                {
                    lock (_usedCacheManagers)
                    {
                        _usedCacheManagers.Remove(cacheManagerKeyObject);
                    }

                    if (Start.next != End)
                    {
                        GlobalLog.LogWarning("CacheManager is not used any more, but still has cached entries!");
                    }
                }
            }
        }

        public string Name
        {
            get { return name; }
        }

        public int GetEntryCnt()
        {
            var res = 0;
            lock (lockObject)
            {
                for (var entry = Start.next; entry != End; entry = entry!.next)
                {
                    res++;
                }
            }

            return res;
        }

        public List<object> GetUsedBy(out int notCleanlyDisposed)
        {
            lock (lockObject)
            {
                notCleanlyDisposed = 0;
                var result = new List<object>(_usedBy.Count);
                foreach (var weakRef in _usedBy.Values)
                {
                    var user = weakRef.Target;
                    if (user is object)
                    {
                        result.Add(user);
                    }
                    else
                    {
                        notCleanlyDisposed++;
                    }
                }

                return result;
            }
        }

        public int UsedByCount
        {
            get
            {
                lock (lockObject)
                {
                    return _usedBy.Count;
                }
            }
        }
    }
}
