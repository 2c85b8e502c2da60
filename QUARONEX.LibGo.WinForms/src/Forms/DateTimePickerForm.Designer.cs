namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class DateTimePickerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblHint;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button button_OK;
        private QUARONEX.LibGo.WinForms.Controls.NullableDateTimePicker dateTimePicker1;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateTimePickerForm));
            lblHint = new System.Windows.Forms.Label();
            button_cancel = new System.Windows.Forms.Button();
            button_OK = new System.Windows.Forms.Button();
            dateTimePicker1 = new QUARONEX.LibGo.WinForms.Controls.NullableDateTimePicker();
            labelDate = new System.Windows.Forms.Label();
            labelTime = new System.Windows.Forms.Label();
            buttonNow = new System.Windows.Forms.Button();
            timeTextBox = new System.Windows.Forms.TextBox();
            SuspendLayout();
            //
            // lblHint
            //
            resources.ApplyResources(lblHint, "lblHint");
            lblHint.Name = "lblHint";
            //
            // button_cancel
            //
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            //
            // button_OK
            //
            resources.ApplyResources(button_OK, "button_OK");
            button_OK.Name = "button_OK";
            button_OK.UseVisualStyleBackColor = true;
            button_OK.Click += button_OK_Click;
            //
            // dateTimePicker1
            //
            dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(dateTimePicker1, "dateTimePicker1");
            dateTimePicker1.MinDate = new DateTime(1753, 1, 1, 0, 0, 0, 0);
            dateTimePicker1.Name = "dateTimePicker1";
            dateTimePicker1.Value = new DateTime(2025, 10, 20, 19, 8, 16, 176);
            //
            // labelDate
            //
            resources.ApplyResources(labelDate, "labelDate");
            labelDate.Name = "labelDate";
            //
            // labelTime
            //
            resources.ApplyResources(labelTime, "labelTime");
            labelTime.Name = "labelTime";
            //
            // buttonNow
            //
            resources.ApplyResources(buttonNow, "buttonNow");
            buttonNow.Name = "buttonNow";
            buttonNow.UseVisualStyleBackColor = true;
            buttonNow.Click += buttonNow_Click;
            //
            // timeTextBox
            //
            resources.ApplyResources(timeTextBox, "timeTextBox");
            timeTextBox.Name = "timeTextBox";
            //
            // DateTimePickerForm
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(timeTextBox);
            Controls.Add(buttonNow);
            Controls.Add(labelTime);
            Controls.Add(labelDate);
            Controls.Add(lblHint);
            Controls.Add(button_cancel);
            Controls.Add(button_OK);
            Controls.Add(dateTimePicker1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DateTimePickerForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label labelDate;
        private System.Windows.Forms.Label labelTime;
        private System.Windows.Forms.Button buttonNow;
        private System.Windows.Forms.TextBox timeTextBox;
    }
}
