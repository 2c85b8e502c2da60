/*
 * Column helper that decides, for each feature row or for all rows, whether a column is read-only.
 */
using QUARONEX.LibGo.Helpers;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers {

	public interface IReadonlyColumnHelper : IColumnHelper {
		bool AlwaysReadonly {
			get;
		}

		bool IsReadonly(FeatureRow feature, IExpressionCreator expressionCreator);
	}

}
