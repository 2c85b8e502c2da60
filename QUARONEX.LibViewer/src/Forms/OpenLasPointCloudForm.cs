/*
 * Dialog that picks a LAS point cloud file, a colour maximum and a spatial reference, and exposes
 * them as properties for the caller once it closes with OK. Browsing reads the file's header info
 * to set HasColor and, when the file has one, its spatial reference.
 */
using System;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.PointCloud;

namespace QUARONEX.LibViewer.Forms
{
	public partial class OpenLasPointCloudForm : Form
	{
		private MapViewerManager main;

		public string File { get; private set; }
		public int ColorMax { get; private set; }
		public bool HasColor { get; private set; }
		public ISpatRef SpatialReference { get; private set; }

		public OpenLasPointCloudForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				// On OK, closing is cancelled unless the colour maximum parses as an int and a
				// file path is given; File and ColorMax are set only when both hold.
				if (int.TryParse(this.textBoxColorMax.Text, out var colorMax) && !string.IsNullOrEmpty(this.textBoxFile.Text))
				{
					this.File = this.textBoxFile.Text;
					this.ColorMax = colorMax;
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
			string fileName = GuiHelpers.BrowseFile(null, 0, null, "PointClouds");
			if(!string.IsNullOrEmpty(fileName))
			{
				this.textBoxFile.Text = fileName;

				// HasColor follows only a browsed file; a path typed by hand leaves it unchanged.
				var fileInfo = LasCloudDataset.GetInfo(fileName);
				this.HasColor = fileInfo.isColored;
				if(fileInfo.spatRef != null)
				{
					this.setSpatRef(fileInfo.spatRef);
				}
			}
		}

		private void button_mapSpatRef_Click(object sender, EventArgs e)
		{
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
			// The current reference is offered as the starting selection.
			var spatRef = SelectSpatialReferenceForm.SelectSpatialReference(this.SpatialReference, this.main);
			this.setSpatRef(spatRef);
		}

	}
}
