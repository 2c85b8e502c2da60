/*
 * Lets the user pick a feature layer and one of its numeric columns, then reports summary
 * statistics for it. The constructor fills the layer list and selects its first entry, which
 * raises the layer handler to fill the field list. Compute reads the chosen column from all rows
 * or only the selected ones, skips null and DBNull values, and writes one result per line.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Shows count, minimum, maximum, sum, mean and standard deviation of a numeric field of a
	/// feature layer (of its selected features when asked).
	/// </summary>
	public partial class FieldStatisticsForm : Form
	{
		public FieldStatisticsForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			comboBox_layer.DisplayMember = nameof(FeatureLayer.NameInTOC);
			foreach (FeatureLayer layer in main.FeatureLayers)
				comboBox_layer.Items.Add(layer);
			// Setting index 0 raises comboBox_layer_SelectedIndexChanged, so the field list is
			// filled before the form shows; with no layers both lists stay empty.
			if (comboBox_layer.Items.Count > 0)
				comboBox_layer.SelectedIndex = 0;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void comboBox_layer_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared first so columns of the previously chosen layer never remain.
			comboBox_field.Items.Clear();
			if (comboBox_layer.SelectedItem is FeatureLayer layer)
				foreach (DataColumn col in layer.FeatureTable.Columns)
					if (col.DataType.IsPrimitive || col.DataType == typeof(decimal))
						comboBox_field.Items.Add(col.ColumnName);
			if (comboBox_field.Items.Count > 0)
				comboBox_field.SelectedIndex = 0;
		}

		private void button_compute_Click(object sender, EventArgs e)
		{
			// Nothing happens while either list has no selection.
			if (comboBox_layer.SelectedItem is not FeatureLayer layer || comboBox_field.SelectedItem is not string field)
				return;

			// Empty (DBNull) values are left out.
			var rows = checkBox_selected.Checked ? layer.SelectedFeatures.AsEnumerable() : layer;
			var values = rows.Select(r => r[field]).Where(v => v != null && v != DBNull.Value).Select(Convert.ToDouble).ToArray();
			// Average and Min would throw on an empty array, so this case reports only the count.
			if (values.Length == 0)
			{
				textBox_result.Text = "Count: 0";
				return;
			}
			double mean = values.Average();
			// Population standard deviation, dividing by the count: values 2 and 4 give mean 3,
			// squared deviations 1+1=2, 2/2=1, result 1.
			double stdDev = Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / values.Length);
			textBox_result.Text = string.Join(Environment.NewLine,
				"Count: " + values.Length,
				"Minimum: " + values.Min(),
				"Maximum: " + values.Max(),
				"Sum: " + values.Sum(),
				"Mean: " + mean,
				"Standard deviation: " + stdDev);
		}
	}
}
