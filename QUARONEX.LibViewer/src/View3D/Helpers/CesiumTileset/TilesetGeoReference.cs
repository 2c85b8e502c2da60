/*
 * Carries a tileset's geo-reference: a position, a spatial reference text, a resolution and a
 * neighbor flag.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace QUARONEX.LibViewer.View3D.Helpers.CesiumTileset
{
    public class TilesetGeoReference
    {

        [JsonProperty("position")]
        public double[] Position { get; set; }

        [JsonProperty("spatialReference")]
        public string SpatialReference { get; set; }

        [JsonProperty("resolution")]
        public double Resolution { get; set; }

        /// <summary>
        /// True is the default both when the entry is missing on read and for omission on write.
        /// </summary>
        [JsonProperty("computeNeighbors", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool ComputeNeighbors { get; set; } = true;
    }
}
