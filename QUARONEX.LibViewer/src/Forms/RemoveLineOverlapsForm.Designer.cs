namespace QUARONEX.LibViewer.Forms
{
    partial class RemoveLineOverlapsForm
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveLineOverlapsForm));
            button_start = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            btnShowHelp = new System.Windows.Forms.Button();
            button_SelectLayer = new System.Windows.Forms.Button();
            textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            button_cancel = new System.Windows.Forms.Button();
            checkBoxPreventMultipart = new System.Windows.Forms.CheckBox();
            extentControl1 = new Controls.ExtentControl();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += button_start_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
            button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            button_SelectLayer.Name = "button_SelectLayer";
            button_SelectLayer.UseVisualStyleBackColor = true;
            button_SelectLayer.Click += button_SelectLayer_Click;
            // 
            // textBox_SelectedLayer
            // 
            resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
            textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // checkBoxPreventMultipart
            // 
            resources.ApplyResources(checkBoxPreventMultipart, "checkBoxPreventMultipart");
            checkBoxPreventMultipart.Name = "checkBoxPreventMultipart";
            checkBoxPreventMultipart.UseVisualStyleBackColor = true;
            // 
            // extentControl1
            // 
            extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(extentControl1, "extentControl1");
            extentControl1.Name = "extentControl1";
            // 
            // RemoveLineOverlapsForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(extentControl1);
            Controls.Add(checkBoxPreventMultipart);
            Controls.Add(button_cancel);
            Controls.Add(textBox_SelectedLayer);
            Controls.Add(button_SelectLayer);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RemoveLineOverlapsForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBoxPreventMultipart;
        private Controls.ExtentControl extentControl1;
    }
}
