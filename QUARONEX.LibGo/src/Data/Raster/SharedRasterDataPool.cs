/*
 * A SharedResourcePool of IRasterData that, when built with cacheByPath, also indexes registered
 * rasters by cache key, made from file path and open options, so an already open raster can be
 * handed out as another usage. Register and Unregister override the base pool's hooks to keep that
 * index in step, and TryGetOpenedRaster reads it under the base pool's lockObject. Default gives
 * each thread its own pool without path caching.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public class SharedRasterDataPool : SharedResourcePool<IRasterData>
    {
        /// <summary>
        /// ThreadStatic gives each thread its own pool, created lazily on that thread's first
        /// Default access.
        /// </summary>
        [ThreadStatic]
        private static SharedRasterDataPool threadPool = null;

        public static SharedRasterDataPool Default
        {
            get
            {
                if (threadPool == null)
                    threadPool = new SharedRasterDataPool(false);
                return threadPool;
            }
        }

        public readonly bool CacheByPath;
        private readonly Dictionary<string, IRasterData> loadedRasterLevels = new Dictionary<string, IRasterData>();

        public SharedRasterDataPool(bool cacheByPath)
        {
            CacheByPath = cacheByPath;
        }

        protected override void Register(IRasterData resource)
        {
            if (CacheByPath)
            {
                string cacheKey = resource.GetCacheKey();
                // A second raster with the same key replaces the mapping; the earlier one stays in
                // the pool but can no longer be found by path.
                if (loadedRasterLevels.ContainsKey(cacheKey))
                    loadedRasterLevels[cacheKey] = resource;
                else
                    loadedRasterLevels.Add(cacheKey, resource);
            }
        }

        protected override void Unregister(IRasterData resource)
        {
            if (CacheByPath)
            {
                string cacheKey = resource.GetCacheKey();
                // Removes the mapping only if it points at this exact instance, so unregistering a
                // replaced raster keeps the newer raster's entry.
                if(!string.IsNullOrEmpty(cacheKey) && loadedRasterLevels.TryGetValue(cacheKey, out var r) && ReferenceEquals(resource, r))
                    loadedRasterLevels.Remove(cacheKey);
            }
        }

        public bool TryGetOpenedRaster(string filePath, string[] openOptions, out SharedUsage<IRasterData> newUsage)
        {
            if (!CacheByPath)
            {
                newUsage = null;
                return false;
            }
            lock (lockObject)
            {
                string key = IRasterData.GetCacheKey(filePath, openOptions);
                // A null or empty key is never matched.
                if (!string.IsNullOrEmpty(key) && loadedRasterLevels.TryGetValue(key, out var rl))
                {
                    newUsage = CreateAdditionalUsage(rl);
                    return true;
                }
                newUsage = null;
                return false;
            }
        }
    }
}
