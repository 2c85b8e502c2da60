namespace QUARONEX.LibViewer.Forms
{
    partial class PolygonToRasterForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygonToRasterForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.textBox_Raster = new System.Windows.Forms.TextBox();
            this.comboBox_NameField = new System.Windows.Forms.ComboBox();
            this.button_BbrowseOutput = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.button_SelectRaster = new System.Windows.Forms.Button();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.radioButton_new = new System.Windows.Forms.RadioButton();
            this.radioButton_existing = new System.Windows.Forms.RadioButton();
            this.textBox_cellsize = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_PixelType = new System.Windows.Forms.ComboBox();
            this.textBox_APY = new System.Windows.Forms.TextBox();
            this.textBox_APX = new System.Windows.Forms.TextBox();
            this.label_APY = new System.Windows.Forms.Label();
            this.label_APX = new System.Windows.Forms.Label();
            this.checkBox_UseNoDataValue = new System.Windows.Forms.CheckBox();
            this.textBox_NoDataValue = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxValueField = new System.Windows.Forms.CheckBox();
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
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // textBox_SelectedLayer
            // 
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // textBox_Raster
            // 
            this.textBox_Raster.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_Raster, "textBox_Raster");
            this.textBox_Raster.Name = "textBox_Raster";
            this.textBox_Raster.ReadOnly = true;
            // 
            // comboBox_NameField
            // 
            this.comboBox_NameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_NameField.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_NameField, "comboBox_NameField");
            this.comboBox_NameField.Name = "comboBox_NameField";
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
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // button_SelectRaster
            // 
            resources.ApplyResources(this.button_SelectRaster, "button_SelectRaster");
            this.button_SelectRaster.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.button_SelectRaster.Name = "button_SelectRaster";
            this.button_SelectRaster.UseVisualStyleBackColor = true;
            this.button_SelectRaster.Click += new System.EventHandler(this.button_SelectRaster_Click);
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // radioButton_new
            // 
            this.radioButton_new.Checked = true;
            resources.ApplyResources(this.radioButton_new, "radioButton_new");
            this.radioButton_new.Name = "radioButton_new";
            this.radioButton_new.TabStop = true;
            this.radioButton_new.UseVisualStyleBackColor = true;
            this.radioButton_new.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_existing
            // 
            resources.ApplyResources(this.radioButton_existing, "radioButton_existing");
            this.radioButton_existing.Name = "radioButton_existing";
            this.radioButton_existing.UseVisualStyleBackColor = true;
            this.radioButton_existing.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // textBox_cellsize
            // 
            resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
            this.textBox_cellsize.Name = "textBox_cellsize";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBox_PixelType
            // 
            this.comboBox_PixelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PixelType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_PixelType, "comboBox_PixelType");
            this.comboBox_PixelType.Name = "comboBox_PixelType";
            this.comboBox_PixelType.DropDown += new System.EventHandler(this.comboBox_PixelType_DropDown);
            this.comboBox_PixelType.SelectedIndexChanged += new System.EventHandler(this.comboBox_PixelType_SelectedIndexChanged);
            // 
            // textBox_APY
            // 
            resources.ApplyResources(this.textBox_APY, "textBox_APY");
            this.textBox_APY.Name = "textBox_APY";
            // 
            // textBox_APX
            // 
            resources.ApplyResources(this.textBox_APX, "textBox_APX");
            this.textBox_APX.Name = "textBox_APX";
            // 
            // label_APY
            // 
            resources.ApplyResources(this.label_APY, "label_APY");
            this.label_APY.Name = "label_APY";
            // 
            // label_APX
            // 
            resources.ApplyResources(this.label_APX, "label_APX");
            this.label_APX.Name = "label_APX";
            // 
            // checkBox_UseNoDataValue
            // 
            resources.ApplyResources(this.checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
            this.checkBox_UseNoDataValue.Checked = true;
            this.checkBox_UseNoDataValue.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
            this.checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
            this.checkBox_UseNoDataValue.CheckedChanged += new System.EventHandler(this.checkBox_UseNoDataValue_CheckedChanged);
            // 
            // textBox_NoDataValue
            // 
            resources.ApplyResources(this.textBox_NoDataValue, "textBox_NoDataValue");
            this.textBox_NoDataValue.Name = "textBox_NoDataValue";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // checkBoxValueField
            // 
            this.checkBoxValueField.Checked = true;
            this.checkBoxValueField.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxValueField, "checkBoxValueField");
            this.checkBoxValueField.Name = "checkBoxValueField";
            this.checkBoxValueField.UseVisualStyleBackColor = true;
            this.checkBoxValueField.CheckedChanged += new System.EventHandler(this.checkBoxValueField_CheckedChanged);
            // 
            // PolygonToRasterForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxValueField);
            this.Controls.Add(this.checkBox_UseNoDataValue);
            this.Controls.Add(this.textBox_NoDataValue);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBox_APY);
            this.Controls.Add(this.textBox_APX);
            this.Controls.Add(this.label_APY);
            this.Controls.Add(this.label_APX);
            this.Controls.Add(this.comboBox_PixelType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_cellsize);
            this.Controls.Add(this.radioButton_existing);
            this.Controls.Add(this.radioButton_new);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_BbrowseOutput);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.comboBox_NameField);
            this.Controls.Add(this.button_SelectRaster);
            this.Controls.Add(this.textBox_Raster);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PolygonToRasterForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_SelectRaster;
        private System.Windows.Forms.TextBox textBox_Raster;
        private System.Windows.Forms.ComboBox comboBox_NameField;
        private System.Windows.Forms.Button button_BbrowseOutput;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.RadioButton radioButton_new;
        private System.Windows.Forms.RadioButton radioButton_existing;
        private System.Windows.Forms.TextBox textBox_cellsize;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_PixelType;
        private System.Windows.Forms.TextBox textBox_APY;
        private System.Windows.Forms.TextBox textBox_APX;
        private System.Windows.Forms.Label label_APY;
        private System.Windows.Forms.Label label_APX;
        private System.Windows.Forms.CheckBox checkBox_UseNoDataValue;
        private System.Windows.Forms.TextBox textBox_NoDataValue;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkBoxValueField;
    }
}
