namespace QUARONEX.LibViewer.Forms
{
	partial class AdjustCutlineForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustCutlineForm));
			this.label_info = new System.Windows.Forms.Label();
			this.button_ok = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_info, "label_info");
			this.label_info.Name = "label_info";
			resources.ApplyResources(this.button_ok, "button_ok");
			this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_ok.Name = "button_ok";
			this.button_ok.UseVisualStyleBackColor = true;
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.button_ok;
			this.CancelButton = this.button_cancel;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label_info);
			this.Controls.Add(this.button_ok);
			this.Controls.Add(this.button_cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdjustCutlineForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Label label_info;
		private System.Windows.Forms.Button button_ok;
		private System.Windows.Forms.Button button_cancel;
	}
}
