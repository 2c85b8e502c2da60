namespace QUARONEX.LibViewer.Forms;

partial class MergeFeatureClassesForm {

    private System.ComponentModel.IContainer? components = null;

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeFeatureClassesForm));
        this.button_start = new System.Windows.Forms.Button();
        this.btnShowHelp = new System.Windows.Forms.Button();
        this.label2 = new System.Windows.Forms.Label();
        this.button_BbrowseOutput = new System.Windows.Forms.Button();
        this.label4 = new System.Windows.Forms.Label();
        this.textBox_output = new System.Windows.Forms.TextBox();
        this.button_cancel = new System.Windows.Forms.Button();
        this.checkBox_OnlySelected = new System.Windows.Forms.CheckBox();
        this.checkBox_CreateSourceField = new System.Windows.Forms.CheckBox();
        this.textBox_SourceField = new System.Windows.Forms.TextBox();
        this.checkBox_MergeFieldsWithSameName = new System.Windows.Forms.CheckBox();
        this.checkBoxKeepFid = new System.Windows.Forms.CheckBox();
        this.selectAndSortLayersUserControl1 = new QUARONEX.LibViewer.Controls.SelectAndSortLayersUserControl();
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
        // checkBox_CreateSourceField
        // 
        resources.ApplyResources(this.checkBox_CreateSourceField, "checkBox_CreateSourceField");
        this.checkBox_CreateSourceField.Name = "checkBox_CreateSourceField";
        this.checkBox_CreateSourceField.UseVisualStyleBackColor = true;
        this.checkBox_CreateSourceField.CheckedChanged += new System.EventHandler(this.checkBox_CreateSourceField_CheckedChanged);
        // 
        // textBox_SourceField
        // 
        resources.ApplyResources(this.textBox_SourceField, "textBox_SourceField");
        this.textBox_SourceField.Name = "textBox_SourceField";
        // 
        // checkBox_MergeFieldsWithSameName
        // 
        resources.ApplyResources(this.checkBox_MergeFieldsWithSameName, "checkBox_MergeFieldsWithSameName");
        this.checkBox_MergeFieldsWithSameName.Checked = true;
        this.checkBox_MergeFieldsWithSameName.CheckState = System.Windows.Forms.CheckState.Checked;
        this.checkBox_MergeFieldsWithSameName.Name = "checkBox_MergeFieldsWithSameName";
        this.checkBox_MergeFieldsWithSameName.UseVisualStyleBackColor = true;
        // 
        // checkBoxKeepFid
        // 
        resources.ApplyResources(this.checkBoxKeepFid, "checkBoxKeepFid");
        this.checkBoxKeepFid.Name = "checkBoxKeepFid";
        this.checkBoxKeepFid.UseVisualStyleBackColor = true;
        // 
        // selectAndSortLayersUserControl1
        // 
        resources.ApplyResources(this.selectAndSortLayersUserControl1, "selectAndSortLayersUserControl1");
        this.selectAndSortLayersUserControl1.Name = "selectAndSortLayersUserControl1";
        // 
        // MergeFeatureClassesForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.selectAndSortLayersUserControl1);
        this.Controls.Add(this.checkBoxKeepFid);
        this.Controls.Add(this.checkBox_MergeFieldsWithSameName);
        this.Controls.Add(this.textBox_SourceField);
        this.Controls.Add(this.checkBox_OnlySelected);
        this.Controls.Add(this.button_cancel);
        this.Controls.Add(this.button_BbrowseOutput);
        this.Controls.Add(this.textBox_output);
        this.Controls.Add(this.btnShowHelp);
        this.Controls.Add(this.button_start);
        this.Controls.Add(this.checkBox_CreateSourceField);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label2);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "MergeFeatureClassesForm";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button button_BbrowseOutput;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox textBox_output;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.CheckBox checkBox_OnlySelected;
    private System.Windows.Forms.CheckBox checkBox_CreateSourceField;
    private System.Windows.Forms.TextBox textBox_SourceField;
    private System.Windows.Forms.CheckBox checkBox_MergeFieldsWithSameName;
    private System.Windows.Forms.CheckBox checkBoxKeepFid;
    private QUARONEX.LibViewer.Controls.SelectAndSortLayersUserControl selectAndSortLayersUserControl1;
}
