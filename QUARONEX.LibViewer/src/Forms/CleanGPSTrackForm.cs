using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Cleans a GPS track (a point layer such as the GPS log, with the HDOP and Satellites columns
	/// GpsDevice writes): deletes the points whose HDOP is above the limit or whose satellite count
	/// is below the minimum, in an edit session of the layer. A column the layer lacks is not
	/// checked; empty values are kept.
	/// </summary>
	public partial class CleanGPSTrackForm : Form
	{
		private readonly MapViewerManager main;

		public CleanGPSTrackForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			comboBox_layer.DisplayMember = nameof(FeatureLayer.NameInTOC);
			foreach (FeatureLayer layer in main.FeatureLayers.Where(l => l.ShapeType == GeometryType.Point && l.IsEditSessionPossible))
				comboBox_layer.Items.Add(layer);
			if (comboBox_layer.Items.Count > 0)
				comboBox_layer.SelectedIndex = 0;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void button_start_Click(object sender, EventArgs e)
		{
			if (comboBox_layer.SelectedItem is not FeatureLayer layer)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
				return;
			}
			try
			{
				double maxHdop = (double)numericUpDown_maxHdop.Value;
				int minSatellites = (int)numericUpDown_minSatellites.Value;
				var columns = layer.FeatureTable.Columns;
				bool hasHdop = columns.Contains("HDOP"), hasSatellites = columns.Contains("Satellites");
				FeatureRow[] badPoints = layer.Where(row =>
						(hasHdop && row["HDOP"] is not DBNull && Convert.ToDouble(row["HDOP"]) > maxHdop) ||
						(hasSatellites && row["Satellites"] is not DBNull && Convert.ToInt32(row["Satellites"]) < minSatellites))
					.ToArray();
				if (badPoints.Length > 0)
				{
					if (!layer.Editing)
					{
						MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
						layer.StartEditing(true);
					}
					main.BeginUpdate();
					try
					{
						layer.DeleteFeatures(badPoints);
					}
					finally
					{
						main.EndUpdate();
					}
				}
				MessageBoxEx.Show(string.Format(ResLibViewerStrings.Number_of_deleted_features___0_, badPoints.Length), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
				if (main.OtherSettings.CloseToolWindowsOnSuccess)
					Close();
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
