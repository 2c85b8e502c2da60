namespace QUARONEX.LibViewer.Forms
{
    partial class SpatialJoinForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpatialJoinForm));
            this.button_start = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_SelectInputLayer = new System.Windows.Forms.Button();
            this.textBox_InputLayer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button_BbrowseOutput = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_output = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBox_OnlySelected = new System.Windows.Forms.CheckBox();
            this.textBox_buffersize = new System.Windows.Forms.TextBox();
            this.checkBox_Buffer = new System.Windows.Forms.CheckBox();
            this.button_selectJoinLayer = new System.Windows.Forms.Button();
            this.textBox_joinLayer = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButton_OneToOne = new System.Windows.Forms.RadioButton();
            this.radioButton_OneToMany = new System.Windows.Forms.RadioButton();
            this.checkBox_keepUnjoined = new System.Windows.Forms.CheckBox();
            this.checkBoxLocationOutlinesOnly = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxRelation = new System.Windows.Forms.ComboBox();
            this.checkBox_joinselected = new System.Windows.Forms.CheckBox();
            this.checkBoxSourceOutlinesOnly = new System.Windows.Forms.CheckBox();
            this.textBox_DE9IM = new System.Windows.Forms.TextBox();
            this.buttonAdjustDe9imPattern = new System.Windows.Forms.Button();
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
            // button_SelectInputLayer
            // 
            resources.ApplyResources(this.button_SelectInputLayer, "button_SelectInputLayer");
            this.button_SelectInputLayer.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectInputLayer.Name = "button_SelectInputLayer";
            this.button_SelectInputLayer.UseVisualStyleBackColor = true;
            this.button_SelectInputLayer.Click += new System.EventHandler(this.button_SelectInput_Click);
            // 
            // textBox_InputLayer
            // 
            resources.ApplyResources(this.textBox_InputLayer, "textBox_InputLayer");
            this.textBox_InputLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_InputLayer.Name = "textBox_InputLayer";
            this.textBox_InputLayer.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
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
            // textBox_output
            // 
            resources.ApplyResources(this.textBox_output, "textBox_output");
            this.textBox_output.Name = "textBox_output";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // checkBox_OnlySelected
            // 
            resources.ApplyResources(this.checkBox_OnlySelected, "checkBox_OnlySelected");
            this.checkBox_OnlySelected.Name = "checkBox_OnlySelected";
            this.checkBox_OnlySelected.UseVisualStyleBackColor = true;
            // 
            // textBox_buffersize
            // 
            resources.ApplyResources(this.textBox_buffersize, "textBox_buffersize");
            this.textBox_buffersize.Name = "textBox_buffersize";
            // 
            // checkBox_Buffer
            // 
            resources.ApplyResources(this.checkBox_Buffer, "checkBox_Buffer");
            this.checkBox_Buffer.Name = "checkBox_Buffer";
            this.checkBox_Buffer.UseVisualStyleBackColor = true;
            this.checkBox_Buffer.CheckedChanged += new System.EventHandler(this.checkBox_Buffer_CheckedChanged);
            // 
            // button_selectJoinLayer
            // 
            resources.ApplyResources(this.button_selectJoinLayer, "button_selectJoinLayer");
            this.button_selectJoinLayer.Image = ResLibViewerImages.select_layer_small;
            this.button_selectJoinLayer.Name = "button_selectJoinLayer";
            this.button_selectJoinLayer.UseVisualStyleBackColor = true;
            this.button_selectJoinLayer.Click += new System.EventHandler(this.button_selectJoinLayer_Click);
            // 
            // textBox_joinLayer
            // 
            resources.ApplyResources(this.textBox_joinLayer, "textBox_joinLayer");
            this.textBox_joinLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_joinLayer.Name = "textBox_joinLayer";
            this.textBox_joinLayer.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButton_OneToOne
            // 
            resources.ApplyResources(this.radioButton_OneToOne, "radioButton_OneToOne");
            this.radioButton_OneToOne.Checked = true;
            this.radioButton_OneToOne.Name = "radioButton_OneToOne";
            this.radioButton_OneToOne.TabStop = true;
            this.radioButton_OneToOne.UseVisualStyleBackColor = true;
            // 
            // radioButton_OneToMany
            // 
            resources.ApplyResources(this.radioButton_OneToMany, "radioButton_OneToMany");
            this.radioButton_OneToMany.Name = "radioButton_OneToMany";
            this.radioButton_OneToMany.UseVisualStyleBackColor = true;
            // 
            // checkBox_keepUnjoined
            // 
            resources.ApplyResources(this.checkBox_keepUnjoined, "checkBox_keepUnjoined");
            this.checkBox_keepUnjoined.Name = "checkBox_keepUnjoined";
            this.checkBox_keepUnjoined.UseVisualStyleBackColor = true;
            // 
            // checkBoxLocationOutlinesOnly
            // 
            resources.ApplyResources(this.checkBoxLocationOutlinesOnly, "checkBoxLocationOutlinesOnly");
            this.checkBoxLocationOutlinesOnly.Name = "checkBoxLocationOutlinesOnly";
            this.checkBoxLocationOutlinesOnly.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxRelation
            // 
            this.comboBoxRelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRelation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxRelation, "comboBoxRelation");
            this.comboBoxRelation.Name = "comboBoxRelation";
            this.comboBoxRelation.SelectedIndexChanged += new System.EventHandler(this.comboBoxRelation_SelectedIndexChanged);
            // 
            // checkBox_joinselected
            // 
            resources.ApplyResources(this.checkBox_joinselected, "checkBox_joinselected");
            this.checkBox_joinselected.Name = "checkBox_joinselected";
            this.checkBox_joinselected.UseVisualStyleBackColor = true;
            // 
            // checkBoxSourceOutlinesOnly
            // 
            resources.ApplyResources(this.checkBoxSourceOutlinesOnly, "checkBoxSourceOutlinesOnly");
            this.checkBoxSourceOutlinesOnly.Name = "checkBoxSourceOutlinesOnly";
            this.checkBoxSourceOutlinesOnly.UseVisualStyleBackColor = true;
            // 
            // textBox_DE9IM
            // 
            resources.ApplyResources(this.textBox_DE9IM, "textBox_DE9IM");
            this.textBox_DE9IM.Name = "textBox_DE9IM";
            // 
            // buttonAdjustDe9imPattern
            // 
            resources.ApplyResources(this.buttonAdjustDe9imPattern, "buttonAdjustDe9imPattern");
            this.buttonAdjustDe9imPattern.Image = ResLibViewerImages.EditTargetLayer;
            this.buttonAdjustDe9imPattern.Name = "buttonAdjustDe9imPattern";
            this.buttonAdjustDe9imPattern.UseVisualStyleBackColor = true;
            this.buttonAdjustDe9imPattern.Click += new System.EventHandler(this.buttonAdjustDe9imPattern_Click);
            // 
            // SpatialJoinForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonAdjustDe9imPattern);
            this.Controls.Add(this.textBox_DE9IM);
            this.Controls.Add(this.checkBoxSourceOutlinesOnly);
            this.Controls.Add(this.checkBoxLocationOutlinesOnly);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBoxRelation);
            this.Controls.Add(this.checkBox_joinselected);
            this.Controls.Add(this.checkBox_keepUnjoined);
            this.Controls.Add(this.radioButton_OneToMany);
            this.Controls.Add(this.radioButton_OneToOne);
            this.Controls.Add(this.button_selectJoinLayer);
            this.Controls.Add(this.textBox_joinLayer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_buffersize);
            this.Controls.Add(this.checkBox_Buffer);
            this.Controls.Add(this.checkBox_OnlySelected);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_BbrowseOutput);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_output);
            this.Controls.Add(this.button_SelectInputLayer);
            this.Controls.Add(this.textBox_InputLayer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpatialJoinForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectInputLayer;
        private System.Windows.Forms.TextBox textBox_InputLayer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_BbrowseOutput;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_output;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBox_OnlySelected;
        private System.Windows.Forms.TextBox textBox_buffersize;
        private System.Windows.Forms.CheckBox checkBox_Buffer;
        private System.Windows.Forms.Button button_selectJoinLayer;
        private System.Windows.Forms.TextBox textBox_joinLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButton_OneToOne;
        private System.Windows.Forms.RadioButton radioButton_OneToMany;
        private System.Windows.Forms.CheckBox checkBox_keepUnjoined;
        private System.Windows.Forms.CheckBox checkBoxLocationOutlinesOnly;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxRelation;
        private System.Windows.Forms.CheckBox checkBox_joinselected;
        private System.Windows.Forms.CheckBox checkBoxSourceOutlinesOnly;
        private System.Windows.Forms.TextBox textBox_DE9IM;
        private System.Windows.Forms.Button buttonAdjustDe9imPattern;
    }
}
