namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class SortObjectsInListForm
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
            listBoxObjects = new System.Windows.Forms.ListBox();
            btnUp = new System.Windows.Forms.Button();
            btnDown = new System.Windows.Forms.Button();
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
            lblName.Text = "Objects:";
            //
            // listBoxObjects
            //
            listBoxObjects.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            listBoxObjects.IntegralHeight = false;
            listBoxObjects.Location = new System.Drawing.Point(12, 32);
            listBoxObjects.Name = "listBoxObjects";
            listBoxObjects.Size = new System.Drawing.Size(279, 260);
            listBoxObjects.TabIndex = 1;
            //
            // btnUp
            //
            btnUp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnUp.Location = new System.Drawing.Point(297, 32);
            btnUp.Name = "btnUp";
            btnUp.Size = new System.Drawing.Size(75, 25);
            btnUp.TabIndex = 2;
            btnUp.Text = "Up";
            btnUp.UseVisualStyleBackColor = true;
            btnUp.Click += btnUp_Click;
            //
            // btnDown
            //
            btnDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnDown.Location = new System.Drawing.Point(297, 63);
            btnDown.Name = "btnDown";
            btnDown.Size = new System.Drawing.Size(75, 25);
            btnDown.TabIndex = 3;
            btnDown.Text = "Down";
            btnDown.UseVisualStyleBackColor = true;
            btnDown.Click += btnDown_Click;
            //
            // btnShowHelp
            //
            btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnShowHelp.Location = new System.Drawing.Point(12, 304);
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.Size = new System.Drawing.Size(24, 24);
            btnShowHelp.TabIndex = 6;
            btnShowHelp.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(216, 304);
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
            btnCancel.Location = new System.Drawing.Point(297, 304);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 25);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // SortObjectsInListForm
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(384, 341);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnShowHelp);
            Controls.Add(btnDown);
            Controls.Add(btnUp);
            Controls.Add(listBoxObjects);
            Controls.Add(lblName);
            MinimizeBox = false;
            Name = "SortObjectsInListForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.ListBox listBoxObjects;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
