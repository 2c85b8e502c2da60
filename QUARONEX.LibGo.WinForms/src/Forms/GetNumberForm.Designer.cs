namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class GetNumberForm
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
            lblName = new System.Windows.Forms.Label();
            textBoxNumber = new System.Windows.Forms.TextBox();
            checkBoxOption = new System.Windows.Forms.CheckBox();
            btnShowHelp = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // lblName
            //
            lblName.AutoSize = true;
            lblName.Location = new System.Drawing.Point(12, 12);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(50, 15);
            lblName.TabIndex = 0;
            lblName.Text = "Value:";
            //
            // textBoxNumber
            //
            textBoxNumber.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxNumber.Location = new System.Drawing.Point(12, 32);
            textBoxNumber.Name = "textBoxNumber";
            textBoxNumber.Size = new System.Drawing.Size(280, 23);
            textBoxNumber.TabIndex = 1;
            //
            // checkBoxOption
            //
            checkBoxOption.AutoSize = true;
            checkBoxOption.Location = new System.Drawing.Point(12, 63);
            checkBoxOption.Name = "checkBoxOption";
            checkBoxOption.Size = new System.Drawing.Size(70, 19);
            checkBoxOption.TabIndex = 2;
            checkBoxOption.UseVisualStyleBackColor = true;
            //
            // btnShowHelp
            //
            btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnShowHelp.Location = new System.Drawing.Point(12, 94);
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.Size = new System.Drawing.Size(24, 24);
            btnShowHelp.TabIndex = 5;
            btnShowHelp.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(136, 94);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 25);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(217, 94);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 25);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // GetNumberForm
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(304, 131);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnShowHelp);
            Controls.Add(checkBoxOption);
            Controls.Add(textBoxNumber);
            Controls.Add(lblName);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GetNumberForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox textBoxNumber;
        private System.Windows.Forms.CheckBox checkBoxOption;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
