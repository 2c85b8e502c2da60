namespace QUARONEX.LibViewer.HistogramViewer
{
	partial class HistogramViewerForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistogramViewerForm));
			this.checkBox_show_Hist = new System.Windows.Forms.CheckBox();
			this.checkBox_cumulative = new System.Windows.Forms.CheckBox();
			this.button_brightContr = new System.Windows.Forms.Button();
			this.button_equalize = new System.Windows.Forms.Button();
			this.button_minmax = new System.Windows.Forms.Button();
			this.button_stddev = new System.Windows.Forms.Button();
			this.panel_options = new System.Windows.Forms.Panel();
			this.comboBoxSetFunction = new System.Windows.Forms.ComboBox();
			this.button_gamma = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.button_ApplyToAllChannels = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.comboBoxApplyToOther = new System.Windows.Forms.ComboBox();
			this.flowLayoutPanel1 = new QUARONEX.LibGo.WinForms.Controls.FlowLayoutPanelEx();
			this.myToolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
			this.toolStripButton_EditFunction = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonThreshold = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton_Pan = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_ZoomIn = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_ZoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_lastExtent = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_nextExtent = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_FullExtent = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton_incWidth = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_decWidth = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_defWidth = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton_incExag = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_decExag = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonGrow = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonShrink = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonImport = new System.Windows.Forms.ToolStripButton();
			this.checkBoxGrid = new System.Windows.Forms.CheckBox();
			this.buttonGridSettings = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.checkBoxImmediateUpdate = new System.Windows.Forms.CheckBox();
			this.buttonUpdate = new System.Windows.Forms.Button();
			this.panel_options.SuspendLayout();
			this.myToolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBox_show_Hist
			// 
			resources.ApplyResources(this.checkBox_show_Hist, "checkBox_show_Hist");
			this.checkBox_show_Hist.Name = "checkBox_show_Hist";
			this.checkBox_show_Hist.UseVisualStyleBackColor = true;
			this.checkBox_show_Hist.CheckedChanged += new System.EventHandler(this.checkBox_show_Hist_CheckedChanged);
			// 
			// checkBox_cumulative
			// 
			resources.ApplyResources(this.checkBox_cumulative, "checkBox_cumulative");
			this.checkBox_cumulative.Name = "checkBox_cumulative";
			this.checkBox_cumulative.UseVisualStyleBackColor = true;
			this.checkBox_cumulative.CheckedChanged += new System.EventHandler(this.checkBox_cumulative_CheckedChanged);
			// 
			// button_brightContr
			// 
			resources.ApplyResources(this.button_brightContr, "button_brightContr");
			this.button_brightContr.Name = "button_brightContr";
			this.button_brightContr.UseVisualStyleBackColor = true;
			this.button_brightContr.Click += new System.EventHandler(this.button_brightContr_Click);
			// 
			// button_equalize
			// 
			resources.ApplyResources(this.button_equalize, "button_equalize");
			this.button_equalize.Name = "button_equalize";
			this.button_equalize.UseVisualStyleBackColor = true;
			this.button_equalize.Click += new System.EventHandler(this.button_equalize_Click);
			// 
			// button_minmax
			// 
			resources.ApplyResources(this.button_minmax, "button_minmax");
			this.button_minmax.Name = "button_minmax";
			this.button_minmax.UseVisualStyleBackColor = true;
			this.button_minmax.Click += new System.EventHandler(this.button_minmax_Click);
			// 
			// button_stddev
			// 
			resources.ApplyResources(this.button_stddev, "button_stddev");
			this.button_stddev.Name = "button_stddev";
			this.button_stddev.UseVisualStyleBackColor = true;
			this.button_stddev.Click += new System.EventHandler(this.button_stddev_Click);
			// 
			// panel_options
			// 
			resources.ApplyResources(this.panel_options, "panel_options");
			this.panel_options.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel_options.Controls.Add(this.comboBoxSetFunction);
			this.panel_options.Controls.Add(this.button_gamma);
			this.panel_options.Controls.Add(this.button_brightContr);
			this.panel_options.Controls.Add(this.button_equalize);
			this.panel_options.Controls.Add(this.button_stddev);
			this.panel_options.Controls.Add(this.button_minmax);
			this.panel_options.Name = "panel_options";
			// 
			// comboBoxSetFunction
			// 
			resources.ApplyResources(this.comboBoxSetFunction, "comboBoxSetFunction");
			this.comboBoxSetFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSetFunction.FormattingEnabled = true;
			this.comboBoxSetFunction.Name = "comboBoxSetFunction";
			// 
			// button_gamma
			// 
			resources.ApplyResources(this.button_gamma, "button_gamma");
			this.button_gamma.Name = "button_gamma";
			this.button_gamma.UseVisualStyleBackColor = true;
			this.button_gamma.Click += new System.EventHandler(this.button_gamma_Click);
			// 
			// button_close
			// 
			resources.ApplyResources(this.button_close, "button_close");
			this.button_close.Name = "button_close";
			this.button_close.UseVisualStyleBackColor = true;
			this.button_close.Click += new System.EventHandler(this.button_close_Click);
			// 
			// button_ApplyToAllChannels
			// 
			resources.ApplyResources(this.button_ApplyToAllChannels, "button_ApplyToAllChannels");
			this.button_ApplyToAllChannels.Name = "button_ApplyToAllChannels";
			this.button_ApplyToAllChannels.UseVisualStyleBackColor = true;
			this.button_ApplyToAllChannels.Click += new System.EventHandler(this.button_ApplyToAllChannels_Click);
			// 
			// comboBoxApplyToOther
			// 
			resources.ApplyResources(this.comboBoxApplyToOther, "comboBoxApplyToOther");
			this.comboBoxApplyToOther.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxApplyToOther.FormattingEnabled = true;
			this.comboBoxApplyToOther.Name = "comboBoxApplyToOther";
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Resize += new System.EventHandler(this.flowLayoutPanel1_Resize);
			// 
			// myToolStrip1
			// 
			resources.ApplyResources(this.myToolStrip1, "myToolStrip1");
			this.myToolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.myToolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.myToolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_EditFunction,
			this.toolStripButtonThreshold,
			this.toolStripSeparator1,
			this.toolStripButton_Pan,
			this.toolStripButton_ZoomIn,
			this.toolStripButton_ZoomOut,
			this.toolStripButton_lastExtent,
			this.toolStripButton_nextExtent,
			this.toolStripButton_FullExtent,
			this.toolStripSeparator3,
			this.toolStripButton_incWidth,
			this.toolStripButton_decWidth,
			this.toolStripButton_defWidth,
			this.toolStripSeparator4,
			this.toolStripButton_incExag,
			this.toolStripButton_decExag,
			this.toolStripSeparator5,
			this.toolStripButtonGrow,
			this.toolStripButtonShrink,
			this.toolStripSeparator2,
			this.toolStripButtonExport,
			this.toolStripButtonImport});
			this.myToolStrip1.Name = "myToolStrip1";
			// 
			// toolStripButton_EditFunction
			// 
			this.toolStripButton_EditFunction.CheckOnClick = true;
			this.toolStripButton_EditFunction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_EditFunction.Image = ResLibViewerImages.GraphicsEditTool;
			resources.ApplyResources(this.toolStripButton_EditFunction, "toolStripButton_EditFunction");
			this.toolStripButton_EditFunction.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_EditFunction.Name = "toolStripButton_EditFunction";
			// 
			// toolStripButtonThreshold
			// 
			this.toolStripButtonThreshold.CheckOnClick = true;
			this.toolStripButtonThreshold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonThreshold.Image = ResLibViewerImages.Threshold;
			resources.ApplyResources(this.toolStripButtonThreshold, "toolStripButtonThreshold");
			this.toolStripButtonThreshold.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButtonThreshold.Name = "toolStripButtonThreshold";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripButton_Pan
			// 
			this.toolStripButton_Pan.CheckOnClick = true;
			this.toolStripButton_Pan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_Pan.Image = ResLibViewerImages.Pan;
			resources.ApplyResources(this.toolStripButton_Pan, "toolStripButton_Pan");
			this.toolStripButton_Pan.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_Pan.Name = "toolStripButton_Pan";
			// 
			// toolStripButton_ZoomIn
			// 
			this.toolStripButton_ZoomIn.CheckOnClick = true;
			this.toolStripButton_ZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_ZoomIn.Image = ResLibViewerImages.ZoomIn;
			resources.ApplyResources(this.toolStripButton_ZoomIn, "toolStripButton_ZoomIn");
			this.toolStripButton_ZoomIn.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_ZoomIn.Name = "toolStripButton_ZoomIn";
			// 
			// toolStripButton_ZoomOut
			// 
			this.toolStripButton_ZoomOut.CheckOnClick = true;
			this.toolStripButton_ZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_ZoomOut.Image = ResLibViewerImages.ZoomOut;
			resources.ApplyResources(this.toolStripButton_ZoomOut, "toolStripButton_ZoomOut");
			this.toolStripButton_ZoomOut.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_ZoomOut.Name = "toolStripButton_ZoomOut";
			// 
			// toolStripButton_lastExtent
			// 
			this.toolStripButton_lastExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_lastExtent.Image = ResLibViewerImages.ZoomBack;
			resources.ApplyResources(this.toolStripButton_lastExtent, "toolStripButton_lastExtent");
			this.toolStripButton_lastExtent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_lastExtent.Name = "toolStripButton_lastExtent";
			// 
			// toolStripButton_nextExtent
			// 
			this.toolStripButton_nextExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_nextExtent.Image = ResLibViewerImages.ZoomForward;
			resources.ApplyResources(this.toolStripButton_nextExtent, "toolStripButton_nextExtent");
			this.toolStripButton_nextExtent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_nextExtent.Name = "toolStripButton_nextExtent";
			// 
			// toolStripButton_FullExtent
			// 
			this.toolStripButton_FullExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_FullExtent.Image = ResLibViewerImages.FullExtent;
			resources.ApplyResources(this.toolStripButton_FullExtent, "toolStripButton_FullExtent");
			this.toolStripButton_FullExtent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_FullExtent.Name = "toolStripButton_FullExtent";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// toolStripButton_incWidth
			// 
			this.toolStripButton_incWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_incWidth.Image = ResLibViewerImages.IncreaseWidth;
			resources.ApplyResources(this.toolStripButton_incWidth, "toolStripButton_incWidth");
			this.toolStripButton_incWidth.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_incWidth.Name = "toolStripButton_incWidth";
			this.toolStripButton_incWidth.Click += new System.EventHandler(this.toolStripButton_incWidth_Click);
			// 
			// toolStripButton_decWidth
			// 
			this.toolStripButton_decWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_decWidth.Image = ResLibViewerImages.DecreaseWidth;
			resources.ApplyResources(this.toolStripButton_decWidth, "toolStripButton_decWidth");
			this.toolStripButton_decWidth.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_decWidth.Name = "toolStripButton_decWidth";
			this.toolStripButton_decWidth.Click += new System.EventHandler(this.toolStripButton_decWidth_Click);
			// 
			// toolStripButton_defWidth
			// 
			this.toolStripButton_defWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_defWidth.Image = ResLibViewerImages.DefineWidth;
			resources.ApplyResources(this.toolStripButton_defWidth, "toolStripButton_defWidth");
			this.toolStripButton_defWidth.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_defWidth.Name = "toolStripButton_defWidth";
			this.toolStripButton_defWidth.Click += new System.EventHandler(this.toolStripButton_defWidth_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// toolStripButton_incExag
			// 
			this.toolStripButton_incExag.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_incExag.Image = ResLibViewerImages.increase;
			resources.ApplyResources(this.toolStripButton_incExag, "toolStripButton_incExag");
			this.toolStripButton_incExag.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_incExag.Name = "toolStripButton_incExag";
			this.toolStripButton_incExag.Click += new System.EventHandler(this.toolStripButton_incExag_Click);
			// 
			// toolStripButton_decExag
			// 
			this.toolStripButton_decExag.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton_decExag.Image = ResLibViewerImages.decrease;
			resources.ApplyResources(this.toolStripButton_decExag, "toolStripButton_decExag");
			this.toolStripButton_decExag.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButton_decExag.Name = "toolStripButton_decExag";
			this.toolStripButton_decExag.Click += new System.EventHandler(this.toolStripButton_decExag_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// toolStripButtonGrow
			// 
			this.toolStripButtonGrow.CheckOnClick = true;
			this.toolStripButtonGrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonGrow.Image = ResLibViewerImages.MapControlZoomIn;
			resources.ApplyResources(this.toolStripButtonGrow, "toolStripButtonGrow");
			this.toolStripButtonGrow.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButtonGrow.Name = "toolStripButtonGrow";
			this.toolStripButtonGrow.Click += new System.EventHandler(this.toolStripButtonGrow_Click);
			// 
			// toolStripButtonShrink
			// 
			this.toolStripButtonShrink.CheckOnClick = true;
			this.toolStripButtonShrink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonShrink.Image = ResLibViewerImages.MapControlZoomOut;
			resources.ApplyResources(this.toolStripButtonShrink, "toolStripButtonShrink");
			this.toolStripButtonShrink.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButtonShrink.Name = "toolStripButtonShrink";
			this.toolStripButtonShrink.Click += new System.EventHandler(this.toolStripButtonShrink_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripButtonExport
			// 
			this.toolStripButtonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonExport.Image = ResLibViewerImages.export;
			resources.ApplyResources(this.toolStripButtonExport, "toolStripButtonExport");
			this.toolStripButtonExport.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
			this.toolStripButtonExport.Name = "toolStripButtonExport";
			this.toolStripButtonExport.Click += new System.EventHandler(this.toolStripButtonExport_Click);
			// 
			// toolStripButtonImport
			// 
			this.toolStripButtonImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonImport.Image = ResLibViewerImages.import;
			resources.ApplyResources(this.toolStripButtonImport, "toolStripButtonImport");
			this.toolStripButtonImport.Name = "toolStripButtonImport";
			this.toolStripButtonImport.Click += new System.EventHandler(this.toolStripButtonImport_Click);
			// 
			// checkBoxGrid
			// 
			resources.ApplyResources(this.checkBoxGrid, "checkBoxGrid");
			this.checkBoxGrid.Name = "checkBoxGrid";
			this.checkBoxGrid.UseVisualStyleBackColor = true;
			this.checkBoxGrid.CheckedChanged += new System.EventHandler(this.checkBoxGrid_CheckedChanged);
			// 
			// buttonGridSettings
			// 
			resources.ApplyResources(this.buttonGridSettings, "buttonGridSettings");
			this.buttonGridSettings.Image = ResLibViewerImages.GridSettings;
			this.buttonGridSettings.Name = "buttonGridSettings";
			this.toolTip1.SetToolTip(this.buttonGridSettings, resources.GetString("buttonGridSettings.ToolTip"));
			this.buttonGridSettings.UseVisualStyleBackColor = true;
			this.buttonGridSettings.Click += new System.EventHandler(this.buttonGridSettings_Click);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// checkBoxImmediateUpdate
			// 
			resources.ApplyResources(this.checkBoxImmediateUpdate, "checkBoxImmediateUpdate");
			this.checkBoxImmediateUpdate.Name = "checkBoxImmediateUpdate";
			this.checkBoxImmediateUpdate.UseVisualStyleBackColor = true;
			this.checkBoxImmediateUpdate.CheckedChanged += new System.EventHandler(this.checkBoxImmediateUpdate_CheckedChanged);
			// 
			// buttonUpdate
			// 
			this.buttonUpdate.Image = ResLibViewerImages.refresh;
			resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
			this.buttonUpdate.Name = "buttonUpdate";
			this.toolTip1.SetToolTip(this.buttonUpdate, resources.GetString("buttonUpdate.ToolTip"));
			this.buttonUpdate.UseVisualStyleBackColor = true;
			this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
			// 
			// HistogramViewerForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxGrid);
			this.Controls.Add(this.buttonGridSettings);
			this.Controls.Add(this.comboBoxApplyToOther);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Controls.Add(this.myToolStrip1);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.checkBox_cumulative);
			this.Controls.Add(this.button_ApplyToAllChannels);
			this.Controls.Add(this.button_close);
			this.Controls.Add(this.panel_options);
			this.Controls.Add(this.checkBox_show_Hist);
			this.Controls.Add(this.checkBoxImmediateUpdate);
			this.Controls.Add(this.buttonUpdate);
			this.Name = "HistogramViewerForm";
			this.panel_options.ResumeLayout(false);
			this.myToolStrip1.ResumeLayout(false);
			this.myToolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.CheckBox checkBox_show_Hist;
		private System.Windows.Forms.CheckBox checkBox_cumulative;
		private System.Windows.Forms.Button button_brightContr;
		private System.Windows.Forms.Button button_equalize;
		private System.Windows.Forms.Button button_minmax;
		private System.Windows.Forms.Button button_stddev;
		private System.Windows.Forms.Panel panel_options;
		private System.Windows.Forms.Button button_close;
		private System.Windows.Forms.Button button_ApplyToAllChannels;
		private System.Windows.Forms.Button button_gamma;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.ToolTip toolTip1;
		private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButton_EditFunction;
		private System.Windows.Forms.ToolStripButton toolStripButtonThreshold;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton toolStripButton_Pan;
		private System.Windows.Forms.ToolStripButton toolStripButton_ZoomIn;
		private System.Windows.Forms.ToolStripButton toolStripButton_ZoomOut;
		private System.Windows.Forms.ToolStripButton toolStripButton_lastExtent;
		private System.Windows.Forms.ToolStripButton toolStripButton_nextExtent;
		private System.Windows.Forms.ToolStripButton toolStripButton_FullExtent;
		private System.Windows.Forms.ToolStripButton toolStripButton_incExag;
		private System.Windows.Forms.ToolStripButton toolStripButton_decExag;
		private QUARONEX.LibGo.WinForms.Controls.FlowLayoutPanelEx flowLayoutPanel1;
		private System.Windows.Forms.ComboBox comboBoxApplyToOther;
		private System.Windows.Forms.ComboBox comboBoxSetFunction;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton toolStripButtonExport;
		private System.Windows.Forms.ToolStripButton toolStripButtonImport;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton toolStripButtonGrow;
		private System.Windows.Forms.ToolStripButton toolStripButtonShrink;
		private System.Windows.Forms.Button buttonGridSettings;
		private System.Windows.Forms.CheckBox checkBoxGrid;
		private System.Windows.Forms.ToolStripButton toolStripButton_incWidth;
		private System.Windows.Forms.ToolStripButton toolStripButton_defWidth;
		private System.Windows.Forms.ToolStripButton toolStripButton_decWidth;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.CheckBox checkBoxImmediateUpdate;
		private System.Windows.Forms.Button buttonUpdate;
	}
}
