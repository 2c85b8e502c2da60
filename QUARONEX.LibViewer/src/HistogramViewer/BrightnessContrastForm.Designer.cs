namespace QUARONEX.LibViewer.HistogramViewer
{
    partial class BrightnessContrastForm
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
        /// Windows Form-Designer generierter Code
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrightnessContrastForm));
            trackBar_brightness = new System.Windows.Forms.TrackBar();
            trackBar_contrast = new System.Windows.Forms.TrackBar();
            button_OK = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            textBox_brightness = new System.Windows.Forms.TextBox();
            textBox_contrast = new System.Windows.Forms.TextBox();
            button_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)trackBar_brightness).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackBar_contrast).BeginInit();
            SuspendLayout();
            // 
            // trackBar_brightness
            // 
            resources.ApplyResources(trackBar_brightness, "trackBar_brightness");
            trackBar_brightness.Maximum = 100;
            trackBar_brightness.Minimum = -100;
            trackBar_brightness.Name = "trackBar_brightness";
            trackBar_brightness.TickFrequency = 100;
            trackBar_brightness.Scroll += trackBar_Scroll;
            // 
            // trackBar_contrast
            // 
            resources.ApplyResources(trackBar_contrast, "trackBar_contrast");
            trackBar_contrast.Maximum = 100;
            trackBar_contrast.Minimum = -100;
            trackBar_contrast.Name = "trackBar_contrast";
            trackBar_contrast.TickFrequency = 100;
            trackBar_contrast.Scroll += trackBar_Scroll;
            // 
            // button_OK
            // 
            resources.ApplyResources(button_OK, "button_OK");
            button_OK.Name = "button_OK";
            button_OK.UseVisualStyleBackColor = true;
            button_OK.Click += button_OK_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBox_brightness
            // 
            resources.ApplyResources(textBox_brightness, "textBox_brightness");
            textBox_brightness.Name = "textBox_brightness";
            textBox_brightness.KeyPress += textBox_brightness_KeyPress;
            textBox_brightness.Leave += textBox_brightness_Leave;
            // 
            // textBox_contrast
            // 
            resources.ApplyResources(textBox_contrast, "textBox_contrast");
            textBox_contrast.Name = "textBox_contrast";
            textBox_contrast.KeyPress += textBox_contrast_KeyPress;
            textBox_contrast.Leave += textBox_contrast_Leave;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // BrightnessContrastForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(button_cancel);
            Controls.Add(textBox_contrast);
            Controls.Add(textBox_brightness);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(button_OK);
            Controls.Add(trackBar_contrast);
            Controls.Add(trackBar_brightness);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BrightnessContrastForm";
            ((System.ComponentModel.ISupportInitialize)trackBar_brightness).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackBar_contrast).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TrackBar trackBar_brightness;
        private System.Windows.Forms.TrackBar trackBar_contrast;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_brightness;
        private System.Windows.Forms.TextBox textBox_contrast;
        private System.Windows.Forms.Button button_cancel;
    }
}
