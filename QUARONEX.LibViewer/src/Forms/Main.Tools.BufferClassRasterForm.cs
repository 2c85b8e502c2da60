/*
 * Builds a buffered copy of one raster layer and adds it to the map. The user picks a source
 * layer, which is kept in rasterLayer and also handed to the output browser, then picks an output
 * path. The start button checks both, then writes the new raster under the manager's lock. It
 * reopens the raster from the written path, copies the source layer's symbology onto it and adds
 * it to the manager. Cancel only closes the form with a Cancel result.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public class BufferClassRasterForm : Form
{
	#region MEMBER VARIABLES

	private MapViewerManager main;

	/// <summary>
	/// Null until a layer is chosen in the tree dialog; button_start_Click refuses to run while it
	/// is null.
	/// </summary>
	private RasterLayer rasterLayer;

	#endregion

	#region CONSTRUCTORS

	public BufferClassRasterForm(MapViewerManager main)
	{
		this.InitializeComponent();
		this.FixDpiScalingIssues();

		this.main = main;

		HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
	}

	#endregion


	private void button_SelectRaster_Click(object sender, System.EventArgs e)
	{
		// Only raster layers are offered in the tree; the current layer is passed as the initial
		// selection.
		var treeRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new RasterLayerClassifier());

		var sdlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, treeRoot, this.rasterLayer);

		// Any result other than OK leaves both the stored layer and the text box unchanged.
		if (sdlg.ShowDialogEx() == DialogResult.OK)
		{
			this.rasterLayer = sdlg.SelectedObject as RasterLayer;
			// Cleared first, so a result that is not a RasterLayer leaves the box empty.
			this.textBox_Raster.Text = null;
			if (this.rasterLayer != null)
			{
				this.textBox_Raster.Text = this.rasterLayer.NameInTOC;
			}
		}
	}

	private void button_BrowseOutput_Click(object sender, System.EventArgs e)
	{
		var path = BrowseHelpers.BrowseSaveRaster(this.main, GuiHelpers.RasterOutputRestoreKey, "Buffered", new BaseLayer[] { this.rasterLayer });

		// A null or empty result keeps whatever path the text box already holds.
		if (!String.IsNullOrEmpty(path))
		{
			this.textBox_output.Text = path;
		}
	}

	private void button_start_Click(object sender, System.EventArgs e)
	{
		// Both the source layer and an output path are required; nothing is locked or written
		// until both are set.
		if (this.rasterLayer is null || String.IsNullOrEmpty(this.textBox_output.Text))
		{
			MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
			return;
		}

		// ExitLock in the finally block releases this lock even when buffering or loading fails.
		this.main.EnterLock();
		try
		{
			var dataRaster = this.rasterLayer.RasterLevels.GetFullRaster();

			// The class value ranges from 0 to 100000; the buffer value ranges from 1 to 50,
			// default 2.
			var win = (int)this.numericUpDown_class.Value;
			var wsize = (int)this.numericUpDown_buffer.Value;

			// The progress object is disposed when the using block ends, after the buffered image
			// itself has been disposed.
			using (ProcessInfo.Create(out var pi, this.Text))
			{
				var rasterImage = RasterCreator.CreateBufferedVersion(pi, dataRaster, this.textBox_output.Text, null, win, wsize, RasterCreationOptions.Default);
				// Only the written file is needed; the layer is opened again from the output path
				// below.
				rasterImage.Dispose();
			}

			var rasterLayer = RasterLayer.CreateRasterLayer(this.textBox_output.Text, this.main);

			// this.rasterLayer is the source layer, while the local rasterLayer is the new one, so
			// the output takes on the source's look.
			rasterLayer.ApplySymbologyFrom(this.rasterLayer);

			this.main.AddLayers(rasterLayer);

			// On failure the form never closes, because an exception skips this check.
			if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
			{
				this.Close();
			}
		}
		catch (Exception ex)
		{
			// Errors are logged and the form stays open with the user's input.
			ex.LogError();
		}
		finally
		{
			this.main.ExitLock();
		}
	}

	private void button_cancel_Click(object sender, System.EventArgs e)
	{
		// Cancel always closes the form, whereas a successful start closes it only when
		// CloseToolWindowsOnSuccess is set.
		this.DialogResult = DialogResult.Cancel;
		this.Close();
	}

	#region Windows Form Designer generated code

	private System.ComponentModel.IContainer components;
	private Button button_SelectRaster;
	private TextBox textBox_Raster;
	private Label label2;
	private NumericUpDown numericUpDown_buffer;
	private NumericUpDown numericUpDown_class;
	private Label label1;
	private Label label3;
	private Button button_BrowseOutput;
	private Label label4;
	private TextBox textBox_output;
	private Button button_cancel;
	private Button button_start;
	private Button btnShowHelp;

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(BufferClassRasterForm));
		this.textBox_Raster = new TextBox();
		this.label2 = new Label();
		this.button_SelectRaster = new Button();
		this.numericUpDown_buffer = new NumericUpDown();
		this.numericUpDown_class = new NumericUpDown();
		this.label1 = new Label();
		this.label3 = new Label();
		this.button_BrowseOutput = new Button();
		this.label4 = new Label();
		this.textBox_output = new TextBox();
		this.button_cancel = new Button();
		this.button_start = new Button();
		this.btnShowHelp = new Button();
		((System.ComponentModel.ISupportInitialize)this.numericUpDown_buffer).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.numericUpDown_class).BeginInit();
		this.SuspendLayout();
		// 
		// textBox_Raster
		// 
		this.textBox_Raster.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
		resources.ApplyResources(this.textBox_Raster, "textBox_Raster");
		this.textBox_Raster.Name = "textBox_Raster";
		this.textBox_Raster.ReadOnly = true;
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// button_SelectRaster
		// 
		this.button_SelectRaster.Image = ResLibViewerImages.select_layer_small;
		resources.ApplyResources(this.button_SelectRaster, "button_SelectRaster");
		this.button_SelectRaster.Name = "button_SelectRaster";
		this.button_SelectRaster.UseVisualStyleBackColor = true;
		this.button_SelectRaster.Click += new System.EventHandler(this.button_SelectRaster_Click);
		// 
		// numericUpDown_buffer
		// 
		resources.ApplyResources(this.numericUpDown_buffer, "numericUpDown_buffer");
		this.numericUpDown_buffer.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
		this.numericUpDown_buffer.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
		this.numericUpDown_buffer.Name = "numericUpDown_buffer";
		this.numericUpDown_buffer.Value = new decimal(new int[] { 2, 0, 0, 0 });
		// 
		// numericUpDown_class
		// 
		resources.ApplyResources(this.numericUpDown_class, "numericUpDown_class");
		this.numericUpDown_class.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
		this.numericUpDown_class.Name = "numericUpDown_class";
		this.numericUpDown_class.Value = new decimal(new int[] { 1, 0, 0, 0 });
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// label3
		// 
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		// 
		// button_BrowseOutput
		// 
		resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
		this.button_BrowseOutput.Name = "button_BrowseOutput";
		this.button_BrowseOutput.UseVisualStyleBackColor = true;
		this.button_BrowseOutput.Click += new System.EventHandler(this.button_BrowseOutput_Click);
		// 
		// label4
		// 
		resources.ApplyResources(this.label4, "label4");
		this.label4.Name = "label4";
		// 
		// textBox_output
		// 
		resources.ApplyResources(this.textBox_output, "textBox_output");
		this.textBox_output.Name = "textBox_output";
		// 
		// button_cancel
		// 
		resources.ApplyResources(this.button_cancel, "button_cancel");
		this.button_cancel.Name = "button_cancel";
		this.button_cancel.UseVisualStyleBackColor = true;
		this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
		// 
		// button_start
		// 
		resources.ApplyResources(this.button_start, "button_start");
		this.button_start.Name = "button_start";
		this.button_start.UseVisualStyleBackColor = true;
		this.button_start.Click += new System.EventHandler(this.button_start_Click);
		// 
		// btnShowHelp
		// 
		resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
		this.btnShowHelp.Cursor = Cursors.Hand;
		this.btnShowHelp.FlatAppearance.BorderSize = 0;
		this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
		this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
		this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
		this.btnShowHelp.Name = "btnShowHelp";
		this.btnShowHelp.TabStop = false;
		this.btnShowHelp.UseVisualStyleBackColor = false;
		// 
		// BufferClassRasterForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.Controls.Add(this.btnShowHelp);
		this.Controls.Add(this.button_cancel);
		this.Controls.Add(this.button_start);
		this.Controls.Add(this.button_BrowseOutput);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.textBox_output);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.numericUpDown_class);
		this.Controls.Add(this.numericUpDown_buffer);
		this.Controls.Add(this.button_SelectRaster);
		this.Controls.Add(this.textBox_Raster);
		this.Controls.Add(this.label2);
		this.FormBorderStyle = FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "BufferClassRasterForm";
		((System.ComponentModel.ISupportInitialize)this.numericUpDown_buffer).EndInit();
		((System.ComponentModel.ISupportInitialize)this.numericUpDown_class).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion
}
