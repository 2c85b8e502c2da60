// Stand-in for Grendgine.Collada FX elements: images, effects (profile_COMMON with constant/lambert/blinn/phong), materials and their bindings.
using System.Xml.Serialization;
using Grendgine.Collada.Collada_Core.Parameters;
using Grendgine.Collada.Collada_FX.Metal;
using Grendgine.Collada.Collada_FX.Profiles.COMMON;
using Grendgine.Collada.Collada_FX.Rendering;
using Grendgine.Collada.Collada_FX.Technique_Common;
using Grendgine.Collada.Types;

namespace Grendgine.Collada.Collada_FX.Texturing
{
    public class Grendgine_Collada_Library_Images
    {
        [XmlElement(ElementName = "image")]
        public Grendgine_Collada_Image[]? Image;
    }

    public class Grendgine_Collada_Image
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "init_from")]
        public Grendgine_Collada_Init_From? Init_From;
    }

    /// <summary>init_from: a path as text (1.4) or in a &lt;ref&gt; child (1.5).</summary>
    public class Grendgine_Collada_Init_From
    {
        [XmlText]
        public string? Value_As_String;

        [XmlElement(ElementName = "ref")]
        public string? Ref;
    }

    public class Grendgine_Collada_Sampler2D
    {
        [XmlElement(ElementName = "source")]
        public string? Source;

        [XmlElement(ElementName = "instance_image")]
        public Grendgine_Collada_Instance_Image? Instance_Image;
    }

    public class Grendgine_Collada_Instance_Image
    {
        [XmlAttribute("url")]
        public string? URL;
    }

    public class Grendgine_Collada_Surface
    {
        [XmlElement(ElementName = "init_from")]
        public Grendgine_Collada_Init_From? Init_From;
    }
}

namespace Grendgine.Collada.Collada_FX.Effects
{
    public class Grendgine_Collada_Library_Effects
    {
        [XmlElement(ElementName = "effect")]
        public Grendgine_Collada_Effect[]? Effect;
    }

    public class Grendgine_Collada_Effect
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "profile_COMMON")]
        public Grendgine_Collada_Profile_COMMON[] Profile_COMMON = Array.Empty<Grendgine_Collada_Profile_COMMON>();
    }
}

namespace Grendgine.Collada.Collada_FX.Profiles.COMMON
{
    public class Grendgine_Collada_Profile_COMMON
    {
        [XmlElement(ElementName = "newparam")]
        public Grendgine_Collada_New_Param[]? New_Param;

        [XmlElement(ElementName = "technique")]
        public Grendgine_Collada_Effect_Technique_COMMON? Technique;
    }

    public class Grendgine_Collada_Effect_Technique_COMMON
    {
        [XmlElement(ElementName = "blinn")]
        public Grendgine_Collada_Blinn? Blinn;

        [XmlElement(ElementName = "phong")]
        public Grendgine_Collada_Phong? Phong;

        [XmlElement(ElementName = "lambert")]
        public Grendgine_Collada_Lambert? Lambert;

        [XmlElement(ElementName = "constant")]
        public Grendgine_Collada_Constant? Constant;
    }
}

namespace Grendgine.Collada.Collada_FX.Rendering
{
    /// <summary>
    /// Only emission is kept. Grendgine.Collada's constant also carries reflective, reflectivity,
    /// transparent, transparency and index_of_refraction, and XmlSerializer skips all of these
    /// here.
    /// </summary>
    public class Grendgine_Collada_Constant
    {
        [XmlElement(ElementName = "emission")]
        public Grendgine_Collada_FX_Common_Color_Or_Texture_Type? Emission;
    }

    /// <summary>
    /// There is no ambient field, unlike Grendgine.Collada's lambert, so an effect's ambient colour
    /// or texture is skipped on load.
    /// </summary>
    public class Grendgine_Collada_Lambert : Grendgine_Collada_Constant
    {
        [XmlElement(ElementName = "diffuse")]
        public Grendgine_Collada_FX_Common_Color_Or_Texture_Type? Diffuse;
    }

    public class Grendgine_Collada_Blinn : Grendgine_Collada_Lambert
    {
        [XmlElement(ElementName = "specular")]
        public Grendgine_Collada_FX_Common_Color_Or_Texture_Type? Specular;

