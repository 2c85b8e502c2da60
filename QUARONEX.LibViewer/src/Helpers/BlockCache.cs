/*
 * Keeps reference-counted blocks in a keyed dictionary and tells a shared ThreadSafeCacheManager
 * about a block only while nothing references it. Register adds a block unreferenced, TryGetEntry
 * hands it out and increments its count, ReleaseBlock decrements it, and TryUnloadBlock or
 * UnloadEntries dispose blocks whose count is zero. Whenever a method here holds both locks, it
 * takes the cache lock first and the block lock second. Within this class the count changes only
 * under the block lock.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Adds a key, a per-block lock and a reference count to the base block. The count is zero
    /// while the block is idle, and only then can TryUnloadBlock dispose it.
    /// </summary>
    public abstract class BaseCachedBlock<TKey> : BaseCachedBlock, IDisposable
    {
        public readonly TKey Key;
        public readonly object lockObject = new();
        public int refCount;

        protected BaseCachedBlock(TKey key, int sizeInBytes) : base(sizeInBytes)
        {
            Key = key;
        }

        public abstract void Dispose();
    }

    public class BlockCache<TKey, TBlock>
        where TBlock : BaseCachedBlock<TKey>
    {
        private readonly ThreadSafeCacheManager cacheManager;
        private readonly Dictionary<TKey, TBlock> cachedEntries = [];
        private readonly object lockObject = new();

        public BlockCache(ThreadSafeCacheManager cacheManager)
        {
            this.cacheManager = cacheManager;
        }

        /// <summary>
        /// Empties the dictionary one key at a time. Blocks with a zero count are unregistered and
        /// disposed, while referenced blocks are only dropped from the dictionary.
        /// </summary>
        public void UnloadEntries()
        {
            lock (lockObject)
            {
                while (cachedEntries.Count > 0)
                {
                    TKey key = cachedEntries.First().Key;

                    if (cachedEntries.Remove(key, out TBlock? block))
                    {
                        lock (block.lockObject)
                        {
                            if (block.refCount == 0)
                            {
                                cacheManager.UnregisterBlock(block);
                                block.Dispose();
                            }
                        }
                    }
                }
            }
        }

        public void Register(TBlock block)
        {
            lock (lockObject)
            {
                // On a duplicate key the stored entry is kept and the incoming block is disposed.
                if (cachedEntries.TryAdd(block.Key, block))
                {
                    cacheManager.RegisterBlock(block);
                }
                else
                {
                    block.Dispose();
                }
            }
        }

        public bool TryGetEntry(TKey key, out TBlock block)
        {
            lock (lockObject)
            {
                // The first reference takes the block out of the manager, so the block cannot be
                // unloaded while it is handed out. Each successful call needs one matching
                // ReleaseBlock.
                if (cachedEntries.TryGetValue(key, out block!))
                {
                    lock (block.lockObject)
                    {
                        if (block.refCount == 0) // remove from non-visible entries
                        {
                            cacheManager.UnregisterBlock(block);
                        }

                        block.refCount += 1;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Takes only the block lock, not the cache lock. When the count returns to zero, the block
        /// goes back to the manager.
        /// </summary>
        public void ReleaseBlock(TBlock block)
        {
            lock (block.lockObject)
            {
                block.refCount -= 1;
                if (block.refCount == 0) // add to non-visible entries
                {
                    cacheManager.RegisterBlock(block);
                }
            }
        }

        public bool TryUnloadBlock(TBlock block)
        {
            if (Monitor.TryEnter(lockObject))  // test locks without holding them to prevent deadlock
            {
                try
                {
                    if (Monitor.TryEnter(block.lockObject))
                    {
                        try
                        {
                            // Returns false when either lock is busy or the block is still
                            // referenced.
                            if (block.refCount == 0)
                            {
                                // The dictionary entry is removed only if it is this very
                                // instance, because the key may now hold a different block. The
                                // block itself is unregistered and disposed either way.
                                if (cachedEntries.TryGetValue(block.Key, out TBlock? existingEntry) && existingEntry == block)
                                {
                                    cachedEntries.Remove(block.Key);
                                }

                                cacheManager.UnregisterBlock(block);
                                block.Dispose();
                                return true;
                            }

                            return false;
                        }
                        finally
                        {
                            Monitor.Exit(block.lockObject);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(lockObject);
                }
            }

            return false;
        }
    }
}
