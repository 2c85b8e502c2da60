namespace QUARONEX.LibViewer.Forms
{
	partial class CleanGPSTrackForm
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CleanGPSTrackForm));
			this.label_layer = new System.Windows.Forms.Label();
			this.comboBox_layer = new System.Windows.Forms.ComboBox();
			this.label_maxHdop = new System.Windows.Forms.Label();
			this.numericUpDown_maxHdop = new System.Windows.Forms.NumericUpDown();
			this.label_minSatellites = new System.Windows.Forms.Label();
			this.numericUpDown_minSatellites = new System.Windows.Forms.NumericUpDown();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_start = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_layer, "label_layer");
			this.label_layer.AutoSize = true;
			this.label_layer.Name = "label_layer";
			resources.ApplyResources(this.comboBox_layer, "comboBox_layer");
			this.comboBox_layer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_layer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox_layer.Name = "comboBox_layer";
			resources.ApplyResources(this.label_maxHdop, "label_maxHdop");
			this.label_maxHdop.AutoSize = true;
			this.label_maxHdop.Name = "label_maxHdop";
			resources.ApplyResources(this.numericUpDown_maxHdop, "numericUpDown_maxHdop");
			this.numericUpDown_maxHdop.DecimalPlaces = 1;
			this.numericUpDown_maxHdop.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			this.numericUpDown_maxHdop.Value = new decimal(new int[] { 5, 0, 0, 0 });
			this.numericUpDown_maxHdop.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_maxHdop.Name = "numericUpDown_maxHdop";
			resources.ApplyResources(this.label_minSatellites, "label_minSatellites");
			this.label_minSatellites.AutoSize = true;
			this.label_minSatellites.Name = "label_minSatellites";
			resources.ApplyResources(this.numericUpDown_minSatellites, "numericUpDown_minSatellites");
			this.numericUpDown_minSatellites.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
			this.numericUpDown_minSatellites.Value = new decimal(new int[] { 4, 0, 0, 0 });
			this.numericUpDown_minSatellites.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_minSatellites.Name = "numericUpDown_minSatellites";
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			this.btnShowHelp.Name = "btnShowHelp";
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			this.button_start.Name = "button_start";
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			this.button_cancel.Name = "button_cancel";
			this.AcceptButton = this.button_start;
			this.CancelButton = this.button_cancel;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label_layer);
			this.Controls.Add(this.comboBox_layer);
			this.Controls.Add(this.label_maxHdop);
			this.Controls.Add(this.numericUpDown_maxHdop);
			this.Controls.Add(this.label_minSatellites);
			this.Controls.Add(this.numericUpDown_minSatellites);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.button_cancel);
			this.MinimizeBox = false;
			this.Name = "CleanGPSTrackForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label label_layer;
		private System.Windows.Forms.ComboBox comboBox_layer;
		private System.Windows.Forms.Label label_maxHdop;
		private System.Windows.Forms.NumericUpDown numericUpDown_maxHdop;
		private System.Windows.Forms.Label label_minSatellites;
		private System.Windows.Forms.NumericUpDown numericUpDown_minSatellites;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_start;
		private System.Windows.Forms.Button button_cancel;
	}
}
