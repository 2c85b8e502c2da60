/*
 * The constructor lists the manager's feature layers, and picking a layer refills both field lists
 * with its numeric columns. Create collects the plotted pairs into points and invalidates the
 * picture box, whose Paint handler scales them into the box. The plot changes only on Create, so
 * picking another layer or field leaves the old dots until then.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Plots two numeric fields of a feature layer against each other (of its selected features
	/// when asked), one dot a feature; features with an empty value in either field are left out.
	/// </summary>
	public partial class CreateScatterPlotForm : Form
	{
		/// <summary>
		/// Empty until the first Create, so Paint draws nothing before that.
		/// </summary>
		private (double x, double y)[] points = Array.Empty<(double, double)>();

		public CreateScatterPlotForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			comboBox_layer.DisplayMember = nameof(FeatureLayer.NameInTOC);
			foreach (FeatureLayer layer in main.FeatureLayers)
				comboBox_layer.Items.Add(layer);
			// Selecting index 0 fires the layer handler, which fills the field lists.
			if (comboBox_layer.Items.Count > 0)
				comboBox_layer.SelectedIndex = 0;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void comboBox_layer_SelectedIndexChanged(object sender, EventArgs e)
		{
			comboBox_x.Items.Clear();
			comboBox_y.Items.Clear();
			if (comboBox_layer.SelectedItem is FeatureLayer layer)
				foreach (DataColumn col in layer.FeatureTable.Columns)
					if (col.DataType.IsPrimitive || col.DataType == typeof(decimal))
					{
						comboBox_x.Items.Add(col.ColumnName);
						comboBox_y.Items.Add(col.ColumnName);
					}
			if (comboBox_x.Items.Count > 0)
				comboBox_x.SelectedIndex = comboBox_y.SelectedIndex = 0;
		}

		private void button_create_Click(object sender, EventArgs e)
		{
			// Without a layer or either field, the current plot stays as it is.
			if (comboBox_layer.SelectedItem is not FeatureLayer layer || comboBox_x.SelectedItem is not string fieldX || comboBox_y.SelectedItem is not string fieldY)
				return;
			// The layer itself enumerates its rows when not limited to the selection.
			var rows = checkBox_selected.Checked ? layer.SelectedFeatures.AsEnumerable() : layer;
			points = rows.Where(r => r[fieldX] is not (null or DBNull) && r[fieldY] is not (null or DBNull))
				.Select(r => (Convert.ToDouble(r[fieldX]), Convert.ToDouble(r[fieldY]))).ToArray();
			pictureBox_plot.Invalidate();
		}

		private void pictureBox_plot_Paint(object sender, PaintEventArgs e)
		{
			if (points.Length == 0)
				return;
			// The value ranges fill the box inside a margin that holds the range labels.
			const int margin = 30;
			double minX = points.Min(p => p.x), maxX = points.Max(p => p.x), minY = points.Min(p => p.y), maxY = points.Max(p => p.y);
			// Max(…, 1) keeps the plot area positive when the box is smaller than the two margins.
			double w = Math.Max(pictureBox_plot.ClientSize.Width - 2 * margin, 1), h = Math.Max(pictureBox_plot.ClientSize.Height - 2 * margin, 1);
			// Example: x from 10 to 20 and w = 200 give sx = 20, so x = 15 lands at 30 + 5·20 =
			// 130. Equal minimum and maximum give a scale of 0, which puts every dot on the left
			// or bottom edge.
			double sx = maxX > minX ? w / (maxX - minX) : 0, sy = maxY > minY ? h / (maxY - minY) : 0;
			var g = e.Graphics;
			g.DrawRectangle(Pens.Gray, margin, margin, (float)w, (float)h);
			foreach (var (x, y) in points)
				g.FillEllipse(Brushes.Blue, (float)(margin + (x - minX) * sx) - 2, (float)(margin + h - (y - minY) * sy) - 2, 4, 4);
			g.DrawString(minX.ToString("G4") + " .. " + maxX.ToString("G4"), Font, Brushes.Black, margin, (float)(margin + h + 2));
			g.DrawString(minY.ToString("G4") + " .. " + maxY.ToString("G4"), Font, Brushes.Black, 2, 2);
		}
	}
}
