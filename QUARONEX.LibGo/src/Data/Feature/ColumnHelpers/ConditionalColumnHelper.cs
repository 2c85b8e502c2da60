/*
 * Base for helpers whose rule depends on a per-row condition expression. An IExpressionCreator
 * compiles the condition text, and the result is cached together with that creator. Changing
 * Condition drops the compilation, and MeetsCondition recompiles whenever the cache is empty or a
 * different creator is passed. Subclasses decide what a met condition means for validation. Export
 * writes the concrete type and the condition text.
 */
using System.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers
{
    public abstract class ConditionalColumnHelper : IColumnHelper
    {
        public readonly DataColumn Column;

        protected ConditionalColumnHelper(DataColumn column, bool locked)
        {
            Column = column;
            Locked = locked;
        }

        public bool Locked { get; }

        private FeatureExpression<FeatureRow> expression;
        private IExpressionCreator cachedExpressionCreator;
        private string condition;
        public string Condition
        {
            get => condition;
            set
            {
                expression = null;
                condition = value;
            }
        }

        /// <summary>
        /// Replaces the cached compilation regardless of what was cached before.
        /// </summary>
        public void TestSettings(IExpressionCreator expressionCreator)
        {
            expression = expressionCreator.CreateExpression(condition);
            cachedExpressionCreator = expressionCreator;
        }

        /// <summary>
        /// A null feature or creator, a non-bool result and any exception during evaluation all
        /// count as not met.
        /// </summary>
        public bool MeetsCondition(FeatureRow feature, IExpressionCreator expressionCreator)
        {
            if (feature is null || expressionCreator is null)
                return false;
            if (cachedExpressionCreator != expressionCreator || expression is null)
                TestSettings(expressionCreator);
            try
            {
                if (expression?.GetValue(feature) is bool value)
                    return value;
            }
            catch
            {
            }
            return false;
        }

        public abstract bool CanValidateFeatures { get; }

        public abstract bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator);

        public void Reload() { }

        public void Dispose() { }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnHelperType", XmlHelper.GetTypeString(GetType()));
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, nameof(Condition), Condition);
        }
    }
}
