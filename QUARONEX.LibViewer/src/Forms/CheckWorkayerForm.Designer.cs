namespace QUARONEX.LibViewer.Forms
{
	partial class CheckWorkayerForm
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
			this.label_looseEnds = new System.Windows.Forms.Label();
			this.listBox_looseEnds = new System.Windows.Forms.ListBox();
			this.button_start = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// comboBox_layer
			// 
			this.comboBox_layer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox_layer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_layer.Location = new System.Drawing.Point(12, 12);
			this.comboBox_layer.Name = "comboBox_layer";
			this.comboBox_layer.Size = new System.Drawing.Size(336, 23);
			this.comboBox_layer.TabIndex = 0;
			// 
			// label_looseEnds
			// 
			this.label_looseEnds.AutoSize = true;
			this.label_looseEnds.Location = new System.Drawing.Point(12, 45);
			this.label_looseEnds.Name = "label_looseEnds";
			// 
			// listBox_looseEnds
			// 
			this.listBox_looseEnds.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listBox_looseEnds.IntegralHeight = false;
			this.listBox_looseEnds.Location = new System.Drawing.Point(12, 64);
			this.listBox_looseEnds.Name = "listBox_looseEnds";
			this.listBox_looseEnds.Size = new System.Drawing.Size(336, 180);
			this.listBox_looseEnds.TabIndex = 1;
			// 
			// button_start
			// 
			this.button_start.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_start.Location = new System.Drawing.Point(192, 254);
			this.button_start.Name = "button_start";
			this.button_start.Size = new System.Drawing.Size(75, 23);
			this.button_start.TabIndex = 2;
			this.button_start.Text = "Start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			// 
			// button_close
			// 
			this.button_close.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_close.Location = new System.Drawing.Point(273, 254);
			this.button_close.Name = "button_close";
			this.button_close.Size = new System.Drawing.Size(75, 23);
			this.button_close.TabIndex = 3;
			this.button_close.Text = "Close";
			this.button_close.UseVisualStyleBackColor = true;
			this.button_close.Click += new System.EventHandler(this.button_close_Click);
			// 
			// btnShowHelp
			// 
			this.btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Location = new System.Drawing.Point(12, 254);
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Size = new System.Drawing.Size(24, 24);
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// CheckWorkayerForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(360, 289);
			this.Controls.Add(this.comboBox_layer);
			this.Controls.Add(this.label_looseEnds);
			this.Controls.Add(this.listBox_looseEnds);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.button_close);
			this.MinimizeBox = false;
			this.Name = "CheckWorkayerForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.ComboBox comboBox_layer;
		private System.Windows.Forms.Label label_looseEnds;
		private System.Windows.Forms.ListBox listBox_looseEnds;
		private System.Windows.Forms.Button button_start;
		private System.Windows.Forms.Button button_close;
		private System.Windows.Forms.Button btnShowHelp;
	}
}
