/*
 * Lets the user pick a main feature layer and a second feature layer, choose one column of each as
 * the join key, and adds a new layer built from the joined tables to the map viewer. The two
 * Set...FeatureLayer methods keep each layer field and its column list in step. The select buttons
 * feed them from a layer tree dialog. The start button reads both layers, both combo selections
 * and both checkboxes to build a JoinedFeatureTableLoader. When a layer is passed to the
 * constructor, the main side is fixed and only the other side is picked.
 */
using System;
using System.Data;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

using ResLibViewerStrings = QUARONEX.LibViewer.ResLibViewerStrings;
using ResLibGoDataStrings = QUARONEX.LibGo.Data.ResLibGoDataStrings;

namespace QUARONEX.LibViewer.Forms
{
    public partial class JoinFeatureLayersForm : Form
    {
        /// <summary>
        /// Viewer manager that supplies the layer tree for the pick dialogs, receives the new layer
        /// and holds the setting that decides whether the form closes after success.
        /// </summary>
        private readonly MapViewerManager main;

        /// <summary>
        /// Layers chosen for the two sides of the join; null until picked, and checked for null
        /// before a join starts.
        /// </summary>
        private FeatureLayer mainFeatLayer;
        private FeatureLayer joinedFeatLayer;

        public JoinFeatureLayersForm(MapViewerManager main, FeatureLayer layer = null, DataColumn joinColumn = null)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;

            // Both lists hold DataColumn objects, so the combo boxes show each column's ColumnName
            // while SelectedItem still returns the column itself.
            comboBox_MainJoinField.DisplayMember = "ColumnName";
            comboBox_OtherJoinField.DisplayMember = "ColumnName";

            // A layer passed in fixes the main side: its picker button is hidden and its columns
            // are loaded at once, with joinColumn preselected if given.
            if (layer != null)
            {
                button_SelectMainLayer.Visible = false;
                SetMainFeatureLayer(layer, joinColumn);
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Replaces the main layer and rebuilds its column list from the layer's FeatureTable.
        /// Selection and text are reset before the items are cleared, so no stale column stays
        /// selected. joinColumn is selected only if it is one of the added columns; otherwise the
        /// list stays unselected. Passing null clears the layer and leaves the list empty.
        /// </summary>
        public void SetMainFeatureLayer(FeatureLayer layer, DataColumn joinColumn)
        {
            comboBox_MainJoinField.SelectedIndex = -1;
            comboBox_MainJoinField.SelectedItem = null;
            comboBox_MainJoinField.Text = "";
            comboBox_MainJoinField.Items.Clear();

            mainFeatLayer = layer;
            if (layer != null)
            {
                textBox_MainLayer.Text = layer.NameInTOC;
                foreach (DataColumn col in mainFeatLayer.FeatureTable.Columns)
                {
                    comboBox_MainJoinField.Items.Add(col);
                }
                if (joinColumn != null) { comboBox_MainJoinField.SelectedItem = joinColumn; }
            }
            else { textBox_MainLayer.Text = null; }
            this.Refresh();
        }

        /// <summary>
        /// Same steps as SetMainFeatureLayer, applied to the second layer and its combo box.
        /// </summary>
        public void SetOtherFeatureLayer(FeatureLayer layer, DataColumn joinColumn)
        {
            comboBox_OtherJoinField.SelectedIndex = -1;
            comboBox_OtherJoinField.SelectedItem = null;
            comboBox_OtherJoinField.Text = "";
            comboBox_OtherJoinField.Items.Clear();

            joinedFeatLayer = layer;
            if (layer != null)
            {
                textBox_JoinedLayer.Text = layer.NameInTOC;
                foreach (DataColumn col in joinedFeatLayer.FeatureTable.Columns)
                {
                    comboBox_OtherJoinField.Items.Add(col);
                }
                if (joinColumn != null) { comboBox_OtherJoinField.SelectedItem = joinColumn; }
            }
            else { textBox_JoinedLayer.Text = null; }
            this.Refresh();
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            // The as casts give null when nothing is selected, which the check below treats like a
            // missing layer.
            DataColumn mainJnColumn = comboBox_MainJoinField.SelectedItem as DataColumn;
            DataColumn otherJnColumn = comboBox_OtherJoinField.SelectedItem as DataColumn;

            if (mainFeatLayer == null || joinedFeatLayer == null || mainJnColumn == null || otherJnColumn == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            try
            {
                // Each checkbox decides whether rows of that side without a match are kept in the
                // joined result.
                JoinedFeatureTableLoader loader = JoinedFeatureTableLoader.Create(
                    mainFeatLayer.FeatureTable, mainJnColumn, chkIncludeUnjoinedLeft.Checked,
                    joinedFeatLayer.FeatureTable, otherJnColumn, chkIncludeUnjoinedRight.Checked);

                // The progress scope wraps only the layer creation and is disposed once the new
                // layer has been added.
                using (ProcessInfo.Create(out ProcessInfo processInfo,
                    ResLibGoDataStrings.Loading_Data___))
                {
                    main.AddLayers(new BaseLayer[] { FeatureLayer.CreateFromLoader(processInfo, loader, main) });
                }

                // On failure the error is logged and the form stays open, so the user can change
                // the input and try again.
                if (main.OtherSettings.CloseToolWindowsOnSuccess) { this.Close(); }
            }
            catch (Exception e2) { GlobalLog.LogError(e2); }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The tree lists the manager's layers through the feature layer classifier, with the
            // current main layer preselected. A chosen object that is not a FeatureLayer becomes
            // null through the cast and clears the main side.
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
                new FeatureLayerClassifier());
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, mainFeatLayer);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                SetMainFeatureLayer(form.SelectedObject as FeatureLayer, null);
            }
        }

        private void button_SelectedJoinedLayer_Click(object sender, EventArgs e)
        {
            // The predicate leaves out the layer currently chosen as main, so it is not offered
            // for the other side.
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
                new PredicateLayerClassifier(l => l != mainFeatLayer && l is FeatureLayer));
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, joinedFeatLayer);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                SetOtherFeatureLayer(form.SelectedObject as FeatureLayer, null);
            }
        }

        /// <summary>
        /// Sets the result to Cancel before closing, so a modal caller sees that no join was run.
        /// </summary>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
