namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class DatePickerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatePickerForm));
            dtpDate = new System.Windows.Forms.DateTimePicker();
            button_OK = new System.Windows.Forms.Button();
            button_cancel = new System.Windows.Forms.Button();
            lblHint = new System.Windows.Forms.Label();
            SuspendLayout();
            //
            // dtpDate
            //
            dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(dtpDate, "dtpDate");
            dtpDate.Name = "dtpDate";
            //
            // button_OK
            //
            resources.ApplyResources(button_OK, "button_OK");
            button_OK.Name = "button_OK";
            button_OK.UseVisualStyleBackColor = true;
            button_OK.Click += button_OK_Click;
            //
            // button_cancel
            //
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            //
            // lblHint
            //
            resources.ApplyResources(lblHint, "lblHint");
            lblHint.Name = "lblHint";
            //
            // DatePickerForm
            //
            this.AcceptButton = button_OK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = button_cancel;
            Controls.Add(lblHint);
            Controls.Add(button_cancel);
            Controls.Add(button_OK);
            Controls.Add(dtpDate);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DatePickerForm";
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Label lblHint;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.DateTimePicker dtpDate;
    }
}
