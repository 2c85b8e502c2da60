using System;

namespace QUARONEX.LibViewer.Forms
{
    partial class SplitVectorLayerForm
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SplitVectorLayerForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_SelectLayer1 = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_Output = new System.Windows.Forms.TextBox();
            this.button_BrowseOutput = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer2 = new System.Windows.Forms.TextBox();
            this.button_SelectLayer2 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.checkBox_selected2 = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectLines = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer1
            // 
            resources.ApplyResources(this.button_SelectLayer1, "button_SelectLayer1");
            this.button_SelectLayer1.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer1.Name = "button_SelectLayer1";
            this.button_SelectLayer1.UseVisualStyleBackColor = true;
            this.button_SelectLayer1.Click += new System.EventHandler(this.button_SelectLayer1_Click);
            // 
            // textBox_SelectedLayer1
            // 
            resources.ApplyResources(this.textBox_SelectedLayer1, "textBox_SelectedLayer1");
            this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            this.textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
            this.textBox_SelectedLayer1.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_Output
            // 
            resources.ApplyResources(this.textBox_Output, "textBox_Output");
            this.textBox_Output.Name = "textBox_Output";
            // 
            // button_BrowseOutput
            // 
            resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
            this.button_BrowseOutput.Name = "button_BrowseOutput";
            this.button_BrowseOutput.UseVisualStyleBackColor = true;
            this.button_BrowseOutput.Click += new System.EventHandler(this.button_BrowseOutput_Click);
            // 
            // textBox_SelectedLayer2
            // 
            resources.ApplyResources(this.textBox_SelectedLayer2, "textBox_SelectedLayer2");
            this.textBox_SelectedLayer2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            this.textBox_SelectedLayer2.Name = "textBox_SelectedLayer2";
            this.textBox_SelectedLayer2.ReadOnly = true;
            // 
            // button_SelectLayer2
            // 
            resources.ApplyResources(this.button_SelectLayer2, "button_SelectLayer2");
            this.button_SelectLayer2.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer2.Name = "button_SelectLayer2";
            this.button_SelectLayer2.UseVisualStyleBackColor = true;
            this.button_SelectLayer2.Click += new System.EventHandler(this.button_SelectLayer2_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // checkBox_selected2
            // 
            resources.ApplyResources(this.checkBox_selected2, "checkBox_selected2");
            this.checkBox_selected2.Name = "checkBox_selected2";
            this.checkBox_selected2.UseVisualStyleBackColor = true;
            // 
            // checkBoxConnectLines
            // 
            resources.ApplyResources(this.checkBoxConnectLines, "checkBoxConnectLines");
            this.checkBoxConnectLines.Name = "checkBoxConnectLines";
            this.checkBoxConnectLines.UseVisualStyleBackColor = true;
            // 
            // SplitVectorLayerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxConnectLines);
            this.Controls.Add(this.checkBox_selected2);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.textBox_SelectedLayer2);
            this.Controls.Add(this.button_SelectLayer2);
            this.Controls.Add(this.button_BrowseOutput);
            this.Controls.Add(this.textBox_Output);
            this.Controls.Add(this.textBox_SelectedLayer1);
            this.Controls.Add(this.button_SelectLayer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplitVectorLayerForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectLayer1;
        private System.Windows.Forms.TextBox textBox_SelectedLayer1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_Output;
        private System.Windows.Forms.Button button_BrowseOutput;
        private System.Windows.Forms.TextBox textBox_SelectedLayer2;
        private System.Windows.Forms.Button button_SelectLayer2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.CheckBox checkBox_selected2;
        private System.Windows.Forms.CheckBox checkBoxConnectLines;
    }
}
