namespace QUARONEX.LibViewer.Forms
{
    partial class MeasureForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureForm));
            this.textBox_length = new System.Windows.Forms.TextBox();
            this.radioButton_length = new System.Windows.Forms.RadioButton();
            this.radioButton_area = new System.Windows.Forms.RadioButton();
            this.textBox_azimuth = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label_azimuth = new System.Windows.Forms.Label();
            this.label_length = new System.Windows.Forms.Label();
            this.label_utmZone = new System.Windows.Forms.Label();
            this.panel_area = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_periLength = new System.Windows.Forms.TextBox();
            this.comboBox_periUnit = new System.Windows.Forms.ComboBox();
            this.comboBox_arUnit = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_area = new System.Windows.Forms.TextBox();
            this.comboBox_lenUnit = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_createGraphic = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.panel_length = new System.Windows.Forms.Panel();
            this.radioButton_horizontal = new System.Windows.Forms.RadioButton();
            this.radioButton_vertical = new System.Windows.Forms.RadioButton();
            this.radioButton_direct = new System.Windows.Forms.RadioButton();
            this.button_close = new System.Windows.Forms.Button();
            this.checkBox_FeatureSelection = new System.Windows.Forms.CheckBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.panel_area.SuspendLayout();
            this.panel_length.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox_length
            // 
            this.textBox_length.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.textBox_length, "textBox_length");
            this.textBox_length.Name = "textBox_length";
            this.textBox_length.ReadOnly = true;
            // 
            // radioButton_length
            // 
            this.radioButton_length.Checked = true;
            resources.ApplyResources(this.radioButton_length, "radioButton_length");
            this.radioButton_length.Name = "radioButton_length";
            this.radioButton_length.TabStop = true;
            this.radioButton_length.UseVisualStyleBackColor = true;
            this.radioButton_length.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_area
            // 
            resources.ApplyResources(this.radioButton_area, "radioButton_area");
            this.radioButton_area.Name = "radioButton_area";
            this.radioButton_area.UseVisualStyleBackColor = true;
            this.radioButton_area.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // textBox_azimuth
            // 
            this.textBox_azimuth.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.textBox_azimuth, "textBox_azimuth");
            this.textBox_azimuth.Name = "textBox_azimuth";
            this.textBox_azimuth.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label_azimuth
            // 
            resources.ApplyResources(this.label_azimuth, "label_azimuth");
            this.label_azimuth.Name = "label_azimuth";
            // 
            // label_length
            // 
            resources.ApplyResources(this.label_length, "label_length");
            this.label_length.Name = "label_length";
            // 
            // label_utmZone
            // 
            resources.ApplyResources(this.label_utmZone, "label_utmZone");
            this.label_utmZone.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_utmZone.Name = "label_utmZone";
            // 
            // panel_area
            // 
            this.panel_area.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_area.Controls.Add(this.label3);
            this.panel_area.Controls.Add(this.textBox_periLength);
            this.panel_area.Controls.Add(this.comboBox_periUnit);
            this.panel_area.Controls.Add(this.comboBox_arUnit);
            this.panel_area.Controls.Add(this.label5);
            this.panel_area.Controls.Add(this.textBox_area);
            resources.ApplyResources(this.panel_area, "panel_area");
            this.panel_area.Name = "panel_area";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_periLength
            // 
            this.textBox_periLength.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.textBox_periLength, "textBox_periLength");
            this.textBox_periLength.Name = "textBox_periLength";
            this.textBox_periLength.ReadOnly = true;
            // 
            // comboBox_periUnit
            // 
            this.comboBox_periUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_periUnit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_periUnit, "comboBox_periUnit");
            this.comboBox_periUnit.Name = "comboBox_periUnit";
            this.comboBox_periUnit.SelectedIndexChanged += new System.EventHandler(this.comboBox_periUnit_SelectedIndexChanged);
            // 
            // comboBox_arUnit
            // 
            this.comboBox_arUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_arUnit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_arUnit, "comboBox_arUnit");
            this.comboBox_arUnit.Name = "comboBox_arUnit";
            this.comboBox_arUnit.SelectedIndexChanged += new System.EventHandler(this.comboBox_arUnit_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBox_area
            // 
            this.textBox_area.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.textBox_area, "textBox_area");
            this.textBox_area.Name = "textBox_area";
            this.textBox_area.ReadOnly = true;
            // 
            // comboBox_lenUnit
            // 
            this.comboBox_lenUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_lenUnit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_lenUnit, "comboBox_lenUnit");
            this.comboBox_lenUnit.Name = "comboBox_lenUnit";
            this.comboBox_lenUnit.SelectedIndexChanged += new System.EventHandler(this.comboBox_lenUnit_SelectedIndexChanged);
            // 
            // button_createGraphic
            // 
            resources.ApplyResources(this.button_createGraphic, "button_createGraphic");
            this.button_createGraphic.Image = ResLibViewerImages.GraphicsLineTool;
            this.button_createGraphic.Name = "button_createGraphic";
            this.toolTip1.SetToolTip(this.button_createGraphic, resources.GetString("button_createGraphic.ToolTip"));
            this.button_createGraphic.UseVisualStyleBackColor = true;
            this.button_createGraphic.Click += new System.EventHandler(this.button_createGraphic_Click);
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Image = ResLibViewerImages.refresh;
            this.buttonReset.Name = "buttonReset";
            this.toolTip1.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // panel_length
            // 
            this.panel_length.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_length.Controls.Add(this.radioButton_horizontal);
            this.panel_length.Controls.Add(this.radioButton_vertical);
            this.panel_length.Controls.Add(this.radioButton_direct);
            this.panel_length.Controls.Add(this.comboBox_lenUnit);
            this.panel_length.Controls.Add(this.textBox_length);
            this.panel_length.Controls.Add(this.label_length);
            resources.ApplyResources(this.panel_length, "panel_length");
            this.panel_length.Name = "panel_length";
            // 
            // radioButton_horizontal
            // 
            this.radioButton_horizontal.Checked = true;
            this.radioButton_horizontal.Image = ResLibViewerImages.horizontal;
            resources.ApplyResources(this.radioButton_horizontal, "radioButton_horizontal");
            this.radioButton_horizontal.Name = "radioButton_horizontal";
            this.radioButton_horizontal.TabStop = true;
            this.radioButton_horizontal.UseVisualStyleBackColor = true;
            this.radioButton_horizontal.CheckedChanged += new System.EventHandler(this.radioButton_dimension_CheckedChanged);
            // 
            // radioButton_vertical
            // 
            this.radioButton_vertical.Image = ResLibViewerImages.vertical;
            resources.ApplyResources(this.radioButton_vertical, "radioButton_vertical");
            this.radioButton_vertical.Name = "radioButton_vertical";
            this.radioButton_vertical.UseVisualStyleBackColor = true;
            this.radioButton_vertical.CheckedChanged += new System.EventHandler(this.radioButton_dimension_CheckedChanged);
            // 
            // radioButton_direct
            // 
            this.radioButton_direct.Image = ResLibViewerImages.direct;
            resources.ApplyResources(this.radioButton_direct, "radioButton_direct");
            this.radioButton_direct.Name = "radioButton_direct";
            this.radioButton_direct.UseVisualStyleBackColor = true;
            this.radioButton_direct.CheckedChanged += new System.EventHandler(this.radioButton_dimension_CheckedChanged);
            // 
            // button_close
            // 
            resources.ApplyResources(this.button_close, "button_close");
            this.button_close.Name = "button_close";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new System.EventHandler(this.button_close_Click);
            // 
            // checkBox_FeatureSelection
            // 
            resources.ApplyResources(this.checkBox_FeatureSelection, "checkBox_FeatureSelection");
            this.checkBox_FeatureSelection.Name = "checkBox_FeatureSelection";
            this.checkBox_FeatureSelection.UseVisualStyleBackColor = true;
            this.checkBox_FeatureSelection.CheckedChanged += new System.EventHandler(this.checkBox_FeatureSelection_CheckedChanged);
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
            // MeasureForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.checkBox_FeatureSelection);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.panel_length);
            this.Controls.Add(this.button_createGraphic);
            this.Controls.Add(this.panel_area);
            this.Controls.Add(this.label_utmZone);
            this.Controls.Add(this.label_azimuth);
            this.Controls.Add(this.textBox_azimuth);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioButton_area);
            this.Controls.Add(this.radioButton_length);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MeasureForm";
            this.panel_area.ResumeLayout(false);
            this.panel_area.PerformLayout();
            this.panel_length.ResumeLayout(false);
            this.panel_length.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton radioButton_length;
        private System.Windows.Forms.RadioButton radioButton_area;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label_azimuth;
        private System.Windows.Forms.Label label_length;
        private System.Windows.Forms.Label label_utmZone;
        private System.Windows.Forms.Panel panel_area;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox_arUnit;
        private System.Windows.Forms.ComboBox comboBox_lenUnit;
        private System.Windows.Forms.TextBox textBox_length;
        private System.Windows.Forms.TextBox textBox_azimuth;
        private System.Windows.Forms.TextBox textBox_area;
        private System.Windows.Forms.Button button_createGraphic;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_periLength;
        private System.Windows.Forms.ComboBox comboBox_periUnit;
        private System.Windows.Forms.Panel panel_length;
        private System.Windows.Forms.Button button_close;
        private System.Windows.Forms.CheckBox checkBox_FeatureSelection;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.RadioButton radioButton_horizontal;
        private System.Windows.Forms.RadioButton radioButton_vertical;
        private System.Windows.Forms.RadioButton radioButton_direct;
        private System.Windows.Forms.Button buttonReset;
    }
}
