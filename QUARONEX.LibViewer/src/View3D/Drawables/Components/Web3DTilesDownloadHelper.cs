/*
 * Base class for downloading 3D Tiles over HTTP. Subclasses supply the root tileset text, URI
 * building, connection parsing and bad request handling, while the base runs the download with
 * retries and provides a stable hash for cache names.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.IO.Hashing;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public abstract class Web3DTilesDownloadHelper
    {
        protected readonly HttpClient httpClient;
        public readonly int NumRetries;

        public abstract bool TryParseConnection(string connection, out Extent? ddExtent, out DVector3? ddOrigin);
        public abstract string GetRootTilesetContents();
        public abstract string GetSubFolderPath(string folderPath, string subTilesetUri);
        public abstract string GetFullRequestUri(string parentPath, string uri);
        public abstract bool HandleBadRequest(string parentPath, string uri, string fullRequestUri);

        protected Web3DTilesDownloadHelper(HttpClient httpClient, int numRetries = 3)
        {
            this.httpClient = httpClient;
            NumRetries = numRetries;
        }

        public void GetContentData(string parentPath, string uri, BufferHandler<byte> bufferHandler)
        {
            // Makes up to NumRetries attempts, rebuilding the URI each time so that a session
            // cleared by HandleBadRequest is picked up. With NumRetries of 0 or less, no request
            // is sent and the final exception is thrown.
            for (int i = NumRetries; i > 0; i--)
            {
                string fullRequestUri = GetFullRequestUri(parentPath, uri);

                try
                {
                    using var request = new HttpRequestMessage(HttpMethod.Get, fullRequestUri);
                    using var response = httpClient.Send(request);

                    // A bad request is retried only when the subclass reports that a new URI
                    // differs; if every attempt ends this way, the loop runs out and throws.
                    if (response.StatusCode == HttpStatusCode.BadRequest && HandleBadRequest(parentPath, uri, fullRequestUri))
                        continue;

                    response.EnsureSuccessStatusCode();
                    using var stream = response.Content.ReadAsStream();
                    // Reset clears any data left from an earlier attempt before this response is
                    // read.
                    bufferHandler.Reset();
                    stream.ReadRestOfStream(bufferHandler);
                    return;
                }
                catch (TaskCanceledException ex)
                {
                    // A cancellation with no caller token, which HttpClient raises on its own
                    // timeout, and a 408 or 504 status are retried unless this is the last
                    // attempt.
                    if (ex.CancellationToken == CancellationToken.None && i > 1)
                        continue;
                    else
                        throw;
                }
                catch (HttpRequestException ex)
                {
                    if (ex.StatusCode is (HttpStatusCode.RequestTimeout or HttpStatusCode.GatewayTimeout) && i > 1)
                        continue;
                    else
                        throw;
                }
            }

            throw new Exception("Could not get data.");
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with XxHash64 and writes the 64-bit value as lowercase hex with
        /// at least eight digits; null or empty input returns a fixed string of eight zeros.
        /// </summary>
        public static string GetStableHash(string input)
        {
            // https://stackoverflow.com/questions/8831190/how-to-hash-a-string-into-four-bytes
            if (string.IsNullOrEmpty(input))
                return "00000000";

            ulong hash = XxHash64.HashToUInt64(Encoding.UTF8.GetBytes(input));
            return hash.ToString("x8");
        }
    }
}
