/*
 * Shares one value per key among many users by counting references. Get finds or adds an entry,
 * builds the value with the factory when the entry's count is zero, and returns a CachedItemUsage
 * handle. Disposing that handle calls Release, and when the last handle goes, the entry leaves the
 * dictionary and the dispose action receives the value. Each entry's lock guards its count and
 * value, and a count of -1 marks an entry already removed, so Get retries with a fresh entry.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading
{
    public sealed class Cache<TKey, TValue> : IDisposable 
    {
        internal class CachedItem
        {
            internal readonly Cache <TKey, TValue> parent;
            internal readonly TKey key;
            internal TValue value;
            internal int usageCounter = 0;
            internal readonly object lockObject = new object();
            
            internal CachedItem(Cache<TKey, TValue> parent, TKey key)
            {
                this.parent = parent;
                this.key = key;
            }

            internal void Release()
            {
                lock(lockObject)
                {
                    usageCounter--;
                    
                    if(usageCounter == 0)
                    {
                        // Removing by key and item together only succeeds while the key still maps
                        // to this item, so a newer entry for the same key is left alone; setting
                        // the count to -1 then makes any Get already holding this item loop.
                        parent.dict.TryRemove(new System.Collections.Generic.KeyValuePair<TKey, CachedItem>(key, this));
                        usageCounter = -1;

                        parent.disposeValueAction?.Invoke(value);
                        value = default;
                    }
                }
            }
        }

        readonly private ConcurrentDictionary<TKey, CachedItem> dict = new ConcurrentDictionary<TKey, CachedItem>();
        readonly private Func<TKey, TValue> valueFactory;
        readonly private Action<TValue> disposeValueAction;

        public Cache (Func<TKey, TValue> valueFactory, Action <TValue> disposeValueAction)
        {
            this.valueFactory = valueFactory;
            this.disposeValueAction = disposeValueAction;
        }
       
        public CachedItemUsage<TKey, TValue> Get(TKey key)
        {
            while(true)
            {
                CachedItem cachedItem = dict.GetOrAdd(key, (TKey key) => new CachedItem(this, key));
                lock (cachedItem.lockObject)
                {
                    if (cachedItem.usageCounter == -1)
                        continue; // just deleted from dict, cached should be new and rechecked later

                    // Zero means there is no live handle, so the value is built here while holding
                    // the entry lock; concurrent Get calls for the same key wait and then only
                    // increment.
                    if (cachedItem.usageCounter == 0)
                        cachedItem.value = valueFactory(key);

                    cachedItem.usageCounter++;
                    
                    return new CachedItemUsage<TKey, TValue>(cachedItem);
                }
            }
        }

        public void Dispose ()
        {
            int itemCount = dict.Count;

            if(itemCount > 0)
                GlobalLog.LogWarning($"ResourceCache still has {itemCount} items loaded.");               
        }
    }


    public class CachedItemUsage<TKey, TValue> : IDisposable
    {
        public TKey Key => cachedItem.key;
        public TValue Item => cachedItem.value;
        public bool IsDisposed => cachedItem == null;

        Cache<TKey, TValue>.CachedItem cachedItem;

        internal CachedItemUsage(Cache<TKey, TValue>.CachedItem cachedItem)
        {
            this.cachedItem = cachedItem;
        }

        public void Dispose()
        {
            // The exchange lets only the first Dispose call reach Release, so repeated disposal
            // cannot lower the count twice; afterwards Key and Item dereference a null field.
            var oldCachedItem = Interlocked.Exchange(ref cachedItem, null);
            oldCachedItem?.Release();
       }
    }
}
