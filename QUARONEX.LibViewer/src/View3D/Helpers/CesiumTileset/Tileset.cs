/*
 * Reads and writes the top-level object of a tileset JSON document with Newtonsoft.Json, and holds
 * its fields. The stream and string overloads of Deserialize wrap their input in a JSON reader and
 * pass it to the JsonReader overload. That overload deserializes with a default serializer and
 * then resolves inherited refine modes through the tile tree. Serialize writes the object with a
 * default serializer as well. GetTotalTileCount walks the tile tree recursively to count every
 * tile.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace QUARONEX.LibViewer.View3D.Helpers.CesiumTileset
{
    public class Tileset
    {
        /// <summary>
        /// The reader and stream are disposed afterwards, so the caller's stream is closed.
        /// </summary>
        public static Tileset? Deserialize(System.IO.Stream stream)
        {
            using (StreamReader sr = new StreamReader(stream))
            {
                using (JsonTextReader reader = new(sr))
                {
                    return Deserialize(reader);
                }
            }
        }

        public static Tileset? Deserialize(string jsonString)
        {
            // Disposing the JSON reader also closes the StringReader it wraps.
            using (JsonTextReader reader = new(new StringReader(jsonString)))
            {
                return Deserialize(reader);
            }
        }

        public static Tileset? Deserialize(JsonReader reader)
        {
            // The result is null when the input holds only a JSON null, and the null-conditional
            // call then skips refinement.
            var tileset = JsonSerializer.CreateDefault().Deserialize<Tileset>(reader);

            // The root starts from REPLACE, so a tree where every tile is INHERIT resolves to
            // REPLACE.
            tileset?.InheritRefine();
            return tileset;
        }

        /// <summary>
        /// Disposing the writer closes the given stream.
        /// </summary>
        public static void Serialize(Tileset tileset, Stream stream)
        {
            using (StreamWriter sw = new StreamWriter(stream))
            {
                using (JsonTextWriter writer = new(sw))
                {
                    JsonSerializer.CreateDefault().Serialize(writer, tileset);
                }
            }
        }

        /// <summary>
        /// DefaultValueHandling.Ignore leaves out any property still at its default, here null, so
        /// unset fields do not appear in the written JSON.
        /// </summary>
        [JsonProperty("geoReference", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public TilesetGeoReference? GeoReference { get; set; }

        private Asset m_asset;
        [JsonProperty("asset", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Asset Asset
        {
            get { return m_asset; }
            set { m_asset = value; }
        }

        private double? m_geometricError;
        [JsonProperty("geometricError", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? GeometricError
        {
            get { return m_geometricError; }
            set
            {
                // A null value compares false with 0, so it passes this check and clears the
                // field; 0 itself is also accepted.
                if (value < 0) throw new ArgumentOutOfRangeException("value", value, "GeometricError: Expected value to be more than 0");
                m_geometricError = value;
            }
        }

        private Tile m_root;
        [JsonProperty("root", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Tile Root
        {
            get { return m_root; }
            set { m_root = value; }
        }

        [JsonProperty("extensionsUsed", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] ExtensionsUsed { get; set; }

        [JsonProperty("extensionsRequired", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] ExtensionsRequired { get; set; }


        public void InheritRefine()
        {
            m_root?.InheritRefine(Tile.RefineEnum.REPLACE);
        }

        [JsonProperty("origin", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double[] Origin { get; set; }


        /// <summary>
        /// Counts the root as one, so it needs a non-null Root; a null Root throws inside
        /// getChildTileCount.
        /// </summary>
        public int GetTotalTileCount()
        {
            int counter = 1;
            getChildTileCount(Root, ref counter);
            return counter;
        }

        /// <summary>
        /// Each child is counted before its own subtree is walked. For example, a root with
        /// children A and B, where A has three children, goes 1 → 2 (A) → 5 (A's children) → 6 (B).
        /// </summary>
        private static void getChildTileCount(Tile tile, ref int counter)
        {
            if (tile.Children != null)
            {
                foreach (var child in tile.Children)
                {
                    counter++;
                    getChildTileCount(child, ref counter);
                }
            }
        }
    }
}
