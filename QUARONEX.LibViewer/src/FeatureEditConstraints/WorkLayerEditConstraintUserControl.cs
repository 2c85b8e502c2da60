/*
 * Edits a WorkLayerEditConstraint with a single loose-ends checkbox. An existing constraint of
 * exactly that type is kept and its flag shown; GetFeatureEdit writes the checkbox back into that
 * same object, or into one created on first call, and returns it.
 */
using System;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public partial class WorkLayerEditConstraintUserControl : System.Windows.Forms.UserControl, IFeatureEditUserControl
    {
        #region Members

        /// <summary>
        /// Null until a matching constraint is loaded or GetFeatureEdit first runs; later calls
        /// reuse it.
        /// </summary>
        private WorkLayerEditConstraint featureEdit = null;
        private Layer.FeatureLayer featureLayer;

        #endregion

        #region Constructors
        
        public WorkLayerEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, Layer.FeatureLayer featureLayer)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.featureLayer = featureLayer;

            if (featureEdit?.GetType() == typeof(WorkLayerEditConstraint))
            {
                this.featureEdit = (WorkLayerEditConstraint)featureEdit;

                checkBoxShowLooseEnds.Checked = this.featureEdit.ShowLooseEnds;
            }
        }
        #endregion

        #region IFeatureEditUserControl Members

        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            // Unlike the split panel, this changes and returns the existing instance instead of
            // building a new one each time.
            featureEdit ??= new WorkLayerEditConstraint(featureLayer.Main, featureLayer.FeatureTable);
            featureEdit.ShowLooseEnds = checkBoxShowLooseEnds.Checked;
            return featureEdit;
        }

        public Type GetFeatureEditType()
        {
            return typeof(WorkLayerEditConstraint);
        }

        public bool IsAllowed()
        {
            // Both the geometry check and the WorklayerEditing extension must pass.
            return WorkLayerEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) && featureLayer.Main.AppConfig.IsExtensionEnabled("WorklayerEditing");
        }

        public string FeatureEditName => ResLibViewerStrings.Worklayer;

        #endregion
    }
}
