// Stand-in for glTF2Loader.Schema: the glTF 2.0 top-level object and the parts QUARONEX.LibViewer reads, with the specification's defaults.
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace glTF2Loader.Schema;

public class Gltf
{
    public Asset? Asset { get; set; }
    public int? Scene { get; set; }
    public Scene[]? Scenes { get; set; }
    public Node[]? Nodes { get; set; }
    public Mesh[]? Meshes { get; set; }
    public Accessor[]? Accessors { get; set; }
    public BufferView[]? BufferViews { get; set; }
    public Buffer[]? Buffers { get; set; }
    public Material[]? Materials { get; set; }
    public Texture[]? Textures { get; set; }
    public Image[]? Images { get; set; }
    public Sampler[]? Samplers { get; set; }
}

public class Asset
{
    public string? Copyright { get; set; }
}

public class Scene
{
    public string? Name { get; set; }
    public int[] Nodes { get; set; } = Array.Empty<int>();
}

public class Node
{
    public string? Name { get; set; }
    public int? Mesh { get; set; }
    public int[]? Children { get; set; }
    /// <summary>
    /// These auto-properties accept arrays of any length, while the Khronos loader's generated
    /// setters throw on a wrong length, such as a Matrix without 16 values.
    /// </summary>
    public double[] Matrix { get; set; } = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
    public double[] Scale { get; set; } = { 1, 1, 1 };
    public double[] Rotation { get; set; } = { 0, 0, 0, 1 };
    public double[] Translation { get; set; } = { 0, 0, 0 };
}

public class Mesh
{
    public MeshPrimitive[] Primitives { get; set; } = Array.Empty<MeshPrimitive>();
}

public class MeshPrimitive
{
    public Dictionary<string, int> Attributes { get; set; } = new();
    public int? Indices { get; set; }
    public int? Material { get; set; }
    public ModeEnum Mode { get; set; } = ModeEnum.TRIANGLES;
    public Dictionary<string, object>? Extensions { get; set; }

    public enum ModeEnum
    {
        POINTS = 0,
        LINES = 1,
        LINE_LOOP = 2,
        LINE_STRIP = 3,
        TRIANGLES = 4,
        TRIANGLE_STRIP = 5,
        TRIANGLE_FAN = 6,
    }
}

public class Accessor
{
    public int? BufferView { get; set; }
    public int ByteOffset { get; set; }
    public ComponentTypeEnum ComponentType { get; set; }
    /// <summary>
    /// Any Count is accepted here, while the loader's generated setter throws below 1.
    /// </summary>
    public int Count { get; set; }
    [JsonConverter(typeof(StringEnumConverter))]
    public TypeEnum Type { get; set; }
    public double[]? Max { get; set; }
    public double[]? Min { get; set; }

    public enum ComponentTypeEnum
    {
        BYTE = 5120,
        UNSIGNED_BYTE = 5121,
        SHORT = 5122,
        UNSIGNED_SHORT = 5123,
        UNSIGNED_INT = 5125,
        FLOAT = 5126,
    }

    public enum TypeEnum
    {
        SCALAR,
        VEC2,
        VEC3,
        VEC4,
        MAT2,
        MAT3,
        MAT4,
    }
}

public class BufferView
{
    public int Buffer { get; set; }
    public int ByteOffset { get; set; }
    public int ByteLength { get; set; }
    public int? ByteStride { get; set; }
}

public class Buffer
{
    public string? Uri { get; set; }
    public int ByteLength { get; set; }
}

public class Material
{
    public MaterialPbrMetallicRoughness? PbrMetallicRoughness { get; set; }
    public MaterialNormalTextureInfo? NormalTexture { get; set; }
    public MaterialOcclusionTextureInfo? OcclusionTexture { get; set; }
    public TextureInfo? EmissiveTexture { get; set; }
    public double[] EmissiveFactor { get; set; } = { 0, 0, 0 };
    [JsonConverter(typeof(StringEnumConverter))]
    public AlphaModeEnum AlphaMode { get; set; } = AlphaModeEnum.OPAQUE;
    /// <summary>
    /// Nothing is range-checked here, while the loader's generated setters reject a negative
    /// AlphaCutoff and metallic or roughness factors outside 0 to 1.
    /// </summary>
    public float AlphaCutoff { get; set; } = 0.5f;
    public bool DoubleSided { get; set; }
    public Dictionary<string, object>? Extensions { get; set; }

    public enum AlphaModeEnum
    {
        OPAQUE,
        MASK,
        BLEND,
    }
}

public class MaterialPbrMetallicRoughness
{
    public double[] BaseColorFactor { get; set; } = { 1, 1, 1, 1 };
    public TextureInfo? BaseColorTexture { get; set; }
    public float MetallicFactor { get; set; } = 1;
    public float RoughnessFactor { get; set; } = 1;
    public TextureInfo? MetallicRoughnessTexture { get; set; }
}

public class TextureInfo
{
    public int Index { get; set; }
    public int TexCoord { get; set; }
}

public class MaterialNormalTextureInfo : TextureInfo
{
    public float Scale { get; set; } = 1;
}

public class MaterialOcclusionTextureInfo : TextureInfo
{
    public float Strength { get; set; } = 1;
}

public class Texture
{
    public int? Sampler { get; set; }
    public int? Source { get; set; }
}

public class Image
{
    public string? Uri { get; set; }
    [JsonConverter(typeof(StringEnumConverter))]
    public MimeTypeEnum? MimeType { get; set; }
    public int? BufferView { get; set; }

    public enum MimeTypeEnum
    {
        [EnumMember(Value = "image/jpeg")]
        image_jpeg,
        [EnumMember(Value = "image/png")]
        image_png,
    }
}

public class Sampler
{
    public MagFilterEnum? MagFilter { get; set; }
    public MinFilterEnum? MinFilter { get; set; }
    public WrapSEnum WrapS { get; set; } = WrapSEnum.REPEAT;
    public WrapTEnum WrapT { get; set; } = WrapTEnum.REPEAT;

    public enum MagFilterEnum
    {
        NEAREST = 9728,
        LINEAR = 9729,
    }

    public enum MinFilterEnum
    {
        NEAREST = 9728,
        LINEAR = 9729,
        NEAREST_MIPMAP_NEAREST = 9984,
        LINEAR_MIPMAP_NEAREST = 9985,
        NEAREST_MIPMAP_LINEAR = 9986,
        LINEAR_MIPMAP_LINEAR = 9987,
    }

    public enum WrapSEnum
    {
        CLAMP_TO_EDGE = 33071,
        MIRRORED_REPEAT = 33648,
        REPEAT = 10497,
    }

    public enum WrapTEnum
    {
        CLAMP_TO_EDGE = 33071,
        MIRRORED_REPEAT = 33648,
        REPEAT = 10497,
    }
}
