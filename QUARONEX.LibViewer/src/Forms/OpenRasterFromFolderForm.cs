/*
 * Loads every raster in a folder that matches a semicolon-separated pattern list, optionally
 * limited to an extent, as separate layers under one new group. The user picks a folder, either
 * typed or through Browse, and may set an extent. Load checks the input, takes the manager's lock,
 * counts the matches and asks for confirmation. The manager then loads the layers, which are
 * wrapped in a group named after the folder. Every call goes through the MapViewerManager given to
 * the constructor. Errors are logged and the dialog stays open; the lock is always released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Dialog that loads every matching raster in a folder as a separate layer under one group
	/// named after the folder.
	/// </summary>
	public class OpenRasterFromFolderForm : Form
	{
		/// <summary>
		/// Supplies the spatial references, settings, lock and layer list that the dialog works
		/// against.
		/// </summary>
		private readonly MapViewerManager main;

		private IContainer components = null;

		private Button button_Load;

		private Label label2;

		private TextBox textBox_filter;

		private Button button_browse;

		private Label label1;

		private TextBox textBox_folder;

		private Button btnShowHelp;

		private Button button_cancel;

		private Controls.ExtentControl extentControl1;

		public OpenRasterFromFolderForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			// Runs after InitializeComponent, which creates the control. A later null extent from
			// it means no spatial filter.
			extentControl1.Initialize(this.main, this.main.SpatialReference, null, null);
			// The default patterns are passed unchanged to both the count and the load calls.
			textBox_filter.Text = "*.img;*.tif;*.tiff;*.dt2;*.dt1;*.dt0;*.ecw;*.sid;*.jp2";
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void button_Load_Click(object sender, EventArgs e)
		{
			// Only empty text is rejected here; whether the folder exists is left to the helpers
			// called below.
			if ((string.IsNullOrEmpty(textBox_folder.Text)) || (string.IsNullOrEmpty(textBox_filter.Text)))
			{
				QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Warning);
			}
			else
			{
				Cursor.Current = Cursors.WaitCursor;
				// The lock is released in finally on every path, including the early returns.
				main.EnterLock();
				try
				{
					// The folder's last path segment becomes the group name, e.g. "D:\maps\dem\"
					// gives "dem".
					string rootName = textBox_folder.Text;
					if (rootName.EndsWith('\\'))
					{
						rootName = rootName.Substring(0, rootName.Length - 1);
					}
					// With forward slashes only, e.g. "D:/maps/dem", no backslash is found, so the
					// whole text becomes the name.
					rootName = rootName.Substring(rootName.LastIndexOf('\\') + 1);

					Extent? extent = extentControl1.GetExtent();
					DEnvelope? searchEnvelope = null;
					if (extent != null)
					{
						// The extent is read as being in the map's spatial reference.
						searchEnvelope = new DEnvelope(extent.Value, main.SpatialReference);
					}

					// Only counts the matches so the user can confirm before anything is loaded.
					int rasterCount = RasterCatalogHelpers.GetRasterCount(textBox_folder.Text, textBox_filter.Text, searchEnvelope);
					if (rasterCount == 0)
					{
						QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Information);
						// Returning skips Close, so the dialog stays open, while finally still
						// resets the cursor and releases the lock.
						return;
					}
					if (QUARONEX.LibGo.Helpers.MessageBoxEx.Show(string.Format(ResLibViewerStrings.Open__0__Rasters_from_Folder_, rasterCount), Text,
							QUARONEX.LibGo.Helpers.MessageBoxExButtons.YesNo, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Question) == QUARONEX.LibGo.Helpers.MessageBoxExResult.No)
					{
						return;
					}

					IAskToCreatePyramid cpyram = new MultiCreatePyramidAsker(true, 3602);

					// Passed by ref, so the loader may replace it.
					QUARONEX.LibGo.CoordinateSystems.ISpatRef groupSpatRef = main.DataLayerSpatialReference;
					List<BaseLayer> rasterLayers = main.LoadRasterLayersFromFolder(textBox_folder.Text, textBox_filter.Text,
						searchEnvelope, cpyram, ref groupSpatRef, null);
					// With no layers loaded, no group is added, but the dialog still closes.
					if (rasterLayers != null && rasterLayers.Count > 0)
					{
						// Layers go into the group before the group is added, so the map receives
						// them in a single AddLayers call.
						GroupLayer rlg = new GroupLayer(main, rootName);

						foreach (BaseLayer pl in rasterLayers)
						{
							rlg.SubNodes.Add(pl);
						}

						main.AddLayers(rlg);
					}

					// Reached after a load with or without layers, never after an exception.
					Close();
				}
				catch (Exception exp)
				{
					Cursor.Current = Cursors.Default;
					QUARONEX.LibGo.Helpers.GlobalLog.LogError(exp);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
					main.ExitLock();
				}
			}
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// A null result means the browse was cancelled, so the folder box keeps its text.
			string rootName = GuiHelpers.BrowseDirectory(main.OtherSettings.DefaultDataDirectory,
				GuiHelpers.RasterInputRestoreKey,false, null);
			if (rootName == null)
			{
				return;
			}
			textBox_folder.Text = rootName;
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Positions, sizes and texts come from the form's resources; code sets only names, flags,
		/// the help image and event handlers.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OpenRasterFromFolderForm));
			button_Load = new Button();
			label2 = new Label();
			textBox_filter = new TextBox();
			button_browse = new Button();
			label1 = new Label();
			textBox_folder = new TextBox();
			btnShowHelp = new Button();
			button_cancel = new Button();
			extentControl1 = new Controls.ExtentControl();
			SuspendLayout();
			// 
			// button_Load
			// 
			resources.ApplyResources(button_Load, "button_Load");
			button_Load.Name = "button_Load";
			button_Load.UseVisualStyleBackColor = true;
			button_Load.Click += button_Load_Click;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// textBox_filter
			// 
			resources.ApplyResources(textBox_filter, "textBox_filter");
			textBox_filter.Name = "textBox_filter";
			// 
			// button_browse
			// 
			resources.ApplyResources(button_browse, "button_browse");
			button_browse.Name = "button_browse";
			button_browse.UseVisualStyleBackColor = true;
			button_browse.Click += button_browse_Click;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// textBox_folder
			// 
			resources.ApplyResources(textBox_folder, "textBox_folder");
			textBox_folder.Name = "textBox_folder";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(btnShowHelp, "btnShowHelp");
			btnShowHelp.Cursor = Cursors.Hand;
			btnShowHelp.FlatAppearance.BorderSize = 0;
			btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			btnShowHelp.Image = ResLibViewerImages.help_unselected;
			btnShowHelp.Name = "btnShowHelp";
			btnShowHelp.TabStop = false;
			btnShowHelp.UseVisualStyleBackColor = false;
			//          
			//button_cancel
			//
			resources.ApplyResources(button_cancel, "button_cancel");
			button_cancel.Name = "button_cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			// 
			// extentControl1
			// 
			extentControl1.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(extentControl1, "extentControl1");
			extentControl1.Name = "extentControl1";
			// 
			// OpenRasterFromFolderForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(extentControl1);
			Controls.Add(button_cancel);
			Controls.Add(btnShowHelp);
			Controls.Add(button_browse);
			Controls.Add(label1);
			Controls.Add(textBox_folder);
			Controls.Add(label2);
			Controls.Add(textBox_filter);
			Controls.Add(button_Load);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OpenRasterFromFolderForm";
			ShowIcon = false;
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

	}
}
