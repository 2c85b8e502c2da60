// Stand-in for Grendgine.Collada: the COLLADA root, its libraries and the loader that reads a document (1.4 or 1.5 namespace) with XmlSerializer.
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Grendgine.Collada.Collada_Core;
using Grendgine.Collada.Collada_Core.Geometry;
using Grendgine.Collada.Collada_Core.Scene;
using Grendgine.Collada.Collada_FX.Effects;
using Grendgine.Collada.Collada_FX.Materials;
using Grendgine.Collada.Collada_FX.Texturing;

namespace Grendgine.Collada;

/// <summary>
/// Unlike the Grendgine library, this root class declares only these elements, so XmlSerializer
/// skips others such as library_animations, library_cameras, library_lights and library_controllers
/// when reading.
/// </summary>
[XmlRoot(ElementName = "COLLADA", Namespace = Grendgine_Collada.Namespace, IsNullable = false)]
public class Grendgine_Collada
{
    public const string Namespace = "http://www.collada.org/2005/11/COLLADASchema";

    [XmlElement(ElementName = "asset")]
    public Grendgine_Collada_Asset? Asset;

    [XmlElement(ElementName = "library_images")]
    public Grendgine_Collada_Library_Images[]? Library_Images;

    [XmlElement(ElementName = "library_effects")]
    public Grendgine_Collada_Library_Effects[]? Library_Effects;

    [XmlElement(ElementName = "library_materials")]
    public Grendgine_Collada_Library_Materials[]? Library_Materials;

    [XmlElement(ElementName = "library_geometries")]
    public Grendgine_Collada_Library_Geometries? Library_Geometries;

    [XmlElement(ElementName = "library_nodes")]
    public Grendgine_Collada_Library_Nodes? Library_Nodes;

    [XmlElement(ElementName = "library_visual_scenes")]
    public Grendgine_Collada_Library_Visual_Scenes? Library_Visual_Scene;

    [XmlElement(ElementName = "scene")]
    public Grendgine_Collada_Scene? Scene;
}

public static class Grendgine_Collada_Loader
{
    private static readonly XmlSerializer Serializer = new(typeof(Grendgine_Collada));

    /// <summary>
    /// Reads a COLLADA document; elements of any COLLADA schema version are read as 1.4 ones.
    /// </summary>
    public static Grendgine_Collada Grendgine_Load_Stream(Stream stream)
    {
        var document = XDocument.Load(stream);
        XNamespace target = Grendgine_Collada.Namespace;
        foreach (var element in document.Descendants())
        {
            element.Name = target + element.Name.LocalName;
        }

        using var reader = document.CreateReader();
        return (Grendgine_Collada)Serializer.Deserialize(reader)!;
    }
}
