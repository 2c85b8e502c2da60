/*
 * Collects the settings for reading a text point cloud: the file, colour maximum, delimiter,
 * column format, start line and spatial reference. The caller reads the public properties after
 * the dialog closes with OK. OnFormClosing sets the text-based properties, but only once
 * validation passes. Either spatial reference button sets SpatialReference straight away and shows
 * it as WKT; otherwise it stays null.
 */
using System;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	public partial class OpenAsciiPointCloudForm : Form
	{
		/// <summary>
		/// Supplies the map's spatial reference and is passed to the spatial reference selection
		/// dialog.
		/// </summary>
		private MapViewerManager main;

		public string File { get; private set; }
		public int ColorMax { get; private set; }
		public string Delimiter { get; private set; }
		public string Format { get; private set; }
		public int StartLine { get; private set; }
		public ISpatRef SpatialReference { get; private set; }

		public OpenAsciiPointCloudForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}

		/// <summary>
		/// OK closes only when the colour maximum and the start line parse as ints, a file, a
		/// delimiter and a format naming x, y and z are set. Otherwise the close is cancelled. The
		/// properties are set only here.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				string format = this.textBoxFormat.Text;
				// The format check is case-insensitive and only tests that each letter appears, so
				// "XYZrgb" passes and "xy" fails. The colour maximum box starts empty, so OK is
				// cancelled until it holds an int, and a start line of "-1" is rejected as well.
				if (int.TryParse(this.textBoxColorMax.Text, out var colorMax) && int.TryParse(this.textBoxStartLine.Text, out var startLine) && startLine >= 0
					&& !string.IsNullOrEmpty(this.textBoxFile.Text) && !string.IsNullOrEmpty(this.textBoxDelimiter.Text)
					&& format.Contains('x', StringComparison.OrdinalIgnoreCase) && format.Contains('y', StringComparison.OrdinalIgnoreCase) && format.Contains('z', StringComparison.OrdinalIgnoreCase))
				{
					this.File = this.textBoxFile.Text;
					this.ColorMax = colorMax;
					this.Delimiter = this.textBoxDelimiter.Text;
					this.Format = format;
					this.StartLine = startLine;
				}
				else
				{
					e.Cancel = true;
				}
			}
			base.OnFormClosing(e);
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// An empty result, as from a cancelled browse, leaves the current path in place.
			string fileName = GuiHelpers.BrowseFile(null, 0, null, "PointClouds");
			if(!string.IsNullOrEmpty(fileName))
			{
				this.textBoxFile.Text = fileName;
			}
		}

		private void button_mapSpatRef_Click(object sender, EventArgs e)
		{
			// When the map has no spatial reference, the current choice and text are kept.
			if(this.main.SpatialReference != null)
			{
				this.setSpatRef(main.SpatialReference);
			}
		}

		private void setSpatRef(ISpatRef spatialReference)
		{
			this.SpatialReference = spatialReference;
			this.textBox_SpatRef.Text = spatialReference.GetSpatRefWkt();
		}

		private void button_selSpatRef_Click(object sender, EventArgs e)
		{
			// The current choice is handed to the dialog as its starting selection.
			var spatRef = SelectSpatialReferenceForm.SelectSpatialReference(this.SpatialReference, this.main);
			this.setSpatRef(spatRef);
		}

	}
}
