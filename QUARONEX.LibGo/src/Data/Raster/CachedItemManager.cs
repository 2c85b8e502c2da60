/*
 * Keeps cached items in a doubly linked list ordered from least to most recently used, with the
 * number of items capped by MaxCount. Two sentinel nodes mark the ends, so linking and unlinking
 * never need null checks. New and accessed items go just before the end sentinel. When the list is
 * full, the item after the start sentinel is unloaded before a new one is added. Dispose unloads
 * every item unless the instance is marked as usage-wrapped.
 */
using System;
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;
using Environment = System.Environment;

namespace QUARONEX.LibGo.Data.Raster
{
    public class CachedItemManager : IDisposableEx
    {
        /// <summary>
        /// Marks an end of the list. It always reports itself as not loaded, and its UnloadInternal
        /// throws, so it can never be treated as a real cached item.
        /// </summary>
        class SentinelItem : CachedItem
        {
            public override bool IsLoaded { get { return false; } }

            internal SentinelItem(CachedItemManager cacheManager)
                : base(cacheManager)
            {
            }

            protected override void UnloadInternal()
            {
                throw new NotSupportedException();
            }
        }

        readonly SentinelItem start, end;

        public static bool CollectStackTrace = true;

        #region Disposable pattern

        [Conditional("ENABLE_DEBUG_CHECKS")]
        void trackInstance()
        {
            UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
        }

        [Conditional("ENABLE_DEBUG_CHECKS")]
        void stopTracking()
        {
            UndisposedObjectTracker.StopTracking(this);
        }

        bool IDisposableEx.UsageWrapped { get; set; }

        #endregion


        public int Count { get; private set; }
        public int MaxCount { get; }

        public CachedItemManager(int maxCount)
        {
            this.MaxCount = maxCount;
            this.start = new SentinelItem(this);
            this.end = new SentinelItem(this);
            // Start linked directly to end is the empty state that UnloadAll tests for.
            this.start.next = this.end;
            this.end.prev = this.start;
        }

        internal void AddCachedItem(CachedItem item)
        {
            // A full cache first unloads its oldest item, the one after start. For example, with
            // MaxCount 2 and items A then B, adding C unloads A.
            if (this.Count == this.MaxCount)
            {
                this.start.next.Unload();
            }
            // Links the new item at the tail, the most recently used position.
            item.prev = this.end.prev;
            item.next = this.end;
            item.prev.next = item;
            this.end.prev = item;
            this.Count++;
        }

        internal void RemoveCachedItem(CachedItem item)
        {
            item.prev.next = item.next;
            item.next.prev = item.prev;
            // Clearing the links leaves the removed item holding no references into the list.
            item.prev = null;
            item.next = null;
            this.Count--;
        }

        internal void ItemAccessed(CachedItem item)
        {
            // An item already at the tail is already the most recent, so nothing moves. Any other
            // item is unlinked and relinked before end, and Count stays the same.
            if (item != this.end.prev)
            {
                item.prev.next = item.next;
                item.next.prev = item.prev;

                item.prev = this.end.prev;
                item.next = this.end;

                item.prev.next = item;
                this.end.prev = item;
            }
        }

        public void UnloadAll()
        {
            lock (this)
            {
                // The loop only ends once every Unload has taken its item out of the list.
                while (this.start.next != this.end)
                {
                    this.start.next.Unload();
                }
            }
        }

        #region Disposable pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A wrapped instance is not unloaded here: the error is logged and disposal
                // returns early.
                if (((IDisposableEx)this).UsageWrapped)
                {
                    GlobalLog.LogError(LoggingStackTrace.Create(), @"This resource was wrapped as a usage and should not be disposed directly.");
                    return;
                }
                UnloadAll();
            }
        }
        #endregion
    }
}
