/*
 * Describes one layer from a WMTS capabilities document, reading its ows-prefixed Identifier,
 * Title and Abstract in the constructor. ToString gives the title for display, and GetInfo turns
 * the fields into a small HTML summary.
 */
using QUARONEX.LibGo.Xml;
using System.Xml;
using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Forms;

public class WmtsLayerInfo
{
    public readonly string Title, Abstract, Identifier;

    public WmtsLayerInfo(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        // get identifier
        XmlNode xmlNodeIdentifier = xmlNode.GetFirstChildNode("ows:Identifier");
        if (xmlNodeIdentifier != null)
        {
            XmlHelper.TryGetValueFromXml(importSettings, xmlNodeIdentifier, ref Identifier, errorLogger);
        }

        // get title
        XmlNode xmlNodeTitle = xmlNode.GetFirstChildNode("ows:Title");
        if (xmlNodeTitle != null)
        {
            XmlHelper.TryGetValueFromXml(importSettings, xmlNodeTitle, ref Title, errorLogger);
        }
        // When no usable title is read, the identifier is shown instead.
        if (string.IsNullOrEmpty(Title))
        {
            Title = Identifier;
        }

        // get abstract
        XmlNode xmlNodeAbstract = xmlNode.GetFirstChildNode("ows:Abstract");
        if (xmlNodeAbstract != null)
        {
            XmlHelper.TryGetValueFromXml(importSettings, xmlNodeAbstract, ref Abstract, errorLogger);
        }
    }

    public override string ToString()
    {
        return Title;
    }

    /// <summary>
    /// The abstract appears only when it has visible text, while the identifier section is always
    /// written.
    /// </summary>
    public string GetInfo()
    {
        string result = "<body>";
        if (!String.IsNullOrWhiteSpace(Abstract))
        {
            result = result + "<strong>Abstract:</strong><br>" + System.Net.WebUtility.HtmlEncode(this.Abstract)
                + "<br><br>";
        }
        result = result + "<strong>Identifier:</strong><br>" + System.Net.WebUtility.HtmlEncode(this.Identifier) + "<br>";
        result += "</body>";
        return result;
    }
}
