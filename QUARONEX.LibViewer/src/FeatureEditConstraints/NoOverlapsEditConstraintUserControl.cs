/*
 * Settings panel that edits a no-overlaps constraint through two check boxes. The constructor
 * reuses the passed-in constraint only when its runtime type is exactly NoOverlapsEditConstraint;
 * otherwise it builds a fresh one for the layer. It then copies that constraint's two flags into
 * the boxes, and GetFeatureEdit writes the boxes back into the same object and returns it.
 * IsAllowed decides whether the panel may be offered for the layer at all.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class NoOverlapsEditConstraintUserControl : UserControl, IFeatureEditUserControl
    {
        private NoOverlapsEditConstraint featureEdit;
        private readonly FeatureLayer featureLayer;

        private IContainer components;
        private CheckBox checkBoxOnlyActivateGapsInTopoCheck;
        private CheckBox checkBoxPreventMultiparts;

        public NoOverlapsEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.featureLayer = featureLayer;
            // The exact type comparison means a null argument or a subclass instance is not reused
            // and falls through to a new constraint below.
            if (featureEdit?.GetType() == typeof(NoOverlapsEditConstraint))
            {
                this.featureEdit = (NoOverlapsEditConstraint)featureEdit;
            }

            if (this.featureEdit == null)
            {
                this.featureEdit = new NoOverlapsEditConstraint(featureLayer.Main, featureLayer.FeatureTable);
            }
            
            checkBoxPreventMultiparts.Checked = this.featureEdit.ExplodeMultiparts;  
            checkBoxOnlyActivateGapsInTopoCheck.Checked = this.featureEdit.OnlyActivateGapsInTopoCheck;
        }

        #region IFeatureEditUserControl Members

        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            // The check box states are copied into the constraint only here, so changes made in
            // the panel reach the object once this is called.
            this.featureEdit.OnlyActivateGapsInTopoCheck = this.checkBoxOnlyActivateGapsInTopoCheck.Checked;
            this.featureEdit.ExplodeMultiparts = this.checkBoxPreventMultiparts.Checked;
            return this.featureEdit;
        }

        public Type GetFeatureEditType()
        {
            return typeof(NoOverlapsEditConstraint);
        }

        public bool IsAllowed()
        {
            // All three must hold: the shape type and Z flag are supported, the layer permits
            // deleting features, and the NoOverlapEditing extension is enabled in the app config.
            return NoOverlapsEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) &&
                   featureLayer.AllowDeleteFeatures &&
                   featureLayer.Main.AppConfig.IsExtensionEnabled(@"NoOverlapEditing");
        }

        public string FeatureEditName => ResLibViewerStrings.No_Overlaps;
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NoOverlapsEditConstraintUserControl));
            this.checkBoxOnlyActivateGapsInTopoCheck = new CheckBox();
            this.checkBoxPreventMultiparts = new CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxOnlyActivateGapsInTopoCheck
            // 
            resources.ApplyResources(this.checkBoxOnlyActivateGapsInTopoCheck, "checkBoxOnlyActivateGapsInTopoCheck");
            this.checkBoxOnlyActivateGapsInTopoCheck.Name = "checkBoxOnlyActivateGapsInTopoCheck";
            this.checkBoxOnlyActivateGapsInTopoCheck.UseVisualStyleBackColor = true;
            // 
            // checkBoxPreventMultiparts
            // 
            resources.ApplyResources(this.checkBoxPreventMultiparts, "checkBoxPreventMultiparts");
            this.checkBoxPreventMultiparts.Name = "checkBoxPreventMultiparts";
            this.checkBoxPreventMultiparts.UseVisualStyleBackColor = true;
            // 
            // NoOverlapsEditConstraintUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxPreventMultiparts);
            this.Controls.Add(this.checkBoxOnlyActivateGapsInTopoCheck);
            this.Name = "NoOverlapsEditConstraintUserControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
