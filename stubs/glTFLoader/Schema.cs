// Stand-in for glTFLoader.Schema: the glTF 1.0 top-level object (objects keyed by id) and the parts QUARONEX.LibViewer reads, with the specification's defaults.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace glTFLoader.Schema;

public class Gltf
{
    public Asset? Asset { get; set; }
    public string? Scene { get; set; }
    public Dictionary<string, Scene> Scenes { get; set; } = new();
    public Dictionary<string, Node> Nodes { get; set; } = new();
    public Dictionary<string, Mesh> Meshes { get; set; } = new();
    public Dictionary<string, Accessor> Accessors { get; set; } = new();
    public Dictionary<string, Bufferview> BufferViews { get; set; } = new();
    public Dictionary<string, Buffer> Buffers { get; set; } = new();
    public Dictionary<string, Material> Materials { get; set; } = new();
    public Dictionary<string, Texture> Textures { get; set; } = new();
    public Dictionary<string, Image> Images { get; set; } = new();
    public Dictionary<string, Sampler> Samplers { get; set; } = new();
    public Dictionary<string, Shader> Shaders { get; set; } = new();
    public Dictionary<string, object> Extensions { get; set; } = new();
}

public class Asset
{
    public string? Copyright { get; set; }
}

public class Scene
{
    public string? Name { get; set; }
    public string[] Nodes { get; set; } = Array.Empty<string>();
}

public class Node
{
    public string? Name { get; set; }
    public string[]? Meshes { get; set; }
    public string[]? Children { get; set; }
    public float[] Matrix { get; set; } = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
    public float[] Scale { get; set; } = { 1, 1, 1 };
    public float[] Rotation { get; set; } = { 0, 0, 0, 1 };
    public float[] Translation { get; set; } = { 0, 0, 0 };
}

public class Mesh
{
    public Primitive[] Primitives { get; set; } = Array.Empty<Primitive>();
}

public class Primitive
{
    public Dictionary<string, string> Attributes { get; set; } = new();
    public string? Indices { get; set; }
    public string? Material { get; set; }
    public ModeEnum Mode { get; set; } = ModeEnum.TRIANGLES;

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
    public string? BufferView { get; set; }
    public int ByteOffset { get; set; }
    public ComponentTypeEnum ComponentType { get; set; }
    public int Count { get; set; }
    [JsonConverter(typeof(StringEnumConverter))]
    public TypeEnum Type { get; set; }
    public float[]? Max { get; set; }
    public float[]? Min { get; set; }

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

public class Bufferview
{
    public string Buffer { get; set; } = "";
    public int ByteOffset { get; set; }
    public int ByteLength { get; set; }
}

public class Buffer
{
    public string? Uri { get; set; }
    public int ByteLength { get; set; }
}

public class Material
{
    public Dictionary<string, object>? Values { get; set; }
    public Dictionary<string, object> Extensions { get; set; } = new();
}

public class Texture
{
    public string? Sampler { get; set; }
    public string Source { get; set; } = "";
}

public class Image
{
    public string? Uri { get; set; }
    public Dictionary<string, object> Extensions { get; set; } = new();
}

public class Shader
{
    public string? Uri { get; set; }
    public Dictionary<string, object> Extensions { get; set; } = new();
}

public class Sampler
{
    public MagFilterEnum MagFilter { get; set; } = MagFilterEnum.LINEAR;
    public MinFilterEnum MinFilter { get; set; } = MinFilterEnum.NEAREST_MIPMAP_LINEAR;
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
