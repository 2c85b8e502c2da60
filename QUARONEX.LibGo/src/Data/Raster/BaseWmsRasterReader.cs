/*
 * Base for web-served raster readers, holding connection settings, an HTTP client and an optional
 * tile cache, both held through shared usages. The client is either taken from an offer or built
 * from the settings and registered in SharedHttpClientPool so other readers can share it.
 * Subclasses supply GetUri. Current-level reads and DownloadTilesCache both call a six-argument
 * getBlockImage overload, the latter in parallel to fill the cache for tiles not yet stored.
 * Dispose releases both shares. Band stats given at construction override computed ones, and tile
 * info is answered from the cache when it supports it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster {
    public abstract partial class BaseWmsRasterReader<TPixelType> : BaseImageTileRasterReader<TPixelType>, IWmsRasterReader
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> {

        public readonly WebTileRasterReaderInfo WebTileReaderInfo;
        public readonly string UserAgent;
        public readonly string Referer;
        public readonly ICredentials Credentials;
        public readonly bool BypassProxy;
        public readonly int MaxConnections;
        public readonly int Timeout;
        protected bool offlineMode;
        public readonly InvalidTileInfo[] InvalidTileInfos;
        /// <summary>
        /// Filled in the constructor from WmsConfig.ZeroBlockHttpCodes. It stays empty when
        /// ZeroBlockOnServerException is set or no codes are listed.
        /// </summary>
        private List<int> noDataCodes; // http status for zero block
        
        public abstract Uri GetUri(int level, int col, int row);

        protected SharedUsage<HttpClient>? httpClientUsage { get; private set; }
        protected SharedUsage<ITileCacheStorage>? tileCacheStorageUsage { get; private set; }

        public ITileCacheStorage? TileCacheStorage=> tileCacheStorageUsage?.Resource;
		/// <summary>
		/// The old cache share is released before the new offer is taken. A null offer leaves the
		/// reader with no cache.
		/// </summary>
		public void SetTileCacheStorage(SharedUsageOffer<ITileCacheStorage>? tileCacheStorageOffer)
		{
			tileCacheStorageUsage?.Dispose();
			tileCacheStorageUsage = null;
			tileCacheStorageUsage = tileCacheStorageOffer?.Take();
		}

        /// <summary>
        /// Releases this reader's shares only; readers made for other levels hold their own shares
        /// of the same client and cache.
        /// </summary>
        protected override void Dispose(bool disposing) {
            tileCacheStorageUsage?.Dispose();
            tileCacheStorageUsage = null;
            httpClientUsage!.Dispose();
            httpClientUsage = null;
        }

        public bool OfflineMode {
            get => offlineMode;
            set => offlineMode = value;
        }

        protected readonly BandStats[] BandStats;
        protected readonly bool UseOtherLevelFallback;

        public WmsConfig WmsConfig { get; }

        public override RasterReaderType ReaderType => RasterReaderType.WMS;
        
        /// <summary>
        /// Advised read parallelism equals the connection limit that is also given to the handler
        /// and to DownloadTilesCache.
        /// </summary>
        public override int OptimalAdviseReadThreadCount => MaxConnections;

        private readonly ItemCache<Index3, OtherLevelTileImageData> otherLevelTileCache = new ItemCache<Index3, OtherLevelTileImageData>();

        protected BaseWmsRasterReader(string filePath, string name, WebTileRasterReaderInfo webTileRasterReaderInfo,
            IImageDecoder tileImageDecoder, int currentLevel, string? userAgent, string? referer, ICredentials? credentials,
            bool bypassProxy, int maxConnections, int timeout, SharedUsageOffer<HttpClient>? httpClientOffer, SharedUsageOffer<ITileCacheStorage>? tileCacheStorageOffer,
            bool offlineMode, InvalidTileInfo[]? invalidTileInfos, BandStats[]? bandStats, WmsConfig wmsConfig)
            : base(filePath, name, webTileRasterReaderInfo.LevelInfos[currentLevel], tileImageDecoder,
                webTileRasterReaderInfo.TileSize.X, webTileRasterReaderInfo.TileSize.Y, currentLevel,
                webTileRasterReaderInfo.LevelInfos.Length) {

            WebTileReaderInfo = webTileRasterReaderInfo;
            UserAgent = userAgent;
            Referer = referer;
            Credentials = credentials;
            BypassProxy = bypassProxy;
            // Clamped so the handler and parallel options get a positive limit, e.g. 0 becomes 1.
            MaxConnections = Math.Max(1, maxConnections);
            Timeout = timeout;

            // With an offered client, UserAgent, Referer, Timeout, BypassProxy and Credentials are
            // stored but not applied to it; only the else branch uses them.
            if(httpClientOffer != null) {
                httpClientUsage = httpClientOffer.Take();
            } else {
                var webReqHandler = new HttpClientHandler {
                    MaxConnectionsPerServer = MaxConnections,
                    PreAuthenticate = true,
                    Credentials = Credentials,
                    AutomaticDecompression = DecompressionMethods.All
                };
                if(BypassProxy) webReqHandler.UseProxy = false;
                var httpClient = new HttpClient(webReqHandler);
                var userAgentStr = UserAgent ?? WebRequestHelper.UserAgent;

                // TryParseAdd returns false for a malformed value; the warning is logged and
                // requests go out without it.
                if(!httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd(userAgentStr)) {
                    GlobalLog.LogWarning("Could Not Parse UserAgent " + userAgentStr);
                }
                // Timeout is in milliseconds, e.g. 30000 gives 30 seconds.
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout);

                if(Referer != null) {
                    httpClient.DefaultRequestHeaders.Referrer = new Uri(Referer);
                }
                httpClientUsage = SharedHttpClientPool.Instance.MakeShared( httpClient );
            }
            tileCacheStorageUsage = tileCacheStorageOffer?.Take();
            // Offline mode is kept only if a cache share was actually taken.
            this.offlineMode = offlineMode && tileCacheStorageUsage != null;
            // An empty array is treated like null, leaving InvalidTileInfos null.
            if(invalidTileInfos!=null && invalidTileInfos.Length!=0)
                InvalidTileInfos = invalidTileInfos;

            BandStats = bandStats;
            this.WmsConfig = wmsConfig;
            // E.g. "404, 500" gives [404, 500]. int.Parse throws FormatException on any
            // non-numeric entry, including an empty one from a trailing comma.
            if (!this.WmsConfig.ZeroBlockOnServerException && !string.IsNullOrEmpty(this.WmsConfig.ZeroBlockHttpCodes)) {
                this.noDataCodes = this.WmsConfig.ZeroBlockHttpCodes.Split(',').Select((string c) => int.Parse(c.Trim())).ToList();
            } else {
                this.noDataCodes = new List<int>();
            }

            // Only the text "true", in any letter case, enables the fallback.
            UseOtherLevelFallback = String.Equals(this.WmsConfig?.UseOtherLevelFallback, "true", StringComparison.OrdinalIgnoreCase);

        }
        

        

        public override BandStats TryGetBandStats(ProcessInfo processInfo, int idx, bool forceStatsComputation,
            bool forceHistComputation, GetStatsMode statsMode) {
            // Supplied stats win and are indexed by band, so idx must lie within the array.
            if(BandStats != null) return BandStats[idx];
            return base.TryGetBandStats(processInfo, idx, forceStatsComputation, forceHistComputation, statsMode);

        }

        /// <summary>
        /// Normal current-level reads pass true for both flags, while DownloadTilesCache passes
        /// false for both.
        /// </summary>
        protected override ImageData getBlockImage(int tX, int tY, int width, int height) =>
            getBlockImage(currentLevel, tX, tY, width, height, true, true);

        public void DownloadTilesCache(ProcessInfo processInfo, IEnumerable<Index2> tiles, int totalCount = -1) {
            // Nothing is done without a cache to fill, or in offline mode.
            if(TileCacheStorage == null || OfflineMode) return;
            float progressIncrement = 0;
            // A missing count is taken from a collection. Otherwise it stays non-positive and the
            // bar shows continuous activity. With 200 tiles each step adds 0.005.
            if(totalCount <= 0 && tiles is ICollection collection) {
                totalCount = collection.Count;
            }
            if(totalCount > 0) progressIncrement = 1.0f / totalCount;
            using var progressBar = processInfo.Pbc?.Create(
                string.Format(ResLibGoDataStrings.Downloading_Tiles_for_Level__0____, currentLevel),
                totalCount > 0 ? ProgressStyle.ShowProgress : ProgressStyle.ContinousActivity);
            Parallel.ForEach(tiles, processInfo.WithWorkerThreadCount(MaxConnections).CreateParallelOptions(),
                (tile) => {
                    // The cache is keyed by reversed level, e.g. 18 levels with currentLevel 0
                    // gives 17. Only uncached tiles are fetched and advance progress; the returned
                    // image is discarded.
                    if(!TileCacheStorage!.HasTileCached(levelCount - currentLevel - 1, tile.X, tile.Y)) {
                        var indx = GetTilePixelIndexExtent(tile);
                        _ = getBlockImage(currentLevel, tile.X, tile.Y, indx.Width, indx.Height, false, false);

                        if(progressIncrement > 0 && progressBar != null) 
                            progressBar.IncrementProgress(progressIncrement);
                    }
                });
        }
        public override bool SupportsImageInfo => tileCacheStorageUsage!=null && tileCacheStorageUsage.Resource.SupportsTileInfo;
        
        public override bool GetImageInfo(IndexExtent indexExtent, CopyrightsHelper copyrightsHelper, CaptureDateRangeHelper dateRangesHelper) {
            if(!SupportsImageInfo) return false;
            // The extent is clamped to the raster first; if nothing remains, there is no info.
            info.ClampIndexExtent(ref indexExtent);
            if(indexExtent.isEmpty) return false;

            var reverseLevel = levelCount - currentLevel - 1;
            int tx_min, ty_min, tx_max, ty_max;
            int tileSX = tileSizeX, tileSY = tileSizeY;

            // Integer division turns pixels into tile indices. With 256-pixel tiles, Start.X 300
            // and End.X 700 give tiles 1 to 2 inclusive.
            tx_min = (indexExtent.Start.X / tileSX);
            ty_min = (indexExtent.Start.Y / tileSY);
            tx_max = (indexExtent.End.X / tileSX);
            ty_max = (indexExtent.End.Y / tileSY);

            bool found = false;
            for(int ty = ty_min; ty <= ty_max; ty++)
            for(int tx = tx_min; tx <= tx_max; tx++) {
                // Using |= queries every tile instead of stopping at the first hit, so each tile
                // can add to the helpers.
                found |= tileCacheStorageUsage.Resource.GetTileInfo(reverseLevel, tx, ty, copyrightsHelper, dateRangesHelper);
            }
            return found;
        }
    }
}
