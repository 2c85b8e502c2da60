namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    partial class CreateTimeLineVideoForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateTimeLineVideoForm));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.numHeight = new System.Windows.Forms.NumericUpDown();
            this.numWidth = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtBoxFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btn1x = new System.Windows.Forms.Button();
            this.btn4x = new System.Windows.Forms.Button();
            this.btn2x = new System.Windows.Forms.Button();
            this.btnMax = new System.Windows.Forms.Button();
            this.lblWmvQuality = new System.Windows.Forms.Label();
            this.numWmvQuality = new System.Windows.Forms.NumericUpDown();
            this.panel_wmv = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_manualSize = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDown_TotalTime = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.numericUpDown_DPI = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBox_ShowDateOnly = new System.Windows.Forms.CheckBox();
            this.checkBox_equalTimeSteps = new System.Windows.Forms.CheckBox();
            this.checkBox_showTimestampLabel = new System.Windows.Forms.CheckBox();
            this.numericUpDown_lastFrame = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btn3840 = new System.Windows.Forms.Button();
            this.btn2560 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWmvQuality)).BeginInit();
            this.panel_wmv.SuspendLayout();
            this.panel_manualSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TotalTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DPI)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_lastFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // numHeight
            // 
            resources.ApplyResources(this.numHeight, "numHeight");
            this.numHeight.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.numHeight.Minimum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.numHeight.Name = "numHeight";
            this.numHeight.Value = new decimal(new int[] {
            720,
            0,
            0,
            0});
            // 
            // numWidth
            // 
            resources.ApplyResources(this.numWidth, "numWidth");
            this.numWidth.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.numWidth.Minimum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.numWidth.Name = "numWidth";
            this.numWidth.Value = new decimal(new int[] {
            1280,
            0,
            0,
            0});
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtBoxFile
            // 
            resources.ApplyResources(this.txtBoxFile, "txtBoxFile");
            this.txtBoxFile.Name = "txtBoxFile";
            this.txtBoxFile.TextChanged += new System.EventHandler(this.txtBoxFile_TextChanged);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btn1x
            // 
            resources.ApplyResources(this.btn1x, "btn1x");
            this.btn1x.Name = "btn1x";
            this.btn1x.UseVisualStyleBackColor = true;
            this.btn1x.Click += new System.EventHandler(this.btn1x_Click);
            // 
            // btn4x
            // 
            resources.ApplyResources(this.btn4x, "btn4x");
            this.btn4x.Name = "btn4x";
            this.btn4x.UseVisualStyleBackColor = true;
            this.btn4x.Click += new System.EventHandler(this.btn4x_Click);
            // 
            // btn2x
            // 
            resources.ApplyResources(this.btn2x, "btn2x");
            this.btn2x.Name = "btn2x";
            this.btn2x.UseVisualStyleBackColor = true;
            this.btn2x.Click += new System.EventHandler(this.btn2x_Click);
            // 
            // btnMax
            // 
            resources.ApplyResources(this.btnMax, "btnMax");
            this.btnMax.Name = "btnMax";
            this.btnMax.UseVisualStyleBackColor = true;
            this.btnMax.Click += new System.EventHandler(this.btnMax_Click);
            // 
            // lblWmvQuality
            // 
            resources.ApplyResources(this.lblWmvQuality, "lblWmvQuality");
            this.lblWmvQuality.Name = "lblWmvQuality";
            // 
            // numWmvQuality
            // 
            resources.ApplyResources(this.numWmvQuality, "numWmvQuality");
            this.numWmvQuality.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numWmvQuality.Name = "numWmvQuality";
            this.numWmvQuality.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // panel_wmv
            // 
            this.panel_wmv.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_wmv.Controls.Add(this.label8);
            this.panel_wmv.Controls.Add(this.numWmvQuality);
            this.panel_wmv.Controls.Add(this.lblWmvQuality);
            resources.ApplyResources(this.panel_wmv, "panel_wmv");
            this.panel_wmv.Name = "panel_wmv";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panel_manualSize
            // 
            this.panel_manualSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_manualSize.Controls.Add(this.label1);
            this.panel_manualSize.Controls.Add(this.numHeight);
            this.panel_manualSize.Controls.Add(this.numWidth);
            this.panel_manualSize.Controls.Add(this.label2);
            resources.ApplyResources(this.panel_manualSize, "panel_manualSize");
            this.panel_manualSize.Name = "panel_manualSize";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // numericUpDown_TotalTime
            // 
            resources.ApplyResources(this.numericUpDown_TotalTime, "numericUpDown_TotalTime");
            this.numericUpDown_TotalTime.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numericUpDown_TotalTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_TotalTime.Name = "numericUpDown_TotalTime";
            this.numericUpDown_TotalTime.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numericUpDown_TotalTime.ValueChanged += new System.EventHandler(this.numericUpDown_TotalTime_ValueChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // numericUpDown_DPI
            // 
            resources.ApplyResources(this.numericUpDown_DPI, "numericUpDown_DPI");
            this.numericUpDown_DPI.Maximum = new decimal(new int[] {
            960,
            0,
            0,
            0});
            this.numericUpDown_DPI.Minimum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.numericUpDown_DPI.Name = "numericUpDown_DPI";
            this.numericUpDown_DPI.Value = new decimal(new int[] {
            96,
            0,
            0,
            0});
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.checkBox_ShowDateOnly);
            this.panel1.Controls.Add(this.checkBox_equalTimeSteps);
            this.panel1.Controls.Add(this.checkBox_showTimestampLabel);
            this.panel1.Controls.Add(this.numericUpDown_lastFrame);
            this.panel1.Controls.Add(this.label13);
            this.panel1.Controls.Add(this.label14);
            this.panel1.Controls.Add(this.label12);
            this.panel1.Controls.Add(this.numericUpDown_TotalTime);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.numericUpDown_DPI);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // checkBox_ShowDateOnly
            // 
            resources.ApplyResources(this.checkBox_ShowDateOnly, "checkBox_ShowDateOnly");
            this.checkBox_ShowDateOnly.Name = "checkBox_ShowDateOnly";
            this.checkBox_ShowDateOnly.UseVisualStyleBackColor = true;
            // 
            // checkBox_equalTimeSteps
            // 
            resources.ApplyResources(this.checkBox_equalTimeSteps, "checkBox_equalTimeSteps");
            this.checkBox_equalTimeSteps.Name = "checkBox_equalTimeSteps";
            this.checkBox_equalTimeSteps.UseVisualStyleBackColor = true;
            this.checkBox_equalTimeSteps.CheckedChanged += new System.EventHandler(this.checkBox_equalTimeSteps_CheckedChanged);
            // 
            // checkBox_showTimestampLabel
            // 
            resources.ApplyResources(this.checkBox_showTimestampLabel, "checkBox_showTimestampLabel");
            this.checkBox_showTimestampLabel.Name = "checkBox_showTimestampLabel";
            this.checkBox_showTimestampLabel.UseVisualStyleBackColor = true;
            this.checkBox_showTimestampLabel.CheckedChanged += new System.EventHandler(this.checkBox_showTimestampLabel_CheckedChanged);
            // 
            // numericUpDown_lastFrame
            // 
            this.numericUpDown_lastFrame.DecimalPlaces = 1;
            resources.ApplyResources(this.numericUpDown_lastFrame, "numericUpDown_lastFrame");
            this.numericUpDown_lastFrame.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numericUpDown_lastFrame.Name = "numericUpDown_lastFrame";
            this.numericUpDown_lastFrame.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.Extensions.TimeLine.ResLibViewerExtTimeLineImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // btn3840
            // 
            resources.ApplyResources(this.btn3840, "btn3840");
            this.btn3840.Name = "btn3840";
            this.btn3840.UseVisualStyleBackColor = true;
            this.btn3840.Click += new System.EventHandler(this.btn3840_Click);
            // 
            // btn2560
            // 
            resources.ApplyResources(this.btn2560, "btn2560");
            this.btn2560.Name = "btn2560";
            this.btn2560.UseVisualStyleBackColor = true;
            this.btn2560.Click += new System.EventHandler(this.btn2560_Click);
            // 
            // CreateTimeLineVideoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn3840);
            this.Controls.Add(this.btn2560);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.panel_manualSize);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.panel_wmv);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.btnMax);
            this.Controls.Add(this.btn2x);
            this.Controls.Add(this.btn4x);
            this.Controls.Add(this.btn1x);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtBoxFile);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateTimeLineVideoForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWmvQuality)).EndInit();
            this.panel_wmv.ResumeLayout(false);
            this.panel_manualSize.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_TotalTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DPI)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_lastFrame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.NumericUpDown numHeight;
        private System.Windows.Forms.NumericUpDown numWidth;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtBoxFile;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btn1x;
        private System.Windows.Forms.Button btn4x;
        private System.Windows.Forms.Button btn2x;
        private System.Windows.Forms.Button btnMax;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Label lblWmvQuality;
        private System.Windows.Forms.NumericUpDown numWmvQuality;
        private System.Windows.Forms.Panel panel_wmv;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel_manualSize;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDown_TotalTime;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown numericUpDown_DPI;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown numericUpDown_lastFrame;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.CheckBox checkBox_showTimestampLabel;
        private System.Windows.Forms.CheckBox checkBox_equalTimeSteps;
        private System.Windows.Forms.Button btn3840;
        private System.Windows.Forms.Button btn2560;
        private System.Windows.Forms.CheckBox checkBox_ShowDateOnly;
    }
}
