namespace QUARONEX.LibViewer.Forms
{
	partial class LoadOsmDataForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadOsmDataForm));
			this.label_url = new System.Windows.Forms.Label();
			this.textBox_url = new System.Windows.Forms.TextBox();
			this.label_file = new System.Windows.Forms.Label();
			this.textBox_file = new System.Windows.Forms.TextBox();
			this.button_browse = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_load = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_url, "label_url");
			this.label_url.AutoSize = true;
			this.label_url.Name = "label_url";
			resources.ApplyResources(this.textBox_url, "textBox_url");
			this.textBox_url.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_url.Name = "textBox_url";
			resources.ApplyResources(this.label_file, "label_file");
			this.label_file.AutoSize = true;
			this.label_file.Name = "label_file";
			resources.ApplyResources(this.textBox_file, "textBox_file");
			this.textBox_file.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_file.Name = "textBox_file";
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			this.button_browse.Name = "button_browse";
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
			resources.ApplyResources(this.button_load, "button_load");
			this.button_load.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_load.UseVisualStyleBackColor = true;
			this.button_load.Click += new System.EventHandler(this.button_load_Click);
			this.button_load.Name = "button_load";
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			this.button_cancel.Name = "button_cancel";
			this.AcceptButton = this.button_load;
			this.CancelButton = this.button_cancel;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label_url);
			this.Controls.Add(this.textBox_url);
			this.Controls.Add(this.label_file);
			this.Controls.Add(this.textBox_file);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_load);
			this.Controls.Add(this.button_cancel);
			this.MinimizeBox = false;
			this.Name = "LoadOsmDataForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label label_url;
		private System.Windows.Forms.TextBox textBox_url;
		private System.Windows.Forms.Label label_file;
		private System.Windows.Forms.TextBox textBox_file;
		private System.Windows.Forms.Button button_browse;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_load;
		private System.Windows.Forms.Button button_cancel;
	}
}
