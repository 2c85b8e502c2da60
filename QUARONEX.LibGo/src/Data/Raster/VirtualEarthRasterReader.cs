/*
 * Requests web map tiles whose URLs address a tile by quadkey. The row can be flipped vertically,
 * the tile position is turned into a quadkey string, and the key is formatted into one of several
 * URL templates. The templates are used in round-robin order across calls, guarded by a lock
 * because tile requests may come from several threads. Readers for other levels share the HTTP
 * client and the tile cache of this one.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Raster;
using System.Numerics;
using System.Text;
using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class VirtualEarthRasterReader<TPixelType> : BaseWebTileRasterReader<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    private readonly string[] urls;
    private readonly bool reverseY;
    /// <summary>
    /// Index of the template used last; it starts at 0, so with several templates the first request
    /// uses index 1.
    /// </summary>
    private int serverNum;
    private readonly object serverNumLockObject = new();

    public VirtualEarthRasterReader(string filePath, string name, WebTileRasterReaderInfo webTileRasterReaderInfo, string[] urls, bool reverseY,
        IImageDecoder tileImageDecoder, int currentLevel,
        string userAgent, string? referer,
        System.Net.ICredentials? credentials, bool bypassProxy, int maxConnections,
        int timeout,
        SharedUsageOffer<HttpClient> httpClientOffer, SharedUsageOffer<ITileCacheStorage>? tileCacheStorageOffer,
        bool offlineMode,
        InvalidTileInfo[] invalidTileInfos,
        BandStats?[] bandStats,
        WmsConfig? wmsConfig
        )
        : base(filePath, name, webTileRasterReaderInfo, tileImageDecoder, currentLevel, userAgent, referer, credentials, bypassProxy, maxConnections, timeout, httpClientOffer, tileCacheStorageOffer, offlineMode, invalidTileInfos, bandStats, wmsConfig)
    {
        this.urls = urls;
        this.reverseY = reverseY;
    }

    public override Uri GetUri(int level, int col, int row)
    {
        // Flips the row within the level: with 8 rows, row 2 becomes 8 - 1 - 2 = 5.
        if (reverseY)
            row = WebTileReaderInfo.TileCount[level].Y - 1 - row;

        int urlTemplateIndex;
        if (urls.Length > 1)
        {
            lock (serverNumLockObject)
            {
                urlTemplateIndex = serverNum;
                urlTemplateIndex++;
                // With three templates the calls use indexes 1, 2, 0, 1 and so on.
                urlTemplateIndex %= urls.Length;
                serverNum = urlTemplateIndex;
            }
        }
        else
            urlTemplateIndex = 0;

        // The quadkey length is LevelOffset + levelCount - level; with an offset of 1 and 18
        // levels, level 0 gives 19 digits and level 17 gives 2.
        return new Uri(string.Format(urls[urlTemplateIndex], TileXYToQuadKey(col, row, WebTileReaderInfo.LevelOffset + levelCount - level)));
    }

    /// <summary>
    /// Builds one digit per bit from the most significant bit down: the x bit adds 1 and the y bit
    /// adds 2. For x=3, y=5 at detail 3, the bits are (0,1), (1,0), (1,1), giving "213".
    /// </summary>
    private string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
    {
        StringBuilder quadKey = new();
        for (int i = levelOfDetail; i > 0; i--)
        {
            char digit = '0';
            int mask = 1 << (i - 1);
            if ((tileX & mask) != 0)
                digit++;
            if ((tileY & mask) != 0)
            {
                digit++;
                digit++;
            }
            quadKey.Append(digit);
        }
        return quadKey.ToString();
    }

    /// <summary>
    /// Each new reader takes its own share of the HTTP client and cache through OfferShare; the
    /// cache share stays null when this reader has no cache.
    /// </summary>
    protected override IRasterReaderWriter<TPixelType> GetTmsReaderForLvl(int newLevelIdx) =>
        new VirtualEarthRasterReader<TPixelType>(filePath, name, WebTileReaderInfo, urls, reverseY, tileImageDecoder, newLevelIdx, UserAgent, Referer, Credentials, BypassProxy, MaxConnections, Timeout, httpClientUsage.OfferShare(), tileCacheStorageUsage?.OfferShare(), offlineMode, InvalidTileInfos, BandStats, this.WmsConfig);
}
