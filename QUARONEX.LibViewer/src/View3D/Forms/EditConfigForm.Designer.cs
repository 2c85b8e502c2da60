namespace QUARONEX.LibViewer.View3D.Forms
{
  partial class EditConfigForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditConfigForm));
      this.numPerformanceRating = new System.Windows.Forms.NumericUpDown();
      this.btnAutoDetect = new System.Windows.Forms.Button();
      this.btnAccept = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.cbMultiSample = new System.Windows.Forms.ComboBox();
      this.label5 = new System.Windows.Forms.Label();
      this.cbPresentInterval = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.chkShowFPS = new System.Windows.Forms.CheckBox();
      this.label2 = new System.Windows.Forms.Label();
      this.numMaxGraphicsCache = new System.Windows.Forms.NumericUpDown();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.label7 = new System.Windows.Forms.Label();
      this.numRecordInterval = new System.Windows.Forms.NumericUpDown();
      this.pictureBox_logo = new System.Windows.Forms.PictureBox();
      this.lblGPUInfo = new System.Windows.Forms.Label();
      this.lblCacheOptionsNew = new System.Windows.Forms.Label();
      this.lblOtherOptionsNew = new System.Windows.Forms.Label();
      this.comboBoxAdapter = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.comboBoxMonitor = new System.Windows.Forms.ComboBox();
      this.chkOculusRift = new System.Windows.Forms.CheckBox();
      this.lblOvrPixelDensity = new System.Windows.Forms.Label();
      this.numOvrPixelDensity = new System.Windows.Forms.NumericUpDown();
      this.chkOvrUseMipMaps = new System.Windows.Forms.CheckBox();
      this.label3 = new System.Windows.Forms.Label();
      this.cbShadowMapQuality = new System.Windows.Forms.ComboBox();
      this.lblOvrMirrorMode = new System.Windows.Forms.Label();
      this.cmbOvrMirrorMode = new System.Windows.Forms.ComboBox();
      this.chkSteamVR = new System.Windows.Forms.CheckBox();
      this.labelTexCompression = new System.Windows.Forms.Label();
      this.chkCompSurfaceTextures = new System.Windows.Forms.CheckBox();
      this.chkCompModelTextures = new System.Windows.Forms.CheckBox();
      this.label8 = new System.Windows.Forms.Label();
      this.numDefaultExaggeration = new System.Windows.Forms.NumericUpDown();
      this.label9 = new System.Windows.Forms.Label();
      this.comboBoxDefaultDemCulling = new System.Windows.Forms.ComboBox();
      this.checkBoxUseHdrOutput = new System.Windows.Forms.CheckBox();
      this.label10 = new System.Windows.Forms.Label();
      this.numFrameLimit = new System.Windows.Forms.NumericUpDown();
      this.checkBoxDirectXStereo = new System.Windows.Forms.CheckBox();
      this.chkOpenXR = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.numPerformanceRating)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numMaxGraphicsCache)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numRecordInterval)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox_logo)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numOvrPixelDensity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numDefaultExaggeration)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numFrameLimit)).BeginInit();
      this.SuspendLayout();
      // 
      // numPerformanceRating
      // 
      resources.ApplyResources(this.numPerformanceRating, "numPerformanceRating");
      this.numPerformanceRating.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
      this.numPerformanceRating.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.numPerformanceRating.Name = "numPerformanceRating";
      this.numPerformanceRating.Value = new decimal(new int[] { 50, 0, 0, 0 });
      // 
      // btnAutoDetect
      // 
      resources.ApplyResources(this.btnAutoDetect, "btnAutoDetect");
      this.btnAutoDetect.Name = "btnAutoDetect";
      this.btnAutoDetect.UseVisualStyleBackColor = true;
      this.btnAutoDetect.Click += new System.EventHandler(this.btnAutoDetect_Click);
      // 
      // btnAccept
      // 
      resources.ApplyResources(this.btnAccept, "btnAccept");
      this.btnAccept.Name = "btnAccept";
      this.btnAccept.UseVisualStyleBackColor = true;
      this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // cbMultiSample
      // 
      this.cbMultiSample.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbMultiSample.FormattingEnabled = true;
      resources.ApplyResources(this.cbMultiSample, "cbMultiSample");
      this.cbMultiSample.Name = "cbMultiSample";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // cbPresentInterval
      // 
      this.cbPresentInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbPresentInterval.FormattingEnabled = true;
      resources.ApplyResources(this.cbPresentInterval, "cbPresentInterval");
      this.cbPresentInterval.Name = "cbPresentInterval";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // chkShowFPS
      // 
      resources.ApplyResources(this.chkShowFPS, "chkShowFPS");
      this.chkShowFPS.Name = "chkShowFPS";
      this.chkShowFPS.UseVisualStyleBackColor = true;
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // numMaxGraphicsCache
      // 
      resources.ApplyResources(this.numMaxGraphicsCache, "numMaxGraphicsCache");
      this.numMaxGraphicsCache.Maximum = new decimal(new int[] { 32768, 0, 0, 0 });
      this.numMaxGraphicsCache.Minimum = new decimal(new int[] { 32, 0, 0, 0 });
      this.numMaxGraphicsCache.Name = "numMaxGraphicsCache";
      this.numMaxGraphicsCache.Value = new decimal(new int[] { 200, 0, 0, 0 });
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
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // numRecordInterval
      // 
      this.numRecordInterval.DecimalPlaces = 3;
      resources.ApplyResources(this.numRecordInterval, "numRecordInterval");
      this.numRecordInterval.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
      this.numRecordInterval.Name = "numRecordInterval";
      this.numRecordInterval.Value = new decimal(new int[] { 5, 0, 0, 65536 });
      // 
      // pictureBox_logo
      // 
      resources.ApplyResources(this.pictureBox_logo, "pictureBox_logo");
      this.pictureBox_logo.Name = "pictureBox_logo";
      this.pictureBox_logo.TabStop = false;
      // 
      // lblGPUInfo
      // 
      this.lblGPUInfo.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lblGPUInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.lblGPUInfo, "lblGPUInfo");
      this.lblGPUInfo.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.lblGPUInfo.Name = "lblGPUInfo";
      this.lblGPUInfo.MouseClick += new System.Windows.Forms.MouseEventHandler(this.savePreset_MouseClick);
      // 
      // lblCacheOptionsNew
      // 
      this.lblCacheOptionsNew.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lblCacheOptionsNew.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.lblCacheOptionsNew, "lblCacheOptionsNew");
      this.lblCacheOptionsNew.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.lblCacheOptionsNew.Name = "lblCacheOptionsNew";
      // 
      // lblOtherOptionsNew
      // 
      this.lblOtherOptionsNew.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lblOtherOptionsNew.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.lblOtherOptionsNew, "lblOtherOptionsNew");
      this.lblOtherOptionsNew.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.lblOtherOptionsNew.Name = "lblOtherOptionsNew";
      // 
      // comboBoxAdapter
      // 
      this.comboBoxAdapter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAdapter.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxAdapter, "comboBoxAdapter");
      this.comboBoxAdapter.Name = "comboBoxAdapter";
      this.comboBoxAdapter.SelectedIndexChanged += new System.EventHandler(this.comboBoxAdapter_SelectedIndexChanged);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // comboBoxMonitor
      // 
      this.comboBoxMonitor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMonitor.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxMonitor, "comboBoxMonitor");
      this.comboBoxMonitor.Name = "comboBoxMonitor";
      // 
      // chkOculusRift
      // 
      resources.ApplyResources(this.chkOculusRift, "chkOculusRift");
      this.chkOculusRift.Name = "chkOculusRift";
      this.chkOculusRift.UseVisualStyleBackColor = true;
      this.chkOculusRift.CheckedChanged += new System.EventHandler(this.chkOculusRift_CheckedChanged);
      // 
      // lblOvrPixelDensity
      // 
      resources.ApplyResources(this.lblOvrPixelDensity, "lblOvrPixelDensity");
      this.lblOvrPixelDensity.Name = "lblOvrPixelDensity";
      // 
      // numOvrPixelDensity
      // 
      this.numOvrPixelDensity.DecimalPlaces = 1;
      this.numOvrPixelDensity.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      resources.ApplyResources(this.numOvrPixelDensity, "numOvrPixelDensity");
      this.numOvrPixelDensity.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
      this.numOvrPixelDensity.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numOvrPixelDensity.Name = "numOvrPixelDensity";
      this.numOvrPixelDensity.Value = new decimal(new int[] { 1, 0, 0, 0 });
      // 
      // chkOvrUseMipMaps
      // 
      resources.ApplyResources(this.chkOvrUseMipMaps, "chkOvrUseMipMaps");
      this.chkOvrUseMipMaps.Name = "chkOvrUseMipMaps";
      this.chkOvrUseMipMaps.UseVisualStyleBackColor = true;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // cbShadowMapQuality
      // 
      this.cbShadowMapQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbShadowMapQuality.FormattingEnabled = true;
      resources.ApplyResources(this.cbShadowMapQuality, "cbShadowMapQuality");
      this.cbShadowMapQuality.Name = "cbShadowMapQuality";
      // 
      // lblOvrMirrorMode
      // 
      resources.ApplyResources(this.lblOvrMirrorMode, "lblOvrMirrorMode");
      this.lblOvrMirrorMode.Name = "lblOvrMirrorMode";
      // 
      // cmbOvrMirrorMode
      // 
      this.cmbOvrMirrorMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbOvrMirrorMode.FormattingEnabled = true;
      resources.ApplyResources(this.cmbOvrMirrorMode, "cmbOvrMirrorMode");
      this.cmbOvrMirrorMode.Name = "cmbOvrMirrorMode";
      // 
      // chkSteamVR
      // 
      resources.ApplyResources(this.chkSteamVR, "chkSteamVR");
      this.chkSteamVR.Name = "chkSteamVR";
      this.chkSteamVR.UseVisualStyleBackColor = true;
      // 
      // labelTexCompression
      // 
      resources.ApplyResources(this.labelTexCompression, "labelTexCompression");
      this.labelTexCompression.Name = "labelTexCompression";
      // 
      // chkCompSurfaceTextures
      // 
      resources.ApplyResources(this.chkCompSurfaceTextures, "chkCompSurfaceTextures");
      this.chkCompSurfaceTextures.Name = "chkCompSurfaceTextures";
      this.chkCompSurfaceTextures.UseVisualStyleBackColor = true;
      // 
      // chkCompModelTextures
      // 
      resources.ApplyResources(this.chkCompModelTextures, "chkCompModelTextures");
      this.chkCompModelTextures.Name = "chkCompModelTextures";
      this.chkCompModelTextures.UseVisualStyleBackColor = true;
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // numDefaultExaggeration
      // 
      this.numDefaultExaggeration.DecimalPlaces = 3;
      this.numDefaultExaggeration.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      resources.ApplyResources(this.numDefaultExaggeration, "numDefaultExaggeration");
      this.numDefaultExaggeration.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
      this.numDefaultExaggeration.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
      this.numDefaultExaggeration.Name = "numDefaultExaggeration";
      this.numDefaultExaggeration.Value = new decimal(new int[] { 1, 0, 0, 0 });
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // comboBoxDefaultDemCulling
      // 
      this.comboBoxDefaultDemCulling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxDefaultDemCulling.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxDefaultDemCulling, "comboBoxDefaultDemCulling");
      this.comboBoxDefaultDemCulling.Name = "comboBoxDefaultDemCulling";
      // 
      // checkBoxUseHdrOutput
      // 
      resources.ApplyResources(this.checkBoxUseHdrOutput, "checkBoxUseHdrOutput");
      this.checkBoxUseHdrOutput.Name = "checkBoxUseHdrOutput";
      this.checkBoxUseHdrOutput.UseVisualStyleBackColor = true;
      // 
      // label10
      // 
      resources.ApplyResources(this.label10, "label10");
      this.label10.Name = "label10";
      // 
      // numFrameLimit
      // 
      resources.ApplyResources(this.numFrameLimit, "numFrameLimit");
      this.numFrameLimit.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
      this.numFrameLimit.Name = "numFrameLimit";
      // 
      // checkBoxDirectXStereo
      // 
      resources.ApplyResources(this.checkBoxDirectXStereo, "checkBoxDirectXStereo");
      this.checkBoxDirectXStereo.Name = "checkBoxDirectXStereo";
      this.checkBoxDirectXStereo.UseVisualStyleBackColor = true;
      // 
      // chkOpenXR
      // 
      resources.ApplyResources(this.chkOpenXR, "chkOpenXR");
      this.chkOpenXR.Name = "chkOpenXR";
      this.chkOpenXR.UseVisualStyleBackColor = true;
      // 
      // EditConfigForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.chkOpenXR);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.numFrameLimit);
      this.Controls.Add(this.checkBoxUseHdrOutput);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.numDefaultExaggeration);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.comboBoxDefaultDemCulling);
      this.Controls.Add(this.chkCompModelTextures);
      this.Controls.Add(this.chkCompSurfaceTextures);
      this.Controls.Add(this.labelTexCompression);
      this.Controls.Add(this.chkSteamVR);
      this.Controls.Add(this.lblOvrMirrorMode);
      this.Controls.Add(this.cmbOvrMirrorMode);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.cbShadowMapQuality);
      this.Controls.Add(this.chkOvrUseMipMaps);
      this.Controls.Add(this.lblOvrPixelDensity);
      this.Controls.Add(this.numOvrPixelDensity);
      this.Controls.Add(this.chkOculusRift);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.comboBoxMonitor);
      this.Controls.Add(this.comboBoxAdapter);
      this.Controls.Add(this.lblOtherOptionsNew);
      this.Controls.Add(this.lblCacheOptionsNew);
      this.Controls.Add(this.lblGPUInfo);
      this.Controls.Add(this.pictureBox_logo);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.numRecordInterval);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.numMaxGraphicsCache);
      this.Controls.Add(this.chkShowFPS);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.cbPresentInterval);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.cbMultiSample);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnAccept);
      this.Controls.Add(this.btnAutoDetect);
      this.Controls.Add(this.numPerformanceRating);
      this.Controls.Add(this.checkBoxDirectXStereo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EditConfigForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      ((System.ComponentModel.ISupportInitialize)(this.numPerformanceRating)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numMaxGraphicsCache)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numRecordInterval)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox_logo)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numOvrPixelDensity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numDefaultExaggeration)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numFrameLimit)).EndInit();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.NumericUpDown numPerformanceRating;
    private System.Windows.Forms.Button btnAutoDetect;
    private System.Windows.Forms.Button btnAccept;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox cbMultiSample;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ComboBox cbPresentInterval;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.CheckBox chkShowFPS;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.NumericUpDown numMaxGraphicsCache;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.NumericUpDown numRecordInterval;
    private System.Windows.Forms.PictureBox pictureBox_logo;
    private System.Windows.Forms.Label lblGPUInfo;
    private System.Windows.Forms.Label lblCacheOptionsNew;
    private System.Windows.Forms.Label lblOtherOptionsNew;
    private System.Windows.Forms.ComboBox comboBoxAdapter;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox comboBoxMonitor;
    private System.Windows.Forms.CheckBox chkOculusRift;
    private System.Windows.Forms.Label lblOvrPixelDensity;
    private System.Windows.Forms.NumericUpDown numOvrPixelDensity;
    private System.Windows.Forms.CheckBox chkOvrUseMipMaps;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cbShadowMapQuality;
    private System.Windows.Forms.Label lblOvrMirrorMode;
    private System.Windows.Forms.ComboBox cmbOvrMirrorMode;
    private System.Windows.Forms.CheckBox chkSteamVR;
    private System.Windows.Forms.Label labelTexCompression;
    private System.Windows.Forms.CheckBox chkCompSurfaceTextures;
    private System.Windows.Forms.CheckBox chkCompModelTextures;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.NumericUpDown numDefaultExaggeration;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.ComboBox comboBoxDefaultDemCulling;
    private System.Windows.Forms.CheckBox checkBoxUseHdrOutput;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.NumericUpDown numFrameLimit;
    private System.Windows.Forms.CheckBox checkBoxDirectXStereo;
    private System.Windows.Forms.CheckBox chkOpenXR;
  }
}
