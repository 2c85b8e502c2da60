/*
 * Supplies the "no business rule" entry for the constraint selection form. GetFeatureEdit and
 * GetFeatureEditType both return null, and IsAllowed is always true. The form adds this entry
 * first, so it always passes the form's filter and is the fallback at index 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class BaseFeatureEditConstraintUserControl : UserControl,IFeatureEditUserControl
    {
        private IContainer components = null;

        public BaseFeatureEditConstraintUserControl()
        {
            InitializeComponent();

          
            
        }

        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            // A null result means that choosing this entry and clicking OK leaves the layer with
            // no constraint.
            return null;
        }

        public Type GetFeatureEditType()
        {
            return null;
        }

        public bool IsAllowed()
        {
            return true;
        }

        public string FeatureEditName { get { return ResLibViewerStrings.BaseFeatureEditConstraintUserControl_FeatureEditName_None; } }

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "BaseFeatureEditConstraintUserControl";
            this.Size = new Size(204, 195);
            this.ResumeLayout(false);
        }
    }
}
