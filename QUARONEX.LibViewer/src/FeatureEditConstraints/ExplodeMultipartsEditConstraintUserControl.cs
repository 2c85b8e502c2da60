/*
 * Editor panel for the multipart-exploding constraint in the constraint selection form. The
 * constructor stores the layer, and it reuses the passed constraint only when that constraint is
 * exactly an ExplodeMultipartsFeatureEditConstraint. GetFeatureEdit returns that instance, or
 * builds a new one with ExplodeMultiparts set to true and keeps it. IsAllowed decides whether the
 * form lists this entry at all.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class ExplodeMultipartsEditConstraintUserControl : UserControl,IFeatureEditUserControl
    {
        private FeatureLayer featureLayer;
        private ExplodeMultipartsFeatureEditConstraint featureEdit;
        private IContainer components = null;

        public ExplodeMultipartsEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
        {
            InitializeComponent();

            this.FixDpiScalingIssues();

            this.featureLayer = featureLayer;

            // This compares exact types, so a null constraint or one of any other type, including
            // a subclass, leaves featureEdit null and a new one is built later.
            if (featureEdit?.GetType() == typeof(ExplodeMultipartsFeatureEditConstraint))
                this.featureEdit = (ExplodeMultipartsFeatureEditConstraint)featureEdit;
        }

        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            if (featureEdit == null)
                featureEdit = new ExplodeMultipartsFeatureEditConstraint(featureLayer.Main, featureLayer.FeatureTable) {
                    ExplodeMultiparts = true
                };
            return featureEdit;
        }

        public bool IsAllowed()
        {
            // All three conditions must hold: the layer has polygon geometry, it allows feature
            // deletion, and the NoOverlapEditing extension is enabled.
            return ExplodeMultipartsFeatureEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) && featureLayer.AllowDeleteFeatures && featureLayer.Main.AppConfig.IsExtensionEnabled("NoOverlapEditing");
        }

        public Type GetFeatureEditType()
        {
            return typeof(ExplodeMultipartsFeatureEditConstraint);
        }

        public string FeatureEditName { get { return ResLibViewerStrings.Prevent_multiparts; } }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExplodeMultipartsEditConstraintUserControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "ExplodeMultipartsEditConstraintUserControl";
            this.ResumeLayout(false);
        }
    }
}
