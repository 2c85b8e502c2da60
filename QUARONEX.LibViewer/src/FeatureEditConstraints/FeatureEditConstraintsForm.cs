using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Validation;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    /// <summary>
    /// Dialog that lets the user pick one allowed rule for a layer. After OK, FeatureEdit holds the
    /// result, which is null for the "None" entry.
    /// </summary>
    public class FeatureEditConstraintsForm : Form
    {
        private IContainer components = null;
        private ComboBox comboBoxFeatureEdit;
        private Panel panel;
        private Button buttonOK;
        private Label label1;
        private Button btnShowHelp;

        /// <summary>
        /// Business rule that results from the form (after clicking OK).
        /// </summary>
        public BaseFeatureEditConstraint FeatureEdit { get; private set; }

        public FeatureEditConstraintsForm(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
        {
            InitializeComponent();

            //Create a list with usercontrols that show input fields for all available featureEdits
            var allUserControls = new System.Collections.Generic.List<IFeatureEditUserControl>();
            // Must stay first: it is always allowed, so after filtering, index 0 is always the
            // "None" entry used as the fallback.
            allUserControls.Add(new BaseFeatureEditConstraintUserControl());
            allUserControls.Add(new WorkLayerEditConstraintUserControl(featureEdit, featureLayer));
            allUserControls.Add(new ExplodeMultipartsEditConstraintUserControl(featureEdit, featureLayer));
            allUserControls.Add(new NoOverlapsEditConstraintUserControl(featureEdit, featureLayer));
            allUserControls.Add(new NotWithinOtherEditConstraintUserControl(featureEdit, featureLayer));
            allUserControls.Add(new OnlyWithinOtherEditConstraintUserControl(featureEdit, featureLayer));
            allUserControls.Add(new NoOverlapsAndOnlyWithinOtherEditConstraintUserControl(featureEdit, featureLayer));
            allUserControls.Add(new SplitAndOnlyWithinOtherEditConstraintUserControl(featureEdit, featureLayer));


            //From all usercontrols select only those that are allowed
            //(this is done by calling IsAllowed()
            allUserControls = allUserControls.Where(u => u.IsAllowed()).ToList();

            //combobox that allows to select the type of business rule
            comboBoxFeatureEdit.DisplayMember = "FeatureEditName";
            comboBoxFeatureEdit.DataSource = allUserControls;

            //get the type of the business rule that user wants to edit and select
            //the corresponding item from the combobox
            IFeatureEditUserControl selectedUserControl = null;
            // Matching is by exact runtime type. If the control for the current rule is not
            // allowed for this layer, the selection falls back to "None".
            if (featureEdit != null)
                selectedUserControl = allUserControls.FirstOrDefault(u => u.GetFeatureEditType() == featureEdit.GetType());
            if (selectedUserControl != null)
                comboBoxFeatureEdit.SelectedIndex = allUserControls.IndexOf(selectedUserControl);
            else
                comboBoxFeatureEdit.SelectedIndex = 0;

            //During editing this is not allowed
            if (featureLayer.Editing)
            {
                // A disabled panel also makes OK return Cancel, so the current rule stays
                // unchanged while the layer is being edited.
                comboBoxFeatureEdit.Enabled = false;
                panel.Enabled = false;
            }

            LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        private void comboBoxFeatureEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            //remove the previously selected usercontrol from the panel and place it with selected usercontrol
            panel.Controls.Clear();
            // The combobox items are the controls themselves, so the selected item is placed
            // directly in the panel.
            var item = this.comboBoxFeatureEdit.SelectedItem as UserControl;
            if (item != null)
            {
                // Sized to the panel before anchoring, so that the four anchors keep it filling
                // the panel when the form resizes.
                item.Size = this.panel.Size;
                item.Anchor = AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Left;
                this.panel.Controls.Add(item);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            //If the panel is enabled get the featureEdit from the selected usercontrol
            if (panel.Enabled)
            {
                IFeatureEditUserControl item = this.comboBoxFeatureEdit.SelectedItem as IFeatureEditUserControl;

                if (item != null)
                    try
                    {
                        FeatureEdit = item.GetFeatureEdit();
                    }
                    catch (Exception ex)
                    {
                        //An error will occurr of the underlying feature edit operation raises an error.
                        //In this case log the error and return so that the form is not closed (shows error).
                        GlobalLog.LogError(ex);
                        // Returning before DialogResult is set keeps the dialog open and leaves
                        // FeatureEdit unchanged.
                        return;
                    }

                // Also reached when the selected item is not a feature-edit control; FeatureEdit
                // then keeps its previous value.
                this.DialogResult = DialogResult.OK;
            }
            else // otherwise the layer is being edited and nothing may be changed
                this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FeatureEditConstraintsForm));
            this.comboBoxFeatureEdit = new ComboBox();
            this.panel = new Panel();
            this.buttonOK = new Button();
            this.label1 = new Label();
            this.btnShowHelp = new Button();
            this.SuspendLayout();
            // 
            // comboBoxFeatureEdit
            // 
            resources.ApplyResources(this.comboBoxFeatureEdit, "comboBoxFeatureEdit");
            this.comboBoxFeatureEdit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFeatureEdit.FormattingEnabled = true;
            this.comboBoxFeatureEdit.Name = "comboBoxFeatureEdit";
            this.comboBoxFeatureEdit.SelectedIndexChanged += new EventHandler(this.comboBoxFeatureEdit_SelectedIndexChanged);
            // 
            // panel
            // 
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // FeatureEditConstraintsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.comboBoxFeatureEdit);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeatureEditConstraintsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
