namespace QUARONEX.LibViewer.Forms
{
	partial class SelectDuplicateFeaturesForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDuplicateFeaturesForm));
			this.button_ok = new System.Windows.Forms.Button();
			this.checkBox_fromSelection = new System.Windows.Forms.CheckBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.clbColumns = new System.Windows.Forms.CheckedListBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox_NotSelectOneOfDuplicates = new System.Windows.Forms.CheckBox();
			this.button_none = new System.Windows.Forms.Button();
			this.button_all = new System.Windows.Forms.Button();
			this.button_inv = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.button_ok, "button_ok");
			this.button_ok.Name = "button_ok";
			this.button_ok.UseVisualStyleBackColor = true;
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			resources.ApplyResources(this.checkBox_fromSelection, "checkBox_fromSelection");
			this.checkBox_fromSelection.Name = "checkBox_fromSelection";
			this.checkBox_fromSelection.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			resources.ApplyResources(this.button_close, "button_close");
			this.button_close.Name = "button_close";
			this.button_close.UseVisualStyleBackColor = true;
			this.button_close.Click += new System.EventHandler(this.button_close_Click);
			resources.ApplyResources(this.clbColumns, "clbColumns");
			this.clbColumns.CheckOnClick = true;
			this.clbColumns.FormattingEnabled = true;
			this.clbColumns.Name = "clbColumns";
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.checkBox_NotSelectOneOfDuplicates, "checkBox_NotSelectOneOfDuplicates");
			this.checkBox_NotSelectOneOfDuplicates.Name = "checkBox_NotSelectOneOfDuplicates";
			this.checkBox_NotSelectOneOfDuplicates.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_none, "button_none");
			this.button_none.Image = ResLibViewerImages.Uncheck_All;
			this.button_none.Name = "button_none";
			this.button_none.UseVisualStyleBackColor = true;
			this.button_none.Click += new System.EventHandler(this.button_none_Click);
			resources.ApplyResources(this.button_all, "button_all");
			this.button_all.Image = ResLibViewerImages.Check_All;
			this.button_all.Name = "button_all";
			this.button_all.UseVisualStyleBackColor = true;
			this.button_all.Click += new System.EventHandler(this.button_all_Click);
			resources.ApplyResources(this.button_inv, "button_inv");
			this.button_inv.Image = ResLibViewerImages.Toggle_Checked;
			this.button_inv.Name = "button_inv";
			this.button_inv.UseVisualStyleBackColor = true;
			this.button_inv.Click += new System.EventHandler(this.button_inv_Click);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.button_inv);
			this.Controls.Add(this.button_none);
			this.Controls.Add(this.button_all);
			this.Controls.Add(this.checkBox_NotSelectOneOfDuplicates);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.clbColumns);
			this.Controls.Add(this.button_close);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.checkBox_fromSelection);
			this.Controls.Add(this.button_ok);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDuplicateFeaturesForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Button button_ok;
		private System.Windows.Forms.CheckBox checkBox_fromSelection;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_close;
		private System.Windows.Forms.CheckedListBox clbColumns;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox_NotSelectOneOfDuplicates;
		private System.Windows.Forms.Button button_none;
		private System.Windows.Forms.Button button_all;
		private System.Windows.Forms.Button button_inv;
	}
}
