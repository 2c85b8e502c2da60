/*
 * Tracks open DataRaster objects for the shared-resource base pool. With CacheByPath set, a
 * dictionary maps each raster's cache key to the raster, and the Register and Unregister overrides
 * keep it in step. TryGetOpenedRaster uses that dictionary to hand out another usage of an
 * already-open raster.
 */
namespace QUARONEX.LibGo.Data.Raster;

using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

/// <summary>
/// A thread-specific manager of <see cref="DataRaster"/> objects which can assist in thread pool behavior when a thread is terminated
/// by <see cref="UnregisterAll"/>.
/// </summary>
public class SharedRastersPool : SharedResourcePool<DataRaster>
{
    /// <summary>
    /// Each thread gets its own Default pool, created on first access and with path caching off.
    /// </summary>
    [ThreadStatic]
    private static SharedRastersPool? threadPool;

    public static SharedRastersPool Default
    {
        get
        {
            if (threadPool == null)
                threadPool = new SharedRastersPool(false);

            return threadPool;
        }
    }

    public readonly bool CacheByPath;

    public SharedRastersPool(bool cacheByPath)
    {
        CacheByPath = cacheByPath;
    }

    readonly Dictionary<string, DataRaster> loadedRasterLevels = [];

    protected override void Register(DataRaster resource)
    {
        if (CacheByPath)
        {
            var key = resource.GetCacheKey();
            // Registering a second raster under an existing key replaces the entry, so the latest
            // one wins.
            if (!loadedRasterLevels.TryAdd(key, resource))
                loadedRasterLevels[key] = resource;
        }
    }

    protected override void Unregister(DataRaster resource)
    {
        if (CacheByPath)
        {
            var key = resource.GetCacheKey();
            // Removes the entry only if it still points to this raster, so unregistering an older
            // raster leaves a newer one under the same key.
            if (!string.IsNullOrEmpty(key) && loadedRasterLevels.TryGetValue(key, out var r) && ReferenceEquals(resource, r))
            {
                loadedRasterLevels.Remove(key);
            }
        }
    }

    public bool TryGetOpenedRaster(string filePath, string[] openOptions, out SharedUsage<DataRaster>? newUsage)
    {
        // With caching off every lookup misses.
        if (!CacheByPath) { newUsage = null; return false; }

        lock (lockObject)
        {
            var key = DataRaster.GetCacheKey(filePath, openOptions);
            if (!string.IsNullOrEmpty(key) && loadedRasterLevels.TryGetValue(key, out var raster))
            {
                newUsage = CreateAdditionalUsage(raster);
                return true;
            }

            newUsage = null;
            return false;
        }
    }
}
