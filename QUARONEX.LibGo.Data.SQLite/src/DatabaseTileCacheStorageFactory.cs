/*
 * Creates SQLite tile caches for callers that ask for no particular storage type or for "SQLite".
 * The cache file location comes from the default cache folder for the given name, and the new
 * storage is wrapped for shared use by the base pool.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Data.SQLite;

public class DatabaseTileCacheStorageFactory : SharedResourcePool<ITileCacheStorage>, ITileCacheStorageFactory
{
	public int Priority { get; }

	public DatabaseTileCacheStorageFactory(int priority = 100)
	{
		Priority = priority;
	}

	public SharedUsage<ITileCacheStorage> GetTileCacheStorage(string name, string preferredType, bool supportsTileInfo)
	{
		if (string.IsNullOrEmpty(preferredType) || "SQLite".Equals(preferredType, StringComparison.InvariantCultureIgnoreCase))
		{
			return MakeShared(new DatabaseTileCacheStorage(WmsRasterReaderHelpers.GetDefaultCacheFolderPath(name)));
		}
		// Null tells the caller this factory does not handle the requested type.
		return null;
	}
}
