namespace QUARONEX.LibViewer.HistogramViewer
{
    partial class MinMaxForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MinMaxForm));
            textBox_min = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            textBox_max = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            button_OK = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // textBox_min
            // 
            resources.ApplyResources(textBox_min, "textBox_min");
            textBox_min.Name = "textBox_min";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBox_max
            // 
            resources.ApplyResources(textBox_max, "textBox_max");
            textBox_max.Name = "textBox_max";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // button_OK
            // 
            button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(button_OK, "button_OK");
            button_OK.Name = "button_OK";
            button_OK.UseVisualStyleBackColor = true;
            // 
            // MinMaxForm
            // 
            AcceptButton = button_OK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(button_OK);
            Controls.Add(textBox_max);
            Controls.Add(label3);
            Controls.Add(textBox_min);
            Controls.Add(label2);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MinMaxForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textBox_min;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_max;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_OK;
    }
}
