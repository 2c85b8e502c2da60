namespace QUARONEX.LibViewer.Forms
{
	partial class SelectWorkingUnitForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectWorkingUnitForm));
			this.label_column = new System.Windows.Forms.Label();
			this.comboBox_workingUnit = new System.Windows.Forms.ComboBox();
			this.button_ok = new System.Windows.Forms.Button();
			this.button_ignore = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_column, "label_column");
			this.label_column.Name = "label_column";
			resources.ApplyResources(this.comboBox_workingUnit, "comboBox_workingUnit");
			this.comboBox_workingUnit.Name = "comboBox_workingUnit";
			resources.ApplyResources(this.button_ok, "button_ok");
			this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_ok.Name = "button_ok";
			this.button_ok.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_ignore, "button_ignore");
			this.button_ignore.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.button_ignore.Name = "button_ignore";
			this.button_ignore.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.button_ok;
			this.CancelButton = this.button_cancel;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_ignore);
			this.Controls.Add(this.button_ok);
			this.Controls.Add(this.comboBox_workingUnit);
			this.Controls.Add(this.label_column);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectWorkingUnitForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label label_column;
		private System.Windows.Forms.ComboBox comboBox_workingUnit;
		private System.Windows.Forms.Button button_ok;
		private System.Windows.Forms.Button button_ignore;
		private System.Windows.Forms.Button button_cancel;
	}
}
