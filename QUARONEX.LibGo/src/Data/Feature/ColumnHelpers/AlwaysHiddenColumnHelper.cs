/*
 * Marks a column as hidden for every feature row, with no condition to evaluate. IsHidden and
 * IsFeatureValid both return true whatever their arguments are. CanValidateFeatures is false, so
 * this helper never flags a row as invalid. Reload, Dispose and TestSettings do nothing.
 */
using System.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public class AlwaysHiddenColumnHelper : IHiddenColumnHelper
    {
        public AlwaysHiddenColumnHelper(bool locked)
        {
            Locked = locked;
        }

        public bool Locked { get; }

        public bool AlwaysHidden => true;

        public bool CanValidateFeatures => false;

        public bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return true;
        }

        public void Reload() { }

        public void Dispose() { }

        public bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
        {
            return true;
        }

        public void TestSettings(IExpressionCreator expressionCreator) { }

        public override string ToString()
        {
            return ResLibGoStrings.Hidden;
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType", XmlHelper.GetTypeString(GetType()));
        }

        /// <summary>
        /// ExportToXml writes only the runtime type name, and this reads nothing back. It always
        /// yields an unlocked instance, so Locked does not survive an export and import.
        /// </summary>
        public static AlwaysHiddenColumnHelper ImportFromXml(DataColumn column, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            return new AlwaysHiddenColumnHelper(false);
        }
    }
}
