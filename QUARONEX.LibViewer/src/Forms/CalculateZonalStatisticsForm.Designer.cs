namespace QUARONEX.LibViewer.Forms
{
    partial class CalculateZonalStatisticsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculateZonalStatisticsForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBox_selectedTargetFeaturesOnly = new System.Windows.Forms.CheckBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.button_SelectValueLayer = new System.Windows.Forms.Button();
            this.textBox_ValueLayer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.button_cancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBox_selectedValueFeaturesOnly = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBox_mode = new System.Windows.Forms.ComboBox();
            this.checkBox_buffer = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_size = new System.Windows.Forms.TextBox();
            this.textBoxPercentile = new System.Windows.Forms.TextBox();
            this.labelPercentile = new System.Windows.Forms.Label();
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
            // checkBox_selectedTargetFeaturesOnly
            // 
            resources.ApplyResources(this.checkBox_selectedTargetFeaturesOnly, "checkBox_selectedTargetFeaturesOnly");
            this.checkBox_selectedTargetFeaturesOnly.Name = "checkBox_selectedTargetFeaturesOnly";
            this.checkBox_selectedTargetFeaturesOnly.UseVisualStyleBackColor = true;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // textBox_SelectedLayer
            // 
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_SelectValueLayer
            // 
            resources.ApplyResources(this.button_SelectValueLayer, "button_SelectValueLayer");
            this.button_SelectValueLayer.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectValueLayer.Name = "button_SelectValueLayer";
            this.button_SelectValueLayer.UseVisualStyleBackColor = true;
            this.button_SelectValueLayer.Click += new System.EventHandler(this.button_SelectValueLayer_Click);
            // 
            // textBox_ValueLayer
            // 
            resources.ApplyResources(this.textBox_ValueLayer, "textBox_ValueLayer");
            this.textBox_ValueLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_ValueLayer.Name = "textBox_ValueLayer";
            this.textBox_ValueLayer.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // checkBox_selectedValueFeaturesOnly
            // 
            resources.ApplyResources(this.checkBox_selectedValueFeaturesOnly, "checkBox_selectedValueFeaturesOnly");
            this.checkBox_selectedValueFeaturesOnly.Name = "checkBox_selectedValueFeaturesOnly";
            this.checkBox_selectedValueFeaturesOnly.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBox_mode
            // 
            this.comboBox_mode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_mode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_mode, "comboBox_mode");
            this.comboBox_mode.Name = "comboBox_mode";
            this.comboBox_mode.SelectedIndexChanged += new System.EventHandler(this.comboBox_mode_SelectedIndexChanged);
            // 
            // checkBox_buffer
            // 
            resources.ApplyResources(this.checkBox_buffer, "checkBox_buffer");
            this.checkBox_buffer.Name = "checkBox_buffer";
            this.checkBox_buffer.UseVisualStyleBackColor = true;
            this.checkBox_buffer.CheckedChanged += new System.EventHandler(this.checkBox_buffer_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_size
            // 
            resources.ApplyResources(this.textBox_size, "textBox_size");
            this.textBox_size.Name = "textBox_size";
            // 
            // textBoxPercentile
            // 
            resources.ApplyResources(this.textBoxPercentile, "textBoxPercentile");
            this.textBoxPercentile.Name = "textBoxPercentile";
            // 
            // labelPercentile
            // 
            resources.ApplyResources(this.labelPercentile, "labelPercentile");
            this.labelPercentile.Name = "labelPercentile";
            // 
            // CalculateZonalStatisticsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelPercentile);
            this.Controls.Add(this.textBoxPercentile);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_size);
            this.Controls.Add(this.checkBox_buffer);
            this.Controls.Add(this.comboBox_mode);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkBox_selectedValueFeaturesOnly);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.button_SelectValueLayer);
            this.Controls.Add(this.textBox_ValueLayer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.checkBox_selectedTargetFeaturesOnly);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalculateZonalStatisticsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBox_selectedTargetFeaturesOnly;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_SelectValueLayer;
        private System.Windows.Forms.TextBox textBox_ValueLayer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBox_selectedValueFeaturesOnly;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBox_mode;
        private System.Windows.Forms.CheckBox checkBox_buffer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_size;
        private System.Windows.Forms.TextBox textBoxPercentile;
        private System.Windows.Forms.Label labelPercentile;
    }
}
