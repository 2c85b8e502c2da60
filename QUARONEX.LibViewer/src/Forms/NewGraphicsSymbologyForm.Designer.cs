namespace QUARONEX.LibViewer.Forms;

partial class NewGraphicsSymbologyForm {

    private System.ComponentModel.IContainer? components = null;

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
        this.propertyGrid_symbology = new System.Windows.Forms.PropertyGrid();
        this.SuspendLayout();
        // 
        // propertyGrid_symbology
        // 
        this.propertyGrid_symbology.Dock = System.Windows.Forms.DockStyle.Fill;
        this.propertyGrid_symbology.Location = new System.Drawing.Point(0, 0);
        this.propertyGrid_symbology.Name = "propertyGrid_symbology";
        this.propertyGrid_symbology.PropertySort = System.Windows.Forms.PropertySort.Categorized;
        this.propertyGrid_symbology.Size = new System.Drawing.Size(324, 301);
        this.propertyGrid_symbology.TabIndex = 3;
        this.propertyGrid_symbology.ToolbarVisible = false;
        this.propertyGrid_symbology.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_symbology_PropertyValueChanged);
        // 
        // NewGraphicsSymbologyForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.ClientSize = new System.Drawing.Size(324, 301);
        this.Controls.Add(this.propertyGrid_symbology);
        this.HideOnClose = true;
        this.MinimizeBox = false;
        this.Name = "NewGraphicsSymbologyForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Properties";
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.PropertyGrid propertyGrid_symbology;
}
