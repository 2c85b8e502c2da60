namespace QUARONEX.LibViewer.Forms
{
    partial class DragExtentForm
    {
        private System.ComponentModel.IContainer? components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DragExtentForm));
            this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
            this.SuspendLayout();
            // 
            // extentControl1
            // 
            this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.extentControl1.DefaultExtent = null;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            this.extentControl1.SpatialReference = null;
            // 
            // DragExtentForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.extentControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DragExtentForm";
            this.ResumeLayout(false);
        }

        private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
    }
}
