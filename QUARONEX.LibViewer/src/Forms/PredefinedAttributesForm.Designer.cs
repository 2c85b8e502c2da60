namespace QUARONEX.LibViewer.Forms;

partial class PredefinedAttributesForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PredefinedAttributesForm));
        this.button_ok = new System.Windows.Forms.Button();
        this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
        this.panel1 = new System.Windows.Forms.Panel();
        this.btnShowHelp = new System.Windows.Forms.Button();
        this.toolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
        this.toolStripButton_CopyFromSelected = new System.Windows.Forms.ToolStripButton();
        this.toolStripButton_clear = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripButton_FieldSelection = new System.Windows.Forms.ToolStripButton();
        this.panel1.SuspendLayout();
        this.toolStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // button_ok
        // 
        resources.ApplyResources(this.button_ok, "button_ok");
        this.button_ok.Name = "button_ok";
        this.button_ok.UseVisualStyleBackColor = true;
        this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
        // 
        // propertyGrid1
        // 
        resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
        this.propertyGrid1.Name = "propertyGrid1";
        this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
        this.propertyGrid1.ToolbarVisible = false;
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.btnShowHelp);
        this.panel1.Controls.Add(this.button_ok);
        this.panel1.Controls.Add(this.toolStrip1);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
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
        // toolStrip1
        // 
        resources.ApplyResources(this.toolStrip1, "toolStrip1");
        this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
        this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripButton_CopyFromSelected,
        this.toolStripButton_clear,
        this.toolStripSeparator1,
        this.toolStripButton_FieldSelection});
        this.toolStrip1.Name = "toolStrip1";
        // 
        // toolStripButton_CopyFromSelected
        // 
        this.toolStripButton_CopyFromSelected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.toolStripButton_CopyFromSelected.Image = ResLibViewerImages.CopyAttributesFromSelection;
        resources.ApplyResources(this.toolStripButton_CopyFromSelected, "toolStripButton_CopyFromSelected");
        this.toolStripButton_CopyFromSelected.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
        this.toolStripButton_CopyFromSelected.Name = "toolStripButton_CopyFromSelected";
        this.toolStripButton_CopyFromSelected.Click += new System.EventHandler(this.toolStripButton_CopyFromSelected_Click);
        // 
        // toolStripButton_clear
        // 
        this.toolStripButton_clear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.toolStripButton_clear.Image = ResLibViewerImages.ClearAttributes;
        resources.ApplyResources(this.toolStripButton_clear, "toolStripButton_clear");
        this.toolStripButton_clear.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
        this.toolStripButton_clear.Name = "toolStripButton_clear";
        this.toolStripButton_clear.Click += new System.EventHandler(this.toolStripButton_clear_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        // 
        // toolStripButton_FieldSelection
        // 
        this.toolStripButton_FieldSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.toolStripButton_FieldSelection.Image = ResLibViewerImages.Check_All;
        resources.ApplyResources(this.toolStripButton_FieldSelection, "toolStripButton_FieldSelection");
        this.toolStripButton_FieldSelection.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
        this.toolStripButton_FieldSelection.Name = "toolStripButton_FieldSelection";
        this.toolStripButton_FieldSelection.Click += new System.EventHandler(this.toolStripButton_FieldSelection_Click);
        // 
        // PredefinedAttributesForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.propertyGrid1);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "PredefinedAttributesForm";
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.toolStrip1.ResumeLayout(false);
        this.toolStrip1.PerformLayout();
        this.ResumeLayout(false);
    }

    private System.Windows.Forms.Button button_ok;
    private System.Windows.Forms.PropertyGrid propertyGrid1;
    private QUARONEX.LibGo.WinForms.Controls.ToolStripEx toolStrip1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.ToolStripButton toolStripButton_clear;
    private System.Windows.Forms.ToolStripButton toolStripButton_CopyFromSelected;
    private System.Windows.Forms.ToolStripButton toolStripButton_FieldSelection;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
}
