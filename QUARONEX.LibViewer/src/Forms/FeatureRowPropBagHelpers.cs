using System.Collections.Generic;
using System.Data;
using System.Linq;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Fills a property bag with a feature's attributes. "Direct" properties read and write the
	/// feature's row itself; the others hold a copy of the values.
	/// </summary>
	public static class FeatureRowPropBagHelpers
	{
		/// <summary>
		/// Adds one property bound to the row's column. It is read-only when readOnly is set or
		/// the layer does not let the column be edited by hand. A null category puts it in the
		/// bag's main category.
		/// </summary>
		public static void AddDirectBagProperty(PropBag bag, IProperties properties, FeatureLayer layer, FeatureRow row, DataColumn column, bool readOnly, string category)
		{
			bag.addPropertyFromDataRow(properties, row, column, category, readOnly || !layer.AllowManualEditing(column.Ordinal), false);
		}

		/// <summary>
		/// Adds every shown attribute of the row bound to the row, in the given attribute order
		/// (ordinal to position; null keeps the table's order).
		/// </summary>
		public static void AddDirectBagProperties(PropBag bag, IProperties properties, FeatureLayer layer, FeatureRow row, bool readOnly, int[] attributeOrder)
		{
			foreach (DataColumn column in getShownColumns(layer, attributeOrder, false))
				AddDirectBagProperty(bag, properties, layer, row, column, readOnly, null);
		}

		/// <summary>
		/// Adds the row's attributes as copied values under category (null: the bag's main
		/// category), optionally in the layer's attribute order and with the columns that are
		/// always hidden.
		/// </summary>
		public static void AddBagProperties(PropBag bag, IProperties properties, FeatureRow row, string category, FeatureLayer layer, bool readOnly, bool useAttributeOrder, bool includeHiddenColumns)
		{
			foreach (DataColumn column in getShownColumns(layer, useAttributeOrder ? layer.AttributeOrder : null, includeHiddenColumns))
			{
				object value = row.IsNull(column) ? null : row[column];
				bag.addProperty(properties, column.ColumnName, column.Caption, category, null, column.DataType, value,
					readOnly || !layer.AllowManualEditing(column.Ordinal));
			}
		}

		/// <summary>The temporary FID and geometry columns are never shown.</summary>
		private static IEnumerable<DataColumn> getShownColumns(FeatureLayer layer, int[] attributeOrder, bool includeHiddenColumns)
		{
			FeatureTable table = layer.FeatureTable;
			IEnumerable<DataColumn> columns = table.Columns.Cast<DataColumn>()
				.Where(c => !table.IsTempFidColumn(c.Ordinal) && !table.IsGeometryColumn(c.Ordinal))
				.Where(c => includeHiddenColumns || table.GetColumnHelper(c)?.HiddenColumnHelper?.AlwaysHidden != true);
			if (attributeOrder != null && attributeOrder.Length == table.Columns.Count)
				columns = columns.OrderBy(c => attributeOrder[c.Ordinal]);
			return columns;
		}
	}
}
