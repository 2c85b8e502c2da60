/*
 * Keeps a priority-ordered list of tile cache storage factories and asks them in turn for a
 * storage by name. A request first tries all factories with the preferred type, then tries all of
 * them again with no type, and the first non-null result wins. Adding a provider replaces any
 * provider of the same class, re-sorts the list, and swaps in a new array.
 */
using System.Buffers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.Raster;

public static class TileCacheStorageHelpers
{
    /// <summary>
    /// Ordered by ascending Priority; the binary factory at 40 is asked before the folder-based one
    /// at 50.
    /// </summary>
    private static ITileCacheStorageFactory[] providers = new ITileCacheStorageFactory[]
    {
        new BinaryTileCacheStorageFactory(40),
        new FileBasedTileCacheStorageFactory(50),
       };


    private static int CompareProviderPriority(ITileCacheStorageFactory a, ITileCacheStorageFactory b) => a.Priority.CompareTo(b.Priority);

    public static void AddProvider(ITileCacheStorageFactory provider)
    {
        if (provider != null)
        {
            Type type = provider.GetType();
            // A copy is edited and then assigned, so a lookup already enumerating the old array is
            // not disturbed.
            List<ITileCacheStorageFactory> newProviders = new(providers);
            bool found = false;
            for (int i = 0; i < newProviders.Count; i++)
            {
                // Matching is by exact runtime type, so a subclass is added as a separate
                // provider.
                if (newProviders[i].GetType() == type)
                {
                    newProviders[i] = provider;
                    found = true;
                    break;
                }
            }
            if (!found)
                newProviders.Add(provider);
            // A provider added with Priority 45 ends up between the built-in ones at 40 and 50.
            newProviders.Sort(CompareProviderPriority);
            providers = newProviders.ToArray();
        }
    }

    public static SharedUsage<ITileCacheStorage>? GetTileCacheStorage(string name, string? preferredType, bool supportsTileInfo)
    {
        // if type is specified priority is by specified type
        if (!string.IsNullOrEmpty(preferredType))
        {
            foreach (ITileCacheStorageFactory provider in providers)
            {
                var result = provider.GetTileCacheStorage(name, preferredType, supportsTileInfo);
                if (result != null)
                    return result;
            }
        }

        // if type is not specified or not supported try all other types
        foreach (ITileCacheStorageFactory provider in providers)
        {
            // A factory that rejected the preferred type gets a second chance here with null as
            // the type.
            var result = provider.GetTileCacheStorage(name, null, supportsTileInfo);
            if (result != null)
                return result;
        }

        return null;
    }
}
