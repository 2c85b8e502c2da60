/*
 * Defines the read-only rules for a column, in three forms. The first always reports read-only.
 * The second defers to the inherited `MeetsCondition` evaluated through an expression creator. The
 * third defers to the inherited `MeetsCondition` based on a subtype column's value. None of them
 * validate features: each reports `CanValidateFeatures` false and treats every row as valid. Each
 * is rebuilt from XML by a static `ImportFromXml`, and every imported helper starts unlocked
 * regardless of how it was exported.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers;

#region Readonly

/// <summary>
/// Ignores the row and the expression creator, so the column is read-only for every feature. Export
/// writes only the type name, which is why import needs nothing from the node.
/// </summary>
public class AlwaysReadonlyColumnHelper : IReadonlyColumnHelper
{
    public AlwaysReadonlyColumnHelper(bool locked) { Locked = locked; }

    public bool Locked { get; }

    public bool AlwaysReadonly => true;

    public bool CanValidateFeatures => false;

    public bool IsReadonly(FeatureRow feature, IExpressionCreator expressionCreator) { return true; }

    public void Reload() { }

    public void Dispose() { }

    public bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator) { return true; }

    public void TestSettings(IExpressionCreator expressionCreator) { }

    public override string ToString() { return ResLibGoStrings.Readonly; }

    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument!, xmlNode, "ColumnHelperType",
            XmlHelper.GetTypeString(GetType()));
    }

    /// <summary>
    /// All arguments are ignored; the helper carries no settings beyond its type.
    /// </summary>
    public static AlwaysReadonlyColumnHelper ImportFromXml(
        DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        return new AlwaysReadonlyColumnHelper(false);
    }
}

public class ConditionalReadonlyColumnHelper : ConditionalColumnHelper, IReadonlyColumnHelper
{
    public ConditionalReadonlyColumnHelper(DataColumn column, bool locked)
        : base(column, locked) { }

    public bool AlwaysReadonly => false;

    /// <summary>
    /// Read-only exactly when the inherited condition holds for this row.
    /// </summary>
    public bool IsReadonly(FeatureRow feature, IExpressionCreator expressionCreator)
    {
        return MeetsCondition(feature, expressionCreator);
    }

    public override bool CanValidateFeatures => false;

    public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator) { return true; }

    public static ConditionalReadonlyColumnHelper? ImportFromXml(
        DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        string? condition = null;
        // The `Condition` attribute is read through `XmlHelper.importAttribute`, which is given
        // the logger for any problems; `condition` starts as null before the call.
        XmlHelper.importAttribute(importSettings, xmlNode, "Condition", ref condition, errorLogger);
        return new ConditionalReadonlyColumnHelper(column, false) { Condition = condition };
    }

    public override string ToString() { return ResLibGoStrings.Conditional_Readonly; }
}

public class SubtypeReadonlyColumnHelper : SubtypeConditionColumnHelper, IReadonlyColumnHelper
{
    public SubtypeReadonlyColumnHelper(
        DataColumn column,
        DataColumn subTypeColumn,
        UniqueList<object> subtypeList,
        bool locked)
        : base(column, subTypeColumn, subtypeList, locked) { }

    public bool AlwaysReadonly => false;

    /// <summary>
    /// Only the row is passed on; the subtype check does not use the expression creator.
    /// </summary>
    public bool IsReadonly(FeatureRow feature, IExpressionCreator expressionCreator)
    {
        return MeetsCondition(feature);
    }

    public override bool CanValidateFeatures => false;

    public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator) { return true; }

    public override void TestSettings(IExpressionCreator expressionCreator) { }

    public static SubtypeReadonlyColumnHelper? ImportFromXml(
        DataColumn column,
        ExportImportSettings importSettings,
        XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        string? subTypeColumnName = null;
        XmlHelper.importAttribute(importSettings, xmlNode, "SubTypeColumnName", ref subTypeColumnName, errorLogger);
        // The subtype column is looked up by name in the same table as the edited column. A column
        // detached from any table yields null here and takes the error path below.
        var subTypeColumn = column.Table?.Columns[subTypeColumnName!];
        if (subTypeColumn == null)
        {
            errorLogger.LogError(
                $"Could not find SubType column '{subTypeColumnName}' for SubtypeHelper on {column.ColumnName}.");
            // Returning null instead of a helper lets the caller see that this helper could not be
            // rebuilt.
            return null;
        }

        var subtypeList = new UniqueList<object>();
        // Each `SubTypes/SubType/Code` node supplies one subtype value. Codes that fail to parse
        // are skipped, and their errors go to the logger rather than aborting the import.
        foreach (XmlNode subtypeNode in xmlNode.SelectNodes("SubTypes/SubType")!)
        {
            object? value = null;
            if (XmlHelper.TryGetObjectFromXml(importSettings, subtypeNode.SelectSingleNode("Code"), ref value,
                    errorLogger))
            {
                subtypeList.Add(value);
            }
        }

        return new SubtypeReadonlyColumnHelper(column, subTypeColumn, subtypeList, false);
    }

    public override void Dispose() { }

    public override string ToString() { return ResLibGoStrings.Subtype_Readonly; }
}

#endregion
