namespace QUARONEX.LibViewer.Forms
{
	partial class FieldStatisticsForm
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
			this.comboBox_layer = new System.Windows.Forms.ComboBox();
			this.comboBox_field = new System.Windows.Forms.ComboBox();
			this.checkBox_selected = new System.Windows.Forms.CheckBox();
			this.textBox_result = new System.Windows.Forms.TextBox();
			this.button_compute = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.comboBox_layer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_layer.Location = new System.Drawing.Point(12, 12);
			this.comboBox_layer.Name = "comboBox_layer";
			this.comboBox_layer.Size = new System.Drawing.Size(316, 23);
			this.comboBox_layer.SelectedIndexChanged += new System.EventHandler(this.comboBox_layer_SelectedIndexChanged);
			this.comboBox_field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_field.Location = new System.Drawing.Point(12, 41);
			this.comboBox_field.Name = "comboBox_field";
			this.comboBox_field.Size = new System.Drawing.Size(316, 23);
			this.checkBox_selected.AutoSize = true;
			this.checkBox_selected.Location = new System.Drawing.Point(12, 70);
			this.checkBox_selected.Name = "checkBox_selected";
			this.checkBox_selected.Text = "Selected features only";
			this.checkBox_selected.UseVisualStyleBackColor = true;
			this.textBox_result.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_result.Location = new System.Drawing.Point(12, 96);
			this.textBox_result.Multiline = true;
			this.textBox_result.Name = "textBox_result";
			this.textBox_result.ReadOnly = true;
			this.textBox_result.Size = new System.Drawing.Size(316, 110);
			this.button_compute.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_compute.Location = new System.Drawing.Point(253, 214);
			this.button_compute.Name = "button_compute";
			this.button_compute.Size = new System.Drawing.Size(75, 23);
			this.button_compute.Text = "Compute";
			this.button_compute.UseVisualStyleBackColor = true;
			this.button_compute.Click += new System.EventHandler(this.button_compute_Click);
			this.btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Location = new System.Drawing.Point(12, 214);
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Size = new System.Drawing.Size(24, 24);
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			this.AcceptButton = this.button_compute;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(340, 249);
			this.Controls.Add(this.comboBox_layer);
			this.Controls.Add(this.comboBox_field);
			this.Controls.Add(this.checkBox_selected);
			this.Controls.Add(this.textBox_result);
			this.Controls.Add(this.button_compute);
			this.Controls.Add(this.btnShowHelp);
			this.MinimizeBox = false;
			this.Name = "FieldStatisticsForm";
			this.ShowIcon = false;
			this.Text = "Field Statistics";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.ComboBox comboBox_layer;
		private System.Windows.Forms.ComboBox comboBox_field;
		private System.Windows.Forms.CheckBox checkBox_selected;
		private System.Windows.Forms.TextBox textBox_result;
		private System.Windows.Forms.Button button_compute;
		private System.Windows.Forms.Button btnShowHelp;
	}
}
