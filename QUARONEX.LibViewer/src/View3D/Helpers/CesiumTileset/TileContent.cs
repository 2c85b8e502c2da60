using Newtonsoft.Json;

namespace QUARONEX.LibViewer.View3D.Helpers.CesiumTileset
{
    /// <summary>
    /// The content of a 3D Tiles tile: the address of its model or of a nested tileset, "uri"
    /// since 3D Tiles 1.0 and "url" before.
    /// </summary>
    public class TileContent
    {
        [JsonProperty("uri", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? Uri { get; set; }

        [JsonProperty("url", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? Url { get; set; }

        [JsonProperty("boundingVolume", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public BoundingVolume? BoundingVolume { get; set; }

        /// <summary>The content address, whichever of the two names the tileset uses.</summary>
        public string? GetUri() => !string.IsNullOrEmpty(Uri) ? Uri : Url;
    }
}
