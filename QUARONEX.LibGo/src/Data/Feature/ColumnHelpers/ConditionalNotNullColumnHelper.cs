/*
 * Makes a column required only for rows whose condition expression evaluates to true.
 * ShouldNotBeNull reports whether the condition is met. Validation combines the condition with the
 * same emptiness test the always-not-null helper uses.
 */
using System.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public class ConditionalNotNullColumnHelper : ConditionalColumnHelper, INotNullColumnHelper
    {
        public ConditionalNotNullColumnHelper(DataColumn column, bool locked)
            : base(column, locked)
        { }

        public override bool CanValidateFeatures => true;

        public bool ShouldNotBeNull(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            return MeetsCondition(feature, expressionCreator);
        }

        /// <summary>
        /// A row is valid when it has a value (non-null, and non-empty for string columns) or when
        /// the condition is not met. For example, a null value passes while the condition is false.
        /// A null feature or creator makes the row invalid.
        /// </summary>
        public override bool IsFeatureValid(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            if (feature is null || expressionCreator is null)
                return false;
            return !feature.IsNull(Column) && (Column.DataType != typeof(string) || !string.IsNullOrEmpty(feature[Column] as string)) || !MeetsCondition(feature, expressionCreator);
        }

        public static ConditionalNotNullColumnHelper ImportFromXml(DataColumn column, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string condition = null;
            XmlHelper.importAttribute(importSettings, xmlNode, nameof(Condition), ref condition, errorLogger);
            return new ConditionalNotNullColumnHelper(column, false) { Condition = condition };
        }

        public override string ToString()
        {
            return ResLibGoStrings.Conditional_Not_Null;
        }
    }
}
