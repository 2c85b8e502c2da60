namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class GetTextForm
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
            comboBoxAlignment = new System.Windows.Forms.ComboBox();
            textBoxText = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // comboBoxAlignment
            //
            comboBoxAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxAlignment.Location = new System.Drawing.Point(12, 12);
            comboBoxAlignment.Name = "comboBoxAlignment";
            comboBoxAlignment.Size = new System.Drawing.Size(150, 23);
            comboBoxAlignment.TabIndex = 0;
            comboBoxAlignment.SelectedIndexChanged += comboBoxAlignment_SelectedIndexChanged;
            //
            // textBoxText
            //
            textBoxText.AcceptsReturn = true;
            textBoxText.AcceptsTab = true;
            textBoxText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxText.Location = new System.Drawing.Point(12, 44);
            textBoxText.Multiline = true;
            textBoxText.Name = "textBoxText";
            textBoxText.Size = new System.Drawing.Size(520, 288);
            textBoxText.TabIndex = 1;
            //
            // btnOK
            //
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(376, 344);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 25);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(457, 344);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 25);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // GetTextForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(544, 381);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(textBoxText);
            Controls.Add(comboBoxAlignment);
            MinimumSize = new System.Drawing.Size(300, 200);
            MinimizeBox = false;
            Name = "GetTextForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.ComboBox comboBoxAlignment;
        private System.Windows.Forms.TextBox textBoxText;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
