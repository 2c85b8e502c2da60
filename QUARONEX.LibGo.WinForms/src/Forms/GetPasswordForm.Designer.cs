namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class GetPasswordForm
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
            lblPassword = new System.Windows.Forms.Label();
            textBoxPassword = new System.Windows.Forms.TextBox();
            lblRepeat = new System.Windows.Forms.Label();
            textBoxRepeat = new System.Windows.Forms.TextBox();
            btnShowHelp = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // lblPassword
            //
            lblPassword.AutoSize = true;
            lblPassword.Location = new System.Drawing.Point(12, 12);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(50, 15);
            lblPassword.TabIndex = 0;
            lblPassword.Text = "Password:";
            //
            // textBoxPassword
            //
            textBoxPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxPassword.Location = new System.Drawing.Point(12, 32);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.UseSystemPasswordChar = true;
            textBoxPassword.Size = new System.Drawing.Size(360, 23);
            textBoxPassword.TabIndex = 1;
            //
            // lblRepeat
            //
            lblRepeat.AutoSize = true;
            lblRepeat.Location = new System.Drawing.Point(12, 63);
            lblRepeat.Name = "lblRepeat";
            lblRepeat.Size = new System.Drawing.Size(100, 15);
            lblRepeat.TabIndex = 2;
            lblRepeat.Text = "Repeat password:";
            //
            // textBoxRepeat
            //
            textBoxRepeat.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxRepeat.Location = new System.Drawing.Point(12, 83);
            textBoxRepeat.Name = "textBoxRepeat";
            textBoxRepeat.Size = new System.Drawing.Size(360, 23);
            textBoxRepeat.TabIndex = 3;
            textBoxRepeat.UseSystemPasswordChar = true;
            //
            // btnShowHelp
            //
            btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnShowHelp.Location = new System.Drawing.Point(12, 118);
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.Size = new System.Drawing.Size(24, 24);
            btnShowHelp.TabIndex = 6;
            btnShowHelp.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(216, 118);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 25);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(297, 118);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 25);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // GetPasswordForm
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(384, 155);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnShowHelp);
            Controls.Add(textBoxRepeat);
            Controls.Add(lblRepeat);
            Controls.Add(textBoxPassword);
            Controls.Add(lblPassword);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GetPasswordForm";
            Text = "Password";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label lblRepeat;
        private System.Windows.Forms.TextBox textBoxRepeat;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
