using System;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Checks the consistency of a worklayer (a layer with a worklayer edit constraint): its lines
	/// are cleaned, split against each other and joined, then the loose ends left are listed and
	/// their features selected.
	/// </summary>
	public partial class CheckWorkayerForm : Form
	{
		private readonly MapViewerManager main;

		public CheckWorkayerForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			Text = ResLibViewerStrings.Check_worklayer_consistency;
			label_looseEnds.Text = ResLibViewerStrings.List_of_loose_ends;
			comboBox_layer.DisplayMember = nameof(FeatureLayer.NameInTOC);
			foreach (FeatureLayer layer in main.FeatureLayers.Where(l => l.FeatureEditConstraint is WorkLayerEditConstraint))
				comboBox_layer.Items.Add(layer);
			if (comboBox_layer.Items.Count > 0)
				comboBox_layer.SelectedIndex = 0;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void button_start_Click(object sender, EventArgs e)
		{
			if (comboBox_layer.SelectedItem is not FeatureLayer layer || layer.FeatureEditConstraint is not WorkLayerEditConstraint constraint)
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_WorkLayer_found, Text, MessageBoxExButtons.OK, MessageBoxExIcon.WARNING);
				return;
			}

			Cursor = Cursors.WaitCursor;
			try
			{
				constraint.FixWorkLayer();

				var looseEnds = constraint.GetLooseEnds();
				listBox_looseEnds.Items.Clear();
				foreach (var entry in looseEnds)
					listBox_looseEnds.Items.Add(entry.Key + ": " + entry.Point.X.ToString("0.###") + " / " + entry.Point.Y.ToString("0.###"));
				// The features with loose ends become the selection.
				layer.SetFeatureSelection(false, false, looseEnds.Select(l => l.Feature).Distinct().ToList());
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void button_close_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
