// Stand-in for Grendgine.Collada core elements: asset, geometry, data flow, scene and parameter types the Collada loader reads.
using System.Xml;
using System.Xml.Serialization;
using Grendgine.Collada.Collada_Core.Data_Flow;
using Grendgine.Collada.Collada_Core.Geometry;
using Grendgine.Collada.Collada_Core.Scene;
using Grendgine.Collada.Collada_FX.Materials;
using Grendgine.Collada.Collada_FX.Texturing;
using Grendgine.Collada.Enums;
using Grendgine.Collada.Types;

namespace Grendgine.Collada.Collada_Core
{
    public class Grendgine_Collada_Asset
    {
        [XmlElement(ElementName = "unit")]
        public Grendgine_Collada_Asset_Unit? Unit;

        [XmlElement(ElementName = "up_axis")]
        public string? Up_Axis;
    }

    public class Grendgine_Collada_Asset_Unit
    {
        [XmlAttribute("meter")]
        public double Meter;
    }

    public class Grendgine_Collada_Library_Geometries
    {
        [XmlElement(ElementName = "geometry")]
        public Grendgine_Collada_Geometry[]? Geometry;
    }

    public class Grendgine_Collada_Library_Nodes
    {
        [XmlElement(ElementName = "node")]
        public Grendgine_Collada_Node[]? Node;
    }

    public class Grendgine_Collada_Library_Visual_Scenes
    {
        [XmlElement(ElementName = "visual_scene")]
        public Grendgine_Collada_Visual_Scene[]? Visual_Scene;
    }
}

namespace Grendgine.Collada.Collada_Core.Geometry
{
    public class Grendgine_Collada_Geometry
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "mesh")]
        public Grendgine_Collada_Mesh? Mesh;
    }

    /// <summary>
    /// This mesh has no polygons field, unlike Grendgine.Collada's mesh. XmlSerializer therefore
    /// skips any polygons elements, and their faces never reach the loader.
    /// </summary>
    public class Grendgine_Collada_Mesh
    {
        [XmlElement(ElementName = "source")]
        public Grendgine_Collada_Source[]? Source;

        [XmlElement(ElementName = "vertices")]
        public Grendgine_Collada_Vertices? Vertices;

        [XmlElement(ElementName = "polylist")]
        public Grendgine_Collada_Polylist[]? Polylist;

        [XmlElement(ElementName = "triangles")]
        public Grendgine_Collada_Triangles[]? Triangles;

        [XmlElement(ElementName = "trifans")]
        public Grendgine_Collada_Trifans[]? Trifans;

        [XmlElement(ElementName = "tristrips")]
        public Grendgine_Collada_Tristrips[]? Tristrips;

        [XmlElement(ElementName = "lines")]
        public Grendgine_Collada_Lines[]? Lines;

        [XmlElement(ElementName = "linestrips")]
        public Grendgine_Collada_Linestrips[]? Linestrips;
    }

    public class Grendgine_Collada_Vertices
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "input")]
        public Grendgine_Collada_Input_Unshared[]? Input;
    }

    /// <summary>A primitive list: count, material symbol, inputs and index list &lt;p&gt;.</summary>
    public class Grendgine_Collada_Geometry_Common_Fields
    {
        [XmlAttribute("count")]
        public int Count;

        [XmlAttribute("material")]
        public string? Material;

        [XmlElement(ElementName = "input")]
        public Grendgine_Collada_Input_Shared[]? Input;

        [XmlElement(ElementName = "p")]
        public Grendgine_Collada_Int_Array_String? P;
    }

    public class Grendgine_Collada_Polylist : Grendgine_Collada_Geometry_Common_Fields
    {
        [XmlElement(ElementName = "vcount")]
        public Grendgine_Collada_Int_Array_String? VCount;
    }

    public class Grendgine_Collada_Triangles : Grendgine_Collada_Geometry_Common_Fields
    {
    }

    public class Grendgine_Collada_Trifans : Grendgine_Collada_Geometry_Common_Fields
    {
    }

    public class Grendgine_Collada_Tristrips : Grendgine_Collada_Geometry_Common_Fields
    {
    }

    public class Grendgine_Collada_Lines : Grendgine_Collada_Geometry_Common_Fields
    {
    }

    public class Grendgine_Collada_Linestrips : Grendgine_Collada_Geometry_Common_Fields
    {
    }
}

namespace Grendgine.Collada.Collada_Core.Data_Flow
{
    public class Grendgine_Collada_Source
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "float_array")]
        public Grendgine_Collada_Float_Array_String? Float_Array;

        [XmlElement(ElementName = "technique_common")]
        public Grendgine_Collada_Technique_Common_Source? Technique_Common;
    }

    public class Grendgine_Collada_Technique_Common_Source
    {
        [XmlElement(ElementName = "accessor")]
        public Grendgine_Collada_Accessor? Accessor;
    }

    public class Grendgine_Collada_Accessor
    {
        [XmlAttribute("count")]
        public uint Count;

        [XmlAttribute("offset")]
        public uint Offset;

        [XmlAttribute("stride")]
        public uint Stride = 1;
    }

    public class Grendgine_Collada_Input_Unshared
    {
        [XmlAttribute("semantic")]
        public Grendgine_Collada_Input_Semantic Semantic;

        [XmlAttribute("source")]
        public string? source;
    }

    public class Grendgine_Collada_Input_Shared : Grendgine_Collada_Input_Unshared
    {
        [XmlAttribute("offset")]
        public int Offset;
    }
}

namespace Grendgine.Collada.Collada_Core.Scene
{
    public class Grendgine_Collada_Scene
    {
        [XmlElement(ElementName = "instance_visual_scene")]
        public Grendgine_Collada_Instance_Visual_Scene? Visual_Scene;
    }

    public class Grendgine_Collada_Instance_Visual_Scene
    {
        [XmlAttribute("url")]
        public string? URL;
    }

    public class Grendgine_Collada_Visual_Scene
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "node")]
        public Grendgine_Collada_Node[]? Node;
    }

    /// <summary>
    /// Transforms are not typed fields here, as they are in Grendgine.Collada's node (matrix,
    /// rotate, scale, skew, translate, lookat). Readers must parse them from the raw elements
    /// collected in OtherElements. The name, sid and type attributes are not kept either.
    /// </summary>
    public class Grendgine_Collada_Node
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "node")]
        public Grendgine_Collada_Node[]? node;

        [XmlElement(ElementName = "instance_node")]
        public Grendgine_Collada_Instance_Node[]? Instance_Node;

        [XmlElement(ElementName = "instance_geometry")]
        public Grendgine_Collada_Instance_Geometry[]? Instance_Geometry;

        /// <summary>The other child elements in document order: the transforms (matrix, rotate, ...) and extras.</summary>
        [XmlAnyElement]
        public XmlElement[]? OtherElements;
    }

    public class Grendgine_Collada_Instance_Node
    {
        [XmlAttribute("url")]
        public string? URL;
    }

    public class Grendgine_Collada_Instance_Geometry
    {
        [XmlAttribute("url")]
        public string? URL;

        [XmlElement(ElementName = "bind_material")]
        public Grendgine_Collada_Bind_Material[]? Bind_Material;
    }
}

namespace Grendgine.Collada.Collada_Core.Parameters
{
    public class Grendgine_Collada_New_Param
    {
        [XmlAttribute("sid")]
        public string? sID;

        [XmlElement(ElementName = "sampler2D")]
        public Grendgine_Collada_Sampler2D? Sampler2D;

        [XmlElement(ElementName = "surface")]
        public Grendgine_Collada_Surface? Surface;
    }
}
