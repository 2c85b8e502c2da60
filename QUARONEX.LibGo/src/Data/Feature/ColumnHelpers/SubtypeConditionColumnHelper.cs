/*
 * Base for helpers whose rule applies only to rows of certain subtypes, decided by list membership
 * rather than by an expression. MeetsCondition looks up the row's SubTypeColumn value in
 * SubtypeList, and a null row never matches. Export writes the concrete type, the sub-type column
 * name and a SubTypes node holding one SubType child with a Code per list entry.
 */
using System.Data;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public abstract class SubtypeConditionColumnHelper : IColumnHelper
    {
        public readonly DataColumn Column;
        public readonly DataColumn SubTypeColumn;
        public readonly UniqueList<object> SubtypeList;

        public SubtypeConditionColumnHelper(DataColumn column, DataColumn subTypeColumn, UniqueList<object> subtypeList, bool locked)
        {
            Column = column;
            SubTypeColumn = subTypeColumn;
            SubtypeList = subtypeList;
            Locked = locked;
        }

        public bool MeetsCondition(FeatureRow feature)
        {
            if (feature is null)
                return false;
            return SubtypeList.Contains(feature[SubTypeColumn]);
        }

        public bool Locked { get; }

        public abstract bool CanValidateFeatures { get; }

        public abstract bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator);

        /// <summary>
        /// Unlike the expression-based base, TestSettings is left to each subclass.
        /// </summary>
        public abstract void TestSettings(IExpressionCreator expressionCreator);

        public void Reload() { }

        public abstract void Dispose();

        /// <summary>
        /// Shows the runtime class name, since this class defines no display string.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType", XmlHelper.GetTypeString(GetType()));
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "SubTypeColumnName", SubTypeColumn.ColumnName);
            var subTypesNode = XmlHelper.createNode(xmlNode.OwnerDocument, xmlNode, "SubTypes");
            // Entries are written in list order.
            foreach (var subType in SubtypeList)
            {
                var subTypeNode = XmlHelper.createNode(xmlNode.OwnerDocument, subTypesNode, "SubType");
                XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, subTypeNode, "Code", subType);
            }
        }
    }
}
