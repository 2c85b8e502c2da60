using System.Data;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Shows the features of a view of the layer's table; the rows of preselected are selected at
	/// start. OK returns the chosen row in <see cref="SelectedFeature"/>.
	/// </summary>
	public partial class SelectFeatureListTableForm : Form
	{
		private readonly FeatureRow[] preselected;

		public SelectFeatureListTableForm(FeatureLayer layer, DataView view, string title, FeatureRow[] preselected, bool multiSelect, string helpTopic)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.preselected = preselected;
			Text = title;
			dataGridView1.MultiSelect = multiSelect;
			dataGridView1.DataSource = view;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}

		public FeatureRow SelectedFeature => dataGridView1.SelectedRows.Count > 0 ? GetFeature(dataGridView1.SelectedRows[0]) : null;

		private static FeatureRow GetFeature(DataGridViewRow row) => (row.DataBoundItem as DataRowView)?.Row as FeatureRow;

		private void dataGridView1_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			// The geometry column can't be shown as text.
			foreach (DataGridViewColumn column in dataGridView1.Columns)
				if (column.ValueType != null && typeof(QUARONEX.LibGo.Vector.DGeometry).IsAssignableFrom(column.ValueType))
					column.Visible = false;

			dataGridView1.ClearSelection();
			foreach (DataGridViewRow row in dataGridView1.Rows)
				if (preselected != null && preselected.Contains(GetFeature(row)))
					row.Selected = true;
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			// OK needs a chosen row.
			if (SelectedFeature == null)
			{
				dataGridView1.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
