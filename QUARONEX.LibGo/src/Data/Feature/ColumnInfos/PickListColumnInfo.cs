/*
 * Limits a column to a list of allowed values that is read from and written to XML. ImportFromXml
 * reads ColumnName, Exclusive, an optional NotNull and every PickListEntry child, and ExportToXml
 * writes the same data after the base attributes. CheckColumnProperties moves a DataColumn's
 * default value into the list. When Exclusive is set, IsFeatureValid rejects rows whose value is
 * outside the list.
 */
using System.Data;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public class PickListColumnInfo : ColumnInfo
    {
        public readonly UniqueList<object> PickList;
        public readonly bool Exclusive;
        public readonly bool NotNull;

        public PickListColumnInfo(string column, UniqueList<object> pickList, bool exclusive, bool notNull, bool fromSource) : base(column, fromSource)
        {
            PickList = pickList;
            Exclusive = exclusive;
            NotNull = notNull;
        }

        public static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string column = null;
            XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
            bool exclusive = false;
            XmlHelper.importAttribute(importSettings, xmlNode, "Exclusive", ref exclusive, errorLogger);
            bool notNull = false;
            // NotNull uses the optional import helper, unlike Exclusive, and starts as false.
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NotNull", ref notNull, errorLogger);
            var pickList = new UniqueList<object>();
            foreach (XmlNode pickListNode in xmlNode.SelectNodes("PickListEntry"))
            {
                object pickListValue = null;
                // Entries that TryGetObjectFromXml cannot read are skipped and do not reach the
                // list.
                if (XmlHelper.TryGetObjectFromXml(importSettings, pickListNode, ref pickListValue, errorLogger))
                    pickList.Add(pickListValue);
            }
            return new PickListColumnInfo(column, pickList, exclusive, notNull, false);
        }

        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Exclusive", Exclusive);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "NotNull", NotNull);
            foreach (object pickListValue in PickList)
                XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, xmlNode, "PickListEntry", pickListValue);
        }

        public override void CheckColumnProperties(DataColumn column)
        {
            // An empty list gives no value to default to, and First below would throw on it.
            if (PickList.Count == 0)
                return;

            object defaultValue = null;
            // DBNull is treated the same as no default.
            if (column.DefaultValue != null && column.DefaultValue != System.DBNull.Value)
                defaultValue = column.DefaultValue;
            // The default is changed only when the column rejects nulls or already has a default.
            // For example, with list {A,B}, AllowDBNull false and default C, the default becomes
            // A. A nullable column with no default is left alone.
            if (!column.AllowDBNull || defaultValue != null)
            {
                if (defaultValue == null || !PickList.Contains(defaultValue))
                    column.DefaultValue = PickList.First();
            }
        }

        public override bool HasNotNullCheck => NotNull;
        public override bool CanValidateFeatures => base.CanValidateFeatures || Exclusive;

        public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
        {
            // The base check must also pass. Null values always pass the exclusive test, and other
            // values must be in PickList. For example, list {1,2} accepts DBNull and 2 but rejects
            // 3.
            return base.IsFeatureValid(featureRow, expressionCreator) && (!Exclusive || featureRow.IsNull(Column) || PickList.Contains(featureRow[Column]));
        }
    }
}
