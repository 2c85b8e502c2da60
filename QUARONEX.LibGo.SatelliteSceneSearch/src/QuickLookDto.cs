using System.ComponentModel.DataAnnotations;
using QUARONEX.LibGo.SatelliteSceneSearch.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    /// <summary>
    /// <para>QuicklookInfo is a description of parameters needed to calculate georeferencing on requested quicklook.</para>
    /// <para>The current version provides a flat structure to facilitate swagger based documentation and initial tests, before final specification of the service system architecture is set.</para>
    /// </summary>
    public class QuicklookInfoModel
    {

        /// <summary>
        /// Parameterless constructor is needed for JSON deserialization and sets no defaults, so
        /// absent rectify flags read as false here.
        /// </summary>
        public QuicklookInfoModel()
        {
        }

        /// <summary>
        /// Copies every field so the service receives the same settings the entity holds;
        /// ForceRectify is not part of the model.
        /// </summary>
        public QuicklookInfoModel(QuicklookInfo quicklookInfo)
        {
            GeoRefType = quicklookInfo.GeoRefType;
            BackGround = quicklookInfo.BackGround;
            BackGroundTolerance = quicklookInfo.BackGroundTolerance;
            Utm = quicklookInfo.UTM;
            FileExtension = quicklookInfo.FileExtension;
            UseOrbitDirection = quicklookInfo.UseOrbitDirection;
            OrbitDirection = quicklookInfo.OrbitDirection;
            RectifyNeedsSetBackground = quicklookInfo.RectifyNeedsSetBackground;
            RectifyNeedsCutWithPolygon = quicklookInfo.RectifyNeedsCutWithPolygon;
            EncryptedUrl = quicklookInfo.EncryptedUrl;
        }

        /// <summary>
        /// JSON names are camelCase and fixed by these attributes; renaming the properties does not
        /// change the wire format.
        /// </summary>
        [JsonProperty("background")]
        public int BackGround { get; set; }
        [JsonProperty("backgroundTolerance")]
        public int BackGroundTolerance { get; set; }
        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }
        /// <example>
        /// <code>None</code>
        /// </example>
        [EnumDataType(typeof(QuickLookGeoRefType))]
        [JsonProperty("geoRefType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public QuickLookGeoRefType GeoRefType { get; set; }
        /// <summary>
        /// Orbit direction of satellite
        /// </summary>
        /// <example>
        /// <code>DESCENDING</code>
        /// </example>
        [JsonProperty("orbitDirection")]
        public string OrbitDirection { get; set; }
        /// <example>
        /// <code>true</code>
        /// </example>
        [JsonProperty("useOrbitDirection")]
        public bool UseOrbitDirection { get; set; }
        /// <summary>
        /// Named Utm here but UTM on the entity; both map through the converters.
        /// </summary>
        [JsonProperty("utm")]
        public bool Utm { get; set; }
        [JsonProperty("rectifyNeedsSetBackground")]
        public bool RectifyNeedsSetBackground { get; set; }
        [JsonProperty("rectifyNeedsCutWithPolygon")]
        public bool RectifyNeedsCutWithPolygon { get; set; }
        /// <summary>
        /// The encrypted URL is what makes Quicklook use the service route, so it must survive the
        /// round trip.
        /// </summary>
        [JsonProperty("encryptedUrl")]
        public string EncryptedUrl { get; set; }
    }

    /// <summary>
    /// <para>
    /// QuicklookRequest provides a desciption of dynamics in georferencing quicklooks.
    /// The current version is a flat structure to facilitate swagger based documentation as well as initial tests, prior to formal system architecture specification.
    /// </para>
    /// </summary>
    public class QuicklookRequest
    {
        /// <example>
        /// <code>TDX1_SAR__SSC____SM_D_SRA_20220512T084218_20220512T084227_000115-HH-sam_ql_TSX-1.SAR.L1B_TDX1_SAR__SSC____SM_D_SRA_20220512T084242_20220512T084251_000117</code>
        /// </example> 
        [Required]
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// Required, since the service cannot rectify without the per-sensor settings.
        /// </summary>
        [Required]
        [JsonProperty("quicklookInfo")]
        public QuicklookInfoModel QuicklookInfo { get; set; }

        /// <example>
        /// <code>TDX1_SAR__SSC____SM_D_SRA_20220512T084218_20220512T084227_000115-HH-sam_ql_TSX-1.SAR.L1B_TDX1_SAR__SSC____SM_D_SRA_20220512T084242_20220512T084251_000117.jpg</code>
        /// </example> 
        [JsonProperty("quicklookUrl")]
        public string QuicklookUrl { get; set; }
        
        /// <example>
        /// <code>POLYGON((11.4380406945689 -0.34850768217081,11.2608672085795 1.45182905784518,13.2419871546895 1.66331431760729,13.4215797627426 -0.12531472740355,11.4380406945689 -0.34850768217081))</code>
        /// </example> 
        [Required]
        [PolygonValidator]
        [JsonProperty("sceneExtent")]
        public string SceneExtent { get; set; }
    }

}
