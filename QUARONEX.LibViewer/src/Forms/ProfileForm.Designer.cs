namespace QUARONEX.LibViewer.Forms
{
	partial class ProfileForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileForm));
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.checkBox_autoExaggeration = new System.Windows.Forms.CheckBox();
			this.numericUpDown_exaggeration = new System.Windows.Forms.NumericUpDown();
			this.label_minHeight = new System.Windows.Forms.Label();
			this.textBox_minHeight = new System.Windows.Forms.TextBox();
			this.label_maxHeight = new System.Windows.Forms.Label();
			this.textBox_maxHeight = new System.Windows.Forms.TextBox();
			this.button_resetHeights = new System.Windows.Forms.Button();
			this.checkBox_updateImmediately = new System.Windows.Forms.CheckBox();
			this.label_height = new System.Windows.Forms.Label();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.profileControl1 = new QUARONEX.LibViewer.Controls.ProfileControl();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_exaggeration)).BeginInit();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.checkBox_autoExaggeration);
			this.flowLayoutPanel1.Controls.Add(this.numericUpDown_exaggeration);
			this.flowLayoutPanel1.Controls.Add(this.label_minHeight);
			this.flowLayoutPanel1.Controls.Add(this.textBox_minHeight);
			this.flowLayoutPanel1.Controls.Add(this.label_maxHeight);
			this.flowLayoutPanel1.Controls.Add(this.textBox_maxHeight);
			this.flowLayoutPanel1.Controls.Add(this.button_resetHeights);
			this.flowLayoutPanel1.Controls.Add(this.checkBox_updateImmediately);
			this.flowLayoutPanel1.Controls.Add(this.label_height);
			this.flowLayoutPanel1.Controls.Add(this.btnShowHelp);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			resources.ApplyResources(this.checkBox_autoExaggeration, "checkBox_autoExaggeration");
			this.checkBox_autoExaggeration.Checked = true;
			this.checkBox_autoExaggeration.Name = "checkBox_autoExaggeration";
			this.checkBox_autoExaggeration.UseVisualStyleBackColor = true;
			this.checkBox_autoExaggeration.CheckedChanged += new System.EventHandler(this.exaggeration_Changed);
			this.numericUpDown_exaggeration.DecimalPlaces = 2;
			this.numericUpDown_exaggeration.Enabled = false;
			this.numericUpDown_exaggeration.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
			this.numericUpDown_exaggeration.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.numericUpDown_exaggeration.Value = new decimal(new int[] { 5, 0, 0, 0 });
			resources.ApplyResources(this.numericUpDown_exaggeration, "numericUpDown_exaggeration");
			this.numericUpDown_exaggeration.Name = "numericUpDown_exaggeration";
			this.numericUpDown_exaggeration.ValueChanged += new System.EventHandler(this.exaggeration_Changed);
			resources.ApplyResources(this.label_minHeight, "label_minHeight");
			this.label_minHeight.Name = "label_minHeight";
			resources.ApplyResources(this.textBox_minHeight, "textBox_minHeight");
			this.textBox_minHeight.Name = "textBox_minHeight";
			this.textBox_minHeight.TextChanged += new System.EventHandler(this.textBox_height_TextChanged);
			resources.ApplyResources(this.label_maxHeight, "label_maxHeight");
			this.label_maxHeight.Name = "label_maxHeight";
			resources.ApplyResources(this.textBox_maxHeight, "textBox_maxHeight");
			this.textBox_maxHeight.Name = "textBox_maxHeight";
			this.textBox_maxHeight.TextChanged += new System.EventHandler(this.textBox_height_TextChanged);
			resources.ApplyResources(this.button_resetHeights, "button_resetHeights");
			this.button_resetHeights.Name = "button_resetHeights";
			this.button_resetHeights.UseVisualStyleBackColor = true;
			this.button_resetHeights.Click += new System.EventHandler(this.button_resetHeights_Click);
			resources.ApplyResources(this.checkBox_updateImmediately, "checkBox_updateImmediately");
			this.checkBox_updateImmediately.Checked = true;
			this.checkBox_updateImmediately.Name = "checkBox_updateImmediately";
			this.checkBox_updateImmediately.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label_height, "label_height");
			this.label_height.Name = "label_height";
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			this.profileControl1.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.profileControl1, "profileControl1");
			this.profileControl1.Name = "profileControl1";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.profileControl1);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "ProfileForm";
			this.ShowIcon = false;
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_exaggeration)).EndInit();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.CheckBox checkBox_autoExaggeration;
		private System.Windows.Forms.NumericUpDown numericUpDown_exaggeration;
		private System.Windows.Forms.Label label_minHeight;
		private System.Windows.Forms.TextBox textBox_minHeight;
		private System.Windows.Forms.Label label_maxHeight;
		private System.Windows.Forms.TextBox textBox_maxHeight;
		private System.Windows.Forms.Button button_resetHeights;
		private System.Windows.Forms.CheckBox checkBox_updateImmediately;
		private System.Windows.Forms.Label label_height;
		private System.Windows.Forms.Button btnShowHelp;
		private QUARONEX.LibViewer.Controls.ProfileControl profileControl1;
	}
}
