using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.Raster.CacheUsage;

/// <summary>
/// implemented by a cache manager that can record usage infos (cpu and memory usage), for example ZarrRaster
/// </summary>
public interface ICacheUsageInfoProvider
{
    /// <summary>
    /// Appends this manager's entries to the list.
    /// </summary>
    void AddCacheUsageInfo(SortedBindingList<CacheManagerEntry> cacheManagerEntries);
}
