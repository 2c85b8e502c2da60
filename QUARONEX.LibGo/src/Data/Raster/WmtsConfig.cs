using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Serialized root element name; the XML is meant to be handed to the driver as its WMTS connection
/// description.
/// </summary>
[XmlRoot("GDAL_WMTS")]
public class WmtsConfig
{
    /// <summary>
    /// URL with capabilities to open a driver instance. Required
    /// </summary>
    [XmlElement]
    public string GetCapabilitiesUrl;

    /// <summary>
    /// Identifier of the layer.
    /// </summary>
    [XmlElement]
    public string Layer;

    /// <summary>
    /// Maximum number of simultaneous connections to the server. Defaults to 16.
    /// </summary>
    [XmlElement] public int MaxConnections = 16;

    /// <summary>
    /// Timeout. Defaults to 10.
    /// </summary>
    [XmlElement] public int Timeout = 10;

    /// <summary>
    /// With DefaultValue the serializer leaves the element out when it still holds the default, so
    /// a null UserAgent is not written.
    /// </summary>
    [XmlElement] 
    [DefaultValue(null)]
    public string UserAgent;

    [XmlElement] 
    public string Referer;
    [XmlElement] 
    public string UserPwd;

    /// <summary>
    /// Whether to enable offline mode, to be passed to the driver. Defaults to false.
    /// </summary>
    [XmlElement] 
    [DefaultValue(false)]
    public bool OfflineMode;

    /// <summary>
    /// Written only when true, because false matches the declared default.
    /// </summary>
    [XmlElement] 
    [DefaultValue(false)]
    public bool UnsafeSSL;

    /// <summary>
    /// The file must hold a GDAL_WMTS root element; fields absent from the file keep their
    /// initializer values (16 and 10).
    /// </summary>
    public static WmtsConfig LoadFromFile(string filePath)
    {
        var serializer = new XmlSerializer(typeof(WmtsConfig));
        using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
        {
            return (WmtsConfig)serializer.Deserialize(fileStream);
        }
    }

    public static WmtsConfig LoadFromXmlString(string str)
    {
        var serializer = new XmlSerializer(typeof(WmtsConfig));
        using (var reader = new StringReader(str))
        {
            return (WmtsConfig)serializer.Deserialize(reader);
        }
    }

    public string ToXml()
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        // No XML declaration, so the text can be embedded or passed on as-is.
        settings.OmitXmlDeclaration = true;

        using (var stringWriter = new StringWriter())
        using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Registering an empty prefix stops the serializer from adding the xsi/xsd namespace
            // attributes to the root.
            ns.Add("", "");
            var serializer = new XmlSerializer(typeof(WmtsConfig));
            serializer.Serialize(xmlWriter, this, ns);
            // The writer is still open here, but Serialize has already written the complete
            // document into stringWriter.
            return stringWriter.ToString();
        }
    }
}
