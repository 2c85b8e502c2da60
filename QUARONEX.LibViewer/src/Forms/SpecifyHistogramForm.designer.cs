using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    partial class SpecifyHistogramForm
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpecifyHistogramForm));
            button_ok = new Button();
            textBox_min = new TextBox();
            label1 = new Label();
            btnShowHelp = new Button();
            button_cancel = new Button();
            textBox_max = new TextBox();
            label2 = new Label();
            textBox_binCount = new TextBox();
            label3 = new Label();
            SuspendLayout();
            // 
            // button_ok
            // 
            resources.ApplyResources(button_ok, "button_ok");
            button_ok.Name = "button_ok";
            button_ok.UseVisualStyleBackColor = true;
            button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // textBox_min
            // 
            resources.ApplyResources(textBox_min, "textBox_min");
            textBox_min.Name = "textBox_min";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.DialogResult = DialogResult.Cancel;
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // textBox_max
            // 
            resources.ApplyResources(textBox_max, "textBox_max");
            textBox_max.Name = "textBox_max";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBox_binCount
            // 
            resources.ApplyResources(textBox_binCount, "textBox_binCount");
            textBox_binCount.Name = "textBox_binCount";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // SpecifyHistogramForm
            // 
            resources.ApplyResources(this, "$this");
            AcceptButton = button_ok;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = button_cancel;
            Controls.Add(textBox_binCount);
            Controls.Add(label3);
            Controls.Add(textBox_max);
            Controls.Add(label2);
            Controls.Add(button_cancel);
            Controls.Add(btnShowHelp);
            Controls.Add(button_ok);
            Controls.Add(textBox_min);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SpecifyHistogramForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Button button_ok;
        private TextBox textBox_min;
        private Label label1;
        private Button btnShowHelp;
        private Button button_cancel;
        private TextBox textBox_max;
        private Label label2;
        private TextBox textBox_binCount;
        private Label label3;
    }
}
