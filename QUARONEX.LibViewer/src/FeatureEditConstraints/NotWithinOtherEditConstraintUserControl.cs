/*
 * Settings panel for a constraint against another layer, with a read-only box showing the chosen
 * layer, a button to pick it, and a multipart check box. The constructor loads an existing
 * constraint of exactly that type and resolves its other layer into the otherLayer field. The
 * button replaces that field through a tree dialog that lists only polygon layers with a different
 * feature table. GetFeatureEdit reuses the loaded constraint while it still resolves to the
 * selected layer; otherwise it builds a new one keyed by layer name, then applies the check box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class NotWithinOtherEditConstraintUserControl : UserControl, IFeatureEditUserControl
    {
        private readonly FeatureLayer featureLayer;

        private FeatureLayer otherLayer;
        private NotWithinOtherEditConstraint featureEdit;

        private IContainer components;
        private TextBox textBoxOtherLayer;
        private Button buttonSelectOtherLayer;
        private Label label1;
        private CheckBox checkBoxPreventMultiparts;

        public NotWithinOtherEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.featureLayer = featureLayer;

            // The box's Checked value is loaded below only while it is visible, so a hidden box
            // stays unchecked and GetFeatureEdit then stores false.
            checkBoxPreventMultiparts.Visible = ExplodeMultipartsFeatureEditConstraint.IsGeometryTypeSupported(this.featureLayer.ShapeType, this.featureLayer.ZAware);

            if (featureEdit?.GetType() == typeof(NotWithinOtherEditConstraint))
            {
                this.featureEdit = (NotWithinOtherEditConstraint) featureEdit;
                this.featureEdit.Initialize(true); // for getting other layer
                try
                {
                    // Any failure to resolve the layer is swallowed, which leaves otherLayer null
                    // and the text box empty.
                    otherLayer = this.featureEdit.GetOtherLayer(false);
                }
                catch
                {
                }
                textBoxOtherLayer.Text = otherLayer?.Name;

                if (checkBoxPreventMultiparts.Visible)
                {
                    checkBoxPreventMultiparts.Checked = this.featureEdit.ExplodeMultiparts;
                }
            }

            // While the layer is being edited, the other layer cannot be changed here; the box
            // only shows the current choice.
            if (this.featureLayer.Editing)
            {
                buttonSelectOtherLayer.Enabled = false;
            }
        }

        #region IFeatureEditUserControl Members
        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            // Without a selection no constraint can be produced, so this throws with the panel
            // name prefixed to the message.
            if (otherLayer == null)
            {
                throw new Exception(FeatureEditName + ": " + ResLibViewerStrings.No_Other_Layer_selected);
            }

            FeatureLayer resolvedOtherLayer = null;
            try
            {
                resolvedOtherLayer = featureEdit?.GetOtherLayer(false);
            }
            catch
            {
            }
            // A new constraint is built when none was loaded, or when the loaded one resolves to a
            // layer other than the current selection, including a null result after a failed
            // resolve. Picking another layer therefore discards the loaded instance.
            if (featureEdit == null || resolvedOtherLayer != otherLayer)
            {
                // The new constraint refers to the layer by name, which ImportFromXml also prefers
                // over the guid.
                featureEdit = new NotWithinOtherEditConstraint(featureLayer.Main, featureLayer.FeatureTable, otherLayer.Name);
            }

            featureEdit.ExplodeMultiparts = checkBoxPreventMultiparts.Checked;
            return featureEdit;
        }

        public bool IsAllowed()
        {
            return NotWithinOtherEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) && featureLayer.AllowDeleteFeatures && featureLayer.Main.AppConfig.IsExtensionEnabled(@"NoOverlapEditing");
        }

        public Type GetFeatureEditType()
        {
            return typeof(NotWithinOtherEditConstraint);
        }

        public string FeatureEditName => ResLibViewerStrings.No_Overlaps_with_Other_Layer;
        #endregion

        private void buttonSelectOtherLayer_Click(object sender, EventArgs e)
        {
            IWrappedObjectNode layersRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(featureLayer.Main.LayerGroup, new PredicateLayerClassifier(l =>
            {
                if (l is FeatureLayer layer)
                {
                    // Only polygon layers qualify. The edited layer is excluded by comparing
                    // feature tables, so any other layer over the same table is excluded too.
                    return layer.ShapeType == GeometryType.Polygon && layer.FeatureTable != featureLayer.FeatureTable;
                }
                return false;
            }));

            SelectFromTreeForm selectTableForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layersRoot, otherLayer);
            if (selectTableForm.ShowDialogEx() == DialogResult.OK)
            {
                // The text is cleared first, so a selection that is not a FeatureLayer leaves
                // otherLayer null and the box empty.
                textBoxOtherLayer.Text = string.Empty;
                otherLayer = selectTableForm.SelectedObject as FeatureLayer;
                if (otherLayer != null)
                {
                    textBoxOtherLayer.Text = otherLayer.Name;
                }
            }
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NotWithinOtherEditConstraintUserControl));
            this.textBoxOtherLayer = new TextBox();
            this.buttonSelectOtherLayer = new Button();
            this.label1 = new Label();
            this.checkBoxPreventMultiparts = new CheckBox();
            this.SuspendLayout();
            // 
            // textBoxOtherLayer
            // 
            resources.ApplyResources(this.textBoxOtherLayer, "textBoxOtherLayer");
            this.textBoxOtherLayer.BackColor = Color.FromArgb(235, 240, 245);
            this.textBoxOtherLayer.Name = "textBoxOtherLayer";
            this.textBoxOtherLayer.ReadOnly = true;
            // 
            // buttonSelectOtherLayer
            // 
            resources.ApplyResources(this.buttonSelectOtherLayer, "buttonSelectOtherLayer");
            this.buttonSelectOtherLayer.Image = ResLibViewerImages.select_layer_small;
            this.buttonSelectOtherLayer.Name = "buttonSelectOtherLayer";
            this.buttonSelectOtherLayer.UseVisualStyleBackColor = true;
            this.buttonSelectOtherLayer.Click += new EventHandler(this.buttonSelectOtherLayer_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxPreventMultiparts
            // 
            resources.ApplyResources(this.checkBoxPreventMultiparts, "checkBoxPreventMultiparts");
            this.checkBoxPreventMultiparts.Name = "checkBoxPreventMultiparts";
            this.checkBoxPreventMultiparts.UseVisualStyleBackColor = true;
            // 
            // NotWithinOtherEditConstraintUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxPreventMultiparts);
            this.Controls.Add(this.textBoxOtherLayer);
            this.Controls.Add(this.buttonSelectOtherLayer);
            this.Controls.Add(this.label1);
            this.Name = "NotWithinOtherEditConstraintUserControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
