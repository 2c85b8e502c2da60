using QUARONEX.LibViewer;

namespace QUARONEX.LibViewer.Forms
{
    partial class BufferFeaturesForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BufferFeaturesForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.textBox_size = new System.Windows.Forms.TextBox();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.radioButton_Buffer = new System.Windows.Forms.RadioButton();
            this.radioButton_retangle = new System.Windows.Forms.RadioButton();
            this.textBox_width = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_height = new System.Windows.Forms.TextBox();
            this.radioButton_BufferAttribute = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBox_buffersizeattribute = new System.Windows.Forms.ComboBox();
            this.checkBox_halfWidth = new System.Windows.Forms.CheckBox();
            this.checkBoxUseOutLines = new System.Windows.Forms.CheckBox();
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
            this.btnShowHelp.Image = QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // textBox_size
            // 
            resources.ApplyResources(this.textBox_size, "textBox_size");
            this.textBox_size.Name = "textBox_size";
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // button_SelectLayer
            // 
            this.button_SelectLayer.Image = QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            //
            // textBox_SelectedLayer
            //
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // radioButton_Buffer
            // 
            this.radioButton_Buffer.Checked = true;
            resources.ApplyResources(this.radioButton_Buffer, "radioButton_Buffer");
            this.radioButton_Buffer.Name = "radioButton_Buffer";
            this.radioButton_Buffer.TabStop = true;
            this.radioButton_Buffer.UseVisualStyleBackColor = true;
            this.radioButton_Buffer.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_retangle
            // 
            resources.ApplyResources(this.radioButton_retangle, "radioButton_retangle");
            this.radioButton_retangle.Name = "radioButton_retangle";
            this.radioButton_retangle.UseVisualStyleBackColor = true;
            this.radioButton_retangle.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // textBox_width
            // 
            resources.ApplyResources(this.textBox_width, "textBox_width");
            this.textBox_width.Name = "textBox_width";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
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
            // textBox_height
            // 
            resources.ApplyResources(this.textBox_height, "textBox_height");
            this.textBox_height.Name = "textBox_height";
            // 
            // radioButton_BufferAttribute
            // 
            resources.ApplyResources(this.radioButton_BufferAttribute, "radioButton_BufferAttribute");
            this.radioButton_BufferAttribute.Name = "radioButton_BufferAttribute";
            this.radioButton_BufferAttribute.UseVisualStyleBackColor = true;
            this.radioButton_BufferAttribute.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBox_buffersizeattribute
            // 
            this.comboBox_buffersizeattribute.DisplayMember = "ColumnName";
            this.comboBox_buffersizeattribute.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_buffersizeattribute, "comboBox_buffersizeattribute");
            this.comboBox_buffersizeattribute.FormattingEnabled = true;
            this.comboBox_buffersizeattribute.Name = "comboBox_buffersizeattribute";
            // 
            // checkBox_halfWidth
            // 
            resources.ApplyResources(this.checkBox_halfWidth, "checkBox_halfWidth");
            this.checkBox_halfWidth.Name = "checkBox_halfWidth";
            this.checkBox_halfWidth.UseVisualStyleBackColor = true;
            //
            // checkBoxUseOutLines
            //
            resources.ApplyResources(this.checkBoxUseOutLines, "checkBoxUseOutLines");
            this.checkBoxUseOutLines.Name = "checkBoxUseOutLines";
            this.checkBoxUseOutLines.UseVisualStyleBackColor = true;
            //
            // BufferFeaturesForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxUseOutLines);
            this.Controls.Add(this.checkBox_halfWidth);
            this.Controls.Add(this.comboBox_buffersizeattribute);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.radioButton_BufferAttribute);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBox_height);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.radioButton_retangle);
            this.Controls.Add(this.textBox_width);
            this.Controls.Add(this.radioButton_Buffer);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.textBox_size);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BufferFeaturesForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.TextBox textBox_size;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.RadioButton radioButton_Buffer;
        private System.Windows.Forms.RadioButton radioButton_retangle;
        private System.Windows.Forms.TextBox textBox_width;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_height;
        private System.Windows.Forms.RadioButton radioButton_BufferAttribute;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBox_buffersizeattribute;
        private System.Windows.Forms.CheckBox checkBox_halfWidth;
        private System.Windows.Forms.CheckBox checkBoxUseOutLines;
    }
}
