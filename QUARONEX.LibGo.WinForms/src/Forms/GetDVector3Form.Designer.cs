namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class GetDVector3Form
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
            lblInfo = new System.Windows.Forms.Label();
            lblX = new System.Windows.Forms.Label();
            textBoxX = new System.Windows.Forms.TextBox();
            lblY = new System.Windows.Forms.Label();
            textBoxY = new System.Windows.Forms.TextBox();
            lblZ = new System.Windows.Forms.Label();
            textBoxZ = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // lblInfo
            //
            lblInfo.AutoSize = true;
            lblInfo.Location = new System.Drawing.Point(12, 12);
            lblInfo.MaximumSize = new System.Drawing.Size(292, 0);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new System.Drawing.Size(0, 15);
            lblInfo.TabIndex = 0;
            lblInfo.Visible = false;
            //
            // lblX
            //
            lblX.AutoSize = true;
            lblX.Location = new System.Drawing.Point(12, 15);
            lblX.Name = "lblX";
            lblX.Size = new System.Drawing.Size(17, 15);
            lblX.TabIndex = 1;
            lblX.Text = "X:";
            //
            // textBoxX
            //
            textBoxX.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxX.Location = new System.Drawing.Point(40, 12);
            textBoxX.Name = "textBoxX";
            textBoxX.Size = new System.Drawing.Size(264, 23);
            textBoxX.TabIndex = 2;
            //
            // lblY
            //
            lblY.AutoSize = true;
            lblY.Location = new System.Drawing.Point(12, 44);
            lblY.Name = "lblY";
            lblY.Size = new System.Drawing.Size(17, 15);
            lblY.TabIndex = 3;
            lblY.Text = "Y:";
            //
            // textBoxY
            //
            textBoxY.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxY.Location = new System.Drawing.Point(40, 41);
            textBoxY.Name = "textBoxY";
            textBoxY.Size = new System.Drawing.Size(264, 23);
            textBoxY.TabIndex = 4;
            //
            // lblZ
            //
            lblZ.AutoSize = true;
            lblZ.Location = new System.Drawing.Point(12, 73);
            lblZ.Name = "lblZ";
            lblZ.Size = new System.Drawing.Size(17, 15);
            lblZ.TabIndex = 5;
            lblZ.Text = "Z:";
            //
            // textBoxZ
            //
            textBoxZ.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxZ.Location = new System.Drawing.Point(40, 70);
            textBoxZ.Name = "textBoxZ";
            textBoxZ.Size = new System.Drawing.Size(264, 23);
            textBoxZ.TabIndex = 6;
            //
            // btnOK
            //
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(148, 105);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 25);
            btnOK.TabIndex = 7;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(229, 105);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 25);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // GetDVector3Form
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(316, 142);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(textBoxZ);
            Controls.Add(lblZ);
            Controls.Add(textBoxY);
            Controls.Add(lblY);
            Controls.Add(textBoxX);
            Controls.Add(lblX);
            Controls.Add(lblInfo);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GetDVector3Form";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblX;
        private System.Windows.Forms.TextBox textBoxX;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.TextBox textBoxY;
        private System.Windows.Forms.Label lblZ;
        private System.Windows.Forms.TextBox textBoxZ;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
