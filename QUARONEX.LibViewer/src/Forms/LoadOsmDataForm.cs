using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Downloads the OpenStreetMap data of the current map extent (OSM API "map" call, bbox in
	/// WGS84) to an .osm file and adds its layers to the map, as LoadGeonamesDataForm does for
	/// place names.
	/// </summary>
	public partial class LoadOsmDataForm : Form
	{
		private readonly MapViewerManager main;

		public LoadOsmDataForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void button_load_Click(object sender, EventArgs e)
		{
			var mapControl = main.GetActiveOrFirstLinkedMapControl();
			if (string.IsNullOrEmpty(textBox_file.Text) || string.IsNullOrEmpty(textBox_url.Text) || mapControl == null)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
				return;
			}
			// The corners of the map extent in WGS84 give the bounding box the OSM API takes.
			Extent extent = mapControl.MapInfo.Extent;
			DVector2[] corners = { extent.Min, new DVector2(extent.Min.X, extent.Max.Y), extent.Max, new DVector2(extent.Max.X, extent.Min.Y) };
			if (main.ToWgs84Transform != null)
				corners = corners.Select(c => main.ToWgs84Transform.Transform(c)).ToArray();
			string bbox = string.Join(",", new[] { corners.Min(c => c.X), corners.Min(c => c.Y), corners.Max(c => c.X), corners.Max(c => c.Y) }.Select(v => v.ToString(CultureInfo.InvariantCulture)));
			string OperationName = Text;
			try
			{
				using (ProcessInfo.Create(out var plog, OperationName))
				{
					try
					{
						var fout = textBox_file.Text;
						using (plog.Pbc?.Create(ResLibViewerStrings.Downloading_data, ProgressStyle.Indeterminate))
						{
							var request = WebRequestHelper.CreateWebRequest(new Uri(textBox_url.Text + "?bbox=" + bbox), 30000);
							using var response = request.GetResponse() ?? throw new Exception("No Response");
							using var value = response.GetResponseStream() ?? throw new Exception("No Response Stream");
							using var outStream = File.Create(fout);
							value.CopyTo(outStream);
						}
						// The .osm file opens through the vector loaders (OpenStreetMap XML), one
						// layer per geometry kind.
						main.AddLayerFromFile(fout);
					}
					catch (Exception ex)
					{
						plog.LogError(ex);
						return;
					}
				}
				if (main.OtherSettings.CloseToolWindowsOnSuccess)
					Close();
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex, OperationName);
			}
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			var fout = BrowseHelpers.BrowseSaveFile("OpenStreetMap|*.osm", "osm", main, GuiHelpers.VectorOutputRestoreKey, null);
			if (!string.IsNullOrEmpty(fout))
				textBox_file.Text = fout;
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
