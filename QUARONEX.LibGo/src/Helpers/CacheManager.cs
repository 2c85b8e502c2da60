/*
 * Keeps cache blocks in a doubly linked list between a Start and an End sentinel, ordered from
 * oldest at the front to newest at the back, and tracks their total size in bytes. loadBlockData
 * adds the new block's size, evicts blocks from the front until the total fits the byte budget,
 * and then links the block in just before End. BaseCacheBlock.access also moves a block to just
 * before End, so the front holds the blocks least recently loaded or accessed. Each thread gets
 * its own Global and GlobalUncached manager. Users register under a KeyObject, and a manager with
 * at least one user is listed in a static registry of weak references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Manage certain BaseCacheBlocks.
    /// 
    /// CacheManagers should be NEVER shared among threads!!!
    /// </summary>
    public sealed class CacheManager
    {
        /// <summary>
        /// Returns the managers that still have users. The out count is the number of registry
        /// entries whose manager was already garbage collected without its last user being removed.
        /// </summary>
        public static List<CacheManager> GetUsedCacheManagers(out int finalizedButUsedCacheManagers)
        {
            lock (_usedCacheManagers)
            {
                finalizedButUsedCacheManagers = 0;
                List<CacheManager> result = new List<CacheManager>(_usedCacheManagers.Count);
                foreach (WeakReference<CacheManager> wr in _usedCacheManagers.Values)
                {
                    CacheManager cm;
                    if (wr.TryGetTarget(out cm))
                    {
                        result.Add(cm);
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
        /// Maximum size of global caching
        /// </summary>
        public const int MAX_GLOBAL_CACHE_IN_MB = 256;

        public const int THREAD_CACHE_IN_MB = 16;

        /// <summary>
        /// Force garbage collect every nth removal of data.
        /// A value of 0 disables garbage collection.
        /// </summary>
        public static int GC_COLLECT_EVERY = 1024;

        /// <summary>
        /// Key under which this manager is entered in the static registry.
        /// </summary>
        private readonly KeyObject cacheManagerKeyObject = new KeyObject();
        /// <summary>
        /// Users are held weakly, so registering here does not keep a user alive.
        /// </summary>
        private readonly Dictionary<KeyObject, WeakReference> _usedBy = new Dictionary<KeyObject, WeakReference>();
        /// <summary>
        /// Registry shared by all threads. AddUser and RemoveUser take its lock while holding the
        /// lock on _usedBy, so locks are always taken in that order.
        /// </summary>
        private static readonly Dictionary<KeyObject, WeakReference<CacheManager>> _usedCacheManagers = new Dictionary<KeyObject, WeakReference<CacheManager>>();


        /// <summary>
        /// Thread specific Global CacheManager
        /// </summary>
        [ThreadStatic]
        private static CacheManager @global;
        /// <summary>
        /// The backing field is ThreadStatic, so each thread lazily creates its own 256 MB manager
        /// with thread locking enabled.
        /// </summary>
        public static CacheManager Global
        {
            get
            {
                if (@global == null)
                {
                    @global = new CacheManager("Global CacheManager", MAX_GLOBAL_CACHE_IN_MB, true);
                }

                return @global;
            }
        }

        /// <summary>
        /// Temporarily replace the global cache manager
        /// with a new one.
        ///
        /// To restore the old one afterwards pass the returned one back.
        ///
        /// Thread specific.
        /// </summary>
        /// <param name="cacheManager"></param>
        /// <returns>The old one</returns>
        public static CacheManager SetGlobalCacheManager(CacheManager cacheManager)
        {
            // This changes only the calling thread's field. If null is passed, the next Global
            // access creates a fresh manager.
            var oldCM = @global;
            @global = cacheManager;
            return oldCM;
        }

        [ThreadStatic]
        private static CacheManager globalUncached;
        public static CacheManager GlobalUncached
        {
            get
            {
                if (globalUncached == null)
                {
                    globalUncached = new CacheManager("Uncached Rasters", 1, false);
                }

                return globalUncached;
            }
        }

        private readonly string name;
        private long maxCachedBytes = 0L;

        private readonly bool useThreadLocking;

        public CacheManager(string name, int maxCachedMB, bool useThreadLocking)
        {
            this.name = name;
            this.useThreadLocking = useThreadLocking;


            // The multiplication is done in long, so 4096 MB gives 4,294,967,296 bytes without int
            // overflow.
            maxCachedBytes = maxCachedMB * 1024L * 1024;

            Start = new CacheBlockSentinelStart();
            End = new CacheBlockSentinelEnd();
            // Sentinels that point at each other mean an empty list. Every loop stops when
            // Start.next is End.
            Start.next = End;
            End.prev = Start;
        }

        public int MaxCachedMB
        {
            // Integer division truncates, so 1.9 MB of budget reads as 1.
            get { return (int)(maxCachedBytes / 1024L / 1024); }

            set
            {
                // Lowering the budget evicts from the front at once. For example, going from 256
                // to 128 with 200 MB cached unloads the oldest blocks until at most 128 MB remain
                // or the list is empty.
                maxCachedBytes = value * 1024L * 1024;
                EnterLockIfUsed();
                try
                {
                    while (!ReferenceEquals(Start.next, End) && cachedBytes > maxCachedBytes)
                    {
                        unloadBlockData(Start.next);
                    }
                }
                finally
                {
                    ExitLockIfUsed();
                }
            }
        }

        public bool UseThreadLocking { get { return useThreadLocking; } }

        /// <summary>
        /// Does nothing when locking is disabled. Each call must be paired with ExitLockIfUsed, as
        /// the try/finally blocks in this class do.
        /// </summary>
        public void EnterLockIfUsed()
        {
            if (useThreadLocking)
            {
                QUARONEX.LibGo.Threading.CurrentThread.EnterLock();
            }
        }

        public void ExitLockIfUsed()
        {
            if (useThreadLocking)
            {
                QUARONEX.LibGo.Threading.CurrentThread.ExitLock();
            }
        }

        public readonly CacheBlockSentinelStart Start;
        public readonly CacheBlockSentinelEnd End;

        /// <summary>
        /// Follows the next links live and takes no lock. A block unloaded while it is being
        /// yielded has its next set to null.
        /// </summary>
        public IEnumerable<BaseCacheBlock> EntriesFromStart
        {
            get
            {
                BaseCacheBlock tmp = Start.next;
                while (!ReferenceEquals(tmp, End))
                {
                    yield return tmp;
                    tmp = tmp.next;
                }
            }
        }

        public IEnumerable<BaseCacheBlock> EntriesFromEnd
        {
            get
            {
                BaseCacheBlock tmp = End.prev;
                while (!ReferenceEquals(tmp, Start))
                {
                    yield return tmp;
                    tmp = tmp.prev;
                }
            }
        }

        /// <summary>
        /// Sum of SizeInBytes over loaded blocks. It is raised on load and lowered on unload.
        /// </summary>
        private long cachedBytes;
        public long CachedBytes { get { return cachedBytes; } }

        public int CachedMB { get { return (int)(cachedBytes / 1024L / 1024); } }

        /// <summary>
        /// Number of unloads since the last forced collection.
        /// </summary>
        private uint tmpCount;
        /// <summary>
        /// The size is counted before eviction, and the block is not linked yet, so it cannot evict
        /// itself. Example: with a 100-byte budget, 90 bytes cached and a 20-byte block, the total
        /// becomes 110, so front blocks are unloaded until at most 100 bytes remain or the list is
        /// empty. A block larger than the whole budget empties the list and still leaves the total
        /// above the budget.
        /// </summary>
        public void loadBlockData(BaseCacheBlock block)
        {
            cachedBytes += block.SizeInBytes;
            while (!ReferenceEquals(Start.next, End) && cachedBytes > maxCachedBytes)
                unloadBlockData(Start.next);

            // The collection runs on a load, not on an unload. With GC_COLLECT_EVERY at 1024, the
            // first load after 1024 unloads resets the counter and forces a generation-2 optimized
            // collection.
            if (GC_COLLECT_EVERY > 0 && tmpCount >= GC_COLLECT_EVERY)
            {
                tmpCount = 0;
                GC.Collect(2, GCCollectionMode.Optimized);
            }
            block.loadData(End);
        }

        /// <summary>
        /// The block must currently be linked, because unloadData reads both its prev and next
        /// neighbors.
        /// </summary>
        public void unloadBlockData(BaseCacheBlock block)
        {
            block.unloadData();
            cachedBytes -= block.SizeInBytes;
            tmpCount++;
        }

        private static bool lockCheckingEnabled = false;
        [Conditional("DEBUG")]
        public void checkIfLocked()
        {
            if (useThreadLocking && lockCheckingEnabled)
            {
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls are removed unless the caller is compiled with
        /// DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void SetLockCheckingEnabled(bool _lockCheckingEnabled)
        {
            lockCheckingEnabled = _lockCheckingEnabled;
        }


        /// <summary>
        /// A key that is already registered is ignored. The first user added enters this manager
        /// into the static registry.
        /// </summary>
        public void AddUser(KeyObject keyObject, object user)
        {
            lock (_usedBy)
            {
                if (!_usedBy.ContainsKey(keyObject))
                {
                    if (_usedBy.Count == 0)
                    {
                        lock (_usedCacheManagers)
                        {
                            _usedCacheManagers.Add(cacheManagerKeyObject, new WeakReference<CacheManager>(this));
                        }
                    }
                    _usedBy.Add(keyObject, new WeakReference(user));
                }
            }
        }

        /// <summary>
        /// An unknown key changes nothing, but the empty check still runs. Removing the last user
        /// unregisters the manager and logs a warning if blocks are still linked.
        /// </summary>
        public void RemoveUser(KeyObject keyObject)
        {
            lock (_usedBy)
            {
                _usedBy.Remove(keyObject);
                if (_usedBy.Count == 0)
                {
                    lock (_usedCacheManagers)
                    {
                        _usedCacheManagers.Remove(cacheManagerKeyObject);
                    }
                    if (!ReferenceEquals(Start.next, End))
                    {
                        GlobalLog.LogWarning("CacheManager is not used any more, but still has cached entries!", silentLogWriter: true);
                    }
                }
            }
        }

        public string Name => name;

        /// <summary>
        /// Walks the whole list under the lock, so the cost grows with the number of blocks.
        /// </summary>
        public int GetEntryCnt()
        {
            int cnt = 0;
            EnterLockIfUsed();
            try
            {
                for (BaseCacheBlock tmp = Start.next; !ReferenceEquals(tmp, End); tmp = tmp.next)
                {
                    cnt++;
                }
            }
            finally
            {
                ExitLockIfUsed();
            }
            return cnt;
        }

        /// <summary>
        /// notCleanlyDisposed counts users that were garbage collected without RemoveUser being
        /// called for them.
        /// </summary>
        public List<object> GetUsedBy(out int notCleanlyDisposed)
        {
            lock (_usedBy)
            {
                notCleanlyDisposed = 0;
                List<object> result = new List<object>(_usedBy.Count);
                foreach (WeakReference wr in _usedBy.Values)
                {
                    var obj = wr.Target;
                    if (obj != null)
                    {
                        result.Add(obj);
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
                lock (_usedBy)
                {
                    return _usedBy.Count;
                }
            }
        }
    }
}
