/*
 * Downloads a 3D Tiles dataset from any web address given as the root tileset URI, filling in the
 * hooks the base downloader needs. The root tileset is fetched with one synchronous GET, content
 * URIs are resolved against their parent path, every connection string is accepted with no extent
 * or origin, and a bad request is never retried.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Net.Http;
using System.IO;
using System.Net.Http.Headers;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public sealed class Generic3DTilesDownloadHelper : Web3DTilesDownloadHelper
    {
        string rootTilesetUri;

        public Generic3DTilesDownloadHelper(HttpClient httpClient, string rootTilesetUri, int numRetries = 3) : base(httpClient, numRetries)
		{
            this.rootTilesetUri = rootTilesetUri;
        }

        public override string GetSubFolderPath(string folderPath, string subTilesetUri)
        {
            // The folder of a sub tileset is the parent of its URI combined with the current
            // folder.
            return PathEx.GetParentPath(PathEx.Combine(folderPath, subTilesetUri));
        }

        public override string GetRootTilesetContents()
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, rootTilesetUri);
            using var response = httpClient.Send(request);
            response.EnsureSuccessStatusCode();
            using var stream = response.Content.ReadAsStream();
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        public override bool TryParseConnection(string connection, out Extent? ddExtent, out DVector3? ddOrigin)
        {
            ddExtent = null;
            ddOrigin = null;
            return true;
        }

        public override string GetFullRequestUri(string parentPath, string uri)
        {
            return PathEx.Combine(parentPath, uri);
        }

		public override bool HandleBadRequest(string parentPath, string uri, string fullRequestUri)
		{
			return false;
		}
    }
}
