/*
 * Locates a satellite scene quicklook and downloads it, either straight from its own URL or
 * through an abstraction service that returns the image together with georeference data. Create
 * builds an instance from a feature row, taking the file name, parsed quicklook info, scene
 * geometry and URL from it. Both download methods share createWebRequest, which picks the
 * endpoint, adds credentials and, for the abstraction service, a JSON POST body. When the service
 * answers with a GeoRef header the result is returned directly; every other response goes through
 * processQuickLook first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Newtonsoft.Json;

// ReSharper disable IdentifierTypo

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    /// <summary>
    /// Quicklook of a ceratinm satellite scene.
    /// </summary>
    public partial class Quicklook
    {
        /// <summary>
        /// Base name without extension; createWebRequest appends QuicklookInfo.FileExtension to
        /// form the result's file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the quicklook run information. Included within quicklook URL or Fetched from onboard Rasadal Metadata.
        /// </summary>
        /// <value>
        /// The quicklook information.
        /// </value>
        public QuicklookInfo QuicklookInfo { get; set; }

        /// <summary>
        /// Gets or sets the scene polygon.
        /// </summary>
        /// <value>
        /// The scene polygon.
        /// </value>
        /// <returns></returns>
        public DMultiPolygon ScenePolygon { get; set; }

        /// <summary>
        /// Gets the scene polygon.
        /// </summary>
        /// <returns></returns>
        public DMultiPolygon GetScenePolygon()
        {
            return ScenePolygon;
        }

        /// <summary>
        /// Gets or sets the quicklook URL.
        /// </summary>
        /// <value>
        /// The quicklook URL.
        /// </value>
        public string QuicklookUrl { get; set; }

        /// <summary>
        /// Requested in place of QuicklookUrl only when QuicklookInfo.EncryptedUrl is also set;
        /// otherwise the direct URL is used.
        /// </summary>
        public string AbstractionUrl { get; set; }
        /// <summary>
        /// Creates the specified feature.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns></returns>
        public static Quicklook Create(FeatureRow feature, string abstractionUrl = null)
        {
            // The geometry cast throws if the feature geometry is not a DMultiPolygon. A
            // non-string QL_Image value becomes a null URL, which the constructor rejects unless
            // abstractionUrl is given.
            return new Quicklook(GetQlFileName(feature), QuicklookInfo.CreateFromFeature(feature), (DMultiPolygon)feature.Geometry, feature["QL_Image"] as string, abstractionUrl);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Quicklook"/> class.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="quicklookInfo"></param>
        /// <param name="scenePolygon"></param>
        /// <param name="quicklookUrl">Can be: DB.DataTableName | ConnectionString | LocalPath </param>
        /// <param name="abstractionUrl"></param>
        /// <exception cref="Exception">Either quicklookUrl oder abstractionUrl needs to be set.</exception>
        public Quicklook(string fileName, QuicklookInfo quicklookInfo, DMultiPolygon scenePolygon, string quicklookUrl, string abstractionUrl = null)
        {
            FileName = fileName;
            QuicklookInfo = quicklookInfo;
            ScenePolygon = scenePolygon;
            QuicklookUrl = quicklookUrl;

            // One authentication marker in the URL is rewritten into a bearer Authorization header
            // option plus OAuth authentication. This happens before the emptiness check below.
            QuicklookUrl = QuicklookUrl?.Replace("Authentication=AirbusOAuth2", "Header:Authorization=Bearer [TOKEN]|Authentication=OAuth");

            AbstractionUrl = abstractionUrl;
            // Only the case where both are null or empty is rejected; one non-empty URL is enough.
            if (string.IsNullOrEmpty(QuicklookUrl) && string.IsNullOrEmpty(AbstractionUrl))
            {
                throw
                    new Exception(
                        "Either quicklookUrl oder abstractionUrl needs to be set.");
            }
        }

        /// <summary>
        /// QuicklookInfo must be non-null here, and ScenePolygon must be non-null too when the
        /// abstraction service is used. Returns true in that case, which tells the callers to look
        /// for a GeoRef response header.
        /// </summary>
        private bool createWebRequest(ProcessInfo processInfo, out QuickLookImage result, out WebRequest webRequest)
        {
            result = new QuickLookImage
            {
                FileName = FileName + QuicklookInfo.FileExtension
            };

            // Both values are required; an AbstractionUrl without an EncryptedUrl falls back to
            // QuicklookUrl.
            bool Abstracted = !string.IsNullOrEmpty(AbstractionUrl)
                              && !string.IsNullOrEmpty(QuicklookInfo.EncryptedUrl);
            string connection = Abstracted ? AbstractionUrl : QuicklookUrl;
            // GetOpenOptions takes the connection by reference, so the string used below may
            // differ from the chosen URL.
            var openOptions = WebRequestHelper.GetOpenOptions(ref connection);
            if (Abstracted)
            {
                var model = new QuicklookRequest
                {
                    FileName = FileName,
                    QuicklookInfo = new QuicklookInfoModel(QuicklookInfo),
                    QuicklookUrl = QuicklookUrl,
                    SceneExtent = GeometryConverter.WktConverter.ToSource(ScenePolygon.To<DMultiPolygon>(SpatRefHelpers.GcsWgs84), SpatRefHelpers.GcsWgs84)
                };
                openOptions.Add("PostBody", JsonConvert.SerializeObject(model));
            }
            // This runs after PostBody is added, so an abstracted request always has options and
            // skips credential parsing from the URL.
            GetConnectionStringParts(ref connection, openOptions);
            WebRequestHelper.AddDefaultOptions(openOptions);
            // Credential store authentication runs after the default options are added. It may
            // change both the connection and the options, so it sees the final URL.
            CredentialStore.Instance.ApplyAuthentication(processInfo, ref connection, openOptions);
            webRequest = WebRequestHelper.GetWebRequest(connection, openOptions);
            return Abstracted;
        }

        /// <summary>
        /// Downloads the quick look.
        /// </summary>
        /// <param name="processInfo"></param>
        /// <returns></returns>
        public QuickLookImage Download(ProcessInfo processInfo)
        {
            // The whole response body is read into memory before any georeference handling.
            var abstracted = createWebRequest(processInfo, out var result, out var webRequest);
            using (WebResponse webResponse = webRequest.GetResponse())
            {
                using (Stream stream = webResponse.GetResponseStream())
                {
                    if (stream != null)
                    {
                        result.Image = stream.ReadRestOfStream();
                        if (abstracted)
                        {
                            // A non-empty GeoRef header is taken as the finished georeference and
                            // skips processQuickLook. An abstracted response without this header
                            // is processed like a direct download.
                            var georef = webResponse.Headers["GeoRef"];
                            if (georef != null && !string.IsNullOrEmpty(georef))
                            {
                                result.GeoRefInfo = JsonConvert.DeserializeObject<GeoRefInfo>(georef);
                                return result;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("No Reponse");
                    }
                }
            }
            processQuickLook(processInfo, result);
            return result;
        }

        /// <summary>
        /// Follows the same flow as Download, but only the response is awaited; reading the stream
        /// and processQuickLook still run synchronously.
        /// </summary>
        public async Task<QuickLookImage> DownloadAsync(ProcessInfo processInfo)
        {
            var abstracted = createWebRequest(processInfo, out var result, out var webRequest);

            using (WebResponse webResponse = await webRequest.GetResponseAsync())
            {
                using (Stream stream = webResponse.GetResponseStream())
                {
                    if (stream != null)
                    {
                        result.Image = stream.ReadRestOfStream();
                        if (abstracted)
                        {
                            var georef = webResponse.Headers["GeoRef"];
                            if (georef != null && !string.IsNullOrEmpty(georef))
                            {
                                result.GeoRefInfo = JsonConvert.DeserializeObject<GeoRefInfo>(georef);
                                return result;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("No Reponse");
                    }
                }
            }
            processQuickLook(processInfo, result);
            return result;
        }


        /// <summary>
        /// Gets the connection string parts.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="openOptions">The open options.</param>
        private static void GetConnectionStringParts(ref string connection, Dictionary<string, string> openOptions)
        {
            // Any open option already present, including a PostBody, means credentials are not
            // parsed from the connection string.
            if (openOptions.Count > 0)
                return;

            // The last '@' before any "://" is used so an '@' inside the password does not split
            // the URL early, and one inside the address itself is left alone.
            int schemeIdx = connection.IndexOf("://", StringComparison.Ordinal);
            int index = schemeIdx >= 0 ? connection.LastIndexOf('@', schemeIdx) : connection.LastIndexOf('@');
            if (index > 0)
            {
                var split = connection.Substring(0, index).Split(':');
                if (split.Length > 1)
                {
                    AuthenticationEntry auth = new UsernamePasswordAuthentication
                    {
                        Username = split[split.Length - 2],
                        Password = split[split.Length - 1]
                    };
                    auth.Apply(ref connection, openOptions);

                    connection = connection.Substring(index + 1);
                }
            }
        }

        /// <summary>
        /// Gets the ql file name.
        /// </summary>
        /// <param name="featureRow">The feature row.</param>
        /// <returns></returns>
        public static string GetQlFileName(FeatureRow featureRow)
        {
            // For Id 42, a Date of 12 May 2022 and Satellite S1, the result is "20220512_S1_ql_42"
            // before CleanFileName. A missing or null Satellite or Date column simply drops its
            // part, and a Date value that is not a DateTime makes the cast throw.
            string id = featureRow["Id"].ToString();

            string strSatellite = "";
            if (featureRow.Table.Columns.Contains("Satellite") && !featureRow.IsNull("Satellite"))
                strSatellite = featureRow["Satellite"].ToString().CleanFileName(true) + "_";

            string strDate = "";
            if (featureRow.Table.Columns.Contains("Date") && !featureRow.IsNull("Date"))
                strDate = ((DateTime)featureRow["Date"]).ToString("yyyyMMdd") + "_";

            return (strDate + strSatellite + "ql_" + id).CleanFileName(true);
        }
    }
}