        [XmlElement(ElementName = "shininess")]
        public Grendgine_Collada_FX_Common_Float_Or_Param_Type? Shininess;
    }

    /// <summary>Phong has the same parameters as Blinn.</summary>
    public class Grendgine_Collada_Phong : Grendgine_Collada_Blinn
    {
    }
}

namespace Grendgine.Collada.Collada_FX.Metal
{
    public class Grendgine_Collada_FX_Common_Color_Or_Texture_Type
    {
        [XmlElement(ElementName = "color")]
        public Grendgine_Collada_SID_Float_Array_String? Color;

        [XmlElement(ElementName = "texture")]
        public Grendgine_Collada_Texture? Texture;
    }

    /// <summary>
    /// The texcoord attribute that Grendgine.Collada's texture keeps is dropped here, so the
    /// texture coordinate set a texture names cannot be read.
    /// </summary>
    public class Grendgine_Collada_Texture
    {
        [XmlAttribute("texture")]
        public string? Texture;
    }

    public class Grendgine_Collada_FX_Common_Float_Or_Param_Type
    {
        [XmlElement(ElementName = "float")]
        public Grendgine_Collada_SID_Float? Float;
    }
}

namespace Grendgine.Collada.Collada_FX.Materials
{
    public class Grendgine_Collada_Library_Materials
    {
        [XmlElement(ElementName = "material")]
        public Grendgine_Collada_Material[]? Material;
    }

    public class Grendgine_Collada_Material
    {
        [XmlAttribute("id")]
        public string? ID;

        [XmlElement(ElementName = "instance_effect")]
        public Grendgine_Collada_Instance_Effect Instance_Effect = new();
    }

    public class Grendgine_Collada_Instance_Effect
    {
        [XmlAttribute("url")]
        public string? URL;
    }

    public class Grendgine_Collada_Bind_Material
    {
        [XmlElement(ElementName = "technique_common")]
        public Grendgine_Collada_Technique_Common_Bind_Material? Technique_Common;
    }
}

namespace Grendgine.Collada.Collada_FX.Technique_Common
{
    public class Grendgine_Collada_Technique_Common_Bind_Material
    {
        [XmlElement(ElementName = "instance_material")]
        public Grendgine_Collada_Instance_Material_Geometry[]? Instance_Material;
    }

    /// <summary>
    /// The bind_vertex_input children that Grendgine.Collada keeps here are missing. The mapping
    /// from an effect's texcoord names to the mesh's texture coordinate sets is therefore not
    /// available.
    /// </summary>
    public class Grendgine_Collada_Instance_Material_Geometry
    {
        [XmlAttribute("symbol")]
        public string? Symbol;

        [XmlAttribute("target")]
        public string? Target;
    }
}

namespace Grendgine.Collada.Types
{
    /// <summary>
    /// Only the raw text is kept. Grendgine.Collada also gives this type a Value() method that
    /// parses the text into an int array, and this stub lacks it, so callers must split and parse
    /// Value_As_String themselves.
    /// </summary>
    public class Grendgine_Collada_Int_Array_String
    {
        [XmlText]
        public string? Value_As_String;
    }

    /// <summary>
    /// Only the raw text is kept. Grendgine.Collada's float array also offers a parsing Value()
    /// method and reads the id and count attributes, which this stub does not.
    /// </summary>
    public class Grendgine_Collada_Float_Array_String
    {
        [XmlText]
        public string? Value_As_String;
    }

    public class Grendgine_Collada_SID_Float_Array_String
    {
        [XmlText]
        public string? Value_As_String;
    }

    public class Grendgine_Collada_SID_Float
    {
        [XmlText]
        public float Value;
    }
}

namespace Grendgine.Collada.Enums
{
    public enum Grendgine_Collada_Input_Semantic
    {
        BINORMAL,
        COLOR,
        CONTINUITY,
        IMAGE,
        INPUT,
        IN_TANGENT,
        INTERPOLATION,
        INV_BIND_MATRIX,
        JOINT,
        LINEAR_STEPS,
        MORPH_TARGET,
        MORPH_WEIGHT,
        NORMAL,
        OUTPUT,
        OUT_TANGENT,
        POSITION,
        TANGENT,
        TEXBINORMAL,
        TEXCOORD,
        TEXTANGENT,
        UV,
        VERTEX,
        WEIGHT,
    }
}
