/*
 * Shares one disposable item per key among several users, using a reference count. GetItemUsage
 * creates a UsageCounter and its item on the first request for a key, and raises the count on
 * every request. UsageCounter.Release lowers the count; at zero the entry is removed and the item
 * disposed, so the next request for that key gets a fresh item. Both steps run under one lock.
 */
namespace QUARONEX.LibGo.Helpers
{
    public class ItemCache<TK, TI> where TI : System.IDisposable, new()
    {
        public sealed class UsageCounter
        {
            public readonly ItemCache<TK, TI> Cache;
            /// <summary>
            /// Created together with the counter, inside GetItemUsage's lock.
            /// </summary>
            public readonly TI Item = new TI();
            public readonly TK Key;
            internal int      usedCount;

            public
            UsageCounter(ItemCache<TK, TI> cache, TK key)
            {
                this.Cache = cache;
                this.Key   = key;
            }

            public void
            Release()
            {
                this.Cache.Release(this);
            }
        }

        private readonly object                        lockObject  = new object();
        private readonly System.Collections.Generic.Dictionary<TK, UsageCounter> cachedItems = new System.Collections.Generic.Dictionary<TK, UsageCounter>();

        private void
        Release(UsageCounter usageCounter)
        {
            lock (this.lockObject)
            {
                usageCounter.usedCount--;
                // Example: two GetItemUsage calls for one key followed by two releases bring the
                // count to zero here, and the item is disposed while the lock is still held.
                if (usageCounter.usedCount == 0)
                {
                    this.cachedItems.Remove(usageCounter.Key);
                    usageCounter.Item.Dispose();
                }
            }
        }

        public CachedItemUsage<TK, TI>
        GetItemUsage(TK key)
        {
            UsageCounter usageCounter;
            lock (this.lockObject)
            {
                if (!this.cachedItems.TryGetValue(key, out usageCounter))
                {
                    usageCounter = new UsageCounter(this, key);
                    this.cachedItems.Add(key, usageCounter);
                }
                usageCounter.usedCount++;
            }
            return new CachedItemUsage<TK, TI>(usageCounter);
        }
    }
}
