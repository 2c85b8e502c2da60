using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Builds and formats the columns of a grid bound to a view of a layer's feature table.
	/// </summary>
	public static class FeatureRowDataGridViewHelpers
	{
		/// <summary>
		/// Adds one column per attribute (the temporary FID and geometry columns stay out), in the
		/// layer's attribute order and widths. attributeOrder maps a column ordinal to its display
		/// position; a null or outdated order or width list is replaced by the table's own.
		/// Columns the layer does not let be edited by hand are read-only unless
		/// <paramref name="editable"/> is false, which makes all read-only. hiddenColumns (may be
		/// null) names columns left out.
		/// </summary>
		public static void CreateDataGridViewColumns(DataGridView grid, FeatureLayer layer, ref int[] attributeOrder, ref int[] columnWidths, bool editable, ICollection<string> hiddenColumns)
		{
			FeatureTable table = layer.FeatureTable;
			int count = table.Columns.Count;
			if (attributeOrder == null || attributeOrder.Length != count)
				attributeOrder = Enumerable.Range(0, count).ToArray();
			if (columnWidths == null || columnWidths.Length != count)
				columnWidths = new int[count];

			var columns = new List<(int position, DataGridViewColumn column)>();
			foreach (DataColumn dataColumn in table.Columns)
			{
				int i = dataColumn.Ordinal;
				if (table.IsTempFidColumn(i) || table.IsGeometryColumn(i) || (hiddenColumns != null && hiddenColumns.Contains(dataColumn.ColumnName)))
					continue;
				DataGridViewColumn column = dataColumn.DataType == typeof(bool)
					? new DataGridViewCheckBoxColumn()
					: new DataGridViewTextBoxColumn();
				column.Name = dataColumn.ColumnName;
				column.DataPropertyName = dataColumn.ColumnName;
				column.HeaderText = dataColumn.Caption;
				column.ValueType = dataColumn.DataType;
				column.ReadOnly = !editable || !layer.AllowManualEditing(i);
				column.SortMode = DataGridViewColumnSortMode.Automatic;
				// A width of 0 is not set yet and keeps the grid's default.
				if (columnWidths[i] > 0)
					column.Width = columnWidths[i];
				columns.Add((attributeOrder[i], column));
			}
			foreach (var entry in columns.OrderBy(c => c.position))
				grid.Columns.Add(entry.column);
		}

		/// <summary>
		/// Shows empty values as blank and dates with their time only where they have one.
		/// </summary>
		public static void PerformCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.Value == null || e.Value == DBNull.Value)
			{
				e.Value = string.Empty;
				e.FormattingApplied = true;
			}
			else if (e.Value is DateTime dt)
			{
				e.Value = dt.TimeOfDay == TimeSpan.Zero ? dt.ToShortDateString() : dt.ToString();
				e.FormattingApplied = true;
			}
		}
	}
}
