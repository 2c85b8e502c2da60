/*
 * A WinForms panel that edits a constraint limiting a feature layer's edits to lie within another
 * polygon layer. The constructor loads a passed OnlyWithinOtherEditConstraint into the text box
 * and checkbox. The select button then replaces otherLayer through a tree dialog. GetFeatureEdit
 * turns that state back into a constraint, reusing or replacing the held instance. IsAllowed and
 * GetFeatureEditType let the host decide whether the panel applies and which constraint type it
 * produces.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using WrappedObjectNodes = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using WrappedLayerClassifiers = QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.FeatureEditConstraints;

public class OnlyWithinOtherEditConstraintUserControl : UserControl, IFeatureEditUserControl
{
    private FeatureLayer featureLayer;

    /// <summary>
    /// The containing layer. It is null until it is resolved from the passed constraint or picked
    /// in the dialog, and GetFeatureEdit refuses to build a constraint while it is null.
    /// </summary>
    private FeatureLayer otherLayer;

    /// <summary>
    /// Null when no matching constraint was passed in. After a GetFeatureEdit call it holds the
    /// instance that call returned, so later calls can reuse it.
    /// </summary>
    private OnlyWithinOtherEditConstraint? featureEdit;

    private IContainer components;

    private TextBox textBoxOtherLayer;

    private Button buttonSelectOtherLayer;

    private Label label1;

    private CheckBox checkBoxPreventMultiparts;

    public OnlyWithinOtherEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        this.featureLayer = featureLayer;
        // The multipart option is offered only for geometry types that
        // ExplodeMultipartsFeatureEditConstraint supports, judged from the layer's shape type and
        // Z awareness.
        checkBoxPreventMultiparts.Visible = ExplodeMultipartsFeatureEditConstraint.IsGeometryTypeSupported(this.featureLayer.ShapeType, this.featureLayer.ZAware);
        // The exact type is compared, so a subclass instance leaves the fields empty.
        if (featureEdit?.GetType() == typeof(OnlyWithinOtherEditConstraint))
        {
            this.featureEdit = (OnlyWithinOtherEditConstraint)featureEdit;
            this.featureEdit.Initialize(true);
            // If the other layer cannot be resolved, it stays null, the text box stays empty, and
            // GetFeatureEdit throws until a layer is picked.
            try
            {
                otherLayer = this.featureEdit.GetOtherLayer(false);
            }
            catch
            {
            }
            textBoxOtherLayer.Text = otherLayer?.Name;
            // A hidden checkbox stays unchecked, so GetFeatureEdit then stores false.
            if (checkBoxPreventMultiparts.Visible)
            {
                checkBoxPreventMultiparts.Checked = this.featureEdit.ExplodeMultiparts;
            }
        }
        // While the layer is being edited, the chosen other layer cannot be changed.
        if (this.featureLayer.Editing)
        {
            buttonSelectOtherLayer.Enabled = false;
        }
    }

    public BaseFeatureEditConstraint GetFeatureEdit()
    {
        if (otherLayer == null)
        {
            throw new Exception(FeatureEditName + ": " + ResLibViewerStrings.No_Other_Layer_selected);
        }

        // A new constraint is built only when none was passed in or the picked layer differs from
        // the one it resolves. Otherwise the existing instance is reused, and ExplodeMultiparts is
        // always overwritten from the checkbox.
        FeatureLayer? resolvedOtherLayer = null;
        try
        {
            resolvedOtherLayer = featureEdit?.GetOtherLayer(false);
        }
        catch
        {
        }
        if (featureEdit == null || resolvedOtherLayer != otherLayer)
        {
            // The new constraint refers to the other layer by its name, not by the layer object,
            // and is bound to the edited layer's feature table.
            featureEdit = new OnlyWithinOtherEditConstraint(featureLayer.Main, featureLayer.FeatureTable, otherLayer.Name);
        }

        featureEdit.ExplodeMultiparts = checkBoxPreventMultiparts.Checked;
        return featureEdit;
    }

    public bool IsAllowed()
    {
        // All three conditions must hold: the constraint supports the geometry type, the layer
        // allows deleting features, and the NoOverlapEditing extension is enabled in the
        // application configuration.
        return OnlyWithinOtherEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) && featureLayer.AllowDeleteFeatures && featureLayer.Main.AppConfig.IsExtensionEnabled("NoOverlapEditing");
    }

    public Type GetFeatureEditType()
    {
        return typeof(OnlyWithinOtherEditConstraint);
    }

    public string FeatureEditName => ResLibViewerStrings.Only_Within_Other_Layer;

    private void buttonSelectOtherLayer_Click(object sender, EventArgs e)
    {
        // Only polygon layers with a different feature table are offered, so a layer cannot be
        // constrained to itself.
        WrappedObjectNodes.RootWrappedObjectNode rootWrappedObjectNode = WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(featureLayer.Main.LayerGroup, new WrappedLayerClassifiers.PredicateLayerClassifier((INode l) => l is FeatureLayer { ShapeType: GeometryType.Polygon } featureLayer2 && featureLayer2.FeatureTable != featureLayer.FeatureTable), null);
        // The current otherLayer, which may be null, is handed to the dialog together with the
        // filtered layer tree.
        SelectFromTreeForm selectFromTreeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootWrappedObjectNode, otherLayer);
        if (GuiHelpers.ShowDialogEx(selectFromTreeForm) == DialogResult.OK)
        {
            // Cleared first, so picking something that is not a feature layer leaves the field
            // empty.
            textBoxOtherLayer.Text = "";
            otherLayer = selectFromTreeForm.SelectedObject as FeatureLayer;
            if (otherLayer != null)
            {
                textBoxOtherLayer.Text = otherLayer.Name;
            }
        }
    }

    /// <summary>
    /// Designer components are released only when disposing from code. Base disposal runs in both
    /// cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Texts, positions and sizes come from the resource file. The text box is read-only, so the
    /// other layer can only change through the button, whose Click handler is wired here.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QUARONEX.LibViewer.FeatureEditConstraints.OnlyWithinOtherEditConstraintUserControl));
        this.textBoxOtherLayer = new System.Windows.Forms.TextBox();
        this.buttonSelectOtherLayer = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.checkBoxPreventMultiparts = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();
        resources.ApplyResources(this.textBoxOtherLayer, "textBoxOtherLayer");
        this.textBoxOtherLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
        this.textBoxOtherLayer.Name = "textBoxOtherLayer";
        this.textBoxOtherLayer.ReadOnly = true;
        resources.ApplyResources(this.buttonSelectOtherLayer, "buttonSelectOtherLayer");
        this.buttonSelectOtherLayer.Image = QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
        this.buttonSelectOtherLayer.Name = "buttonSelectOtherLayer";
        this.buttonSelectOtherLayer.UseVisualStyleBackColor = true;
        this.buttonSelectOtherLayer.Click += new System.EventHandler(this.buttonSelectOtherLayer_Click);
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        resources.ApplyResources(this.checkBoxPreventMultiparts, "checkBoxPreventMultiparts");
        this.checkBoxPreventMultiparts.Name = "checkBoxPreventMultiparts";
        this.checkBoxPreventMultiparts.UseVisualStyleBackColor = true;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.checkBoxPreventMultiparts);
        this.Controls.Add(this.textBoxOtherLayer);
        this.Controls.Add(this.buttonSelectOtherLayer);
        this.Controls.Add(this.label1);
        this.Name = "OnlyWithinOtherEditConstraintUserControl";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
