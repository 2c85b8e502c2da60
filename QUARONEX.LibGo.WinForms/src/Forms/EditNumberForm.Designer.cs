namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class EditNumberForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.NumericUpDown numericUpDown1;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditNumberForm));
            trackBar1 = new System.Windows.Forms.TrackBar();
            btnClose = new System.Windows.Forms.Button();
            numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)trackBar1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDown1).BeginInit();
            SuspendLayout();
            //
            // trackBar1
            //
            resources.ApplyResources(trackBar1, "trackBar1");
            trackBar1.Maximum = 200;
            trackBar1.Name = "trackBar1";
            trackBar1.TickFrequency = 50;
            trackBar1.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            trackBar1.ValueChanged += trackBar1_ValueChanged;
            //
            // btnClose
            //
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.Name = "btnClose";
            btnClose.Click += btnClose_Click;
            //
            // numericUpDown1
            //
            resources.ApplyResources(numericUpDown1, "numericUpDown1");
            numericUpDown1.DecimalPlaces = 3;
            numericUpDown1.Name = "numericUpDown1";
            numericUpDown1.ValueChanged += numericUpDown1_ValueChanged;
            //
            // EditNumberForm
            //
            AcceptButton = btnClose;
            resources.ApplyResources(this, "$this");
            ControlBox = false;
            Controls.Add(numericUpDown1);
            Controls.Add(btnClose);
            Controls.Add(trackBar1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EditNumberForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosed += EditNumeric_Closed;
            ((System.ComponentModel.ISupportInitialize)trackBar1).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDown1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
