namespace QUARONEX.LibViewer.Forms
{
	partial class ManageCredentialsForm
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
			this.manageCredentialsControl = new QUARONEX.LibGo.WinForms.Controls.ManageCredentialsControl();
			this.button_close = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// manageCredentialsControl
			// 
			this.manageCredentialsControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.manageCredentialsControl.Location = new System.Drawing.Point(12, 12);
			this.manageCredentialsControl.Name = "manageCredentialsControl";
			this.manageCredentialsControl.Size = new System.Drawing.Size(396, 260);
			this.manageCredentialsControl.TabIndex = 0;
			// 
			// button_close
			// 
			this.button_close.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_close.Location = new System.Drawing.Point(333, 282);
			this.button_close.Name = "button_close";
			this.button_close.Size = new System.Drawing.Size(75, 23);
			this.button_close.TabIndex = 1;
			this.button_close.Text = "Close";
			this.button_close.UseVisualStyleBackColor = true;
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
			this.btnShowHelp.Location = new System.Drawing.Point(12, 282);
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Size = new System.Drawing.Size(24, 24);
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// ManageCredentialsForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.button_close;
			this.ClientSize = new System.Drawing.Size(420, 317);
			this.Controls.Add(this.manageCredentialsControl);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_close);
			this.MinimizeBox = false;
			this.Name = "ManageCredentialsForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manage Credentials";
			this.ResumeLayout(false);
		}
		#endregion

		private QUARONEX.LibGo.WinForms.Controls.ManageCredentialsControl manageCredentialsControl;
		private System.Windows.Forms.Button button_close;
		private System.Windows.Forms.Button btnShowHelp;
	}
}
