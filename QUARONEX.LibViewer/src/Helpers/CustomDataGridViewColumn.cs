/*
 * A text column for the feature grid that carries the column helper and the feature layer, so that
 * its cells can reach both.
 */
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Helpers
{
	public class CustomDataGridViewColumn : DataGridViewTextBoxColumn
	{
		public readonly FeatureLayer FeatureLayer;
		public readonly ColumnHelper ColumnHelper;
		public CustomDataGridViewColumn(ColumnHelper columnInfo, FeatureLayer featureLayer)
		{
			ColumnHelper = columnInfo;
			FeatureLayer = featureLayer;
			// Every cell in this column is a DropDownDataGridViewCell. Those cells find this
			// column by ColumnIndex and read ColumnHelper and FeatureLayer from it.
			CellTemplate = new DropDownDataGridViewCell();
		}
	}
}
