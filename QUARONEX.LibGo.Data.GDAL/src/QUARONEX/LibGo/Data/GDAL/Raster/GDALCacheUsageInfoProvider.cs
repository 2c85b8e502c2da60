/*
 * Reports GDAL's internal raster cache as one cache manager entry, converting GDAL's used and
 * maximum cache byte counts to megabytes rounded to two decimals.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster.CacheUsage;
using OSGeo.GDAL;
namespace QUARONEX.LibGo.Data.GDAL.Raster;

public class GDALCacheUsageInfoProvider : ICacheUsageInfoProvider
{
    public void AddCacheUsageInfo(SortedBindingList<CacheManagerEntry> cacheManagerEntries)
    {
        // Add the gdal cache usage to the return list.
        string entryName = "GDAL Internal Raster Cache";
        // Dividing by 1,048,576 gives MB, so 3,670,016 bytes becomes 3.5. Item counts are not
        // reported and stay null.
        double usageMB = Math.Round(Gdal.GetCacheUsed64() / (1024.0 * 1024), 2);
        double maxMB = Math.Round(Gdal.GetCacheMax64() / (1024.0 * 1024), 2);
        Int32? maxItems = null;
        Int32? totalItems = null;
        cacheManagerEntries.Add(new CacheManagerEntry(entryName, usageMB, maxMB, maxItems, totalItems));
    }
}
