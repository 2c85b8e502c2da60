namespace QUARONEX.LibViewer.Forms
{
	partial class ClickPositionForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClickPositionForm));
			this.label_x = new System.Windows.Forms.Label();
			this.textBox_x = new System.Windows.Forms.TextBox();
			this.label_y = new System.Windows.Forms.Label();
			this.textBox_y = new System.Windows.Forms.TextBox();
			this.label_z = new System.Windows.Forms.Label();
			this.textBox_z = new System.Windows.Forms.TextBox();
			this.checkBox_pick = new System.Windows.Forms.CheckBox();
			this.button_clear = new System.Windows.Forms.Button();
			this.button_close = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_x, "label_x");
			this.label_x.Name = "label_x";
			resources.ApplyResources(this.textBox_x, "textBox_x");
			this.textBox_x.Name = "textBox_x";
			this.textBox_x.Validated += new System.EventHandler(this.textBox_Validated);
			resources.ApplyResources(this.label_y, "label_y");
			this.label_y.Name = "label_y";
			resources.ApplyResources(this.textBox_y, "textBox_y");
			this.textBox_y.Name = "textBox_y";
			this.textBox_y.Validated += new System.EventHandler(this.textBox_Validated);
			resources.ApplyResources(this.label_z, "label_z");
			this.label_z.Name = "label_z";
			resources.ApplyResources(this.textBox_z, "textBox_z");
			this.textBox_z.Name = "textBox_z";
			this.textBox_z.Validated += new System.EventHandler(this.textBox_Validated);
			resources.ApplyResources(this.checkBox_pick, "checkBox_pick");
			this.checkBox_pick.Name = "checkBox_pick";
			this.checkBox_pick.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_clear, "button_clear");
			this.button_clear.Name = "button_clear";
			this.button_clear.UseVisualStyleBackColor = true;
			this.button_clear.Click += new System.EventHandler(this.button_clear_Click);
			resources.ApplyResources(this.button_close, "button_close");
			this.button_close.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_close.Name = "button_close";
			this.button_close.UseVisualStyleBackColor = true;
			this.CancelButton = this.button_close;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.button_close);
			this.Controls.Add(this.button_clear);
			this.Controls.Add(this.checkBox_pick);
			this.Controls.Add(this.textBox_z);
			this.Controls.Add(this.label_z);
			this.Controls.Add(this.textBox_y);
			this.Controls.Add(this.label_y);
			this.Controls.Add(this.textBox_x);
			this.Controls.Add(this.label_x);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ClickPositionForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label label_x;
		private System.Windows.Forms.TextBox textBox_x;
		private System.Windows.Forms.Label label_y;
		private System.Windows.Forms.TextBox textBox_y;
		private System.Windows.Forms.Label label_z;
		private System.Windows.Forms.TextBox textBox_z;
		private System.Windows.Forms.CheckBox checkBox_pick;
		private System.Windows.Forms.Button button_clear;
		private System.Windows.Forms.Button button_close;
	}
}
