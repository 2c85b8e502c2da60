/*
 * Collects the per-column behavior settings for one DataColumn: four pluggable helpers (edit,
 * not-null, hidden, read-only) plus value formatting, copy prevention, a default-value override
 * and an auto-value expression. Each setting has a lock, and a locked setting ignores assignments,
 * so clearing, imports and edits leave it in place. ImportFromXml resolves each helper type by
 * name, and ImportFromXmlFallback maps older ColumnInfoType attributes; both fill only empty
 * slots. Validation and the read-only and hidden queries combine the helpers' answers. The
 * auto-value expression is compiled lazily and cached per expression creator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public class ColumnHelper : IDisposable
    {
        public ColumnHelper(DataColumn column)
        {
            Column = column;
        }

        public DataColumn Column { get; }
        /// <summary>
        /// True when any helper reports Locked or any of the four value-setting locks is set. A
        /// null helper counts as unlocked.
        /// </summary>
        public bool HasLocked => EditHelper?.Locked == true
                                 || NotNullColumnHelper?.Locked == true
                                 || HiddenColumnHelper?.Locked == true
                                 || ReadonlyColumnHelper?.Locked == true
                                 || ValueFormattingLocked || PreventValueCopyingLocked || DefaultValueLocked || AutoValueExpressionLocked;

        /// <summary>
        /// Every assignment goes through a setter that ignores the change while the current value
        /// is locked, so locked settings survive. The result is true only when nothing locked
        /// remains, meaning the column was fully reset.
        /// </summary>
        public bool ClearUnlocked()
        {
            EditHelper = null;
            NotNullColumnHelper = null;
            HiddenColumnHelper = null;
            ReadonlyColumnHelper = null;
            ValueFormatting = null;
            PreventValueCopying = false;
            OverwriteDefaultValue = false;
            AutoValueExpression = null;

            return !HasLocked;
        }

        /// <summary>
        /// A helper node is imported only when its slot is still empty, and a value only when it is
        /// unset and unlocked, so settings already present win over the XML. A resolved helper that
        /// lacks the slot's interface becomes null through the as cast.
        /// </summary>
        public void ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var helperNode = xmlNode.SelectSingleNode(nameof(EditHelper));
            if (helperNode != null && EditHelper == null)
                EditHelper = importColumnHelper(Column, importSettings, helperNode, errorLogger);
            helperNode = xmlNode.SelectSingleNode(nameof(NotNullColumnHelper));
            if (helperNode != null && NotNullColumnHelper == null)
                NotNullColumnHelper = importColumnHelper(Column, importSettings, helperNode, errorLogger) as INotNullColumnHelper;
            helperNode = xmlNode.SelectSingleNode(nameof(HiddenColumnHelper));
            if (helperNode != null && HiddenColumnHelper == null)
                HiddenColumnHelper = importColumnHelper(Column, importSettings, helperNode, errorLogger) as IHiddenColumnHelper;
            helperNode = xmlNode.SelectSingleNode(nameof(ReadonlyColumnHelper));
            if (helperNode != null && ReadonlyColumnHelper == null)
                ReadonlyColumnHelper = importColumnHelper(Column, importSettings, helperNode, errorLogger) as IReadonlyColumnHelper;
            string valueFormattingString = null;
            // Text settings count as unset when blank and flags when false; importOptionalValue
            // must also report that the value was found.
            if (string.IsNullOrWhiteSpace(ValueFormatting) && !ValueFormattingLocked &&
                XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(ValueFormatting), ref valueFormattingString, errorLogger))
                ValueFormatting = valueFormattingString;
            bool preventValueCopying = false;
            if (!PreventValueCopying && !PreventValueCopyingLocked &&
                XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(PreventValueCopying), ref preventValueCopying, errorLogger))
                PreventValueCopying = preventValueCopying;
            string defaultValue = null;
            // The DefaultValue setter ignores input unless OverwriteDefaultValue is true, so the
            // flag is raised first. If converting the text to the column type throws, the error is
            // logged and the flag is lowered again, so no override stays enabled without a value.
            if (!OverwriteDefaultValue && !DefaultValueLocked &&
                XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(DefaultValue), ref defaultValue, errorLogger))
                try
                {
                    OverwriteDefaultValue = true;
                    DefaultValue = defaultValue;
                }
                catch (Exception ex)
                {
                    errorLogger.LogException(ex, $"Error setting {nameof(DefaultValue)} for {Column.ColumnName}");
                    OverwriteDefaultValue = false;
                }
            string autoValueExpression = null;
            if (string.IsNullOrWhiteSpace(AutoValueExpression) && !AutoValueExpressionLocked &&
                XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(AutoValueExpression), ref autoValueExpression, errorLogger))
                AutoValueExpression = autoValueExpression;
        }
        /// <summary>
        /// Reads the ColumnHelperType attribute, resolves it with Type.GetType and accepts only
        /// types implementing IColumnHelper. It then calls that type's public static
        /// ImportFromXml(DataColumn, ExportImportSettings, XmlNode, ImportErrorLogger), the factory
        /// signature the helper classes declare. A missing attribute, an unresolvable name or a
        /// non-helper type yields null.
        /// </summary>
        private static IColumnHelper importColumnHelper(DataColumn column, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var parameterTypes = new Type[] { typeof(DataColumn), typeof(ExportImportSettings), typeof(XmlNode), typeof(ImportErrorLogger) };
            var columnHelperTypeString = string.Empty;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ColumnHelperType", ref columnHelperTypeString, errorLogger))
            {
                var columnHelperType = Type.GetType(columnHelperTypeString);
                if (columnHelperType is null || !typeof(IColumnHelper).IsAssignableFrom(columnHelperType))
                    return null;
                return columnHelperType.GetMethod("ImportFromXml", parameterTypes).InvokeEx(null, column, importSettings, xmlNode, errorLogger) as IColumnHelper;
            }
            return null;
        }

        /// <summary>
        /// Maps the older attribute layout onto helpers. The ColumnInfoType string is matched by
        /// containment, so the order of tests matters: "ConditionalLookUpColumnInfo" also contains
        /// "LookUpColumnInfo" and must be tested before it. File and copy types get plain unlocked
        /// helpers, while lookup and pick-list types read their own settings from the same node.
        /// </summary>
        public void ImportFromXmlFallback(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var columnInfoType = string.Empty;
            if (EditHelper == null && XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ColumnInfoType", ref columnInfoType, errorLogger))
                if (columnInfoType.ContainsNoCase("LookUpTableColumnInfo"))
                    EditHelper = LookUpTableEditHelper.ImportFromXml(Column, importSettings, xmlNode, errorLogger);
                else if (columnInfoType.ContainsNoCase("ConditionalLookUpColumnInfo"))
                    EditHelper = ConditionalLookUpEditHelper.ImportFromXml(Column, importSettings, xmlNode, errorLogger);
                else if (columnInfoType.ContainsNoCase("PickListColumnInfo"))
                    EditHelper = PickListEditHelper.ImportFromXml(Column, importSettings, xmlNode, errorLogger);
                else if (columnInfoType.ContainsNoCase("LookUpColumnInfo"))
                    EditHelper = LookUpEditHelper.ImportFromXml(Column, importSettings, xmlNode, errorLogger);
                else if (columnInfoType.ContainsNoCase("FileNameBrowseColumnInfo"))
                    EditHelper = new FileNameBrowseEditHelper(false);
                else if (columnInfoType.ContainsNoCase("FileDataBrowseColumnInfo"))
                    EditHelper = new FileDataBrowseEditHelper(false);
                else if (columnInfoType.ContainsNoCase("CopyFileColumnInfo"))
                    EditHelper = new CopyFileEditHelper(false);
            // A true NotNull attribute or a NotNullColumnInfo type gives an always-not-null rule.
            // ReadOnly follows the same pattern, and HiddenColumnInfo gives an always-hidden rule.
            bool notNull = false;
            if (NotNullColumnHelper == null && XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NotNull", ref notNull, errorLogger) && notNull || columnInfoType.ContainsNoCase("NotNullColumnInfo"))
                NotNullColumnHelper = new AlwaysNotNullColumnHelper(Column, false);
            bool readOnly = false;
            if (ReadonlyColumnHelper == null && XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ReadOnly", ref readOnly, errorLogger) && readOnly || columnInfoType.ContainsNoCase("ReadonlyColumnInfo"))
                ReadonlyColumnHelper = new AlwaysReadonlyColumnHelper(false);
            if (HiddenColumnHelper == null && columnInfoType.ContainsNoCase("HiddenColumnInfo"))
                HiddenColumnHelper = new AlwaysHiddenColumnHelper(false);
            // Condition attributes are applied only to slots still empty after the flags above, so
            // an unconditional rule wins over a conditional one. Blank conditions are ignored.
            string condition = null;
            if (NotNullColumnHelper == null && XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NotNullCondition", ref condition, errorLogger) && !string.IsNullOrWhiteSpace(condition))
                NotNullColumnHelper = new ConditionalNotNullColumnHelper(Column, false) { Condition = condition };
            string condition2 = null;
            if (ReadonlyColumnHelper == null && XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ReadOnlyCondition", ref condition2, errorLogger) && !string.IsNullOrWhiteSpace(condition2))
                ReadonlyColumnHelper = new ConditionalReadonlyColumnHelper(Column, false) { Condition = condition2 };
            string condition3 = null;
            if (HiddenColumnHelper == null && XmlHelper.importOptionalAttribute(importSettings, xmlNode, "HiddenCondition", ref condition3, errorLogger) && !string.IsNullOrWhiteSpace(condition3))
                HiddenColumnHelper = new ConditionalHiddenColumnHelper(Column, false) { Condition = condition3 };
        }

        /// <summary>
        /// ColumnName is always written. Each other setting is written only when it is set and is
        /// either unlocked or exportLocked is true, so locked settings can be left out of an
        /// export.
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode, bool exportLocked, bool packAndGo)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnName", Column.ColumnName);
            var editHelper = EditHelper;
            // With packAndGo, a table-based lookup is exported as a LookUpEditHelper built from
            // its current entries and display-name flags. The temporary helper is disposed once it
            // has been written.
            if (editHelper is not null && (!editHelper.Locked || exportLocked))
                if (packAndGo && editHelper is LookUpTableEditHelper lookUpTableEditHelper)
                    using (var legacyLookUpEdit = new LookUpEditHelper(Column, lookUpTableEditHelper.GetEntries(null, null, false), lookUpTableEditHelper.Locked) { UseDisplayNames = lookUpTableEditHelper.UseDisplayNames, AddValueToDisplayName = lookUpTableEditHelper.AddValueToDisplayName })
                        XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "EditHelper", legacyLookUpEdit);
                else
                    XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "EditHelper", EditHelper);
            var notNullColumnHelper = NotNullColumnHelper;
            if (notNullColumnHelper is not null && (!notNullColumnHelper.Locked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "NotNullColumnHelper", NotNullColumnHelper);
            var hiddenColumnHelper = HiddenColumnHelper;
            if (hiddenColumnHelper is not null && (!hiddenColumnHelper.Locked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "HiddenColumnHelper", HiddenColumnHelper);
            var readonlyColumnHelper = ReadonlyColumnHelper;
            if (readonlyColumnHelper is not null && (!readonlyColumnHelper.Locked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "ReadonlyColumnHelper", ReadonlyColumnHelper);
            if (!string.IsNullOrWhiteSpace(ValueFormatting) && (!ValueFormattingLocked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "ValueFormatting", ValueFormatting);
            if (PreventValueCopying && (!PreventValueCopyingLocked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "PreventValueCopying", PreventValueCopying);
            // The column's current DefaultValue object is written, not the text returned by the
            // DefaultValue property.
            if (OverwriteDefaultValue && (!DefaultValueLocked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "DefaultValue", Column.DefaultValue);
            if (!string.IsNullOrWhiteSpace(autoValueExpression) && (!AutoValueExpressionLocked || exportLocked))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, nameof(AutoValueExpression), AutoValueExpression);
        }

        /// <summary>
        /// Releases each of the four helpers; the value settings and the auto-value cache are left
        /// as they are.
        /// </summary>
        public void Dispose()
        {
            EditHelper?.Dispose();
            EditHelper = null;
            NotNullColumnHelper?.Dispose();
            NotNullColumnHelper = null;
            HiddenColumnHelper?.Dispose();
            HiddenColumnHelper = null;
            ReadonlyColumnHelper?.Dispose();
            ReadonlyColumnHelper = null;
        }

        private IColumnHelper editHelper;
        [PropGrid]
        [NotCombineable]
        [TypeConverter(typeof(StringObjectConverter))]
        public IColumnHelper EditHelper
        {
            get => editHelper;
            // Assigning the current instance does nothing, which keeps that instance from being
            // disposed. While the current helper is Locked, every assignment, including null, is
            // ignored. Otherwise the old helper is disposed before the new one is stored, so the
            // column owns its helpers.
            set
            {
                if (EditHelper == value || editHelper?.Locked == true)
                    return;
                editHelper?.Dispose();
                editHelper = value;
            }
        }

        private INotNullColumnHelper notNullColumnHelper;
        [PropGrid]
        [NotCombineable]
        [TypeConverter(typeof(StringObjectConverter))]
        public INotNullColumnHelper NotNullColumnHelper
        {
            get => notNullColumnHelper;
            set
            {
                if (NotNullColumnHelper == value || notNullColumnHelper?.Locked == true)
                    return;
                notNullColumnHelper?.Dispose();
                notNullColumnHelper = value;
            }
        }

        private IHiddenColumnHelper hiddenColumnHelper;
        [PropGrid]
        [NotCombineable]
        [TypeConverter(typeof(StringObjectConverter))]
        public IHiddenColumnHelper HiddenColumnHelper
        {
            get => hiddenColumnHelper;
            set
            {
                if (HiddenColumnHelper == value || hiddenColumnHelper?.Locked == true)
                    return;
                hiddenColumnHelper?.Dispose();
                hiddenColumnHelper = value;
            }
        }

        private IReadonlyColumnHelper readonlyColumnHelper;
        [PropGrid]
        [NotCombineable]
        [TypeConverter(typeof(StringObjectConverter))]
        public IReadonlyColumnHelper ReadonlyColumnHelper
        {
            get => readonlyColumnHelper;
            set
            {
                if (ReadonlyColumnHelper == value || readonlyColumnHelper?.Locked == true)
                    return;
                readonlyColumnHelper?.Dispose();
                readonlyColumnHelper = value;
            }
        }

        /// <summary>
        /// Lock flags are plain settable properties; once one is set, the matching setter rejects
        /// later changes.
        /// </summary>
        public bool ValueFormattingLocked { get; set; }

        private string valueFormatting;
        [PropGrid]
        public string ValueFormatting
        {
            get => valueFormatting;
            // A non-blank format is tried once on a sample DateTime or double, depending on the
            // column type. The result is discarded; the call only lets a format the framework
            // rejects throw before the field changes. Other column types accept any string.
            set
            {
                if (ValueFormattingLocked)
                    return;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (Column.DataType == typeof(DateTime))
                        DateTime.Now.ToString(value);
                    else if (Column.DataType == typeof(float) || Column.DataType == typeof(double))
                        (.1d).ToString(value);
                }
                valueFormatting = value;
            }
        }

        private bool preventValueCopying;
        [PropGrid]
        public bool PreventValueCopying
        {
            get => preventValueCopying;
            set
            {
                if (PreventValueCopyingLocked)
                    return;
                preventValueCopying = value;
            }
        }

        public bool PreventValueCopyingLocked { get; set; }

        /// <summary>
        /// Gates the DefaultValue setter and is governed by DefaultValueLocked rather than a lock
        /// of its own.
        /// </summary>
        private bool overwriteDefaultValue;
        [PropGrid]
        public bool OverwriteDefaultValue
        {
            get => overwriteDefaultValue;
            set
            {
                if (DefaultValueLocked)
                    return;
                overwriteDefaultValue = value;
            }
        }

        [PropGrid]
        public string DefaultValue
        {
            // Text of the column default; an unset DBNull default reads as an empty string.
            get => Column.DefaultValue.ToString();
            set
            {
                if (DefaultValueLocked || !OverwriteDefaultValue)
                    return;
                if (string.IsNullOrEmpty(value))
                {
                    Column.DefaultValue = DBNull.Value;
                    return;
                }
                // For example, "12" on an Int32 column stores 12. Text that cannot be converted
                // throws before the column default is assigned.
                var convertedDefaultValue = Convert.ChangeType(value, Column.DataType);
                Column.DefaultValue = convertedDefaultValue;
            }
        }

        public bool DefaultValueLocked { get; set; }

        private string autoValueExpression;
        /// <summary>
        /// Compiled form of autoValueExpression and the creator that compiled it; both are dropped
        /// whenever the text changes.
        /// </summary>
        private FeatureExpression<FeatureRow> autoValueFeatureExpression;
        private IExpressionCreator cachedExpressionCreator;
        [PropGrid]
        [NotCombineable]
        public string AutoValueExpression
        {
            get => autoValueExpression;
            set
            {
                if (AutoValueExpressionLocked)
                    return;
                autoValueExpression = value;
                autoValueFeatureExpression = null;
                cachedExpressionCreator = null;
            }
        }

        public bool AutoValueExpressionLocked { get; set; }

        /// <summary>
        /// Returns the compiled auto-value expression, compiling only when the cache is empty or a
        /// different creator is passed. A null creator clears the cache, and blank text returns
        /// null.
        /// </summary>
        public FeatureExpression<FeatureRow> UpdateAutoValueExpression(IExpressionCreator expressionCreator)
        {
            if (string.IsNullOrWhiteSpace(autoValueExpression))
                return null;
            if (expressionCreator is null)
            {
                autoValueFeatureExpression = null;
                cachedExpressionCreator = null;
                return null;
            }
            if (autoValueFeatureExpression is null || cachedExpressionCreator != expressionCreator)
            {
                autoValueFeatureExpression = expressionCreator.CreateExpression(autoValueExpression);
                cachedExpressionCreator = expressionCreator;
            }
            return autoValueFeatureExpression;
        }

        /// <summary>
        /// Returns the cached compilation without compiling, so it stays null until
        /// UpdateAutoValueExpression or TestSettings has run with a creator.
        /// </summary>
        public FeatureExpression<FeatureRow> GetAutoValueExpression()
        {
            return autoValueFeatureExpression;
        }

        /// <summary>
        /// Passes the creator to every helper, then recompiles the auto-value expression
        /// unconditionally, refreshing the cache. A null creator skips all of this.
        /// </summary>
        public void TestSettings(IExpressionCreator expressionCreator)
        {
            if (expressionCreator is null)
                return;
            editHelper?.TestSettings(expressionCreator);
            readonlyColumnHelper?.TestSettings(expressionCreator);
            hiddenColumnHelper?.TestSettings(expressionCreator);
            notNullColumnHelper?.TestSettings(expressionCreator);
            if (!string.IsNullOrWhiteSpace(autoValueExpression))
            {
                autoValueFeatureExpression = expressionCreator.CreateExpression(autoValueExpression);
                cachedExpressionCreator = expressionCreator;
            }
        }

        /// <summary>
        /// Only the not-null and edit helpers take part in validation; hidden and read-only helpers
        /// never affect it.
        /// </summary>
        public bool CanValidateFeatures => NotNullColumnHelper?.CanValidateFeatures == true ||
                                           EditHelper?.CanValidateFeatures == true;

        /// <summary>
        /// A missing helper counts as valid. The not-null rule is checked first and a failure
        /// short-circuits, so the edit helper runs only for rows that pass it.
        /// </summary>
        public bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
        {
            if (NotNullColumnHelper?.IsFeatureValid(featureRow, expressionCreator) ?? true)
                return EditHelper?.IsFeatureValid(featureRow, expressionCreator) ?? true;
            return false;
        }

        /// <summary>
        /// Returns the rows that fail IsFeatureValid, in input order. The progress bar, when a
        /// factory exists, advances by 1/Count per row, for example 0.25 each for four rows. An
        /// empty list skips the loop, so no division happens.
        /// </summary>
        public List<FeatureRow> Validate(ProcessInfo processInfo, List<FeatureRow> features, IExpressionCreator expressionCreator)
        {
            using (var pb = processInfo.Pbc?.Create($"{ResLibGoDataStrings.Validating}...", ProgressStyle.Continuous))
            {
                var invalidFeatures = new List<FeatureRow>();
                foreach (var feature in features)
                {
                    if (!IsFeatureValid(feature, expressionCreator))
                        invalidFeatures.Add(feature);
                    pb?.IncrementProgress(1d / features.Count);
                }
                return invalidFeatures;
            }
        }

        /// <summary>
        /// A column with a non-blank auto-value expression is read-only for every row, whatever the
        /// read-only helper says.
        /// </summary>
        public bool IsReadonly(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return readonlyColumnHelper?.IsReadonly(feature, expressionCreator) == true ||
                   !string.IsNullOrWhiteSpace(autoValueExpression);
        }

        /// <summary>
        /// Without a hidden helper the column is visible.
        /// </summary>
        public bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return hiddenColumnHelper?.IsHidden(feature, expressionCreator) == true;
        }
    }
}
