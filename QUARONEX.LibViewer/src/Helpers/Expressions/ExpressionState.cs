/*
 * Lists the compile states of an expression, with a separate Empty state.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Helpers.Expressions {
	public enum ExpressionState {
		Uncompiled,
		Valid,
		Invalid,
		Empty
	}
}
