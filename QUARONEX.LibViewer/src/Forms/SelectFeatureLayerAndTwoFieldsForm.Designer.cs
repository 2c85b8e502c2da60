namespace QUARONEX.LibViewer.Forms
{
	partial class SelectFeatureLayerAndTwoFieldsForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFeatureLayerAndTwoFieldsForm));
			this.button_ok = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button_SelectLayer = new System.Windows.Forms.Button();
			this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
			this.comboBox_field1 = new System.Windows.Forms.ComboBox();
			this.label_field1 = new System.Windows.Forms.Label();
			this.comboBox_field2 = new System.Windows.Forms.ComboBox();
			this.label_field2 = new System.Windows.Forms.Label();
			this.checkBox_SelectedFeatures = new System.Windows.Forms.CheckBox();
			this.button_cancel = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.button_ok, "button_ok");
			this.button_ok.Name = "button_ok";
			this.button_ok.UseVisualStyleBackColor = true;
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
			resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
			this.button_SelectLayer.Name = "button_SelectLayer";
			this.button_SelectLayer.UseVisualStyleBackColor = true;
			this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
			this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
			this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
			this.textBox_SelectedLayer.ReadOnly = true;
			this.comboBox_field1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_field1.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_field1, "comboBox_field1");
			this.comboBox_field1.Name = "comboBox_field1";
			resources.ApplyResources(this.label_field1, "label_field1");
			this.label_field1.Name = "label_field1";
			this.comboBox_field2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_field2.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_field2, "comboBox_field2");
			this.comboBox_field2.Name = "comboBox_field2";
			resources.ApplyResources(this.label_field2, "label_field2");
			this.label_field2.Name = "label_field2";
			resources.ApplyResources(this.checkBox_SelectedFeatures, "checkBox_SelectedFeatures");
			this.checkBox_SelectedFeatures.Name = "checkBox_SelectedFeatures";
			this.checkBox_SelectedFeatures.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.checkBox_SelectedFeatures);
			this.Controls.Add(this.comboBox_field2);
			this.Controls.Add(this.label_field2);
			this.Controls.Add(this.comboBox_field1);
			this.Controls.Add(this.label_field1);
			this.Controls.Add(this.button_SelectLayer);
			this.Controls.Add(this.textBox_SelectedLayer);
			this.Controls.Add(this.button_ok);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectFeatureLayerAndTwoFieldsForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Button button_ok;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button_SelectLayer;
		private System.Windows.Forms.TextBox textBox_SelectedLayer;
		private System.Windows.Forms.ComboBox comboBox_field1;
		private System.Windows.Forms.Label label_field1;
		private System.Windows.Forms.ComboBox comboBox_field2;
		private System.Windows.Forms.Label label_field2;
		private System.Windows.Forms.CheckBox checkBox_SelectedFeatures;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button btnShowHelp;
	}
}
