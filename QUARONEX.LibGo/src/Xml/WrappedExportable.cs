/*
 * Lets any exportable object be saved and loaded without the caller knowing its type. Export
 * writes the concrete type name as an ExportableType attribute and then the object's own content
 * on the same node. Import reads that name back and asks XmlHelper to build a value of that type
 * from the node.
 */
namespace QUARONEX.LibGo.Xml;

public sealed class WrappedExportable : IXmlExportable
{
    public readonly IXmlExportable Exportable;

    public WrappedExportable(IXmlExportable exportable)
    {
        Exportable = exportable;
    }

    public static WrappedExportable? ImportFromXml(ExportImportSettings importSettings, System.Xml.XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        string typeName = string.Empty;
        if (Xml.XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ExportableType", ref typeName, errorLogger))
        {
            if (Xml.XmlHelper.TryGetValueFromXml(importSettings, xmlNode, typeName, out var value, errorLogger))
            {
                // The cast throws if the built value does not implement IXmlExportable.
                return new WrappedExportable((IXmlExportable)value!);
            }
        }

        // Null when the attribute is absent or no value could be built from it.
        return null;
    }

    public void ExportToXml(ExportImportSettings exportSettings, System.Xml.XmlNode xmlNode)
    {
        if (Exportable != null)
        {
            Xml.XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, xmlNode, "ExportableType", Xml.XmlHelper.GetTypeString(Exportable.GetType()));
            Exportable.ExportToXml(exportSettings, xmlNode);
        }
    }
}
