using System.Numerics;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public abstract partial class BaseWmsRasterReader<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// The tile's image: from the tile cache when readCache is set and the cache holds it, else
    /// downloaded from GetUri (and stored in the cache). Null when there is no tile: offline and
    /// not cached, an empty answer, or an HTTP error the config turns into an empty block. The
    /// image is decoded only when decode is set; the caller disposes its data.
    /// </summary>
    protected ImageData? getBlockImage(int level, int tX, int tY, int width, int height, bool decode, bool readCache)
    {
        var cache = TileCacheStorage;
        // The cache keys levels in reverse order, the coarsest level being 0.
        var cacheLevel = levelCount - level - 1;
        using var tile = BufferHandler.CreateTemp<byte>();
        if (!(readCache && cache != null && cache.GetTile(cacheLevel, tX, tY, tile)))
        {
            if (offlineMode)
                return null;
            using var response = httpClientUsage!.Resource.GetAsync(GetUri(level, tX, tY)).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                if (WmsConfig.ZeroBlockOnServerException || noDataCodes.Contains((int)response.StatusCode))
                    return null;
                response.EnsureSuccessStatusCode();
            }
            var bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            if (bytes.Length == 0)
                return null;
            tile.SetLength(bytes.Length, false, out var target);
            bytes.CopyTo(target);
            if (cache != null)
            {
                using var toSave = BufferHandler.CreateTemp<byte>();
                toSave.SetLength(bytes.Length, false, out var saveTarget);
                bytes.CopyTo(saveTarget);
                cache.SaveTile(cacheLevel, tX, tY, toSave.ReleaseMemoryOwner());
            }
        }

        if (!decode || tile.Length == 0)
            return null;
        return tileImageDecoder.LoadImageDataFromBytes(tile.GetMemory(), width, height);
    }
}
