namespace QUARONEX.LibViewer.Forms
{
	partial class LooseEndsForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LooseEndsForm));
			this.listBox_entries = new System.Windows.Forms.ListBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.listBox_entries, "listBox_entries");
			this.listBox_entries.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listBox_entries.IntegralHeight = false;
			this.listBox_entries.Name = "listBox_entries";
			this.listBox_entries.SelectedIndexChanged += new System.EventHandler(this.listBox_entries_SelectedIndexChanged);
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			resources.ApplyResources(this.button_close, "button_close");
			this.button_close.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_close.Name = "button_close";
			this.button_close.UseVisualStyleBackColor = true;
			this.CancelButton = this.button_close;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.listBox_entries);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_close);
			this.MinimizeBox = false;
			this.Name = "LooseEndsForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.ListBox listBox_entries;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_close;
	}
}
