/*
 * Requires a column to hold a value in every feature row. ShouldNotBeNull answers true
 * unconditionally, and IsFeatureValid checks each row against the column given to the constructor.
 * The XML form stores only the type, so import rebinds the column passed in and drops Locked.
 */
using System.Data;
using QUARONEX.LibGo.Helpers;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public class AlwaysNotNullColumnHelper : INotNullColumnHelper
    {
        public readonly DataColumn Column;

        public AlwaysNotNullColumnHelper(DataColumn column, bool locked)
        {
            Column = column;
            Locked = locked;
        }

        public bool Locked { get; }

        public bool CanValidateFeatures => true;

        /// <summary>
        /// A row fails when the column is DBNull, or, for string columns, when the value is empty.
        /// For example, "" in a string column is invalid, while 0 in an integer column is valid.
        /// </summary>
        public bool IsFeatureValid(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return !feature.IsNull(Column) && (Column.DataType != typeof(string) || !string.IsNullOrEmpty(feature[Column] as string));
        }

        public void Reload() { }

        public void Dispose() { }

        public void TestSettings(IExpressionCreator expressionCreator) { }

        public bool ShouldNotBeNull(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return true;
        }

        public override string ToString()
        {
            return ResLibGoStrings.NotNull;
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType", XmlHelper.GetTypeString(GetType()));
        }

        public static AlwaysNotNullColumnHelper ImportFromXml(DataColumn column, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            return new AlwaysNotNullColumnHelper(column, false);
        }
    }
}
