/*
 * Abstract base for metadata attached to one column. It stores the column name and a source flag,
 * writes itself to XML with a type attribute, and offers a not-null validation hook. Validate runs
 * IsFeatureValid over a list of rows and collects the rows that fail. Subclasses change the
 * outcome by overriding HasNotNullCheck, CanValidateFeatures or IsFeatureValid. Dispose follows
 * the standard pattern, with the virtual Dispose(bool) as the point where subclasses release
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public abstract class ColumnInfo : IXmlExportable, IDisposable
    {
        public readonly string Column;
        public readonly bool FromSource;

        protected ColumnInfo(string column, bool fromSource)
        {
            Column = column;
            FromSource = fromSource;
        }

        /// <summary>
        /// Returns null in three cases: the ColumnInfoType attribute is absent, the typed value
        /// cannot be read, or the value read is not a ColumnInfo.
        /// </summary>
        public static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string typeString = string.Empty;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ColumnInfoType", ref typeString, errorLogger))
            {
                if (XmlHelper.TryGetValueFromXml(importSettings, xmlNode, typeString, out var value, errorLogger))
                {
                    return value as ColumnInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// The runtime type string is written as ColumnInfoType, the attribute ImportFromXml reads
        /// back. Subclasses call this first and then add their own attributes.
        /// </summary>
        public virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnInfoType", XmlHelper.GetTypeString(GetType()));
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnName", Column);
        }

        /// <summary>
        /// This hook is empty here; LookUpColumnInfo overrides it to adjust the DataColumn's
        /// default value.
        /// </summary>
        public virtual void CheckColumnProperties(DataColumn column)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public virtual bool HasNotNullCheck { get { return false; } }

        public virtual bool ViolatesNotNull(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            // A row violates only when the check is enabled and its cell is null, or when the
            // column is typed string and the value is empty. With HasNotNullCheck false, the
            // result is false for every row.
            return HasNotNullCheck && (feature.IsNull(Column) || feature.Table.Columns[Column].DataType == typeof(string) && string.IsNullOrEmpty(feature[Column] as string));
        }

        public virtual bool CanValidateFeatures { get { return HasNotNullCheck; } }

        public virtual List<FeatureRow> Validate(ProcessInfo processInfo, List<FeatureRow> features, IExpressionCreator expressionCreator)
        {
            using (var pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Validating + "...", ProgressStyle.Continuous))
            {
                var violatingfeatures = new List<FeatureRow>();
                foreach (var f in features)
                {
                    if (!IsFeatureValid(f, expressionCreator))
                    {
                        violatingfeatures.Add(f); 
                    }
                    // Each row adds 1/Count to the progress. With an empty list the loop body
                    // never runs, so the division by a zero count is never reached.
                    if (pb != null) pb.IncrementProgress(1.0 / features.Count);
                }
                return violatingfeatures;
            }
        }

        public virtual bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
        {
            return !ViolatesNotNull(featureRow, expressionCreator);
        }
    }
}
