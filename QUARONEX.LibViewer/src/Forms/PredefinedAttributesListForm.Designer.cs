namespace QUARONEX.LibViewer.Forms;

partial class PredefinedAttributesListForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PredefinedAttributesListForm));
        this.ListBox = new System.Windows.Forms.ListBox();
        this.SuspendLayout();
        // 
        // ListBox
        // 
        resources.ApplyResources(this.ListBox, "ListBox");
        this.ListBox.FormattingEnabled = true;
        this.ListBox.Name = "ListBox";
        // 
        // PredefinedAttributesListForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.ListBox);
        this.Name = "PredefinedAttributesListForm";
        this.ResumeLayout(false);
    }

    internal System.Windows.Forms.ListBox ListBox;
}
