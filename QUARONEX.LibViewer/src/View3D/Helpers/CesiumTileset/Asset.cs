using Newtonsoft.Json;

namespace QUARONEX.LibViewer.View3D.Helpers.CesiumTileset
{
    /// <summary>Metadata of a 3D Tiles tileset: the 3D Tiles version and the tileset's own version.</summary>
    public class Asset
    {
        [JsonProperty("version")]
        public string Version { get; set; } = "1.0";

        [JsonProperty("tilesetVersion", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? TilesetVersion { get; set; }
    }
}
