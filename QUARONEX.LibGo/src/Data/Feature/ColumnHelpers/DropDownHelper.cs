/*
 * Provides drop-down value lists for a column. `GetEntries` yields a dictionary keyed by stored
 * value, and `GetPreparedLookUp` optionally rewrites display names to "value - name". When
 * `Exclusive` is set, `IsFeatureValid` rejects rows whose value is missing from that dictionary.
 * `LookUpEditHelper` serves a fixed table and adds an empty null entry when the column may be
 * null. `ConditionalLookUpEditHelper` also compiles a per-entry condition, caches the compiled
 * expressions per expression creator, and shows only the entries whose condition passes for the
 * row. XML import converts each stored key to the column's data type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public abstract class DropDownHelper : IColumnHelper
    {
        protected DropDownHelper(DataColumn column, bool locked)
        {
            Column = column;
            Locked = locked;
        }

        public DataColumn Column { get; }

        public bool Locked { get; }

        public bool UseDisplayNames { get; set; } = true;

        public virtual bool HasDisplayNames => true;

        public bool AddValueToDisplayName { get; set; } = true;

        public bool AddExistingValues { get; set; } = false;

        public bool Exclusive { get; set; } = true;

        /// <summary>
        /// Returns the entries offered for this row, keyed by stored value; `addValueToDisplayName`
        /// overrides the `AddValueToDisplayName` property when it is not null.
        /// </summary>
        public abstract Dictionary<object, LookUpEntry> GetEntries(FeatureRow feature, IExpressionCreator expressionCreator, bool? addValueToDisplayName = null);

        public LookUpEntry? TryGetEntry(FeatureRow featureRow, IExpressionCreator expressionCreator,
            bool? addValueToDisplayName = null)
        {
            // Finds the entry matching the row's current value in `Column`. A value that is not
            // offered for this row gives null.
            return GetEntries(featureRow, expressionCreator, addValueToDisplayName).TryGetValue(featureRow[Column],
                out var lookUpEntry)
                ? lookUpEntry
                : null;
        }

        protected Dictionary<object, LookUpEntry> GetPreparedLookUp(Dictionary<object, LookUpEntry> lookUp, bool? addValueToDisplayName = null)
        {
            // An explicit false, or null with the property false, keeps the original entries in a
            // new dictionary. Otherwise every entry is rebuilt with display "key - name" and its
            // condition dropped, so key 3 with name "Oak" becomes "3 - Oak".
            return addValueToDisplayName == false || (addValueToDisplayName == null && !AddValueToDisplayName)
                ? lookUp.ToDictionary(p => p.Key, p => p.Value)
                : lookUp.ToDictionary(k => k.Key,
                    k => new LookUpEntry(k.Key, k.Key + " - " + k.Value.DisplayName, null));
        }

        /// <summary>
        /// Validation only makes sense when the list is exclusive, since non-exclusive lists accept
        /// any value.
        /// </summary>
        public bool CanValidateFeatures => Exclusive;

        public virtual bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
        {
            // Prefixed display names are turned off here because only the keys matter for the
            // membership test.
            return !IsExclusive(featureRow, expressionCreator) ||
                   GetEntries(featureRow, expressionCreator, false).ContainsKey(featureRow[Column]);
        }

        public virtual bool IsExclusive(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return Exclusive;
        }

        public virtual void Reload() { }

        public virtual void Dispose() { }

        public virtual void TestSettings(IExpressionCreator expressionCreator) { }

        public abstract void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode);
    }

    public abstract class BaseLookUpEditHelper : DropDownHelper
    {
        /// <summary>
        /// Holds the dictionary given to the constructor itself, not a copy, so later changes to it
        /// are visible to the helper.
        /// </summary>
        public readonly Dictionary<object, LookUpEntry> LookUp;

        public BaseLookUpEditHelper(DataColumn column, Dictionary<object, LookUpEntry> lookUp, bool locked) : base(
            column, locked)
        {
            LookUp = lookUp;
        }
    }

    

    public class LookUpEditHelper : BaseLookUpEditHelper
    {
        public LookUpEditHelper(DataColumn column, Dictionary<object, LookUpEntry> lookUp, bool locked) :
            base(column, lookUp, locked)
        {
        }

        public override Dictionary<object, LookUpEntry> GetEntries(FeatureRow feature, IExpressionCreator expressionCreator,
            bool? addValueToDisplayName = null)
        {
            // Entries are prepared from the fixed table first; the null entry is added afterwards,
            // so it never gets a value prefix.
            var result = GetPreparedLookUp(LookUp, addValueToDisplayName);

            // An empty null choice is offered only when the column allows DBNull, the table has no
            // DBNull entry of its own, and no not-null helper says this row must not be null. A
            // null feature or a missing helper counts as not requiring a value.
            if (Column.AllowDBNull &&
                !LookUp.ContainsKey(DBNull.Value) &&
                (feature?.FeatureTable?.GetColumnHelper(Column)?.NotNullColumnHelper?.ShouldNotBeNull(feature, expressionCreator) != true))
            {
                result.Add(DBNull.Value, new LookUpEntry(DBNull.Value, ""));
            }

            return result;
        }

        /// <summary>
        /// Writes the helper type, both display flags, and one `LookUpEntry` child per entry
        /// holding the key, its display name and any non-blank condition. `Exclusive` and
        /// `AddExistingValues` are not written, so imported helpers fall back to their defaults.
        /// </summary>
        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, xmlNode, "ColumnHelperType",
                XmlHelper.GetTypeString(GetType()));
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, xmlNode, "UseDisplayNames",
                UseDisplayNames);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, xmlNode, "AddValueToDisplayName",
                AddValueToDisplayName);
            foreach (var pair in LookUp)
            {
                var lookUpEntryNode =
                    XmlHelper.exportObject(exportSettings, xmlNode.OwnerDocument!, xmlNode, "LookUpEntry", pair.Key);
                XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, lookUpEntryNode, "DisplayName",
                    pair.Value.DisplayName);
                if (!string.IsNullOrWhiteSpace(pair.Value.Condition))
                {
                    XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, lookUpEntryNode, "Condition", pair.Value.Condition);
                }
            }
        }

        public static (Dictionary<object, LookUpEntry> lookUp, bool useDisplayNames, bool addValueToDisplayName) ImportLookUpFromXml(
            DataColumn column, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var lookUp = new Dictionary<object, LookUpEntry>();

            foreach (XmlNode lutNode in xmlNode.SelectNodes("LookUpEntry")!)
            {
                object? value = null;
                // Entries whose stored object cannot be read are skipped; the reader has already
                // reported to the logger.
                if (!XmlHelper.TryGetObjectFromXml(importSettings, lutNode, ref value, errorLogger))
                {
                    continue;
                }

                try
                {
                    // DBNull keys are kept as they are; other values are converted so they compare
                    // equal to values read from the column.
                    if (value != DBNull.Value)
                    {
                        if (value is Guid guid && typeof(string) == column.DataType)
                        {
                            // A Guid stored for a string column becomes its hyphenated "D" text,
                            // in the 8-4-4-4-12 digit layout.
                            value = guid.ToString("D");
                        }
                        else
                        {
                            value = Convert.ChangeType(value, column.DataType);
                        }
                    }

                    string? displayName = null;
                    XmlHelper.importAttribute(importSettings, lutNode, "DisplayName", ref displayName, errorLogger);
                    string? condition = null;
                    XmlHelper.importOptionalAttribute(importSettings, lutNode, "Condition", ref condition, errorLogger);
                    // `Add` throws on a repeated key. For example, "1" and 1 in an Int32 column
                    // both convert to 1, so the second is caught below and logged instead of
                    // replacing the first.
                    lookUp.Add(value!, new LookUpEntry(value, displayName!, condition));
                }
                catch
                {
                    // Conversion and duplicate-key failures drop only this entry; the rest of the
                    // table still imports.
                    errorLogger.LogError($"Could not import LUT value {value} for column {column.ColumnName}");
                }
            }

            bool useDisplayNames = true;
            // `UseDisplayNames` is read with `importAttribute` and `AddValueToDisplayName` with
            // `importOptionalAttribute`.
            XmlHelper.importAttribute(importSettings, xmlNode, "UseDisplayNames", ref useDisplayNames, errorLogger);

            // When the optional attribute is absent, the imported flag stays false, while a newly
            // constructed helper defaults to true.
            bool addValueToDisplayName = false;
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "AddValueToDisplayName", ref addValueToDisplayName, errorLogger);

            return (lookUp, useDisplayNames, addValueToDisplayName);
        }

        public static LookUpEditHelper ImportFromXml(DataColumn column, ExportImportSettings importSettings,
            XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var (lookUp, useDisplayNames, addValueToDisplayName) = ImportLookUpFromXml(column, importSettings, xmlNode, errorLogger);

            return new LookUpEditHelper(column, lookUp, false)
            {
                UseDisplayNames = useDisplayNames,
                AddValueToDisplayName = addValueToDisplayName
            };
        }

        public override string ToString() { return ResLibGoStrings.LookUp; }
    }

    public class ConditionalLookUpEditHelper : LookUpEditHelper
    {
        public ConditionalLookUpEditHelper(DataColumn column, Dictionary<object, LookUpEntry> lookUp, bool locked) :
            base(column, lookUp, locked)
        {
        }

        /// <summary>
        /// Compiled conditions keyed by each entry's `Value`; a null value in the map means the
        /// entry has no condition and is always shown.
        /// </summary>
        private Dictionary<object, FeatureExpression<FeatureRow>?>? conditionExpressions;
        /// <summary>
        /// The creator the cache was built with; a different instance forces recompilation.
        /// </summary>
        private IExpressionCreator? cachedExpressionCreator;
        private void createExpressions(IExpressionCreator expressionCreator)
        {
            // The cache is cleared first, so if compiling a condition throws, the next
            // `GetEntries` call sees null and tries again.
            conditionExpressions = null;
            var dict = new Dictionary<object, FeatureExpression<FeatureRow>?>();
            foreach (var lookUpEntry in LookUp.Values)
            {
                FeatureExpression<FeatureRow>? conditionExpression = null;
                if (!string.IsNullOrWhiteSpace(lookUpEntry.Condition))
                {
                    conditionExpression = expressionCreator.CreateExpression(lookUpEntry.Condition);
                }

                // Keyed by `lookUpEntry.Value` rather than the `LookUp` key; the two match for
                // imported tables because import uses the converted value as both key and entry
                // value.
                dict.Add(lookUpEntry.Value, conditionExpression);
            }

            conditionExpressions = dict;
            cachedExpressionCreator = expressionCreator;
        }
        /// <summary>
        /// Compiles every condition now, so any error raised by `CreateExpression` surfaces while
        /// settings are tested rather than when a row is shown.
        /// </summary>
        public override void TestSettings(IExpressionCreator expressionCreator)
        {
            createExpressions(expressionCreator);
        }

        public override Dictionary<object, LookUpEntry> GetEntries(FeatureRow feature, IExpressionCreator expressionCreator,
            bool? addValueToDisplayName = null)
        {
            // Without a row or a creator, no condition can be evaluated, so every entry is
            // returned and no null entry is added.
            if (feature == null || expressionCreator == null)
            {
                return GetPreparedLookUp(LookUp, addValueToDisplayName);
            }

            // Recompiles when the creator instance changed, nothing is cached yet, or an entry
            // value has no compiled expression yet.
            if (!ReferenceEquals(cachedExpressionCreator, expressionCreator) || conditionExpressions == null ||
                LookUp.Values.Any(e => !conditionExpressions.ContainsKey(e.Value)))
            {
                TestSettings(expressionCreator);
            }

            // Keeps only the entries whose condition passes and re-keys them by entry `Value`
            // before prefixing display names.
            var result = GetPreparedLookUp(LookUp.Values.Where(p => MeetsCondition(p.Value, feature))
                .ToDictionary(e => e.Value, f => f), addValueToDisplayName);

            // Checks the filtered result, not `LookUp`, so a DBNull entry removed by its condition
            // is replaced by an empty null choice unless the row must not be null.
            if (Column.AllowDBNull &&
                !result.ContainsKey(DBNull.Value) &&
                (feature.FeatureTable?.GetColumnHelper(Column)?.NotNullColumnHelper?.ShouldNotBeNull(feature, expressionCreator) != true))
            {
                result.Add(DBNull.Value, new LookUpEntry(DBNull.Value, ""));
            }

            return result;
        }

        bool MeetsCondition(object lookUpEntryKey, FeatureRow feature)
        {
            // The key must already have been compiled; GetEntries rebuilds the expressions when
            // LookUp holds a key that was not compiled yet.
            var expression = conditionExpressions![lookUpEntryKey];
            // An entry without a condition is always offered.
            if (expression == null)
            {
                return true;
            }

            try
            {
                var result = expression.GetValue(feature);
                // Only a boolean true counts as passing; null or any other result hides the entry.
                return result is bool b && b;
            }
            catch (Exception)
            {
            }

            // An expression that throws while evaluating leaves the entry visible.
            return true;
        }

        /// <summary>
        /// Hides the base `ImportFromXml` so that importing this type yields the conditional helper
        /// from the same XML layout.
        /// </summary>
        public new static ConditionalLookUpEditHelper ImportFromXml(DataColumn column,
            ExportImportSettings importSettings,
            XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var (lookUp, useDisplayNames, addValueToDisplayName) = ImportLookUpFromXml(column, importSettings, xmlNode, errorLogger);

            return new ConditionalLookUpEditHelper(column, lookUp, false)
            {
                UseDisplayNames = useDisplayNames,
                AddValueToDisplayName = addValueToDisplayName
            };
        }

        public override string ToString() { return ResLibGoStrings.Conditional_Look_Up; }
    }
}
