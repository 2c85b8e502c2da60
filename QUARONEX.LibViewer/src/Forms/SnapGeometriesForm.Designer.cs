namespace QUARONEX.LibViewer.Forms;

partial class SnapGeometriesForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SnapGeometriesForm));
        this.button_start = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.btnShowHelp = new System.Windows.Forms.Button();
        this.button_cancel = new System.Windows.Forms.Button();
        this.button_BrowseOutput = new System.Windows.Forms.Button();
        this.textBox_Output = new System.Windows.Forms.TextBox();
        this.checkBoxLogProblems = new System.Windows.Forms.CheckBox();
        this.label2 = new System.Windows.Forms.Label();
        this.textBox_Tolerance = new System.Windows.Forms.TextBox();
        this.checkBox_selected = new System.Windows.Forms.CheckBox();
        this.label3 = new System.Windows.Forms.Label();
        this.selectAndSortLayersUserControl1 = new QUARONEX.LibViewer.Controls.SelectAndSortLayersUserControl();
        this.checkBox_UseStrictSnap = new System.Windows.Forms.CheckBox();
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
        // button_cancel
        // 
        resources.ApplyResources(this.button_cancel, "button_cancel");
        this.button_cancel.Name = "button_cancel";
        this.button_cancel.UseVisualStyleBackColor = true;
        this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
        // 
        // button_BrowseOutput
        // 
        resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
        this.button_BrowseOutput.Name = "button_BrowseOutput";
        this.button_BrowseOutput.UseVisualStyleBackColor = true;
        this.button_BrowseOutput.Click += new System.EventHandler(this.button_BrowseOutput_Click);
        // 
        // textBox_Output
        // 
        resources.ApplyResources(this.textBox_Output, "textBox_Output");
        this.textBox_Output.Name = "textBox_Output";
        // 
        // checkBoxLogProblems
        // 
        this.checkBoxLogProblems.Checked = true;
        this.checkBoxLogProblems.CheckState = System.Windows.Forms.CheckState.Checked;
        resources.ApplyResources(this.checkBoxLogProblems, "checkBoxLogProblems");
        this.checkBoxLogProblems.Name = "checkBoxLogProblems";
        this.checkBoxLogProblems.UseVisualStyleBackColor = true;
        this.checkBoxLogProblems.CheckedChanged += new System.EventHandler(this.checkBoxLogProblems_CheckedChanged);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // textBox_Tolerance
        // 
        resources.ApplyResources(this.textBox_Tolerance, "textBox_Tolerance");
        this.textBox_Tolerance.Name = "textBox_Tolerance";
        // 
        // checkBox_selected
        // 
        resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
        this.checkBox_selected.Name = "checkBox_selected";
        this.checkBox_selected.UseVisualStyleBackColor = true;
        // 
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        // 
        // selectAndSortLayersUserControl1
        // 
        resources.ApplyResources(this.selectAndSortLayersUserControl1, "selectAndSortLayersUserControl1");
        this.selectAndSortLayersUserControl1.Name = "selectAndSortLayersUserControl1";
        // 
        // checkBox_UseStrictSnap
        // 
        resources.ApplyResources(this.checkBox_UseStrictSnap, "checkBox_UseStrictSnap");
        this.checkBox_UseStrictSnap.Checked = true;
        this.checkBox_UseStrictSnap.CheckState = System.Windows.Forms.CheckState.Checked;
        this.checkBox_UseStrictSnap.Name = "checkBox_UseStrictSnap";
        this.checkBox_UseStrictSnap.UseVisualStyleBackColor = true;
        // 
        // SnapGeometriesForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.checkBox_UseStrictSnap);
        this.Controls.Add(this.selectAndSortLayersUserControl1);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.checkBox_selected);
        this.Controls.Add(this.textBox_Tolerance);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.checkBoxLogProblems);
        this.Controls.Add(this.button_BrowseOutput);
        this.Controls.Add(this.textBox_Output);
        this.Controls.Add(this.button_cancel);
        this.Controls.Add(this.btnShowHelp);
        this.Controls.Add(this.button_start);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SnapGeometriesForm";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.Button button_BrowseOutput;
    private System.Windows.Forms.TextBox textBox_Output;
    private System.Windows.Forms.CheckBox checkBoxLogProblems;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBox_Tolerance;
    private System.Windows.Forms.CheckBox checkBox_selected;
    private System.Windows.Forms.Label label3;
    private QUARONEX.LibViewer.Controls.SelectAndSortLayersUserControl selectAndSortLayersUserControl1;
    private System.Windows.Forms.CheckBox checkBox_UseStrictSnap;
}
