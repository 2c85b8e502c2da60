/*
 * Pool of shared raster levels that can also index the loaded levels by cache key. Register and
 * Unregister keep that index in step with the base pool when caching by path is on.
 * TryGetOpenedRasterLevels then uses the index to reuse open levels for a path, open options and
 * resampling type. Default does not cache by path, while Shared does.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Data.Raster;


public sealed class SharedRasterLevelsPool(bool cacheByPath) : SharedResourcePool<ManagedRasterLevels>
{
    private static SharedRasterLevelsPool defaultPool = null!;
    /// <summary>
    /// Created lazily on first access; both static pools last for the process.
    /// </summary>
    public static SharedRasterLevelsPool Default => defaultPool ??= new SharedRasterLevelsPool(false);

    private static SharedRasterLevelsPool sharedPool = null!;
    public static SharedRasterLevelsPool Shared => sharedPool ??= new SharedRasterLevelsPool(true);
    private readonly bool CacheByPath = cacheByPath;

    private readonly Dictionary<string, ManagedRasterLevels> loadedRasterDataLevels = [];

    protected override void Register(ManagedRasterLevels resource)
    {
        if (CacheByPath)
        {
            var key = resource.GetCacheKey();
            // A later registration with the same key replaces the earlier entry.
            if (!loadedRasterDataLevels.TryAdd(key, resource))
                loadedRasterDataLevels[key] = resource; // overriding
        }
    }

    protected override void Unregister(ManagedRasterLevels resource)
    {
        if (CacheByPath)
        {
            var key = resource.GetCacheKey();
            // Removes the key only when it still maps to this exact instance, so a replacement
            // registered later stays indexed.
            if (!string.IsNullOrEmpty(key))
                if (loadedRasterDataLevels.TryGetValue(key, out var existingValue) && resource == existingValue)
                    loadedRasterDataLevels.Remove(key);
        }
    }

    public bool TryGetOpenedRasterLevels(string filePath, string[] openOptions, ResamplingTypes levelResampleType, [MaybeNullWhen(false)] out SharedUsage<ManagedRasterLevels> newUsage)
    {
        if (!CacheByPath)
        {
            newUsage = null;
            return false;
        }
        // Uses the base pool's lock, so the lookup and the new usage happen as one step.
        lock (lockObject)
        {
            var key = ManagedRasterLevels.GetCacheKey(filePath, openOptions, levelResampleType);
            if (!string.IsNullOrEmpty(key))
            {
                // Reuses levels only if their resampling type matches; success returns a further
                // usage of the same instance rather than a new open.
                if (loadedRasterDataLevels.TryGetValue(key, out var existingValue) && existingValue.OnTheFlyResampleType == levelResampleType)
                {
                    newUsage = CreateAdditionalUsage(existingValue);
                    return true;
                }
            }
            newUsage = null;
            return false;
        }
    }
}
