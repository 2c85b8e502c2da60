/*
 * Column helper that decides, for each feature row, whether a column is hidden, or hides it
 * always.
 */
#nullable enable


using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers {

	public interface IHiddenColumnHelper : IColumnHelper {
		bool AlwaysHidden {
			get;
		}

		bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator);
	}

}
