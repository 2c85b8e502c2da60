using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Reader backed by a WMS server with a local tile cache.
/// </summary>
public interface IWmsRasterReader : IRasterReaderWriter
{
    WmsConfig WmsConfig { get; }
    
    ITileCacheStorage TileCacheStorage { get; }
    
    /// <summary>
    /// Takes over the storage from a shared usage offer.
    /// </summary>
    void SetTileCacheStorage(SharedUsageOffer<ITileCacheStorage> tileCacheStorageOffer);

    /// <summary>
    /// if this is true no requests are sent to the wms server. all requests are read from the cache instead. if in this mode if an image tile is missing it is loaded from the OnlineFallbackTileCacheStorage
    /// </summary>
    bool OfflineMode { get; set; }

    /// <summary>
    /// the number of tiles needed to store the extent
    /// </summary>
    long GetTileCountForExtent(Extent extent);

    /// <summary>
    /// Lazily enumerates the tile indices that cover the extent.
    /// </summary>
    IEnumerable<Index2> GetTilesForExtent(Extent extent);

    IEnumerable<Index2> GetTilesForPolygon(DMultiPolygon polygon);
    
    /// <summary>
    /// totalCount drives the progress. The default of -1 leaves the count unknown.
    /// </summary>
    void DownloadTilesCache(ProcessInfo processInfo, IEnumerable<Index2> list, int totalCount=-1);
}
