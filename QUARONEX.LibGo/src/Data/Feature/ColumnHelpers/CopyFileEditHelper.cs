/*
 * Marks a column as edited by browsing for a file and copying it to the layer, per its display
 * text. It carries no settings, never validates, and treats every row as valid. Export writes only
 * the type name, and import returns an unlocked instance without reading the node.
 */
using System.Data;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers;

public class CopyFileEditHelper : IColumnHelper
{
    public CopyFileEditHelper(bool locked) { Locked = locked; }

    public bool Locked { get; }

    public bool CanValidateFeatures => false;

    public void Reload() { }

    public void Dispose() { }

    public bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator) { return true; }

    public void TestSettings(IExpressionCreator expressionCreator) { }

    public override string ToString() { return ResLibGoStrings.BrowseAndCopyToLayer; }

    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, xmlNode, "ColumnHelperType",
            XmlHelper.GetTypeString(GetType()));
    }

    public static CopyFileEditHelper ImportFromXml(
        DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        return new CopyFileEditHelper(false);
    }
}
