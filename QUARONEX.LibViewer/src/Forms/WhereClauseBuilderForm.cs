/*
 * Lets the user build a filter expression from grid rows of column, operator and value, and turns
 * them into a where clause string read through WhereClause. Both constructors fill a
 * name-to-column map and the attribute combo. They then restore rows saved earlier for the same
 * column set, which are kept in a static dictionary shared by all instances. Picking a column
 * refills that row's operator list based on the column type. OK builds the clause row by row,
 * joins rows with AND or OR, saves the rows for next time and closes with OK.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

public partial class WhereClauseBuilderForm : Form
{
	/// <summary>
	/// When includeBrackets is false, column names go into the clause without square brackets.
	/// </summary>
	public WhereClauseBuilderForm(DataColumn[] fields, bool includeBrackets = true, string? oldWhereClause = null)
	{
		init(fields, oldWhereClause);
		this.includeBrackets = includeBrackets;
	}

	/// <summary>
	/// Keeping the layer enables the double-click value picker. includeBrackets keeps its default
	/// of true here.
	/// </summary>
	public WhereClauseBuilderForm(FeatureLayer layer, string? oldWhereClause = null)
	{
		this.layer = layer;
		var fields = new DataColumn[layer.FeatureTable.Columns.Count];
		layer.FeatureTable.Columns.CopyTo(fields, 0);
		init(fields, oldWhereClause);
	}

	private void init(DataColumn[] fields, string? oldWhereClause)
	{
		InitializeComponent();
		GuiHelpers.FixDpiScalingIssues(this);
		LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		this.fields = new Dictionary<string, DataColumn>();
		// The key joins the column names with a trailing bar, so columns Name and Area give
		// "Name|Area|". Saved rows are reused only for the same names in the same order. A
		// duplicate column name throws from Dictionary.Add.
		lastUsedKey = string.Empty;
		foreach (var field in fields)
		{
			this.fields.Add(field.ColumnName, field);
			col_Attribute.Items.Add(field.ColumnName);
			lastUsedKey += field.ColumnName + "|";
		}

		// Runs after the attribute combo is filled, because restored rows set attribute cells to
		// those names.
		applyPreviousSettings(oldWhereClause);
	}

	private void applyPreviousSettings(string? oldWhereClause)
	{
		// With no saved entry for this column set, the grid starts empty.
		if (lastUsedRows.TryGetValue(lastUsedKey, out var lastUsedSettings))
		{
			// The question is asked only if the caller passes a non-blank clause that differs from
			// the one last built. Yes returns with an empty grid; No restores the rows anyway.
			if (!string.IsNullOrWhiteSpace(oldWhereClause) && oldWhereClause != lastUsedSettings.ResultingWhereClause)
			{
				if (MessageBoxEx.Show(string.Format(ResLibViewerStrings.The_where_clause_has_changed_since__0__was_open_for_the_last_time_, Text) +
				                      Environment.NewLine +
				                      ResLibViewerStrings.Do_you_want_to_clear_the_previous_settings_,
					    ResLibViewerStrings.Clear, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
				{
					// Clear
					return;
				}
			}

			try
			{
				for (var r = 0; r < lastUsedSettings.Rows.Count; r++)
				{
					dataGridView1.Rows.Add();
					// The grid keeps a trailing new-row placeholder for user entry, so the row
					// just added is second to last.
					var row = dataGridView1.Rows[^2];
					row.Cells[0].Value = lastUsedSettings.Rows[r][0];
					// The operator list has to be built for this column before the saved operator
					// is assigned to the row.
					setOperators(row);
					row.Cells[1].Value = lastUsedSettings.Rows[r][1];
					row.Cells[2].Value = lastUsedSettings.Rows[r][2];
				}

				if (lastUsedSettings.All)
				{
					radioButton_allCriteria.Checked = true;
				}
				else
				{
					radioButton_oneCriteria.Checked = true;
				}
			}
			catch
			{
				// If any restore step throws, the restored rows are dropped and the radio buttons
				// keep their current state.
				dataGridView1.Rows.Clear();
			}
		}
	}

	/// <summary>
	/// Set only by OK: it holds the built clause, or an empty string when building failed.
	/// </summary>
	public string WhereClause { get; private set; }
	private readonly bool includeBrackets = true;

	/// <summary>
	/// RowIndex &gt; -1 skips header cells. A new column refreshes the operators. Is null or Is not
	/// null locks and empties the value cell.
	/// </summary>
	private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
	{
		if (e.ColumnIndex == 0 && e.RowIndex > -1)
		{
			setOperators(dataGridView1.Rows[e.RowIndex]);
		}
		else if (e.ColumnIndex == 1 && e.RowIndex > -1)
		{
			dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = dataGridView1.Rows[e.RowIndex].Cells[1].Value as string == ResLibViewerStrings.Is_null ||
			                                                   dataGridView1.Rows[e.RowIndex].Cells[1].Value as string == ResLibViewerStrings.Is_not_null;
			if (dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly)
			{
				dataGridView1.Rows[e.RowIndex].Cells[2].Value = null;
			}
		}
	}

	/// <summary>
	/// Numeric and DateTime columns get comparison operators, and DateTime also gets Date_Equals;
	/// all other types get text-matching operators. The current operator is kept only if the new
	/// list contains it. Switching a row from a numeric to a text column therefore clears
	/// Bigger_than.
	/// </summary>
	private void setOperators(DataGridViewRow row)
	{
		var comboBoxCell = (DataGridViewComboBoxCell)row.Cells[1];
		comboBoxCell.Items.Clear();
		if (DataTableHelpers.IsNumericType(fields[(string)row.Cells[0].Value].DataType) ||
		    fields[(string)row.Cells[0].Value].DataType == typeof(DateTime))
		{
			comboBoxCell.Items.Add(ResLibViewerStrings.Equals_);
			comboBoxCell.Items.Add(ResLibViewerStrings.Bigger_than);
			comboBoxCell.Items.Add(ResLibViewerStrings.Equal_or_bigger_than);
			comboBoxCell.Items.Add(ResLibViewerStrings.Smaller_than);
			comboBoxCell.Items.Add(ResLibViewerStrings.Equal_or_smaller_than);
			comboBoxCell.Items.Add(ResLibViewerStrings.Not);
			comboBoxCell.Items.Add(ResLibViewerStrings.Is_null);
			comboBoxCell.Items.Add(ResLibViewerStrings.Is_not_null);
			if (fields[(string)row.Cells[0].Value].DataType == typeof(DateTime))
			{
				comboBoxCell.Items.Add(ResLibViewerStrings.Date_Equals);
			}
		}
		else
		{
			comboBoxCell.Items.Add(ResLibViewerStrings.Equals_);
			comboBoxCell.Items.Add(ResLibViewerStrings.Contains);
			comboBoxCell.Items.Add(ResLibViewerStrings.Not_Contains);
			comboBoxCell.Items.Add(ResLibViewerStrings.Starts_with);
			comboBoxCell.Items.Add(ResLibViewerStrings.Ends_with);
			comboBoxCell.Items.Add(ResLibViewerStrings.Not);
			comboBoxCell.Items.Add(ResLibViewerStrings.Is_null);
			comboBoxCell.Items.Add(ResLibViewerStrings.Is_not_null);
		}

		if (comboBoxCell.Value != null && !comboBoxCell.Items.Contains(comboBoxCell.Value))
		{
			comboBoxCell.Value = null;
		}
	}

	/// <summary>
	/// Example: (Area, Bigger_than, 5) and (Name, Contains, O'Neil) in one-criterion mode give
	/// "[Area] &gt; 5 OR [Name] LIKE '%O''Neil%'".
	/// </summary>
	private void button_ok_Click(object sender, EventArgs e)
	{
		var level = "[";
		var levelEnd = "]";
		if (!includeBrackets)
		{
			level = levelEnd = "";
		}

		var rows = new List<object[]>();
		WhereClause = string.Empty;
		try
		{
			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
				// Rows missing an attribute or operator, such as the placeholder row, are skipped
				// and not saved.
				if (row.Cells[0].Value != null && row.Cells[1].Value != null)
				{
					var rw = new object[] { row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value };
					rows.Add(rw);
					// The joiner goes only before the second and later accepted rows.
					if (rows.Count > 1)
					{
						if (radioButton_allCriteria.Checked)
						{
							WhereClause += " AND ";
						}
						else if (radioButton_oneCriteria.Checked)
						{
							WhereClause += " OR ";
						}
					}

					// Not with a value opens a group closed further down, so null cells also count
					// as unequal: "([Name] <> 'A' OR [Name] IS NULL)".
					if ((string)row.Cells[1].Value == ResLibViewerStrings.Not &&
					    row.Cells[2].Value != null)
					{
						WhereClause += "(";
					}

					var column = fields[(string)row.Cells[0].Value];
					// Equals with an empty value means IS NULL, and Not with an empty value means
					// IS NOT NULL.
					if (((string)row.Cells[1].Value == ResLibViewerStrings.Equals_ && row.Cells[2].Value == null) ||
					    (string)row.Cells[1].Value == ResLibViewerStrings.Is_null)
					{
						WhereClause += level + column.ColumnName + levelEnd + " IS NULL";
					}
					else if (((string)row.Cells[1].Value == ResLibViewerStrings.Not &&
					          row.Cells[2].Value == null) || (string)row.Cells[1].Value == ResLibViewerStrings.Is_not_null)
					{
						WhereClause += level + column.ColumnName + levelEnd + " IS NOT NULL";
					}
					else
					{
						if (row.Cells[2].Value == null)
						{
							// Every other operator needs a value. The throw lands in the catch
							// below, which logs it and leaves the dialog open.
							throw new Exception(ResLibViewerStrings.Check_your_input_);
						}

						// Numbers and booleans are written unquoted after the comparison symbol.
						// Dates are quoted.
						if (DataTableHelpers.IsNumericType(column.DataType) || column.DataType == typeof(DateTime) || column.DataType == typeof(bool))
						{
							WhereClause += level + column.ColumnName + levelEnd;
							if ((string)row.Cells[1].Value == ResLibViewerStrings.Equals_)
							{
								WhereClause += " = ";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Bigger_than)
							{
								WhereClause += " > ";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Equal_or_bigger_than)
							{
								WhereClause += " >= ";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Smaller_than)
							{
								WhereClause += " < ";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Equal_or_smaller_than)
							{
								WhereClause += " <= ";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Not)
							{
								WhereClause += " <> ";
							}

							// The value is parsed with the current culture and written in the
							// column's DateTimeFormat, or in the default pattern when none is set.
							// Date_Equals appends no symbol above, so it writes a half-open range
							// from the start of that day to the start of the next.
							if (column.DataType == typeof(DateTime))
							{
								if (DateTime.TryParse(row.Cells[2].Value.ToString(), out var dt))
								{
									var dbFormat = column.ExtendedProperties[ExtendedColumnProperty.DateTimeFormat] as string;
									if (string.IsNullOrWhiteSpace(dbFormat))
									{
										dbFormat = "yyyy-MM-dd HH:mm:ss.FFF";
									}

									if ((string)row.Cells[1].Value == ResLibViewerStrings.Date_Equals)
									{
										WhereClause += $" >= '{new DateTime(dt.Year, dt.Month, dt.Day).ToString(dbFormat)}' AND {
											level}{column.ColumnName}{levelEnd} < '{new DateTime(dt.AddDays(1).Year, dt.AddDays(1).Month, dt.AddDays(1).Day).ToString(dbFormat)}'";
									}
									else
									{
										WhereClause += $"'{dt.ToString(dbFormat)}'";
									}
								}
								else
								{
									throw new Exception(string.Format(ResLibViewerStrings._0__is_not_a_valid_value_, row.Cells[2].Value));
								}
							}
							else if (column.DataType == typeof(bool))
							{
								// Gives True or False.
								WhereClause += Convert.ToBoolean(row.Cells[2].Value, CultureInfo.InvariantCulture).ToString();
							}
							else
							{
								// The "R" format with the invariant culture keeps full precision
								// and a dot as the decimal separator, so 2.5 is written as "2.5".
								WhereClause += Convert.ToDouble(row.Cells[2].Value).ToString("R", CultureInfo.InvariantCulture);
							}
						}
						else
						{
							var text = Convert.ToString(row.Cells[2].Value);
							// Doubling single quotes keeps a quote in the value from ending the
							// string literal.
							text = text?.Replace("'", "''");
							WhereClause += level + column.ColumnName + levelEnd;
							if ((string)row.Cells[1].Value == ResLibViewerStrings.Equals_)
							{
								WhereClause += " = '" + text + "'";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Contains)
							{
								WhereClause += " LIKE '%" + text + "%'";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Not_Contains)
							{
								WhereClause += " NOT LIKE '%" + text + "%'";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Starts_with)
							{
								WhereClause += " LIKE '" + text + "%'";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Ends_with)
							{
								WhereClause += " LIKE '%" + text + "'";
							}
							else if ((string)row.Cells[1].Value == ResLibViewerStrings.Not)
							{
								WhereClause += " <> '" + text + "'";
							}
						}
					}

					if ((string)row.Cells[1].Value == ResLibViewerStrings.Not &&
					    row.Cells[2].Value != null)
					{
						WhereClause += " OR " + level + column.ColumnName + levelEnd + " IS NULL)";
					}
				}
			}

			// Saved under the column-set key, replacing any earlier entry, so the next dialog
			// opened for these columns restores it.
			var lastUsedSettings = new WhereClauseBuilderSettings
			{
				Rows = rows,
				All = radioButton_allCriteria.Checked,
				ResultingWhereClause = WhereClause
			};
			if (!lastUsedRows.TryAdd(lastUsedKey, lastUsedSettings))
			{
				lastUsedRows[lastUsedKey] = lastUsedSettings;
			}

			DialogResult = DialogResult.OK;
			Close();
		}
		catch (Exception ex)
		{
			// On failure the clause is reset to empty and DialogResult stays unset, so the dialog
			// stays open for correction.
			GlobalLog.LogError(ex);
			WhereClause = string.Empty;
		}
	}

	/// <summary>
	/// Null when built from a column array, which turns off the value picker.
	/// </summary>
	private readonly FeatureLayer? layer;

	/// <summary>
	/// Works only with a layer, on the value cell of a row that has a column and is not locked. It
	/// collects the column's distinct non-null values from the valid features and lets the user
	/// pick one.
	/// </summary>
	private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
	{
		if (layer != null && e.RowIndex >= 0 && e.ColumnIndex == 2 && dataGridView1.Rows[e.RowIndex].Cells[0].Value != null &&
		    !dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly)
		{
			var column = fields[(string)dataGridView1.Rows[e.RowIndex].Cells[0].Value];

			object[] vals;
			if (column.DataType.IsNumber())
			{
				var list = new UniqueList<double>();
				foreach (var feature in layer.FeatureTable.ValidFeatures)
				{
					var v = feature[column];
					if (v != DBNull.Value)
					{
						list.Add(Convert.ToDouble(v));
					}
				}

				// Numbers are kept as distinct doubles and sorted ascending by value.
				vals = list.OrderBy(v => v).Cast<object>().ToArray();
			}
			else
			{
				var dbFormatString = column.ExtendedProperties[ExtendedColumnProperty.DateTimeFormat] as string;
				var list = new UniqueList<object>();
				foreach (var feature in layer.FeatureTable.ValidFeatures)
				{
					var v = feature[column];
					if (v != DBNull.Value)
					{
						if (v is DateTime dt)
						{
							// Dates are shown in the column's DateTimeFormat, so the picked text
							// matches the format the clause writes.
							v = dt.ToString(dbFormatString);
						}

						list.Add(v);
					}
				}

				// Sorted as invariant strings with a logical comparer, so text with numbers sorts
				// by numeric value.
				vals = list.OrderBy(i => Convert.ToString(i, CultureInfo.InvariantCulture), Comparer<string>.Create(StringLogicalComparer.Compare))
					.ToArray();
			}

			var form = new SelectObjectFromListForm(ResLibViewerStrings.WhereClause, ResLibGoStrings.Value + ":", vals);
			if (form.ShowDialogEx() == DialogResult.OK)
			{
				dataGridView1.Rows[e.RowIndex].Cells[2].Value = form.SelectedObject;
				// The cell opens in edit mode on entry, so refreshing the edit shows the picked
				// value.
				dataGridView1.RefreshEdit();
			}
		}
	}

	private void button_close_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
		Close();
	}

	private void button_add_Click(object sender, EventArgs e)
	{
		dataGridView1.Rows.Add();
	}

	private void button_remove_Click(object sender, EventArgs e)
	{
		// Removes only when exactly one row is selected and it is not the placeholder row.
		if (dataGridView1.SelectedRows.Count == 1 && !dataGridView1.SelectedRows[0].IsNewRow)
		{
			dataGridView1.Rows.Remove(dataGridView1.SelectedRows[0]);
		}
	}

	/// <summary>
	/// Static, so saved rows outlive each dialog and are shared by every instance, keyed by
	/// lastUsedKey.
	/// </summary>
	private static readonly
		Dictionary<string, WhereClauseBuilderSettings> lastUsedRows = new Dictionary<string, WhereClauseBuilderSettings>();

	private Dictionary<string, DataColumn> fields;
	private string lastUsedKey;

	/// <summary>
	/// Rows holds one attribute, operator and value array per accepted row. All records AND mode.
	/// ResultingWhereClause is compared with the caller's old clause.
	/// </summary>
	private class WhereClauseBuilderSettings
	{
		public List<object[]> Rows;
		public bool All;
		public string ResultingWhereClause;
	}

	private void buttonClear_Click(object sender, EventArgs e)
	{
		// Clears only the grid rows. The radio buttons and saved settings stay as they are.
		dataGridView1.Rows.Clear();
	}
}
