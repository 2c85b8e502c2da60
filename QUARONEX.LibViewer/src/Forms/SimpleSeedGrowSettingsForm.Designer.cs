namespace QUARONEX.LibViewer.Forms
{
	partial class SimpleSeedGrowSettingsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button button_cellsizeDown;
		private System.Windows.Forms.Button button_cellsizeUp;
		private System.Windows.Forms.TextBox textBox_cellsize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBox_GrowLocal;
		private System.Windows.Forms.NumericUpDown numericUpDown_localGrow;
		private System.Windows.Forms.CheckBox checkBox_GrowGlobal;
		private System.Windows.Forms.NumericUpDown numericUpDown_globalGrow;
		private System.Windows.Forms.CheckBox checkBox_AutoApply;
		private System.Windows.Forms.CheckBox checkBox_ViewExtent;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleSeedGrowSettingsForm));
			this.button_cellsizeDown = new System.Windows.Forms.Button();
			this.button_cellsizeUp = new System.Windows.Forms.Button();
			this.textBox_cellsize = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBox_GrowLocal = new System.Windows.Forms.CheckBox();
			this.numericUpDown_localGrow = new System.Windows.Forms.NumericUpDown();
			this.checkBox_GrowGlobal = new System.Windows.Forms.CheckBox();
			this.numericUpDown_globalGrow = new System.Windows.Forms.NumericUpDown();
			this.checkBox_AutoApply = new System.Windows.Forms.CheckBox();
			this.checkBox_ViewExtent = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_localGrow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_globalGrow)).BeginInit();
			this.SuspendLayout();
			// 
			// button_cellsizeDown
			// 
			this.button_cellsizeDown.Image = ResLibViewerImages.smallDown;
			resources.ApplyResources(this.button_cellsizeDown, "button_cellsizeDown");
			this.button_cellsizeDown.Name = "button_cellsizeDown";
			this.button_cellsizeDown.UseVisualStyleBackColor = true;
			this.button_cellsizeDown.Click += new System.EventHandler(this.button_cellsizeDown_Click);
			// 
			// button_cellsizeUp
			// 
			this.button_cellsizeUp.Image = ResLibViewerImages.smallUp;
			resources.ApplyResources(this.button_cellsizeUp, "button_cellsizeUp");
			this.button_cellsizeUp.Name = "button_cellsizeUp";
			this.button_cellsizeUp.UseVisualStyleBackColor = true;
			this.button_cellsizeUp.Click += new System.EventHandler(this.button_cellsizeUp_Click);
			// 
			// textBox_cellsize
			// 
			resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
			this.textBox_cellsize.Name = "textBox_cellsize";
			this.textBox_cellsize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_cellsize_KeyPress);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBox_GrowLocal
			// 
			resources.ApplyResources(this.checkBox_GrowLocal, "checkBox_GrowLocal");
			this.checkBox_GrowLocal.Name = "checkBox_GrowLocal";
			this.checkBox_GrowLocal.UseVisualStyleBackColor = true;
			this.checkBox_GrowLocal.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// numericUpDown_localGrow
			// 
			this.numericUpDown_localGrow.DecimalPlaces = 1;
			resources.ApplyResources(this.numericUpDown_localGrow, "numericUpDown_localGrow");
			this.numericUpDown_localGrow.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.numericUpDown_localGrow.Name = "numericUpDown_localGrow";
			this.numericUpDown_localGrow.Value = new decimal(new int[] {
            6,
            0,
            0,
            0});
			this.numericUpDown_localGrow.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// checkBox_GrowGlobal
			// 
			this.checkBox_GrowGlobal.Checked = true;
			this.checkBox_GrowGlobal.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBox_GrowGlobal, "checkBox_GrowGlobal");
			this.checkBox_GrowGlobal.Name = "checkBox_GrowGlobal";
			this.checkBox_GrowGlobal.UseVisualStyleBackColor = true;
			this.checkBox_GrowGlobal.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// numericUpDown_globalGrow
			// 
			this.numericUpDown_globalGrow.DecimalPlaces = 1;
			resources.ApplyResources(this.numericUpDown_globalGrow, "numericUpDown_globalGrow");
			this.numericUpDown_globalGrow.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.numericUpDown_globalGrow.Name = "numericUpDown_globalGrow";
			this.numericUpDown_globalGrow.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.numericUpDown_globalGrow.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// checkBox_AutoApply
			// 
			this.checkBox_AutoApply.Checked = true;
			this.checkBox_AutoApply.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBox_AutoApply, "checkBox_AutoApply");
			this.checkBox_AutoApply.Name = "checkBox_AutoApply";
			this.checkBox_AutoApply.UseVisualStyleBackColor = true;
			this.checkBox_AutoApply.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// checkBox_ViewExtent
			// 
			this.checkBox_ViewExtent.Checked = true;
			this.checkBox_ViewExtent.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBox_ViewExtent, "checkBox_ViewExtent");
			this.checkBox_ViewExtent.Name = "checkBox_ViewExtent";
			this.checkBox_ViewExtent.UseVisualStyleBackColor = true;
			this.checkBox_ViewExtent.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// SimpleSeedGrowSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBox_AutoApply);
			this.Controls.Add(this.checkBox_ViewExtent);
			this.Controls.Add(this.button_cellsizeDown);
			this.Controls.Add(this.button_cellsizeUp);
			this.Controls.Add(this.textBox_cellsize);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox_GrowLocal);
			this.Controls.Add(this.numericUpDown_localGrow);
			this.Controls.Add(this.checkBox_GrowGlobal);
			this.Controls.Add(this.numericUpDown_globalGrow);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimpleSeedGrowSettingsForm";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SimpleSeedGrowSettingsForm_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SimpleSeedGrowSettingsForm_KeyUp);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_localGrow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_globalGrow)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
