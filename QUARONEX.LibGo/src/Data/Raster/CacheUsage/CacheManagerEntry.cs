using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.CacheUsage
{


    public class CacheManagerEntry
    {
        public readonly ThreadSafeCacheManager cacheManager;

        /// <summary>
        /// Allows the registration of a provider of cache usage information.
        /// </summary>
        /// <remarks>
        /// This can be used to provide cache usage information to the debug information about caches that are not known to the QUARONEX LibGo library.
        /// </remarks>
        /// <param name="provider">The cache usage information provider</param>
        public static void AddInfoProvider(ICacheUsageInfoProvider provider)
        {
            if (provider != null)
            {
                var type = provider.GetType();
                // Works on a copy and swaps in a new array, so enumeration in
                // GetCacheUsageInformation never sees a list changing under it.
                var infoProviders = new List<ICacheUsageInfoProvider>(providers);
                bool replaced = false;
                for (int i = 0; i < infoProviders.Count; i++)
                {
                    // At most one provider per concrete type: a new one replaces the earlier
                    // provider of the same type.
                    if (infoProviders[i].GetType() == type)
                    {
                        infoProviders[i] = provider;
                        replaced = true;
                        break;
                    }
                }
                if (!replaced)
                    infoProviders.Add(provider);
                providers = infoProviders.ToArray();
            }
        }

        /// <summary>
        /// Get information about cache usage.
        /// </summary>
        /// <param name="finalizedButUsedCacheManagers">number of used cache managers that were finalized</param>
        /// <returns>a collection of CacheManagerEntry</returns>
        public static SortedBindingList<CacheManagerEntry> GetCacheUsageInformation(out int finalizedButUsedCacheManagers)
        {
            var usages = new SortedBindingList<CacheManagerEntry>();
            // Entries from external providers come first, followed by the library's own cache
            // managers.
            foreach (var provider in providers)
                provider.AddCacheUsageInfo(usages);

            foreach (var cacheManager in ThreadSafeCacheManager.GetUsedCacheManagers(out finalizedButUsedCacheManagers))
            {
                usages.Add(new CacheManagerEntry(cacheManager));
            }
            return usages;
        }

        public CacheManagerEntry(ThreadSafeCacheManager cacheManager)
        {
            this.cacheManager = cacheManager;
            this.Name = cacheManager.Name;
            // Bytes to MB rounded to two places: 3,145,728 bytes gives 3.00.
            this.CachedMB = Math.Round(cacheManager.CachedBytes / (1024d * 1024d), 2);
            this.MaxCachedMB = cacheManager.MaxCachedMB;
            this.CachedEntries = cacheManager.GetEntryCnt();
            this.UsedByCnt = cacheManager.UsedByCount;
        }

        public CacheManagerEntry(string name, double? cachedMB, double? maxCachedMB, int? entryCnt, int? usedByCnt)
        {
            this.Name = name;
            this.CachedMB = cachedMB;
            this.MaxCachedMB = maxCachedMB;
            this.CachedEntries = entryCnt;
            this.UsedByCnt = usedByCnt;
        }

        public string Name { get; }
        public double? CachedMB { get; }
        public double? MaxCachedMB { get; }
        public int? CachedEntries { get; }
        public int? UsedByCnt { get; }

        static ICacheUsageInfoProvider[] providers = Array.Empty<ICacheUsageInfoProvider>();

    }
}
