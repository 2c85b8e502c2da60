namespace QUARONEX.LibViewer.Forms
{
    partial class FeatureClassSplitByAttributeForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureClassSplitByAttributeForm));
            this.button_start = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.button_SelectInputLayer = new System.Windows.Forms.Button();
            this.textBox_InputLayer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_NameField = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.button_BbrowseOutput = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_folder = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBoxCreateSeparateDirectories = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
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
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // button_SelectInputLayer
            // 
            this.button_SelectInputLayer.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectInputLayer, "button_SelectInputLayer");
            this.button_SelectInputLayer.Name = "button_SelectInputLayer";
            this.button_SelectInputLayer.UseVisualStyleBackColor = true;
            this.button_SelectInputLayer.Click += new System.EventHandler(this.button_SelectInput_Click);
            // 
            // textBox_InputLayer
            // 
            this.textBox_InputLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_InputLayer, "textBox_InputLayer");
            this.textBox_InputLayer.Name = "textBox_InputLayer";
            this.textBox_InputLayer.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBox_NameField
            // 
            this.comboBox_NameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_NameField.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_NameField, "comboBox_NameField");
            this.comboBox_NameField.Name = "comboBox_NameField";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // button_BbrowseOutput
            // 
            resources.ApplyResources(this.button_BbrowseOutput, "button_BbrowseOutput");
            this.button_BbrowseOutput.Name = "button_BbrowseOutput";
            this.button_BbrowseOutput.UseVisualStyleBackColor = true;
            this.button_BbrowseOutput.Click += new System.EventHandler(this.button_BbrowseOutput_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_folder
            // 
            resources.ApplyResources(this.textBox_folder, "textBox_folder");
            this.textBox_folder.Name = "textBox_folder";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // checkBoxCreateSeparateDirectories
            // 
            resources.ApplyResources(this.checkBoxCreateSeparateDirectories, "checkBoxCreateSeparateDirectories");
            this.checkBoxCreateSeparateDirectories.Name = "checkBoxCreateSeparateDirectories";
            this.checkBoxCreateSeparateDirectories.UseVisualStyleBackColor = true;
            // 
            // FeatureClassSplitByAttributeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxCreateSeparateDirectories);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_BbrowseOutput);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_folder);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBox_NameField);
            this.Controls.Add(this.button_SelectInputLayer);
            this.Controls.Add(this.textBox_InputLayer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeatureClassSplitByAttributeForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_SelectInputLayer;
        private System.Windows.Forms.TextBox textBox_InputLayer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_NameField;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_BbrowseOutput;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_folder;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBoxCreateSeparateDirectories;
    }
}
