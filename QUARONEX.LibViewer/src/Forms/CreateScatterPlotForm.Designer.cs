namespace QUARONEX.LibViewer.Forms
{
	partial class CreateScatterPlotForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateScatterPlotForm));
			this.comboBox_layer = new System.Windows.Forms.ComboBox();
			this.label_x = new System.Windows.Forms.Label();
			this.comboBox_x = new System.Windows.Forms.ComboBox();
			this.label_y = new System.Windows.Forms.Label();
			this.comboBox_y = new System.Windows.Forms.ComboBox();
			this.checkBox_selected = new System.Windows.Forms.CheckBox();
			this.pictureBox_plot = new System.Windows.Forms.PictureBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_create = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.comboBox_layer, "comboBox_layer");
			this.comboBox_layer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_layer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox_layer.SelectedIndexChanged += new System.EventHandler(this.comboBox_layer_SelectedIndexChanged);
			this.comboBox_layer.Name = "comboBox_layer";
			resources.ApplyResources(this.label_x, "label_x");
			this.label_x.AutoSize = true;
			this.label_x.Name = "label_x";
			resources.ApplyResources(this.comboBox_x, "comboBox_x");
			this.comboBox_x.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_x.Name = "comboBox_x";
			resources.ApplyResources(this.label_y, "label_y");
			this.label_y.AutoSize = true;
			this.label_y.Name = "label_y";
			resources.ApplyResources(this.comboBox_y, "comboBox_y");
			this.comboBox_y.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_y.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox_y.Name = "comboBox_y";
			resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
			this.checkBox_selected.AutoSize = true;
			this.checkBox_selected.UseVisualStyleBackColor = true;
			this.checkBox_selected.Name = "checkBox_selected";
			resources.ApplyResources(this.pictureBox_plot, "pictureBox_plot");
			this.pictureBox_plot.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox_plot.BackColor = System.Drawing.Color.White;
			this.pictureBox_plot.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_plot.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_plot_Paint);
			this.pictureBox_plot.Name = "pictureBox_plot";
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
			resources.ApplyResources(this.button_create, "button_create");
			this.button_create.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_create.UseVisualStyleBackColor = true;
			this.button_create.Click += new System.EventHandler(this.button_create_Click);
			this.button_create.Name = "button_create";
			resources.ApplyResources(this.button_close, "button_close");
			this.button_close.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_close.UseVisualStyleBackColor = true;
			this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_close.Name = "button_close";
			this.AcceptButton = this.button_create;
			this.CancelButton = this.button_close;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBox_layer);
			this.Controls.Add(this.label_x);
			this.Controls.Add(this.comboBox_x);
			this.Controls.Add(this.label_y);
			this.Controls.Add(this.comboBox_y);
			this.Controls.Add(this.checkBox_selected);
			this.Controls.Add(this.pictureBox_plot);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_create);
			this.Controls.Add(this.button_close);
			this.MinimizeBox = false;
			this.Name = "CreateScatterPlotForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.ComboBox comboBox_layer;
		private System.Windows.Forms.Label label_x;
		private System.Windows.Forms.ComboBox comboBox_x;
		private System.Windows.Forms.Label label_y;
		private System.Windows.Forms.ComboBox comboBox_y;
		private System.Windows.Forms.CheckBox checkBox_selected;
		private System.Windows.Forms.PictureBox pictureBox_plot;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_create;
		private System.Windows.Forms.Button button_close;
	}
}
