/*
 * Describes one node of a 3D Tiles tileset tree for reading and writing with Newtonsoft.Json: its
 * bounding volumes, geometric error, refinement mode, optional 4x4 transform, content and child
 * tiles. After a tree is loaded, InheritRefine run from the root resolves each tile's effective
 * refinement into ActualRefine by walking down the Children arrays.
 */
using glTF2Loader.Shared;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QUARONEX.LibViewer.View3D.Helpers.CesiumTileset
{
    public class Tile
    {
        /// <summary>
        /// INHERIT is the first member and so the default, which a tile without a refine entry
        /// keeps; StringEnumConverter reads and writes the member names as strings.
        /// </summary>
        public enum RefineEnum { INHERIT, ADD, REPLACE };

        /// <summary>
        /// The 4x4 identity; a transform equal to it is left out of the written JSON.
        /// </summary>
        static readonly double[] identityTransform = new double[] { 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f };

        private BoundingVolume m_boundingVolume;
        [JsonProperty("boundingVolume", DefaultValueHandling=DefaultValueHandling.Ignore)]
        public BoundingVolume BoundingVolume
        {
            get { return m_boundingVolume; }
            set { m_boundingVolume = value; }
        }

        private BoundingVolume m_viewerRequestVolume;
        [JsonProperty("viewerRequestVolume", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public BoundingVolume ViewerRequestVolume
        {
            get { return m_viewerRequestVolume; }
            set { m_viewerRequestVolume = value; }
        }

        private double? m_geometricError;
        [JsonProperty("geometricError", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? GeometricError
        {
            get { return m_geometricError; }
            set {
                // A null value passes, since a lifted comparison with null is false.
                if (value < 0) throw new ArgumentOutOfRangeException("value", value, "GeometricError: Expected value to be less than 0");
                m_geometricError = value;
            }
        }

        private RefineEnum m_refine;
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("refine")]
        public RefineEnum Refine
        {
            get { return m_refine; }
            set { m_refine = value; }
        }


        [JsonIgnore]
        public RefineEnum ActualRefine { get; private set; }

        /// <summary>
        /// Resolves INHERIT to the parent's value and passes the result down recursively, e.g.
        /// under a REPLACE root an INHERIT child gets REPLACE, an ADD grandchild stays ADD and an
        /// INHERIT tile below that gets ADD.
        /// </summary>
        public void InheritRefine(RefineEnum parentRefine)
        {
            ActualRefine = Refine == RefineEnum.INHERIT ? parentRefine : Refine;

            if( Children != null)
            {
                foreach( var t in Children)
                {
                    t.InheritRefine(ActualRefine);
                }
            }
        }

        /// <summary>
        /// INHERIT is the default, so it is omitted on writing.
        /// </summary>
        public bool ShouldSerializeRefine()
        {
            return m_refine != RefineEnum.INHERIT;
        }
        

        private double[] m_transform; // 4 x 4 
        [JsonConverter(typeof(ArrayConverter))]
        [JsonProperty("transform")]
        public double[] Transform
        {
            get { return m_transform; }
            set
            {
                // Null is allowed and clears the transform; any other array must hold exactly 16
                // values.
                if (value != null)
                {
                    if (value.Length < 16) throw new ArgumentException("Array not long enough");
                    if (value.Length > 16) throw new ArgumentException("Array too long");
                }
                m_transform = value;
            }
        }

        public bool ShouldSerializeTransform()
        {
            // Compares element by element, so an explicitly set identity is omitted just like a
            // null transform.
            return !ReferenceEquals(m_transform, null) &&
                !m_transform.SequenceEqual(identityTransform);
        }

        private TileContent m_content;
        [JsonProperty("content", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public TileContent Content
        {
            get { return m_content; }
            set { m_content = value; }
        }


        /// <summary>
        /// Runtime-only helper, excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public IModelLoaderHelper? ModelLoaderHelper { get; set; }


        [JsonProperty("children", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Tile[] Children { get; set; }

        [JsonProperty("extras", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, object> Extras { get; set; }
    }
}
