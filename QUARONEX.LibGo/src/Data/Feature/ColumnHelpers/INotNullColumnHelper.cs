/*
 * Column helper that decides, for each feature row, whether a column must hold a value.
 */
#nullable enable


using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers {

	public interface INotNullColumnHelper : IColumnHelper {
		bool ShouldNotBeNull(FeatureRow feature, IExpressionCreator expressionCreator);
	}

}
