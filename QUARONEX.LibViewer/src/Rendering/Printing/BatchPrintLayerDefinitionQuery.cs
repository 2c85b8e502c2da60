/*
 * Pairs a layer with a filter expression template. BatchPrintFeatures fills its {column}
 * placeholders for each page and keeps the attached filter in FilterFunc so it can remove it
 * later.
 */
using System;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Rendering.Printing
{
	public class BatchPrintLayerDefinitionQuery
	{
		public FeatureLayer Layer { get; }

		public string FilterFuncExpression { get; }

		public Func<FeatureRow, bool> FilterFunc { get; set; }

		public BatchPrintLayerDefinitionQuery(FeatureLayer layer, string filterFuncExpression)
		{
			this.Layer = layer;
			this.FilterFuncExpression = filterFuncExpression;
		}
	}
}
