/*
 * Pool that hands out shared binary tile caches, one per base path, so readers of the same source
 * reuse one open cache instead of opening the folder twice. Register and Unregister keep
 * loadedCaches matched to the live resources. GetTileCacheStorage accepts only an empty type or
 * one starting with "Container", reads a compression name after the colon, and then looks for an
 * open cache under the default folder. If found, it reuses it and updates its compression;
 * otherwise it creates a new one.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster {
    public class BinaryTileCacheStorageFactory : SharedResourcePool<ITileCacheStorage>, ITileCacheStorageFactory {
        public int Priority { get; }

        private readonly Dictionary<string, ITileCacheStorage> loadedCaches = new Dictionary<string, ITileCacheStorage>();

        public BinaryTileCacheStorageFactory(int priority = 40) {
            Priority = priority;
        }

        protected override void Register(ITileCacheStorage resource) {
            var basePath = resource.BasePath;
            // A later registration for the same path replaces the earlier entry.
            if(!loadedCaches.TryAdd(basePath, resource)) {
                loadedCaches[basePath] = resource;
            }
        }

        protected override void Unregister(ITileCacheStorage resource) {
            string? basePath = resource.BasePath;
            // The entry is removed only if it still points at this instance, so releasing an older
            // cache does not drop a newer one under the same path.
            if(!string.IsNullOrEmpty(basePath) && loadedCaches.TryGetValue(basePath, out var res) && res == resource) {
                loadedCaches.Remove(basePath);
            }
        }

        public bool TryGetOpenedCache(string filePath, out SharedUsage<ITileCacheStorage>? newUsage) {
            // GetTileCacheStorage calls this while already holding lockObject; this works because
            // Monitor locks are reentrant on the same thread.
            lock(lockObject) {
                if(!string.IsNullOrEmpty(filePath) && loadedCaches.TryGetValue(filePath, out var cache)) {
                    newUsage = CreateAdditionalUsage(cache);
                    return true;
                }
                newUsage = null;
                return false;
            }
        }

        public SharedUsage<ITileCacheStorage>? GetTileCacheStorage(string name, string preferredType, bool supportsTileInfo) {
            // "Container:DeflateFastest" selects DeflateFastest. "Container" alone or an unknown
            // name after the colon gives None. Any other type yields null.
            if(string.IsNullOrEmpty(preferredType) || preferredType.StartsWith("Container",
                    StringComparison.InvariantCultureIgnoreCase)) {
                var compressionType = CompressionType.None;
                if(!string.IsNullOrEmpty(preferredType)) {
                    var idx = preferredType.IndexOf(':');
                    if(idx >= 0 && !Enum.TryParse<CompressionType>(preferredType[(idx + 1)..], out compressionType))
                        compressionType = CompressionType.None;
                }
                var path = WmsRasterReaderHelpers.GetDefaultCacheFolderPath(name);

                SharedUsage<ITileCacheStorage>? res, copy;
                // Lookup and creation share one lock, so two callers cannot open separate caches
                // on the same folder.
                lock(lockObject) {
                    if(!TryGetOpenedCache(path, out res)) {
                        res = MakeShared(new BinaryTileCacheStorage(path, compressionType, supportsTileInfo, !supportsTileInfo));
                    } else {
                            ((BinaryTileCacheStorage)res.Resource).CompressionType = compressionType;
                    }
                    copy = res;
                }
                return copy;
            }
            return null;
        }
    }
}
