/*
 * Builds tile URIs by filling a URL template with zoom, column and row, and creates readers for
 * other levels that share this one's HTTP client and cache. The reader's level index counts the
 * opposite way from the server's zoom, so GetUri converts it and applies LevelOffset. Rows can be
 * flipped to count from the other edge. With several templates, a lock-guarded counter rotates
 * through them across concurrent calls.
 */
using System;
using System.Globalization;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using System.Numerics;
using QUARONEX.LibGo.Raster;
using System.Net.Http;
using System.Net;

namespace QUARONEX.LibGo.Data.Raster {
    public sealed class BasicWebTileRasterReader<TPixelType> : BaseWebTileRasterReader<TPixelType>
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
        /// <summary>
        /// Templates use {0} for zoom, {1} for column and {2} for row; at least one is required.
        /// </summary>
        readonly string[] urls;
        int serverNum;
        /// <summary>
        /// When set, row becomes TileCount.Y - 1 - row, e.g. with 8 rows, row 0 becomes 7 and row 7
        /// becomes 0.
        /// </summary>
        readonly bool reverseY;
        readonly object serverNumLockObject = new object();

        public BasicWebTileRasterReader(
            string filePath,
            string name,
            WebTileRasterReaderInfo webTileRasterReaderInfo,
            string[] urls,
            bool reverseY, IImageDecoder tileImageDecoder, int currentLevel, string? userAgent, string? referer, ICredentials? credentials,
            bool bypassProxy, int maxConnections, int timeout, SharedUsageOffer<HttpClient>? httpClientOffer, SharedUsageOffer<ITileCacheStorage>? tileCacheStorageOffer,
            bool offlineMode, InvalidTileInfo[]? invalidTileInfos, BandStats[]? bandStats, WmsConfig wmsConfig) :
            base(
                filePath,
                name,
                webTileRasterReaderInfo,
                tileImageDecoder,
                currentLevel,
                userAgent,
                referer,
                credentials,
                bypassProxy,
                maxConnections,
                timeout,
                httpClientOffer,
                tileCacheStorageOffer,
                offlineMode, invalidTileInfos, bandStats, wmsConfig) {
            this.urls = urls;
            this.reverseY = reverseY;
        }

        public override Uri GetUri(int level, int col, int row) {
            if(reverseY)
                row = WebTileReaderInfo.TileCount[level].Y - 1 - row;

            int usingServerNum;
            // Same round robin as the bounding-box reader: with three templates and serverNum 2,
            // the next index is 0, and the first call uses index 1.
            if(urls.Length > 1) {
                lock(serverNumLockObject) {
                    usingServerNum = serverNum;
                    usingServerNum++;
                    usingServerNum %= urls.Length;
                    serverNum = usingServerNum;
                }
            } else
                usingServerNum = 0;

            // Zoom is LevelOffset + levelCount - level - 1. E.g. with offset 0 and 20 levels,
            // level 0 becomes 19 and level 19 becomes 0. Invariant culture keeps formatting
            // independent of locale.
            var str = string.Format(CultureInfo.InvariantCulture, urls[usingServerNum],
                WebTileReaderInfo.LevelOffset + levelCount - level - 1, col, row);
            return new Uri(str);
        }

        /// <summary>
        /// Copies every setting and hands the new reader shares of the client and cache.
        /// httpClientUsage must not have been released by Dispose.
        /// </summary>
        protected override IRasterReaderWriter<TPixelType> GetTmsReaderForLvl(int newLevelIdx) {
            return new BasicWebTileRasterReader<TPixelType>(filePath, name, WebTileReaderInfo,
                urls, reverseY, tileImageDecoder, newLevelIdx, UserAgent, Referer, Credentials, BypassProxy,
                MaxConnections, Timeout, httpClientUsage!.OfferShare(), tileCacheStorageUsage?.OfferShare(), offlineMode, InvalidTileInfos, BandStats, WmsConfig);
        }
    }
}
