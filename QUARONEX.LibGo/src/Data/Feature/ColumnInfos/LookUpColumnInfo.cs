/*
 * Restricts a column to a set of values, each mapped to a LookUpEntry holding a display name and
 * an optional condition. The dictionary is read from and written to XML as LookUpEntry child
 * nodes. It also picks a default value for the DataColumn and drives validation. A non-null cell
 * must be a key of the dictionary, and with NotNull set, a null or empty cell also fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public class LookUpColumnInfo : ColumnInfo
    {
        /// <summary>
        /// Keyed by the stored cell value, using the keys' own object equality. A boxed value of a
        /// different numeric type than the key does not match it.
        /// </summary>
        public readonly Dictionary<object, LookUpEntry> LookUpDictionary;
        public bool UseDisplayNames = true;
        public bool NotNull;

        public LookUpColumnInfo(string column, Dictionary<object, LookUpEntry> lookUpDictionary, bool useDisplayNames, bool notNull, bool fromSource) : base(column, fromSource)
        {
            LookUpDictionary = lookUpDictionary;
            UseDisplayNames = useDisplayNames;
            NotNull = notNull;
        }

        #region Public Methods

        /// <summary>
        /// Scans every entry linearly and compares display names, not keys.
        /// </summary>
        public bool ContainsName(string name)
        {
            return LookUpDictionary.Values.Select(p => p.DisplayName).Contains(name);
        }

        #endregion

        public new static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string column = null;
            XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
            bool NotNull = false;
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NotNull", ref NotNull, errorLogger);

            var dictionary = new Dictionary<object, LookUpEntry>();

            foreach (XmlNode child in xmlNode.SelectNodes("LookUpEntry"))
            {
                object o = null;
                // A child whose value cannot be read is skipped and not stored.
                if (XmlHelper.TryGetObjectFromXml(importSettings, child, ref o, errorLogger))
                {
                    string displayName = null;
                    XmlHelper.importAttribute(importSettings, child, "DisplayName", ref displayName, errorLogger);
                    string condition = null;
                    XmlHelper.importOptionalAttribute(importSettings, child, "Condition", ref condition, errorLogger);
                    // Dictionary.Add throws if two LookUpEntry nodes decode to the same value.
                    dictionary.Add(o, new LookUpEntry(o, displayName, condition));
                }
            }
            bool useDisplayNames = true;
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "UseDisplayNames", ref useDisplayNames, errorLogger);
            return new LookUpColumnInfo(column, dictionary, useDisplayNames, NotNull, false);
        }

        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "UseDisplayNames", UseDisplayNames);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "NotNull", NotNull);

            foreach (var kv in LookUpDictionary)
            {
                var entryNode = XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, xmlNode, "LookUpEntry", kv.Key);
                XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, entryNode, "DisplayName", kv.Value.DisplayName);
                // Condition is written only when it has non-whitespace text, which matches its
                // optional import.
                if (!string.IsNullOrWhiteSpace(kv.Value.Condition))
                    XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, entryNode, "Condition", kv.Value.Condition);
            }
        }

        public override void CheckColumnProperties(DataColumn column)
        {
            // With no entries, there is nothing to enforce.
            if (LookUpDictionary.Count == 0) return;

            object firstValue = null;

            if (column.DefaultValue != null && column.DefaultValue != DBNull.Value)
            {
                firstValue = column.DefaultValue;
            }

            // The default is replaced when the column forbids nulls or already has a non-null
            // default. It becomes the first key the dictionary enumerates if there is no default
            // or the default is not a key. Example: keys {1, 2}, AllowDBNull false, default 5
            // gives default 1. With AllowDBNull true and no default, the column is left untouched.
            if (!column.AllowDBNull || firstValue != null)
            {
                if (firstValue == null || !LookUpDictionary.ContainsKey(firstValue))
                {
                    column.DefaultValue = LookUpDictionary.Keys.First();
                }
            }
        }

        public override bool HasNotNullCheck { get { return NotNull; } }

        /// <summary>
        /// Validation is always possible here, because the key-membership check applies even when
        /// NotNull is false.
        /// </summary>
        public override bool CanValidateFeatures { get { return true; } }

        /// <summary>
        /// Null cells pass the membership test, so only the base not-null check can reject them.
        /// </summary>
        public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
        {
            return base.IsFeatureValid(featureRow, expressionCreator)
                && (featureRow.IsNull(Column) || LookUpDictionary.ContainsKey(featureRow[Column]));
        }
    }
}
