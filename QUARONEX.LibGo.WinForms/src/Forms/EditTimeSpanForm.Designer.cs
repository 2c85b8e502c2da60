namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class EditTimeSpanForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.NumericUpDown numericUpDownDays;
        private System.Windows.Forms.Label lblDays;
        private System.Windows.Forms.NumericUpDown numericUpDownHours;
        private System.Windows.Forms.Label lblHours;
        private System.Windows.Forms.NumericUpDown numericUpDownMinutes;
        private System.Windows.Forms.Label lblMinutes;
        private System.Windows.Forms.NumericUpDown numericUpDownSeconds;
        private System.Windows.Forms.Label lblSeconds;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            numericUpDownDays = new System.Windows.Forms.NumericUpDown();
            lblDays = new System.Windows.Forms.Label();
            numericUpDownHours = new System.Windows.Forms.NumericUpDown();
            lblHours = new System.Windows.Forms.Label();
            numericUpDownMinutes = new System.Windows.Forms.NumericUpDown();
            lblMinutes = new System.Windows.Forms.Label();
            numericUpDownSeconds = new System.Windows.Forms.NumericUpDown();
            lblSeconds = new System.Windows.Forms.Label();
            btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDays).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownHours).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownMinutes).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownSeconds).BeginInit();
            SuspendLayout();
            //
            // numericUpDownDays
            //
            numericUpDownDays.DecimalPlaces = 0;
            numericUpDownDays.Location = new System.Drawing.Point(6, 6);
            numericUpDownDays.Maximum = new decimal(new int[] { 10675199, 0, 0, 0 });
            numericUpDownDays.Minimum = new decimal(new int[] { 10675199, 0, 0, -2147483648 });
            numericUpDownDays.Name = "numericUpDownDays";
            numericUpDownDays.Size = new System.Drawing.Size(76, 23);
            numericUpDownDays.TabIndex = 0;
            numericUpDownDays.ValueChanged += numericUpDown_ValueChanged;
            //
            // lblDays
            //
            lblDays.AutoSize = true;
            lblDays.Location = new System.Drawing.Point(84, 10);
            lblDays.Name = "lblDays";
            lblDays.Size = new System.Drawing.Size(20, 15);
            lblDays.Text = "d";
            //
            // numericUpDownHours
            //
            numericUpDownHours.DecimalPlaces = 0;
            numericUpDownHours.Location = new System.Drawing.Point(112, 6);
            numericUpDownHours.Maximum = new decimal(new int[] { 23, 0, 0, 0 });
            numericUpDownHours.Minimum = new decimal(new int[] { 23, 0, 0, -2147483648 });
            numericUpDownHours.Name = "numericUpDownHours";
            numericUpDownHours.Size = new System.Drawing.Size(70, 23);
            numericUpDownHours.TabIndex = 1;
            numericUpDownHours.ValueChanged += numericUpDown_ValueChanged;
            //
            // lblHours
            //
            lblHours.AutoSize = true;
            lblHours.Location = new System.Drawing.Point(184, 10);
            lblHours.Name = "lblHours";
            lblHours.Size = new System.Drawing.Size(20, 15);
            lblHours.Text = "h";
            //
            // numericUpDownMinutes
            //
            numericUpDownMinutes.DecimalPlaces = 0;
            numericUpDownMinutes.Location = new System.Drawing.Point(212, 6);
            numericUpDownMinutes.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
            numericUpDownMinutes.Minimum = new decimal(new int[] { 59, 0, 0, -2147483648 });
            numericUpDownMinutes.Name = "numericUpDownMinutes";
            numericUpDownMinutes.Size = new System.Drawing.Size(70, 23);
            numericUpDownMinutes.TabIndex = 2;
            numericUpDownMinutes.ValueChanged += numericUpDown_ValueChanged;
            //
            // lblMinutes
            //
            lblMinutes.AutoSize = true;
            lblMinutes.Location = new System.Drawing.Point(284, 10);
            lblMinutes.Name = "lblMinutes";
            lblMinutes.Size = new System.Drawing.Size(20, 15);
            lblMinutes.Text = "min";
            //
            // numericUpDownSeconds
            //
            numericUpDownSeconds.DecimalPlaces = 3;
            numericUpDownSeconds.Location = new System.Drawing.Point(312, 6);
            numericUpDownSeconds.Maximum = new decimal(new int[] { 59999, 0, 0, 196608 });
            numericUpDownSeconds.Minimum = new decimal(new int[] { 59999, 0, 0, -2147287040 });
            numericUpDownSeconds.Name = "numericUpDownSeconds";
            numericUpDownSeconds.Size = new System.Drawing.Size(70, 23);
            numericUpDownSeconds.TabIndex = 3;
            numericUpDownSeconds.ValueChanged += numericUpDown_ValueChanged;
            //
            // lblSeconds
            //
            lblSeconds.AutoSize = true;
            lblSeconds.Location = new System.Drawing.Point(384, 10);
            lblSeconds.Name = "lblSeconds";
            lblSeconds.Size = new System.Drawing.Size(20, 15);
            lblSeconds.Text = "s";
            //
            // btnClose
            //
            btnClose.Location = new System.Drawing.Point(412, 5);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(50, 25);
            btnClose.TabIndex = 4;
            btnClose.Text = "OK";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            //
            // EditTimeSpanForm
            //
            AcceptButton = btnClose;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(468, 35);
            ControlBox = false;
            Controls.Add(btnClose);
            Controls.Add(lblDays);
            Controls.Add(numericUpDownDays);
            Controls.Add(lblHours);
            Controls.Add(numericUpDownHours);
            Controls.Add(lblMinutes);
            Controls.Add(numericUpDownMinutes);
            Controls.Add(lblSeconds);
            Controls.Add(numericUpDownSeconds);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EditTimeSpanForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosed += EditTimeSpan_Closed;
            ((System.ComponentModel.ISupportInitialize)numericUpDownDays).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownHours).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownMinutes).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownSeconds).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
