/*
 * Hands out file-based tile cache storage for a named cache, kept in that name's default cache
 * folder. It does so when no storage type is asked for or when "Files" is asked for in any case;
 * otherwise it returns null.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public class FileBasedTileCacheStorageFactory : SharedResourcePool<ITileCacheStorage>, ITileCacheStorageFactory
{
    public int Priority { get; }

    public FileBasedTileCacheStorageFactory(int priority=50) => Priority = priority;

    public SharedUsage<ITileCacheStorage>? GetTileCacheStorage(string name, string? preferredType, bool supportsTileInfo)
    {
        if (string.IsNullOrEmpty(preferredType) || "Files".Equals(preferredType, StringComparison.InvariantCultureIgnoreCase))
            return MakeShared(new FileBasedTileCacheStorage(WmsRasterReaderHelpers.GetDefaultCacheFolderPath(name)));
        return null;
    }
}
