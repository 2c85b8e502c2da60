/*
 * Windows Forms panel for the settings of a NoOverlapsAndOnlyWithinOtherEditConstraint: the other
 * layer, the multipart option and the gaps-only topology option. The constructor fills the
 * controls from an existing constraint, and the button lets the user pick another multipolygon
 * layer. GetFeatureEdit writes the choices back, building a new constraint when there is none or
 * when the other layer changed. IsAllowed decides whether this constraint may be offered for the
 * layer at all.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using WrappedLayerClassifiers = QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public partial class NoOverlapsAndOnlyWithinOtherEditConstraintUserControl : UserControl, IFeatureEditUserControl
    {
        /// <summary>
        /// Null when the control was opened without a constraint of exactly this type;
        /// GetFeatureEdit then creates one.
        /// </summary>
        private NoOverlapsAndOnlyWithinOtherEditConstraint featureEdit;

        /// <summary>
        /// The layer chosen in the dialog; GetFeatureEdit throws if it is still null.
        /// </summary>
        private FeatureLayer otherLayer;
        private FeatureLayer featureLayer;

        public NoOverlapsAndOnlyWithinOtherEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
        {
            this.InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.featureLayer = featureLayer;

            // An exact type match is required, so an instance of a subclass is not loaded into the
            // controls.
            if (featureEdit?.GetType() == typeof(NoOverlapsAndOnlyWithinOtherEditConstraint))
            {
                this.featureEdit = (NoOverlapsAndOnlyWithinOtherEditConstraint) featureEdit;
                this.featureEdit.Initialize(true);//otherLayer is needed here
                try
                {
                    // Any failure to resolve the layer is swallowed; otherLayer then stays null
                    // and the text box stays empty.
                    otherLayer = this.featureEdit.GetOtherLayer(false);
                }
                catch { }

                textBoxOtherLayer.Text = otherLayer?.Name;

                checkBoxPreventMultiparts.Checked = this.featureEdit.ExplodeMultiparts;
                checkBoxOnlyActivateGapsInTopoCheck.Checked = this.featureEdit.OnlyActivateGapsInTopoCheck;
            }
            // While the layer is being edited, the other layer cannot be changed here.
            if (this.featureLayer.Editing)
                buttonSelectOtherLayer.Enabled = false;
        }

        #region IFeatureEditUserControl Members

        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            if (otherLayer == null)
                throw new Exception(FeatureEditName + @": " + ResLibViewerStrings.No_Other_Layer_selected);
            
            FeatureLayer resolvedOtherLayer = null;
            try
            {
                resolvedOtherLayer = featureEdit?.GetOtherLayer(false);
            }
            catch { }
            // Layers are compared by reference. If the stored constraint points elsewhere, or
            // cannot resolve its layer, a new one is built from the layer name and the old object
            // is dropped.
            if (featureEdit == null || resolvedOtherLayer != otherLayer)
                featureEdit = new NoOverlapsAndOnlyWithinOtherEditConstraint(featureLayer.Main,
                                                                              featureLayer.FeatureTable,
                                                                              otherLayer.Name);
            // The checkboxes are copied on every call, so an existing constraint is updated in
            // place.
            featureEdit.ExplodeMultiparts = checkBoxPreventMultiparts.Checked;
            featureEdit.OnlyActivateGapsInTopoCheck = checkBoxOnlyActivateGapsInTopoCheck.Checked;

            return featureEdit;
        }

        public Type GetFeatureEditType()
        {
            return typeof(NoOverlapsAndOnlyWithinOtherEditConstraint);
        }

        public bool IsAllowed()
        {
            // Requires a supported geometry type, permission to delete features and the
            // NoOverlapEditing extension being enabled.
            return NoOverlapsAndOnlyWithinOtherEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) && featureLayer.AllowDeleteFeatures && featureLayer.Main.AppConfig.IsExtensionEnabled("NoOverlapEditing");
        }

        public string FeatureEditName
        {
            get { return ResLibViewerStrings.No_Overlaps + "; " + ResLibViewerStrings.Only_Within_Other_Layer; }
        }

        #endregion

        private void buttonSelectOtherLayer_Click(object sender, EventArgs e)
        {
            // Offers only multipolygon feature layers whose feature table is a different instance
            // from this layer's, so a table cannot be constrained by itself.
            var tr = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.featureLayer.Main.LayerGroup,
                                                           new WrappedLayerClassifiers.PredicateLayerClassifier(
                                                               l => l is FeatureLayer fl && fl.ShapeType == GeometryType.MultiPolygon && !ReferenceEquals(fl.FeatureTable, featureLayer.FeatureTable)));

            var selForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, tr, otherLayer);
            if (GuiHelpers.ShowDialogEx(selForm) == DialogResult.OK)
            {
                // Cleared first, so a selection that is not a FeatureLayer leaves both the text
                // and otherLayer empty.
                textBoxOtherLayer.Text = string.Empty;
                otherLayer = selForm.SelectedObject as FeatureLayer;
                if (otherLayer != null)
                    textBoxOtherLayer.Text = otherLayer.Name;
            }
        }
    }
}
