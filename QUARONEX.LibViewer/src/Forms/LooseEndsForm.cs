using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Lists line end points of a worklayer (loose ends or unconnected segments): the selected
	/// entry is shown on the map with the given symbology and the map is moved to it. The mark is
	/// removed when the form closes.
	/// </summary>
	public partial class LooseEndsForm : Form
	{
		private readonly MapViewerManager main;
		private readonly List<FeaturePointEntry> entries;
		private readonly ShapeElement pointElement;

		public LooseEndsForm(string title, MapViewerManager main, List<FeaturePointEntry> entries, Symbology symbology, string helpTopic)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			this.entries = entries;
			Text = title;
			foreach (var entry in entries)
				listBox_entries.Items.Add(entry.Key + " (" + entry.Type + "): " + entry.X.ToString("0.###") + " / " + entry.Y.ToString("0.###"));
			pointElement = new ShapeElement("Loose end", null, symbology);
			main.GraphicElements.Add(pointElement);
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}

		private void listBox_entries_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBox_entries.SelectedIndex < 0)
				return;
			var entry = entries[listBox_entries.SelectedIndex];
			pointElement.geometry = new DPoint(entry.Point, main.SpatialReference);
			main.ZoomTo(entry.Point);
			main.RefreshMaps(MapRefresh.Graphics);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			main.GraphicElements.Remove(pointElement);
			main.RefreshMaps(MapRefresh.Graphics);
		}
	}
}
