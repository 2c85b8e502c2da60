using System.Buffers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// interface for all raster tiles used in the cache
/// </summary>
public interface ITileCacheStorage : IDisposable
{
    /// <summary>
    /// Root path of the cache storage.
    /// </summary>
    string BasePath { get; }

    /// <summary>
    /// returns the tile specified by the tileSize, cacheLevel (pyramid level), screenPos (pixel pos)
    /// </summary>
    bool GetTile(int level, int x, int y, BufferHandler<byte> bufferHandler);

    /// <summary>
    /// returns wheter this TileCacheStorage supports tile info opterations. if not this always returns false and doesnt fill any values
    /// </summary>
    bool SupportsTileInfo { get; }

    /// <summary>
    /// tries to return copyrights and date info for this tile. Can be used to keep copyright information in memory even if the screenshot tile itself was unloaded
    /// </summary>
    bool GetTileInfo(int level, int x, int y, CopyrightsHelper copyrightsHelper, CaptureDateRangeHelper dateRangesHelper);

    /// <summary>
    /// saves copyrights and date range infos for a tile.
    /// </summary>
    void SaveTileInfo(int level, int x, int y, string[] copyrights, int startDate, int endDate);

    /// <summary>
    /// Lets a caller check for a cached tile without loading its image.
    /// </summary>
    bool HasTileCached(int level, int x, int y);

    /// <summary>
    /// Stores the encoded tile image under the level and tile position.
    /// </summary>
    void SaveTile(int level, int x, int y, IMemoryOwner<byte> image);
}

/// <summary>
/// Picks a storage by preferred type. Priority breaks ties between storages.
/// </summary>
public interface ITileCacheStorageFactory
{
    /// <summary>
    /// the higher the more preferred is this ITileCacheStorage if all others have the same preference
    /// </summary>
    int Priority { get; }

    /// <summary>
    /// Returns null when this factory cannot serve the request. The storage is handed out as a
    /// shared usage.
    /// </summary>
    SharedUsage<ITileCacheStorage>? GetTileCacheStorage(string name, string preferredType, bool supportsTileInfo);
}
