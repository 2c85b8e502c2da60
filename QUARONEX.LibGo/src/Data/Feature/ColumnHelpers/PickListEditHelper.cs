/*
 * Two lookup helpers for a column: a fixed pick list and a pick list whose values can each be
 * hidden by a per-row condition. Both start from the LookUp entries in GetEntries, may add values
 * already found in the row's table, and then may add a DBNull entry. Both write their settings and
 * one PickListEntry node per value to XML, and a static ImportFromXml reads that shape back. The
 * conditional variant compiles its conditions lazily, caches them for the last expression creator
 * it saw, and filters entries row by row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers;

/// <summary>
/// Fixed list of plain values shown as their own text; unless exclusive, values already present in
/// the table are added.
/// </summary>
public class PickListEditHelper : BaseLookUpEditHelper
{
    public override bool HasDisplayNames => false;

    /// <summary>
    /// Each list value becomes both key and entry value, with its ToString text as display name and
    /// no condition; a repeated value would make ToDictionary throw.
    /// </summary>
    public PickListEditHelper(System.Data.DataColumn column, UniqueList<object> list, bool locked) :
        base(column, list.ToDictionary(p => p, p => new LookUpEntry(p, p.ToString(), null)), locked)
    {
        // With these defaults a newly built list is open and also offers table values;
        // ImportFromXml overrides Exclusive and AddExistingValues afterwards through its object
        // initializer.
        UseDisplayNames = false;
        AddValueToDisplayName = false;
        Exclusive = false;
        AddExistingValues = true;
    }

    public override Dictionary<object, LookUpEntry> GetEntries(FeatureRow? feature, IExpressionCreator? expressionCreator,
        bool? addValueToDisplayName = null)
    {
        // Copies the list so adding existing values and null never changes the stored LookUp.
        var entries = LookUp.ToDictionary(v => v.Key, v => v.Value);
        // Existing values need a row, because they are read from that row's table, and are skipped
        // entirely for an exclusive list.
        if (!Exclusive && AddExistingValues && feature != null)
        {
            // Scans every valid row of the table, so a value typed into any other row becomes
            // selectable here too.
            foreach (var row in feature.FeatureTable.ValidFeatures)
            {
                object? key = row[Column];
                // Skips null and empty strings, so an empty cell never appears as a picked value.
                if ((key != DBNull.Value && (key as string) != "") && !entries.ContainsKey(key))
                    entries.Add(key, new LookUpEntry(key, key.ToString(), null));
            }
        }

        // A null choice is offered only for nullable columns, and only once even if LookUp already
        // holds DBNull.
        if (Column.AllowDBNull && !entries.ContainsKey(DBNull.Value))
        {
            // Any missing link in this chain (no table, no column helper, no not-null helper)
            // yields null, which GetValueOrDefault turns into false, so the null entry is still
            // added.
            var notNull = feature?.FeatureTable?.GetColumnHelper(Column)?.NotNullColumnHelper
                ?.ShouldNotBeNull(feature, expressionCreator);
            // Without a row the not-null rule cannot be checked, so the null entry is always
            // added.
            if (feature == null || !notNull.GetValueOrDefault())
                entries.Add(DBNull.Value, new LookUpEntry(DBNull.Value, "", null));
        }

        return entries;
    }

    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        // Only the keys are written, since display names are always the keys' ToString text and
        // are rebuilt on import.
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType",
            XmlHelper.GetTypeString(GetType()));
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Exclusive", Exclusive);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "AddExistingValues",
            AddExistingValues);
        foreach (var plValue in LookUp)
        {
            XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, xmlNode, "PickListEntry", plValue.Key);
        }
    }

    public static PickListEditHelper? ImportFromXml(System.Data.DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        var list = new UniqueList<object>();
        foreach (XmlNode node in xmlNode.SelectNodes("PickListEntry")!)
        {
            object value = null!;
            if (XmlHelper.TryGetObjectFromXml(importSettings, node, ref value, errorLogger))
            {
                try
                {
                    // Values are converted to the column type so they match cell values, e.g. a
                    // stored "5" becomes 5 for an Int32 column; a failed conversion logs and skips
                    // only that value.
                    list.Add(Convert.ChangeType(value, column.DataType));
                }
                catch
                {
                    errorLogger.LogError($"Could not import list value {value} for column {column.ColumnName}");
                }
            }
        }

        // Absent attributes leave the list open and collecting existing values, matching the
        // constructor defaults.
        bool exclusive = false;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Exclusive", ref exclusive, errorLogger);
        bool addExistingValues = true;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "AddExistingValues", ref addExistingValues,
            errorLogger);

        // An exclusive list never adds existing values, so Exclusive=true with
        // AddExistingValues=true imports as false.
        return new PickListEditHelper(column, list, false)
        {
            Exclusive = exclusive,
            AddExistingValues = !exclusive && addExistingValues
        };
    }

    public override string ToString()
    {
        return ResLibGoStrings.PickList;
    }
}

/// <summary>
/// Pick list in which each value may carry a condition expression deciding, per row, whether that
/// value is offered.
/// </summary>
public class ConditionalPickListEditHelper : BaseLookUpEditHelper
{
    public override bool HasDisplayNames => false;

    /// <summary>
    /// The dictionary is used as given, so each entry's Condition comes straight from the caller.
    /// </summary>
    public ConditionalPickListEditHelper(System.Data.DataColumn column, Dictionary<object, LookUpEntry> lookUp,
        bool locked) :
        base(column,lookUp, locked)
    {
        UseDisplayNames = false;
        AddValueToDisplayName = false;
        Exclusive = false;
    }

    /// <summary>
    /// Compiled conditions keyed by entry value, rebuilt whenever a different expression creator is
    /// passed.
    /// </summary>
    private Dictionary<object, FeatureExpression<FeatureRow>?> conditionExpressions = null!;
    /// <summary>
    /// Compared by reference in GetEntries; a different creator instance forces all conditions to
    /// be recompiled.
    /// </summary>
    private IExpressionCreator cachedExpressionCreator = null!;

    private void createExpressions(IExpressionCreator expressionCreator)
    {
        // Cleared first so that a failing CreateExpression leaves no stale set, forcing a rebuild
        // on the next call.
        conditionExpressions = null!;
        var dict = new Dictionary<object, FeatureExpression<FeatureRow>?>();
        foreach (var entry in LookUp.Values)
        {
            FeatureExpression<FeatureRow>? cond = null;
            if (!string.IsNullOrWhiteSpace(entry.Condition))
            {
                // A bad condition throws out of here, leaving conditionExpressions null so the
                // next GetEntries retries.
                cond = expressionCreator.CreateExpression(entry.Condition);
            }

            // Keyed by the entry's Value rather than the dictionary key, the same key
            // MeetsCondition later looks up; two entries with equal values make Add throw.
            dict.Add(entry.Value, cond);
        }

        conditionExpressions = dict;
        cachedExpressionCreator = expressionCreator;
    }

    /// <summary>
    /// Compiling every condition up front lets a caller surface invalid condition text before any
    /// row is shown.
    /// </summary>
    public override void TestSettings(IExpressionCreator expressionCreator)
    {
        createExpressions(expressionCreator);
    }

    public override Dictionary<object, LookUpEntry> GetEntries(FeatureRow? feature,
        IExpressionCreator? expressionCreator, bool? addValueToDisplayName = null)
    {
        // Without a row or a creator no condition can be evaluated, so the full list is returned
        // as is, with no existing values or null entry added.
        if (feature == null || expressionCreator == null)
            return LookUp;

        // Recompiles when the creator changed, nothing is compiled yet, or a current value has no
        // compiled condition (e.g. an entry added after the last build); leftover expressions for
        // removed values do no harm because only current values are looked up.
        if(!ReferenceEquals(cachedExpressionCreator, expressionCreator) || conditionExpressions == null ||
           LookUp.Values.Any(e => !conditionExpressions.ContainsKey(e.Value)))
            TestSettings(expressionCreator);

        // Keeps an entry only if its condition passes for this row; with every condition failing
        // the result can be empty apart from existing values and null.
        var entries = LookUp.Values
            .Where(p => MeetsCondition(p.Value, feature))
            .ToDictionary(e => e.Value, f => f);

        // Same merge of table values as the plain list; the feature is known to be non-null at
        // this point.
        if (!Exclusive && AddExistingValues)
        {
            foreach (var row in feature.FeatureTable.ValidFeatures)
            {
                object? key = row[Column];
                if ((key != DBNull.Value && (key as string) != "") && !entries.ContainsKey(key))
                    entries.Add(key, new LookUpEntry(key, key.ToString(), null));
            }
        }

        if (Column.AllowDBNull && !entries.ContainsKey(DBNull.Value))
        {
            var notNull = feature.FeatureTable?.GetColumnHelper(Column)?.NotNullColumnHelper
                ?.ShouldNotBeNull(feature, expressionCreator);
            // Here the row is always present, so the null entry depends only on whether the
            // not-null helper reports that a value is required.
            if (!notNull.GetValueOrDefault())
                entries.Add(DBNull.Value, new LookUpEntry(DBNull.Value, "", null));
        }

        return entries;
    }

    private bool MeetsCondition(object lookUpEntryKey, FeatureRow feature)
    {
        // Assumes conditions were built from the current LookUp; GetEntries rebuilds them when
        // LookUp holds a value that was not compiled yet.
        var conditionExpression = conditionExpressions[lookUpEntryKey];
        // An entry without a condition is always offered.
        if (conditionExpression == null) return true;

        try
        {
            // A result that is not a bool hides the value; an exception while evaluating shows it.
            if (conditionExpression.GetValue(feature) is bool b)
                return b;
            return false;
        }
        catch
        {
            // ignored
        }

        return true;
    }

    /// <summary>
    /// Conditions are written as attributes only when not blank, matching how import treats a
    /// missing Condition.
    /// </summary>
    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType",
            XmlHelper.GetTypeString(GetType()));
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Exclusive", Exclusive);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "AddExistingValues",
            AddExistingValues);

        foreach (var plValue in LookUp)
        {
            var node = XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument, xmlNode, "PickListEntry",
                plValue.Key);
            if (!string.IsNullOrWhiteSpace(plValue.Value.Condition))
            {
                XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, node, "Condition", plValue.Value.Condition);
            }
        }
    }

    public static ConditionalPickListEditHelper? ImportFromXml(System.Data.DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        // Keyed by the converted value, so a repeated value makes map.Add throw inside the try and
        // the later entry is logged and dropped.
        var map = new Dictionary<object, LookUpEntry>();
        foreach (XmlNode node in xmlNode.SelectNodes("PickListEntry")!)
        {
            object value = null!;
            if (XmlHelper.TryGetObjectFromXml(importSettings, node, ref value, errorLogger))
            {
                try
                {
                    value = Convert.ChangeType(value, column.DataType);
                    // Stays null when the attribute is absent, which leaves that entry
                    // unconditional.
                    string condition = null!;
                    XmlHelper.importOptionalAttribute(importSettings, node, "Condition", ref condition,
                        errorLogger);
                    map.Add(value, new LookUpEntry(value, value.ToString(), condition));
                }
                catch
                {
                    errorLogger.LogError($"Could not import list value {value} for column {column.ColumnName}");
                }
            }
        }

        // Unlike the plain pick list, a missing Exclusive attribute means exclusive here, so
        // AddExistingValues ends up false too.
        bool exclusive = true;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Exclusive", ref exclusive, errorLogger);
        bool addExistingValues = true;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "AddExistingValues", ref addExistingValues,
            errorLogger);

        // As in the plain list, exclusivity overrides AddExistingValues.
        return new ConditionalPickListEditHelper(column, map, false)
        {
            Exclusive = exclusive,
            AddExistingValues = !exclusive && addExistingValues
        };
    }

    public override string ToString()
    {
        return ResLibGoStrings.Conditional_PickList;
    }
}
