namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class ExceptionForm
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
            lblMessage = new System.Windows.Forms.Label();
            textBoxDetails = new System.Windows.Forms.TextBox();
            btnCopy = new System.Windows.Forms.Button();
            btnContinue = new System.Windows.Forms.Button();
            btnQuit = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // lblMessage
            //
            lblMessage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblMessage.AutoEllipsis = true;
            lblMessage.Location = new System.Drawing.Point(12, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new System.Drawing.Size(600, 60);
            lblMessage.TabIndex = 0;
            //
            // textBoxDetails
            //
            textBoxDetails.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBoxDetails.Location = new System.Drawing.Point(12, 78);
            textBoxDetails.Multiline = true;
            textBoxDetails.Name = "textBoxDetails";
            textBoxDetails.ReadOnly = true;
            textBoxDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            textBoxDetails.Size = new System.Drawing.Size(600, 290);
            textBoxDetails.TabIndex = 1;
            textBoxDetails.WordWrap = false;
            //
            // btnCopy
            //
            btnCopy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnCopy.Location = new System.Drawing.Point(12, 380);
            btnCopy.Name = "btnCopy";
            btnCopy.Size = new System.Drawing.Size(75, 25);
            btnCopy.TabIndex = 4;
            btnCopy.Text = "Copy";
            btnCopy.UseVisualStyleBackColor = true;
            btnCopy.Click += btnCopy_Click;
            //
            // btnContinue
            //
            btnContinue.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnContinue.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            btnContinue.Location = new System.Drawing.Point(412, 380);
            btnContinue.Name = "btnContinue";
            btnContinue.Size = new System.Drawing.Size(97, 25);
            btnContinue.TabIndex = 2;
            btnContinue.Text = "Continue";
            btnContinue.UseVisualStyleBackColor = true;
            //
            // btnQuit
            //
            btnQuit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnQuit.DialogResult = System.Windows.Forms.DialogResult.Abort;
            btnQuit.Location = new System.Drawing.Point(515, 380);
            btnQuit.Name = "btnQuit";
            btnQuit.Size = new System.Drawing.Size(97, 25);
            btnQuit.TabIndex = 3;
            btnQuit.Text = "Quit";
            btnQuit.UseVisualStyleBackColor = true;
            //
            // ExceptionForm
            //
            AcceptButton = btnContinue;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnContinue;
            ClientSize = new System.Drawing.Size(624, 417);
            Controls.Add(btnQuit);
            Controls.Add(btnContinue);
            Controls.Add(btnCopy);
            Controls.Add(textBoxDetails);
            Controls.Add(lblMessage);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(400, 250);
            Name = "ExceptionForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.TextBox textBoxDetails;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnQuit;
    }
}
