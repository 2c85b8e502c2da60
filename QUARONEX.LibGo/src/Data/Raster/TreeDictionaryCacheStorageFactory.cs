/*
 * Pools tile cache storages and maps each one by its base path, so that a second request for an
 * open cache gets an extra shared usage instead of a new storage. Register and Unregister keep
 * that map in step with the pool. GetTileCacheStorage turns a cache name into its default folder
 * path, then reuses or creates the storage under the pool's lock.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
	public class TreeDictionaryCacheStorageFactory : SharedResourcePool<TreeDictionaryCacheStorage>
	{
		readonly Dictionary<string, TreeDictionaryCacheStorage> loadedCaches = new Dictionary<string, TreeDictionaryCacheStorage>();

		public TreeDictionaryCacheStorageFactory() { }

		protected override void Register(TreeDictionaryCacheStorage resource)
		{
			string fileName = resource.BasePath;

			// A later storage with the same path replaces the earlier entry.
			if (!loadedCaches.TryAdd(fileName, resource))
			{
				loadedCaches[fileName] = resource;
			}
		}

		protected override void Unregister(TreeDictionaryCacheStorage resource)
		{
			string path = resource.BasePath;
			// The entry is removed only if it is this exact instance, so releasing a replaced
			// storage leaves the newer one mapped.
			if (!string.IsNullOrEmpty(path) && loadedCaches.TryGetValue(path, out var cached) && resource == cached)
			{
				loadedCaches.Remove(path);
			}
		}

		public bool TryGetOpenedCache(string filePath, out SharedUsage<TreeDictionaryCacheStorage>? newUsage)
		{
			lock (lockObject)
			{
				string path = filePath;
				if (!string.IsNullOrEmpty(path) && loadedCaches.TryGetValue(path, out var cached))
				{
					newUsage = CreateAdditionalUsage(cached);
					return true;
				}

				newUsage = null;
				return false;
			}
		}

		public SharedUsage<TreeDictionaryCacheStorage> GetTileCacheStorage(string name)
		{
			string filePath = WmsRasterReaderHelpers.GetDefaultCacheFolderPath(name);

			lock (lockObject)
			{
				// The nested lock on the same object is reentrant, so this call does not deadlock.
				if (!TryGetOpenedCache(filePath, out var opened))
					opened = MakeShared(new TreeDictionaryCacheStorage(filePath, 64));

				return opened;
			}
		}

		public static readonly TreeDictionaryCacheStorageFactory Instance = new TreeDictionaryCacheStorageFactory();
	}
}
