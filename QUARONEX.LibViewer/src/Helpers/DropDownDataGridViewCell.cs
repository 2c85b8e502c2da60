/*
 * A grid cell whose editor is a combo box filled from the column's drop-down helper. It also
 * formats the cell's display text and turns it back into a value. Each method finds its
 * CustomDataGridViewColumn by ColumnIndex and works with the FeatureRow behind the row. When the
 * column is not custom, the methods fall back to plain formatting and parsing.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using QUARONEX.LibGo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
namespace QUARONEX.LibViewer.Helpers
{
	public class DropDownDataGridViewCell : DataGridViewTextBoxCell
	{
		/// <summary>
		/// The grid creates or reuses a DropDownDataGridViewEditingControl whenever one of these
		/// cells enters edit mode.
		/// </summary>
		public override Type EditType
		{
			get { return typeof(DropDownDataGridViewEditingControl); }
		}

		#region Override Methods
		/// <summary>
		/// Sets up the combo box for one row. A DropDownHelper edit helper gives a list:
		/// DropDownList when the entries are exclusive, DropDown (free text) when there are
		/// entries. A list without entries, or no such helper, gives a plain Simple box. The editor
		/// is disabled when the row is read-only.
		/// </summary>
		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			// A RowIndex of -1 means the cell is shared and not bound to a real row.
			if (this.RowIndex == -1) return;
			var column = this.DataGridView?.Columns[this.ColumnIndex] as CustomDataGridViewColumn;
			if (column == null) return;
			var dropDownEditingControl = this.DataGridView.EditingControl as DropDownDataGridViewEditingControl;
			if (dropDownEditingControl == null) return;
			
			// The grid can reuse one editing control across cells, so old items are cleared first.
			dropDownEditingControl.Items.Clear();
			var featureRow = column.DataGridView?.Rows[rowIndex].DataBoundItem is DataRowView rowView ? rowView.Row as FeatureRow : null;
			if (featureRow == null) return;

			bool hasEntries = false;

			if (column.ColumnHelper.EditHelper is DropDownHelper edit)
			{
				var entries = edit.GetEntries(featureRow, column.FeatureLayer);

				var exclusive = edit.IsExclusive(featureRow, column.FeatureLayer);

				// An exclusive helper gets a DropDownList even with no entries. A non-exclusive
				// helper with no entries falls through to the Simple style.
				if (exclusive || entries.Count > 0)
				{
					dropDownEditingControl.SetComboBoxStyle(exclusive ?
						ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown);

					dropDownEditingControl.Items.AddRange(entries.Values.ToArray());

					dropDownEditingControl.DisplayMember = edit.UseDisplayNames ? nameof(LookUpEntry.DisplayName) : nameof(LookUpEntry.ValueString);

					// Entries are keyed by the raw cell value. A match selects that entry;
					// otherwise the raw value is shown as text.
					if (entries.TryGetValue(Value, out LookUpEntry entry))
						dropDownEditingControl.SelectedItem = entry;
					else
						dropDownEditingControl.Text = Value?.ToString();

					hasEntries = true;
				}
			}

			if (!hasEntries)
			{
				dropDownEditingControl.SetComboBoxStyle(ComboBoxStyle.Simple);
				dropDownEditingControl.Text = Value?.ToString();
			}

			dropDownEditingControl.Enabled = !column.ColumnHelper.IsReadonly(featureRow, column.FeatureLayer);
		}

		
		/// <summary>
		/// Builds display text in order: first a red background for invalid features during
		/// formatting, then a display name when the helper uses names, then ValueFormatting or the
		/// default formats. Any other value falls back to ToString.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			var column = this.DataGridView?.Columns[this.ColumnIndex] as CustomDataGridViewColumn;
			if (column != null)
			{
				if ((context & DataGridViewDataErrorContexts.Formatting) != 0)
				{
					if (!column.ColumnHelper
						.IsFeatureValid(this.DataGridView.Rows[rowIndex].DataBoundItem is DataRowView rowView ? rowView.Row as FeatureRow : null, column.FeatureLayer))
					{
						cellStyle.BackColor = Color.Red;
						cellStyle.SelectionBackColor = Color.Purple;
					}
				}
				if (value != null && value != DBNull.Value)
				{
					if (column.ColumnHelper.EditHelper is DropDownHelper helper && helper.UseDisplayNames)
					{
						// Only non-null values reach here, and a value with no matching entry
						// continues to the plain formatting below.
						var entries = helper.GetEntries(this.DataGridView.Rows[rowIndex].DataBoundItem is DataRowView view ? view.Row as FeatureRow : null, column.FeatureLayer);
						if (entries.TryGetValue(value, out LookUpEntry entry))
							return entry.DisplayName;
					}
				}
				if (column.ColumnHelper.Column.DataType == typeof(string))
				{
					//Oracle doesn't tell apart NULL and empty string
					//so we have to care of formatting
					if (value == null || value == DBNull.Value) return null;
				}
				// ValueFormatting applies only to DateTime, double and float; with "0.00", 3.14159
				// shows as "3.14", and other types use ToString.
				if (!string.IsNullOrWhiteSpace(column.ColumnHelper.ValueFormatting))
				{
					if (value is DateTime) return ((DateTime)value).ToString(column.ColumnHelper.ValueFormatting);
					if (value is double) return ((double)value).ToString(column.ColumnHelper.ValueFormatting);
					if (value is float) return ((float)value).ToString(column.ColumnHelper.ValueFormatting);
				}
				else
				{
					// FFF drops trailing zeros, so a time with no milliseconds shows no fraction.
					if (value is DateTime)
						return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFF", CultureInfo.InvariantCulture);
					// Checked before Array because byte[] is also an Array; a 16-byte value shows
					// as "byte[16]".
					if (value is byte[] bytes)
						return "byte[" + bytes.Length + "]";
					if (value is Array array)
						return ArrayFormatter.ToFormattedString(array);
				}
			}
			if (value == null) return null;
			return value.ToString();
		}

		
		/// <summary>
		/// A DBNull in a string column and an empty string both become null. Any other formatted
		/// value is returned as it is, with no conversion to the column type.
		/// </summary>
		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			var column = this.DataGridView?.Columns[this.ColumnIndex] as CustomDataGridViewColumn;
			
			if (column != null && column.ValueType == typeof(string) && DBNull.Value.Equals(formattedValue))
			{
				return null;
			}
			string text = formattedValue as string;
			if (text != null && text == string.Empty) return null;
			
			return formattedValue;
		}
		#endregion
	}
}
