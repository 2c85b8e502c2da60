/*
 * Keeps a pool of shared multi-level raster data and, when caching by path is on, indexes each
 * registered item by its cache key. Register and Unregister keep that index in step with the pool
 * and expect the caller to hold the pool's lock, while TryGetOpenedRasterDataLevels takes the lock
 * itself to find an already open item and hand out one more usage of it. With caching by path off,
 * the index stays empty and every lookup fails.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class SharedRasterDataLevelsPool : SharedResourcePool<ManagedRasterDataLevels>
    {
        #region DefaultAccess
        private static SharedRasterDataLevelsPool defaultPool = null;
        /// <summary>
        /// Made on first access with caching by path off, so lookups through Default always return
        /// false.
        /// </summary>
        public static SharedRasterDataLevelsPool Default
        {
            get
            {
                if (defaultPool == null)
                {
                    defaultPool = new SharedRasterDataLevelsPool(false);
                }
                return defaultPool;
            }
        }
        #endregion

        private readonly bool CacheByPath;
        public SharedRasterDataLevelsPool(bool cacheByPath)
        {
            this.CacheByPath = cacheByPath;
        }
        readonly Dictionary<string, ManagedRasterDataLevels> loadedRasterDataLevels = new Dictionary<string, ManagedRasterDataLevels>();

        // must be called from within lock
        protected override void Register(ManagedRasterDataLevels resource)
        {
            // A second resource with the same key replaces the first, so the index holds the most
            // recently registered one.
            if (CacheByPath)
            {
                var cacheKey = resource.GetCacheKey();
                if (loadedRasterDataLevels.ContainsKey(cacheKey))
                {
                    loadedRasterDataLevels[cacheKey] = resource;
                }
                else
                {
                    loadedRasterDataLevels.Add(cacheKey, resource);
                }
            }
        }
        // must be called from within lock
        protected override void Unregister(ManagedRasterDataLevels resource)
        {
            if (CacheByPath)
            {
                var cacheKey = resource.GetCacheKey();
                // Removes the entry only if it is this very resource, so unregistering a replaced
                // older resource leaves the newer entry in place.
                if (!string.IsNullOrEmpty(cacheKey) && loadedRasterDataLevels.TryGetValue(cacheKey, out ManagedRasterDataLevels result) && resource == result)
                {
                    loadedRasterDataLevels.Remove(cacheKey);
                }
            }
        }

        public bool TryGetOpenedRasterDataLevels(string filePath, string[] openOptions, ResamplingTypes levelResampleType, out SharedUsage<ManagedRasterDataLevels> newUsage)
        {
            // Returns before locking, since without caching there is nothing to find.
            if (!CacheByPath)
            {
                newUsage = null;
                return false;
            }
            lock (lockObject)
            {
                var cacheKey = ManagedRasterDataLevels.GetCacheKey(filePath, openOptions, levelResampleType);
                // An empty key never matches, and the stored item's resample type must equal the
                // requested one as well as the key.
                if (!string.IsNullOrEmpty(cacheKey) && loadedRasterDataLevels.TryGetValue(cacheKey, out ManagedRasterDataLevels result) && result.OnTheFlyResampleType == levelResampleType)
                {
                    newUsage = CreateAdditionalUsage(result);
                    return true;
                }
                newUsage = null;
                return false;
            }
        } 
    }
}
