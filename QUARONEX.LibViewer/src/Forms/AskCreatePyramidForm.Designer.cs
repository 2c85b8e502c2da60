namespace QUARONEX.LibViewer.Forms
{
	partial class AskCreatePyramidForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AskCreatePyramidForm));
			this.label_question = new System.Windows.Forms.Label();
			this.label_resampling = new System.Windows.Forms.Label();
			this.comboBox_resampling = new System.Windows.Forms.ComboBox();
			this.checkBox_applyToAll = new System.Windows.Forms.CheckBox();
			this.button_yes = new System.Windows.Forms.Button();
			this.button_no = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.label_question, "label_question");
			this.label_question.Name = "label_question";
			resources.ApplyResources(this.label_resampling, "label_resampling");
			this.label_resampling.Name = "label_resampling";
			resources.ApplyResources(this.comboBox_resampling, "comboBox_resampling");
			this.comboBox_resampling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_resampling.Name = "comboBox_resampling";
			resources.ApplyResources(this.checkBox_applyToAll, "checkBox_applyToAll");
			this.checkBox_applyToAll.Name = "checkBox_applyToAll";
			this.checkBox_applyToAll.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_yes, "button_yes");
			this.button_yes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.button_yes.Name = "button_yes";
			this.button_yes.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button_no, "button_no");
			this.button_no.DialogResult = System.Windows.Forms.DialogResult.No;
			this.button_no.Name = "button_no";
			this.button_no.UseVisualStyleBackColor = true;
			this.AcceptButton = this.button_yes;
			this.CancelButton = this.button_no;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.button_no);
			this.Controls.Add(this.button_yes);
			this.Controls.Add(this.checkBox_applyToAll);
			this.Controls.Add(this.comboBox_resampling);
			this.Controls.Add(this.label_resampling);
			this.Controls.Add(this.label_question);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AskCreatePyramidForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label label_question;
		private System.Windows.Forms.Label label_resampling;
		private System.Windows.Forms.ComboBox comboBox_resampling;
		private System.Windows.Forms.CheckBox checkBox_applyToAll;
		private System.Windows.Forms.Button button_yes;
		private System.Windows.Forms.Button button_no;
	}
}
