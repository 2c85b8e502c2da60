/*
 * Builds request URIs from a tile's world bounding box and pixel size, and creates readers for
 * other levels that share this one's connection and cache. GetUri maps level, column and row to
 * the tile's pixel index extent and then through info to a world extent. It then formats one URL
 * template with min X, min Y, max X, max Y, width and height. When several templates are given, a
 * lock-guarded counter rotates through them so concurrent requests spread across servers.
 */
using System;
using System.Globalization;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using System.Numerics;
using QUARONEX.LibGo.Raster;
using System.Net.Http;
using System.Net;

namespace QUARONEX.LibGo.Data.Raster {
    public sealed class BBoxWmsRasterReader<TPixelType> : BaseWmsRasterReader<TPixelType>
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
        /// <summary>
        /// Composite format templates. Placeholders {0} to {5} receive min X, min Y, max X, max Y,
        /// width and height in that order. The array needs at least one element, since index 0 is
        /// used when it holds just one.
        /// </summary>
        readonly string[] urls;
        /// <summary>
        /// Index of the template used last; it is read and written only under serverNumLockObject.
        /// </summary>
        int serverNum;

        readonly object serverNumLockObject = new object();

        public BBoxWmsRasterReader(string[] urls,
            string filePath, string name, WebTileRasterReaderInfo webTileRasterReaderInfo, IImageDecoder tileImageDecoder, int currentLevel, string? userAgent, string? referer, ICredentials? credentials, bool bypassProxy, int maxConnections, int timeout, SharedUsageOffer<HttpClient>? httpClientOffer, SharedUsageOffer<ITileCacheStorage>? tileCacheStorageOffer, bool offlineMode, InvalidTileInfo[]? invalidTileInfos, BandStats[]? bandStats, WmsConfig wmsConfig) :
            base(filePath, name, webTileRasterReaderInfo, tileImageDecoder, currentLevel, userAgent, referer, credentials,
                bypassProxy, maxConnections, timeout, httpClientOffer, tileCacheStorageOffer, offlineMode, invalidTileInfos, bandStats, wmsConfig) {
            this.urls = urls;
        }

        public override Uri GetUri(int level, int col, int row) {
            // The pixel extent supplies both the area converted to world coordinates and the width
            // and height written into the URL.
            var indx = GetTilePixelIndexExtent(WebTileReaderInfo.LevelInfos[level], new Index2(col, row));
            var extent = info.getExtent(indx);
            int usingServerNum;
            // Round robin: with three templates and serverNum 2, the next index is (2 + 1) % 3 =
            // 0. Because serverNum starts at 0, the first request after construction uses index 1.
            if(urls.Length > 1) {
                lock(serverNumLockObject) {
                    usingServerNum = serverNum;
                    usingServerNum++;
                    usingServerNum %= urls.Length;
                    serverNum = usingServerNum;
                }
            } else   
                usingServerNum = 0;

            // Invariant culture keeps '.' as the decimal separator in coordinates on any machine
            // locale.
            var str = string.Format(CultureInfo.InvariantCulture, urls[usingServerNum],
                extent.Min.X, extent.Min.Y, extent.Max.X, extent.Max.Y, indx.Width, indx.Height);
            return new Uri(str);
        }

        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType) {
            // OfferShare gives the new reader its own share of the existing HTTP client and cache
            // rather than new ones. httpClientUsage is null after Dispose, so this must be called
            // on a live reader.
            return new BBoxWmsRasterReader<TPixelType>(urls,
                filePath,
                name,
                WebTileReaderInfo,
                tileImageDecoder,
                newLevelIdx,
                UserAgent,
                Referer,
                Credentials,
                BypassProxy,
                MaxConnections,
                Timeout,
                httpClientUsage!.OfferShare(),
                tileCacheStorageUsage?.OfferShare(), offlineMode, InvalidTileInfos, BandStats, WmsConfig);
        }
    }
}
