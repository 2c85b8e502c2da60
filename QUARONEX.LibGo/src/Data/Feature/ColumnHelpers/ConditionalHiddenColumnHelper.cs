/*
 * Defines the hidden-column rules that depend on row data. The conditional variant hides a column
 * when the inherited `MeetsCondition` holds, using the expression creator. The subtype variant
 * hides it when the inherited subtype check holds for the row. Both report no feature validation
 * and accept every row. Their `ImportFromXml` methods mirror the read-only counterparts and always
 * produce unlocked helpers.
 */
using System.Data;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

#nullable enable

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers;

#region Hidden

public class ConditionalHiddenColumnHelper : ConditionalColumnHelper, IHiddenColumnHelper
{
    public ConditionalHiddenColumnHelper(DataColumn column, bool locked)
        : base(column, locked) { }

    public bool AlwaysHidden => false;

    public override bool CanValidateFeatures => false;

    public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator) { return true; }

    /// <summary>
    /// Hidden exactly when the inherited condition evaluates true for this row.
    /// </summary>
    public bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator)
    {
        return MeetsCondition(feature, expressionCreator);
    }

    public static ConditionalHiddenColumnHelper? ImportFromXml(
        DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        string? condition = null;
        // The condition text comes from the `Condition` attribute; the parsed result is handed to
        // the inherited `Condition` property.
        XmlHelper.importAttribute(importSettings, xmlNode, "Condition", ref condition, errorLogger);

        return new ConditionalHiddenColumnHelper(column, false) { Condition = condition };
    }

    public override string ToString() { return ResLibGoStrings.Conditional_Hidden; }
}

public class SubtypeHiddenColumnHelper : SubtypeConditionColumnHelper, IHiddenColumnHelper
{
    public SubtypeHiddenColumnHelper(
        DataColumn column,
        DataColumn subTypeColumn,
        UniqueList<object> subtypeList,
        bool locked)
        : base(column, subTypeColumn, subtypeList, locked) { }

    public bool AlwaysHidden => false;

    /// <summary>
    /// The expression creator is unused because the subtype test only looks at the row.
    /// </summary>
    public bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator)
    {
        return MeetsCondition(feature);
    }

    public override bool CanValidateFeatures => false;

    public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator) { return true; }

    public override void TestSettings(IExpressionCreator expressionCreator) { }

    public static SubtypeHiddenColumnHelper? ImportFromXml(
        DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        string? subTypeColumnName = null;
        XmlHelper.importAttribute(importSettings, xmlNode, "SubTypeColumnName", ref subTypeColumnName, errorLogger);
        // Resolves the subtype column by name within the owning table. A missing table or a
        // missing name both lead to the logged error and a null result.
        var subTypeColumn = column.Table?.Columns[subTypeColumnName!];
        if (subTypeColumn == null)
        {
            errorLogger.LogError(
                $"Could not find SubType column '{subTypeColumnName}' for SubtypeHelper on {column.ColumnName}.");
            return null;
        }

        var subtypeList = new UniqueList<object>();
        // Collects subtype codes from `SubTypes/SubType/Code`; a code that cannot be read is
        // skipped after being logged.
        foreach (XmlNode subtypeNode in xmlNode.SelectNodes("SubTypes/SubType")!)
        {
            object? value = null;
            if (XmlHelper.TryGetObjectFromXml(importSettings, subtypeNode.SelectSingleNode("Code"), ref value,
                    errorLogger))
            {
                subtypeList.Add(value);
            }
        }

        return new SubtypeHiddenColumnHelper(column, subTypeColumn, subtypeList, false);
    }

    public override void Dispose() { }

    public override string ToString() { return ResLibGoStrings.SubType_Hidden; }
}

#endregion
