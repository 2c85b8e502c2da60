/*
 * Declares a provider of feature layer column names as an enumerable.
 */
using QUARONEX.LibViewer.Layer;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.UITypeEditors {
	public interface IFeatureLayerColumns {
		IEnumerable<string> ColumnNames { get; }
	}
}
