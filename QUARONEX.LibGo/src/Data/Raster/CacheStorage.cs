/*
 * Wraps a binary storage with two named objects, tile data and optional tile info. The first
 * constructor opens an existing store and requires the data object. The second creates any missing
 * objects and can override the data compression.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster {
    public class CacheStorage {
        const string objectName = "tilecache";
        const string objectNameTileInfo = "tileinfocache";

        public readonly BinaryStorage Storage;
        public readonly LargeTileCacheObject Data;
        public readonly TileInfoStoredObject? Info;


        public CacheStorage(BinaryStorage storage) {
            Storage = storage;
            // A store without the tile data object is rejected with CorruptBinaryStorageException.
            Data = (LargeTileCacheObject?)Storage.Get(objectName) ?? throw new CorruptBinaryStorageException();
            // Info is optional and stays null when the store has none.
            Info = (TileInfoStoredObject?)Storage.Get(objectNameTileInfo);
        }

        public CacheStorage(BinaryStorage storage, CompressionType? compressionType, bool createInfo) {
            Storage = storage;
            Data = (LargeTileCacheObject?) Storage.Get(objectName);
            if(Data == null) {
                Data = new LargeTileCacheObject(Storage, objectName, 
                    CompressionType.None, 
                    compressionType ?? CompressionType.None,
                    5);
            } else if(compressionType != null) {
                    // For an existing store, only data compression changes, and only when a type
                    // is given; null keeps the stored setting.
                    Data.DataCompression = compressionType.Value;
            }
            Info = (TileInfoStoredObject?) Storage.Get(objectNameTileInfo);
            // A new info object is created only on request; an existing one is reused regardless
            // of createInfo.
            if(Info == null && createInfo) {
                Info = new TileInfoStoredObject(Storage, objectNameTileInfo, 
                    CompressionType.None, 
                    CompressionType.DeflateFastest,
                    5);
            }
        }
    }
}
