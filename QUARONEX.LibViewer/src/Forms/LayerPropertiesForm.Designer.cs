using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    partial class LayerPropertiesForm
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

        #region Designer Methods
        private void InitializeComponent()
        {
            this.propertyGrid_symbology = new PropertyGrid();
            this.SuspendLayout();
            // 
            // propertyGrid_symbology
            // 
            this.propertyGrid_symbology.Dock = DockStyle.Fill;
            this.propertyGrid_symbology.Location = new Point(0, 0);
            this.propertyGrid_symbology.Name = "propertyGrid_symbology";
            this.propertyGrid_symbology.PropertySort = PropertySort.Categorized;
            this.propertyGrid_symbology.Size = new Size(324, 662);
            this.propertyGrid_symbology.TabIndex = 3;
            this.propertyGrid_symbology.ToolbarVisible = false;
            this.propertyGrid_symbology.PropertyValueChanged += propertyGrid_symbology_PropertyValueChanged;
        // 
        // LayerPropertiesForm
        // 
        this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(324, 662);
            this.Controls.Add(this.propertyGrid_symbology);
            this.HideOnClose = true;
            this.MinimizeBox = false;
            this.Name = "LayerPropertiesForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Properties";
            this.ResumeLayout(false);

        }
        #endregion

        #region Controls
        private PropertyGrid propertyGrid_symbology;
        #endregion
    }
}
