/*
 * Declares building a feature-row expression from an expression string.
 */
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Helpers;

public interface IExpressionCreator
{
    FeatureExpression<FeatureRow> CreateExpression(string expression);
}
