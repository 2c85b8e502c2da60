using System.Collections.Generic;
using System.Windows.Forms;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Offers geometries by name (the keys of options, in their order); OK (or a double-click)
	/// returns the chosen one in <see cref="SelectedGeometry"/>.
	/// </summary>
	public partial class SelectGeometryForm : Form
	{
		private readonly MapViewerManager main;
		private readonly Dictionary<string, DGeometry> options;

		public SelectGeometryForm(MapViewerManager main, Dictionary<string, DGeometry> options)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			this.options = options;
			foreach (string name in options.Keys)
				listBox1.Items.Add(name);
			// The first entry is preselected.
			if (listBox1.Items.Count > 0)
				listBox1.SelectedIndex = 0;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		public DGeometry SelectedGeometry => listBox1.SelectedItem is string name ? options[name] : null;

		private void button_ok_Click(object sender, EventArgs e)
		{
			// OK needs a chosen entry.
			if (listBox1.SelectedItem == null)
			{
				listBox1.Focus();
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

		private void listBox1_DoubleClick(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem != null)
				button_ok_Click(sender, e);
		}
	}
}
