namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class SelectForm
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
            comboBoxValues = new System.Windows.Forms.ComboBox();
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
            // comboBoxValues
            //
            comboBoxValues.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            comboBoxValues.Location = new System.Drawing.Point(12, 32);
            comboBoxValues.FormattingEnabled = true;
            comboBoxValues.Name = "comboBoxValues";
            comboBoxValues.Size = new System.Drawing.Size(360, 23);
            comboBoxValues.TabIndex = 1;
            //
            // btnShowHelp
            //
            btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnShowHelp.Location = new System.Drawing.Point(12, 67);
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.Size = new System.Drawing.Size(24, 24);
            btnShowHelp.TabIndex = 4;
            btnShowHelp.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(216, 67);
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
            btnCancel.Location = new System.Drawing.Point(297, 67);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 25);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // SelectForm
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(384, 104);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnShowHelp);
            Controls.Add(comboBoxValues);
            Controls.Add(lblName);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.ComboBox comboBoxValues;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
