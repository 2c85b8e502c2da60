/*
 * Builds drop-down entries for a column based on another column of the same row, the subtype
 * column. Each subtype code maps to a named Domain of value-to-entry pairs. GetEntries and
 * IsExclusive look up the row's subtype value in that dictionary. A row whose subtype has no
 * domain gets no entries and is not exclusive. ImportFromXml rebuilds the dictionary from SubType
 * nodes and converts entry keys to the column's data type. ExportToXml writes the same layout back
 * out.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers;

public class SubtypeDomainEditHelper : DropDownHelper
{
    public readonly System.Data.DataColumn SubtypeColumn;
    /// <summary>
    /// Keys are compared with default object equality, so a row value must match both the type and
    /// the value of the key. For example, a boxed int 1 does not find a boxed long 1.
    /// </summary>
    public readonly Dictionary<object, Domain> LookUpDictionary;

    public SubtypeDomainEditHelper(
        System.Data.DataColumn column, System.Data.DataColumn subtypeColumn,
        Dictionary<object, Domain> domainDictionary,
        bool locked) : base(column, locked)
    {
        SubtypeColumn = subtypeColumn;
        LookUpDictionary = domainDictionary;
    }

    /// <summary>
    /// Returns true whenever the row's subtype has a domain, even if that domain holds no entries.
    /// </summary>
    public override bool IsExclusive(FeatureRow? feature, IExpressionCreator expressionCreator)
    {
        if (feature != null && LookUpDictionary.ContainsKey(feature[SubtypeColumn]))
            return true;

        return false;
    }

    public static SubtypeDomainEditHelper? ImportFromXml(System.Data.DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        string subtypeColumnName = null!;
        XmlHelper.importAttribute(importSettings, xmlNode, "SubTypeColumnName", ref subtypeColumnName, errorLogger);

        // Both a missing table and an unknown column name give null here, which leads to the
        // logged error and a null result.
        var subTypeColumn = column.Table?.Columns[subtypeColumnName];
        if (subTypeColumn == null)
        {
            errorLogger.LogError(
                $"Could not find SubType column '{subtypeColumnName}' for SubtypeHelper on {column.ColumnName}.");
            return null;
        }

        var domainDictionary = new Dictionary<object, Domain>();

        foreach (XmlNode subTypeNode in xmlNode.SelectNodes("SubType")!)
        {
            object subTypeCode = null!;
            // A SubType node whose Code cannot be read is skipped entirely, along with its
            // entries.
            if (XmlHelper.TryGetObjectFromXml(importSettings, subTypeNode.SelectSingleNode("Code"), ref subTypeCode,
                    errorLogger))
            {
                // The default name joins table, code and column with dots. For example, table
                // Roads, code 3 and column Surface give Roads.3.Surface. An optional DomainName
                // value replaces it.
                string? domainName = column.Table?.TableName + "." + subTypeCode + "." + column.ColumnName;
                XmlHelper.importOptionalValue(importSettings, subTypeNode, "DomainName", ref domainName, errorLogger);

                var domain = new Domain { Name = domainName };

                foreach (XmlNode entryNode in subTypeNode.SelectNodes("Entries/LookUpEntry")!)
                {
                    object key = null!;
                    if (XmlHelper.TryGetObjectFromXml(importSettings, entryNode, ref key, errorLogger))
                    {
                        try
                        {
                            // ChangeType brings the key to the column's data type so it can match
                            // row values. Any exception in this block is caught, including a
                            // failed conversion or a duplicate key in domain.Add. The catch logs
                            // the key and skips only that entry.
                            key = Convert.ChangeType(key, column.DataType);
                            string displayName = null!;
                            XmlHelper.importAttribute(importSettings, entryNode, "DisplayName", ref displayName,
                                errorLogger);
                            string condition = null!;
                            XmlHelper.importOptionalAttribute(importSettings, entryNode, "Condition", ref condition,
                                errorLogger);
                            domain.Add(key, new LookUpEntry(key, displayName, condition));
                        }
                        catch
                        {
                            errorLogger.LogError($"Could not import Domain value {key} for column {column.ColumnName}");
                        }
                    }
                }

                // A repeated subtype code makes Add throw, and that exception leaves the method
                // uncaught.
                domainDictionary.Add(subTypeCode, domain);
            }
        }

        // These defaults apply when the optional attributes are absent.
        bool useDisplayNames = true;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "UseDisplayNames", ref useDisplayNames,
            errorLogger);

        bool addValueToDisplayName = false;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "AddValueToDisplayName", ref addValueToDisplayName,
            errorLogger);

        return new SubtypeDomainEditHelper(column, subTypeColumn, domainDictionary, false)
        {
            UseDisplayNames = useDisplayNames,
            AddValueToDisplayName = addValueToDisplayName
        };
    }

    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType",
            XmlHelper.GetTypeString(GetType()));
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "SubTypeColumnName",
            SubtypeColumn.ColumnName);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "UseDisplayNames", UseDisplayNames);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "AddValueToDisplayName",
            AddValueToDisplayName);

        // Each subtype becomes a SubType node holding Code, DomainName and an Entries list. Every
        // LookUpEntry node in that list carries the key and a DisplayName attribute.
        foreach (KeyValuePair<object, Domain> entry in LookUpDictionary)
        {
            XmlNode stXmlNode = XmlHelper.createNode(xmlNode.OwnerDocument, xmlNode, "SubType");
            XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, stXmlNode, "Code", entry.Key);
            // Entry conditions are written only when set, so a Condition read on import survives an
            // export and re-import.
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, stXmlNode, "DomainName", entry.Value.Name);

            XmlNode entriesNode = XmlHelper.createNode(xmlNode.OwnerDocument, stXmlNode, "Entries");
            foreach (KeyValuePair<object, LookUpEntry> valueEntry in entry.Value)
            {
                XmlNode valueXmlNode = XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, entriesNode,
                    "LookUpEntry", valueEntry.Key);
                XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, valueXmlNode, "DisplayName",
                    valueEntry.Value.DisplayName);
                if (valueEntry.Value.Condition != null)
                    XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, valueXmlNode, "Condition",
                        valueEntry.Value.Condition);
            }
        }
    }

    public override Dictionary<object, LookUpEntry> GetEntries(FeatureRow? feature, IExpressionCreator? expressionCreator,
        bool? addValueToDisplayName = null)
    {
        // The row's subtype value picks the domain, which then goes through the base preparation.
        // With no feature, or a subtype that has no domain, a new empty dictionary is returned.
        if (feature != null && LookUpDictionary.TryGetValue(feature[SubtypeColumn], out var l))
            return GetPreparedLookUp(l, addValueToDisplayName);
        return new Dictionary<object, LookUpEntry>();
    }


    public override string ToString()
    {
        return ResLibGoStrings.SubType_Domain;
    }

    /// <summary>
    /// A set of entries keyed by stored value. Its Name is written and read as DomainName in XML.
    /// </summary>
    public class Domain : Dictionary<object, LookUpEntry>
    {
        public string? Name { get; init; }
    }
}
