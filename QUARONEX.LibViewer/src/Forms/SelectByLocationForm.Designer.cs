namespace QUARONEX.LibViewer.Forms
{
    partial class SelectByLocationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectByLocationForm));
            this.button_Select = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBox_Buffer = new System.Windows.Forms.CheckBox();
            this.textBox_buffersize = new System.Windows.Forms.TextBox();
            this.radioButtonSelect = new System.Windows.Forms.RadioButton();
            this.radioButtonAdd = new System.Windows.Forms.RadioButton();
            this.radioButtonRemove = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxRelation = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxSourceOutlinesOnly = new System.Windows.Forms.CheckBox();
            this.checkBoxLocationOutlinesOnly = new System.Windows.Forms.CheckBox();
            this.checkBoxSelectedSourceFeature = new System.Windows.Forms.CheckBox();
            this.buttonSelectSourceLayer = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.checkBoxExcludeSelf = new System.Windows.Forms.CheckBox();
            this.textBox_DE9IM = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radRelAll = new System.Windows.Forms.RadioButton();
            this.radRelAny = new System.Windows.Forms.RadioButton();
            this.radRelNone = new System.Windows.Forms.RadioButton();
            this.checkBoxUnion = new System.Windows.Forms.CheckBox();
            this.buttonAdjustDe9imPattern = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Select
            // 
            resources.ApplyResources(this.button_Select, "button_Select");
            this.button_Select.Name = "button_Select";
            this.button_Select.UseVisualStyleBackColor = true;
            this.button_Select.Click += new System.EventHandler(this.button_Select_Click);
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
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // checkBox_Buffer
            // 
            resources.ApplyResources(this.checkBox_Buffer, "checkBox_Buffer");
            this.checkBox_Buffer.Name = "checkBox_Buffer";
            this.checkBox_Buffer.UseVisualStyleBackColor = true;
            this.checkBox_Buffer.CheckedChanged += new System.EventHandler(this.checkBox_Buffer_CheckedChanged);
            // 
            // textBox_buffersize
            // 
            resources.ApplyResources(this.textBox_buffersize, "textBox_buffersize");
            this.textBox_buffersize.Name = "textBox_buffersize";
            // 
            // radioButtonSelect
            // 
            this.radioButtonSelect.Checked = true;
            resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
            this.radioButtonSelect.Name = "radioButtonSelect";
            this.radioButtonSelect.TabStop = true;
            this.radioButtonSelect.UseVisualStyleBackColor = true;
            // 
            // radioButtonAdd
            // 
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.UseVisualStyleBackColor = true;
            // 
            // radioButtonRemove
            // 
            resources.ApplyResources(this.radioButtonRemove, "radioButtonRemove");
            this.radioButtonRemove.Name = "radioButtonRemove";
            this.radioButtonRemove.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonAdd);
            this.groupBox1.Controls.Add(this.radioButtonSelect);
            this.groupBox1.Controls.Add(this.radioButtonRemove);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxRelation
            // 
            this.comboBoxRelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRelation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxRelation, "comboBoxRelation");
            this.comboBoxRelation.Name = "comboBoxRelation";
            this.comboBoxRelation.SelectedIndexChanged += new System.EventHandler(this.comboBoxRelation_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxSourceOutlinesOnly
            // 
            resources.ApplyResources(this.checkBoxSourceOutlinesOnly, "checkBoxSourceOutlinesOnly");
            this.checkBoxSourceOutlinesOnly.Name = "checkBoxSourceOutlinesOnly";
            this.checkBoxSourceOutlinesOnly.UseVisualStyleBackColor = true;
            // 
            // checkBoxLocationOutlinesOnly
            // 
            resources.ApplyResources(this.checkBoxLocationOutlinesOnly, "checkBoxLocationOutlinesOnly");
            this.checkBoxLocationOutlinesOnly.Name = "checkBoxLocationOutlinesOnly";
            this.checkBoxLocationOutlinesOnly.UseVisualStyleBackColor = true;
            // 
            // checkBoxSelectedSourceFeature
            // 
            resources.ApplyResources(this.checkBoxSelectedSourceFeature, "checkBoxSelectedSourceFeature");
            this.checkBoxSelectedSourceFeature.Name = "checkBoxSelectedSourceFeature";
            this.checkBoxSelectedSourceFeature.UseVisualStyleBackColor = true;
            // 
            // buttonSelectSourceLayer
            // 
            resources.ApplyResources(this.buttonSelectSourceLayer, "buttonSelectSourceLayer");
            this.buttonSelectSourceLayer.Image = ResLibViewerImages.select_layer_small;
            this.buttonSelectSourceLayer.Name = "buttonSelectSourceLayer";
            this.buttonSelectSourceLayer.UseVisualStyleBackColor = true;
            this.buttonSelectSourceLayer.Click += new System.EventHandler(this.buttonSelectSourceLayer_Click);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            // 
            // checkBoxExcludeSelf
            // 
            resources.ApplyResources(this.checkBoxExcludeSelf, "checkBoxExcludeSelf");
            this.checkBoxExcludeSelf.Checked = true;
            this.checkBoxExcludeSelf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxExcludeSelf.Name = "checkBoxExcludeSelf";
            this.checkBoxExcludeSelf.UseVisualStyleBackColor = true;
            // 
            // textBox_DE9IM
            // 
            resources.ApplyResources(this.textBox_DE9IM, "textBox_DE9IM");
            this.textBox_DE9IM.Name = "textBox_DE9IM";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radRelAll);
            this.panel1.Controls.Add(this.radRelAny);
            this.panel1.Controls.Add(this.radRelNone);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radRelAll
            // 
            resources.ApplyResources(this.radRelAll, "radRelAll");
            this.radRelAll.Name = "radRelAll";
            this.radRelAll.UseVisualStyleBackColor = true;
            // 
            // radRelAny
            // 
            resources.ApplyResources(this.radRelAny, "radRelAny");
            this.radRelAny.Checked = true;
            this.radRelAny.Name = "radRelAny";
            this.radRelAny.TabStop = true;
            this.radRelAny.UseVisualStyleBackColor = true;
            // 
            // radRelNone
            // 
            resources.ApplyResources(this.radRelNone, "radRelNone");
            this.radRelNone.Name = "radRelNone";
            this.radRelNone.UseVisualStyleBackColor = true;
            // 
            // checkBoxUnion
            // 
            resources.ApplyResources(this.checkBoxUnion, "checkBoxUnion");
            this.checkBoxUnion.Name = "checkBoxUnion";
            this.checkBoxUnion.UseVisualStyleBackColor = true;
            this.checkBoxUnion.CheckedChanged += new System.EventHandler(this.checkBoxUnion_CheckedChanged);
            // 
            // buttonAdjustDe9imPattern
            // 
            resources.ApplyResources(this.buttonAdjustDe9imPattern, "buttonAdjustDe9imPattern");
            this.buttonAdjustDe9imPattern.Image = ResLibViewerImages.EditTargetLayer;
            this.buttonAdjustDe9imPattern.Name = "buttonAdjustDe9imPattern";
            this.buttonAdjustDe9imPattern.UseVisualStyleBackColor = true;
            this.buttonAdjustDe9imPattern.Click += new System.EventHandler(this.buttonAdjustDe9imPattern_Click);
            // 
            // SelectByLocationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonAdjustDe9imPattern);
            this.Controls.Add(this.checkBoxUnion);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textBox_DE9IM);
            this.Controls.Add(this.checkBoxExcludeSelf);
            this.Controls.Add(this.buttonSelectSourceLayer);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.checkBoxSelectedSourceFeature);
            this.Controls.Add(this.checkBoxLocationOutlinesOnly);
            this.Controls.Add(this.checkBoxSourceOutlinesOnly);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxRelation);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBox_buffersize);
            this.Controls.Add(this.checkBox_Buffer);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_Select);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectByLocationForm";
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_Select;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkBox_Buffer;
        private System.Windows.Forms.TextBox textBox_buffersize;
        private System.Windows.Forms.RadioButton radioButtonSelect;
        private System.Windows.Forms.RadioButton radioButtonAdd;
        private System.Windows.Forms.RadioButton radioButtonRemove;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxRelation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxSourceOutlinesOnly;
        private System.Windows.Forms.CheckBox checkBoxLocationOutlinesOnly;
        private System.Windows.Forms.CheckBox checkBoxSelectedSourceFeature;
        private System.Windows.Forms.Button buttonSelectSourceLayer;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.CheckBox checkBoxExcludeSelf;
        private System.Windows.Forms.TextBox textBox_DE9IM;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radRelAll;
        private System.Windows.Forms.RadioButton radRelAny;
        private System.Windows.Forms.RadioButton radRelNone;
        private System.Windows.Forms.CheckBox checkBoxUnion;
        private System.Windows.Forms.Button buttonAdjustDe9imPattern;
    }
}
