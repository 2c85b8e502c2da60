/*
 * Downloads Google Maps 3D Tiles and loads them as a tiled model. The API key comes from the
 * credential store. The first root request returns a tileset whose content links carry a session;
 * the session is cut out of the links and kept apart, so the stored root text and the cache key
 * stay the same across sessions. Every content request then appends the key and the current
 * session, and a bad request clears the session so that the next request fetches a new one. The
 * key, session, root text and cache key are shared by all callers through one lock.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.CesiumTileset;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public sealed class Google3DTilesDownloadHelper : Web3DTilesDownloadHelper
    {
        public const string DefaultBaseUrl = "https://tile.googleapis.com";

        /// <summary>The address of the 3D Tiles service: the root tileset and the content paths it names are asked
        /// for under it.</summary>
        public static string BaseUrl = DefaultBaseUrl;

        /// <summary>
        /// Shared instance; its HttpClient base address is always the default URL, while the
        /// requests below build absolute addresses from BaseUrl.
        /// </summary>
        public static readonly Google3DTilesDownloadHelper Instance = new Google3DTilesDownloadHelper();

        /// <summary>
        /// Key and session are both written under lockObject; a null session makes the next use
        /// fetch the root tileset again.
        /// </summary>
        string apikey;
        string session;

        /// <summary>
        /// Root tileset text with the session query removed from its content links.
        /// </summary>
        string rootTilesetString;

        /// <summary>
        /// Name suffix for the local tile cache, derived from the root tileset.
        /// </summary>
        string cacheKey;

        private readonly object lockObject = new object();

		public Google3DTilesDownloadHelper() : base(new HttpClient { BaseAddress = new Uri(DefaultBaseUrl) })
		{
		}

        public override string GetFullRequestUri(string parentPath, string uri)
        {
            // The key and session are fetched first if they are not known yet; uri /a.json becomes
            // BaseUrl/a.json?key=K&session=S.
            GetApiKeyAndSession(out var apikey, out var session);
            return $"{BaseUrl}{uri}?key={apikey}&session={session}";
        }

        public override bool HandleBadRequest(string parentPath, string uri, string fullRequestUri)
        {
            // Clearing the session makes GetFullRequestUri fetch the root again; a retry is worth
            // it only if that produced a different address, for example one with a new session.
            ClearSession();
            var newFullRequestUri = GetFullRequestUri(parentPath, uri);
            return fullRequestUri != newFullRequestUri;
        }

        public void CheckForApiKey()
        {
            // Double-checked: the unlocked read skips the lock once a key exists, and the second
            // check inside the lock stops two threads from both asking the credential store.
            if (apikey == null)
            {
                lock (lockObject)
                {
                    if (apikey == null)
                    {
                        // The credential store rewrites this connection string without showing a
                        // dialog, the result is kept as the key, and any earlier session is
                        // dropped with it.
                        var connectionString = "Authentication=ReplaceApiKey:GoogleMaps|[APIKEY]";
                        var openOptions = WebRequestHelper.GetOpenOptions(ref connectionString);
                        CredentialStore.Instance.ApplyAuthentication(ProcessInfo.NoDialog, ref connectionString, openOptions);
                        apikey = connectionString;
                        session = null;
                    }
                }
            }
        }

        public override string GetRootTilesetContents()
        {
            // Unlocked fast path; when nothing has been fetched yet, the locked fetch fills all
            // four values.
            var result = rootTilesetString;
            if (result == null)
                getApiKeyAndSessionLocked(out _, out result, out _, out _);
            return result;
        }

        public string GetCacheKey()
        {
            var result = cacheKey;
            if (result == null)
                getApiKeyAndSessionLocked(out _, out _, out result, out _);
            return result;
        }

        /// <summary>
        /// Checks key and session when accessing for the first time
        /// </summary>
        public void GetApiKeyAndSession(out string apikey, out string session)
        {
            // A missing key or session triggers a locked fetch; otherwise the cached pair is
            // returned without locking.
            apikey = this.apikey;
            session = this.session;
            if (apikey == null || session == null)
                getApiKeyAndSessionLocked(out apikey, out _, out _, out session);
        }

        public void ClearSession()
        {
            lock (lockObject)
                session = null;
        }

        /// <summary>
        /// Under the lock, fetches the root tileset only if the key or session is missing, then
        /// copies all four values out so callers see one consistent set. CheckForApiKey takes the
        /// same lock again, which works because C# locks are re-entrant.
        /// </summary>
        private void getApiKeyAndSessionLocked(out string apikey, out string rootTilesetString, out string cacheKey, out string session)
        {
            lock (lockObject)
            {
                if (this.apikey == null || this.session == null)
                {
                    CheckForApiKey();
                    using var request = new HttpRequestMessage(HttpMethod.Get, BaseUrl + "/v1/3dtiles/root.json?key=" + this.apikey);
                    using var response = httpClient.Send(request);
                    response.EnsureSuccessStatusCode();
                    using var stream = response.Content.ReadAsStream();
                    using var reader = new StreamReader(stream);
                    var contents = reader.ReadToEnd();
                    Tileset googleTileset = Tileset.Deserialize(contents);
                    string newSession = null;

                    int uriCount = 0;
                    string lastUri = null;
                    // Walks the tile tree, strips the query from each content link and takes the
                    // session from the first link that has one.
                    Change(googleTileset.Root, ref newSession, ref uriCount, ref lastUri);

                    // Removing the session query from the raw text keeps the stored root tileset
                    // free of session values; GetFullRequestUri adds the current session back to
                    // each request.
                    this.rootTilesetString = contents.Replace("?session=" + newSession, string.Empty);
                    this.session = newSession;
                    // With exactly one content link, the cache key hashes that link without its
                    // query; otherwise it hashes the whole stripped root text, so the key does not
                    // change when only the session does.
                    if (uriCount == 1)
                        this.cacheKey = GetStableHash(lastUri);
                    else
                        this.cacheKey = GetStableHash(this.rootTilesetString);
                }

                apikey = this.apikey;
                rootTilesetString = this.rootTilesetString;
                cacheKey = this.cacheKey;
                session = this.session;
            }
        }

        /// <summary>
        /// Visits the tile and all its children recursively. For a link such as
        /// /t/a.json?session=S, the session becomes the text after the first '=', giving S, the
        /// link is cut to /t/a.json, and the count rises by one; only the first link with a query
        /// sets the session.
        /// </summary>
        internal static void Change(Tile tile, ref string session, ref int uriCount, ref string lastUri)
        {
            if (tile.Content?.Uri is string uri)
            {
                int index = uri.IndexOf('?');
                if (index != -1)
                {
                    if (session == null)
                        session = uri.Substring(uri.IndexOf('=') + 1);
                    lastUri = uri.Substring(0, index);
                    uriCount++;
                    tile.Content.Uri = lastUri;
                }
            }

            if (tile.Children != null)
            {
                foreach (var child in tile.Children)
                    Change(child, ref session, ref uriCount, ref lastUri);
            }
        }

        /// <summary>
        /// Accepts connections that start with Google3DTiles:, ignoring case. The rest is either an
        /// extent alone or extent|origin; any other number of non-empty parts around a '|' throws.
        /// Strings without the prefix return false with both outputs null.
        /// </summary>
        public override bool TryParseConnection(string connection, out Extent? ddExtent, out DVector3? ddOrigin)
        {
            ddExtent = null;
            ddOrigin = null;
            if (connection.StartsWith("Google3DTiles:", StringComparison.InvariantCultureIgnoreCase))
            {
                var con = connection.Substring("Google3DTiles:".Length);
                string extentString;
                string originString;
                if (con.Contains('|'))
                {
                    var split = con.Split('|', StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length == 2)
                    {
                        extentString = split[0];
                        originString = split[1];
                    }
                    else
                    {
                        throw new Exception("Invalid connection '" + connection + "' for Google Maps 3D Tiles");
                    }
                }
                else
                {
                    extentString = con;
                    originString = null;
                }

                ddExtent = Extent.DecodeFromString(extentString);
                if (originString != null)
                {
                    ddOrigin = DVector3.DecodeFromString(originString);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A connection that is not a Google3DTiles string throws.
        /// </summary>
        public TiledModel LoadModel(ProcessInfo processInfo, string connection)
        {
            if (TryParseConnection(connection, out var ddExtent, out var ddOrigin))
            {
                return LoadModel(processInfo, ddExtent, ddOrigin);
            }

            throw new Exception("Invalid connection '" + connection + "' for Google Maps 3D Tiles");
        }

        public TiledModel LoadModel(ProcessInfo processInfo, Extent? ddExtent, DVector3? ddOrigin)
        {
            CheckForApiKey();
            var cacheKey = GetCacheKey();

            // The tile cache is named from the cache key, so different root tilesets get separate
            // caches.
            using (var fileCache = TreeDictionaryCacheStorageFactory.Instance.GetTileCacheStorage("Google_3DTiles_" + cacheKey))
            {
            	var threadManager = new ActionQueueWorker(ApplicationInfo.WorkerThreadCount);
            	var helper = new WebCesiumModelLoaderHelper(this, fileCache.OfferShare(), null, fileCache.Resource.Root, null, threadManager);

				try
				{
            		var model = new TiledModel("Google Maps 3D Tiles", null, null, null, null, null, helper);

            		// When no origin was given, a zero-area extent such as a single point becomes
            		// the origin at its center with height 0.
            		if (ddOrigin == null && ddExtent != null && ddExtent.Value.Area == 0)
            		{
            			var pt = ddExtent.Value.Center;
            			ddOrigin = new DVector3(ref pt, 0);
            		}

                    // GetTileset receives the origin by reference and may fill it; afterwards a
                    // still missing origin comes from the model's reference location, and a
                    // missing extent becomes the point extent at that origin.
                    TiledModel.LoadTiledCesiumModel(model, helper.GetTileset(processInfo, ddExtent, false, ref ddOrigin), ddOrigin);

            	    if (ddOrigin == null)
            	        ddOrigin = model.Reference.Location.Vec3;
            	    if (ddExtent == null)
            	    {
            	        var xy = ddOrigin.Value.getVec2();
            	        ddExtent = new Extent(ref xy, ref xy);
            	    }

            	    // The path uses the same Google3DTiles: extent | origin form that
            	    // TryParseConnection reads.
            	    var path = "Google3DTiles: " + ddExtent.Value.EncodeToString() + " | " + ddOrigin.Value.EncodeToString();
            	    model.TilesFilePath = path;
            	    model.RootPath = path;

            	    return model;
            	}
				catch
				{
					// On failure the helper is disposed before the exception is rethrown; on
					// success it stays with the returned model.
					helper.Dispose();
					throw;
				}
            }
		}

        public override string GetSubFolderPath(string folderPath, string subTilesetUri)
        {
            return null;
        }
    }
}
