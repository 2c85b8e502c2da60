/*
 * Builds drop-down entries for a column from another feature table. In each valid row, the value
 * column gives the key and the display-name column gives the shown text. At construction the
 * helper takes a shared usage of that table from an offer, and it gives the usage back on Dispose.
 * ExportToXml writes the column names, the display flags and the table's creation info.
 * ImportFromXml reads these back, reopens the table and wraps it in a shared handle from the
 * default cache. It then builds a new helper from an offer of that handle.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers;

public class LookUpTableEditHelper : DropDownHelper
{
    /// <summary>
    /// Becomes null after Dispose. From then on lookUpTable is null, and GetEntries gathers no
    /// table rows.
    /// </summary>
    public SharedUsage<FeatureTable>? LookUpTableUsage { get; private set; }
    private FeatureTable? lookUpTable => LookUpTableUsage?.Resource;
    public readonly System.Data.DataColumn ValueColumn;
    public readonly System.Data.DataColumn DisplayNameColumn;

    public LookUpTableEditHelper(
        System.Data.DataColumn column, SharedUsageOffer<FeatureTable> lookUpTable,
        System.Data.DataColumn valueColumn,
        System.Data.DataColumn displayNameColumn, bool locked) :
        base(column, locked)
    {
        // Take() gives this helper its own usage of the offered table, and Dispose releases it.
        LookUpTableUsage = lookUpTable.Take();
        ValueColumn = valueColumn;
        DisplayNameColumn = displayNameColumn;
    }

    public override Dictionary<object, LookUpEntry> GetEntries(FeatureRow? feature, IExpressionCreator? expressionCreator,
        bool? addValueToDisplayName = null)
    {
        var entries = new Dictionary<object, LookUpEntry>();
        if (lookUpTable != null)
        {
            foreach (var row in lookUpTable.ValidFeatures)
            {
                object? key = row[ValueColumn];
                // When several rows share a value, the first row's display name is kept and later
                // rows are skipped.
                if (!entries.ContainsKey(key))
                    entries.Add(key, new LookUpEntry(key, row[DisplayNameColumn].ToString(), null));
            }
        }

        // The base preparation runs before the null entry is considered, so an entry added below
        // does not pass through it.
        entries = GetPreparedLookUp(entries, addValueToDisplayName);

        // An empty-text DBNull entry is added when the column allows nulls. It is left out only
        // when a feature is given and its table's not-null helper says the value should not be
        // null. If there is no feature, or no such helper (notNull is null), the entry is added.
        if (Column.AllowDBNull && !entries.ContainsKey(DBNull.Value))
        {
            var notNull = feature?.FeatureTable?.GetColumnHelper(Column)?.NotNullColumnHelper
                ?.ShouldNotBeNull(feature, expressionCreator);
            if (feature == null || !notNull.GetValueOrDefault())
                entries.Add(DBNull.Value, new LookUpEntry(DBNull.Value, "", null));
        }

        return entries;
    }

    public override void Reload()
    {
        // Reloads without a dialog. After Dispose the usage is null, so this does nothing.
        LookUpTableUsage?.Resource.ReloadData(ProcessInfo.NoDialog);
    }

    public override void Dispose()
    {
        base.Dispose();
        LookUpTableUsage?.Dispose();
        // Nulling the property makes a second Dispose skip the usage, and later calls see no
        // table.
        LookUpTableUsage = null;
    }

    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType",
            XmlHelper.GetTypeString(GetType()));
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "UseDisplayNames", UseDisplayNames);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "AddValueToDisplayName",
            AddValueToDisplayName);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ValueColumn", ValueColumn.ColumnName);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "DisplayNameColumn",
            DisplayNameColumn.ColumnName);

        // Needs the table to still be held, so this must run before Dispose.
        var tableNode = lookUpTable!.CreationInfo.ExportToXml(exportSettings, xmlNode.OwnerDocument);
        xmlNode.AppendChild(tableNode);
    }

    public static LookUpTableEditHelper? ImportFromXml(System.Data.DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        // These defaults apply when the optional attributes are absent.
        bool useDisplayNames = true;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "UseDisplayNames", ref useDisplayNames,
            errorLogger);

        bool addValueToDisplayName = false;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "AddValueToDisplayName", ref addValueToDisplayName,
            errorLogger);

        string valueColumnName = "";
        XmlHelper.importAttribute(importSettings, xmlNode, "ValueColumn", ref valueColumnName, errorLogger);
        string displayNameColumnName = "";
        XmlHelper.importAttribute(importSettings, xmlNode, "DisplayNameColumn", ref displayNameColumnName,
            errorLogger);

        FeatureTable? lookUpTable = null;
        // Any exception while opening the table is logged, and the method then returns null
        // instead of rethrowing.
        try
        {
            var loader = FeatureTableLoader.ImportLoader(importSettings, xmlNode, errorLogger);
            loader.CheckForSourceLookUpTables = false;
            lookUpTable = loader.OpenExisting(ProcessInfo.NoDialog);

        }
        catch (Exception e)
        {
            errorLogger.LogException(e, "Could not open LookUpTable for " + column.ColumnName + ".");
        }

        if (lookUpTable == null) return null;

        // The new helper takes its own usage from the offer. The finally block then drops only
        // this method's handle, whether construction succeeded or threw.
        var sharedLUTable = OpenedFeatureTablesCache.Default.MakeShared(lookUpTable);
        try
        {

            return new LookUpTableEditHelper(column, sharedLUTable.OfferShare(), lookUpTable.Columns[valueColumnName],
                lookUpTable.Columns[displayNameColumnName],
                false)
            {
                UseDisplayNames = useDisplayNames,
                AddValueToDisplayName = addValueToDisplayName
            };
        }
        finally
        {
            sharedLUTable.Dispose();
        }
    }

    public override string ToString()
    {
        return ResLibGoStrings.LookUpTable;
    }
}
