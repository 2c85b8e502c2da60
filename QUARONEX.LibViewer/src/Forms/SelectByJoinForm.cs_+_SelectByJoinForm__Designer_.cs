/*
 * Lets the user select features in one or more source layers whose join-field value matches a
 * value found in one or more joined layers. Layers are picked through a tree dialog, and each pick
 * rebuilds that side's field combo with the field names common to every chosen layer. On Select,
 * the chosen field values of the joined layers are gathered as strings into a unique list. Each
 * source feature whose field value, as a string, is in that list is then passed to its layer's
 * selection update, with map drawing suspended around the work. Source layers must be set before
 * joined ones so the joined field can default to the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SelectByJoinForm : Form
    {
        /// <summary>
        /// Viewer manager that supplies the layer tree root for both pickers and suspends drawing
        /// during selection.
        /// </summary>
        private readonly MapViewerManager main;
        private FeatureLayer[] sourceLayers;
        private FeatureLayer[] joinedLayers;

        /// <summary>
        /// Order matters: the controls exist only after InitializeComponent. setSourceLayers runs
        /// first because setJoinedLayer reads the source field combo to preselect a matching joined
        /// field. Either array may be null, which leaves its text box and combo empty.
        /// </summary>
        public SelectByJoinForm(MapViewerManager main, FeatureLayer[] sourceLayers = null, FeatureLayer[] joinedLayers = null)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            setSourceLayers(sourceLayers);
            setJoinedLayer(joinedLayers);
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }


        private void button_Select_Click(object sender, EventArgs e)
        {
            // The run stops with a warning, before anything changes, if a layer set is missing, if
            // "selected features only" is checked on a side that has no selection, or if a field
            // is unset.
            if (joinedLayers == null || joinedLayers.Length == 0 ||
                sourceLayers == null || sourceLayers.Length == 0 ||
                (checkBoxSelectedSourceFeature.Checked && sourceLayers.All(l => l.SelectionCount == 0)) ||
                (checkBoxSelectedJoinFeatures.Checked && joinedLayers.All(l => l.SelectionCount == 0)) ||
                comboBoxJoinField.SelectedItem as string == null ||
                comboBoxJoinedLayersJoinField.SelectedItem as string == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // Drawing is resumed in finally so the map redraws even when matching throws; errors
            // are only logged, not shown.
            main.SuspendDrawing();
            try
            {
                // Holds each distinct joined value in its ToString form, so a number 5 in one
                // layer and the text "5" in another match.
                var valueHashSet = new UniqueList<string>();
                // With the checkbox on, only the selected features of each joined layer contribute
                // values; otherwise every feature in the layer is read.
                var joinedFields = joinedLayers.SelectMany(p => checkBoxSelectedJoinFeatures.Checked ? p.SelectedFeatures : (IEnumerable<FeatureRow>)p);
                foreach (var joinedFeature in joinedFields)
                    valueHashSet.Add(joinedFeature[(string)comboBoxJoinedLayersJoinField.SelectedItem].ToString());

                var count = 0;
                foreach (var layer in sourceLayers)
                {
                    var sourceRows = new List<FeatureRow>();
                    // The same choice applies on the source side: selected features only, or the
                    // whole layer.
                    IEnumerable<FeatureRow> sourceFields = !checkBoxSelectedSourceFeature.Checked ? layer : layer.SelectedFeatures;
                    foreach (var sourceFeature in sourceFields)
                    {
                        if (valueHashSet.Contains(sourceFeature[(string)comboBoxJoinField.SelectedItem].ToString()))
                            sourceRows.Add(sourceFeature);
                    }

                    // The add and remove radio states are passed as two booleans; with the plain
                    // select option checked, both are false. Each layer receives only its own
                    // matching rows.
                    count += layer.SetFeatureSelection(radioButtonAdd.Checked, radioButtonRemove.Checked, sourceRows);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }

        private void setSourceLayers(FeatureLayer[] layers)
        {
            sourceLayers = layers;
            if (sourceLayers != null)
            {
                textBoxSourceLayers.Text = string.Join("; ", sourceLayers.Select(l => l.NameInTOC));
                // The field list is the case-insensitive intersection of all the layers' column
                // names, keeping the first layer's spelling: columns {ID, Name} and {id, Area}
                // give just ID.
                var commonFields = sourceLayers.Select(l => l.ColumnNames)
                    .Aggregate((IEnumerable<string> currentFields, IEnumerable<string> nextFields) => currentFields.Select(p => p).Intersect(nextFields, StringComparer.OrdinalIgnoreCase));

                comboBoxJoinField.DataSource = commonFields.ToList();
            }
            else
            {
                textBoxSourceLayers.Text = null;
                comboBoxJoinField.DataSource = null;
            }
        }

        /// <summary>
        /// Offers only feature layers, at least one and any number, with the current source layers
        /// preselected; cancelling keeps the current set.
        /// </summary>
        private void buttonSelectSourceLayer_Click(object sender, EventArgs e)
        {
            var rootLayer = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer, new PredicateLayerClassifier(l => l is FeatureLayer), null);

            var selectForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootLayer, SelectFromTreeMode.Multiple, 1, int.MaxValue, sourceLayers);
            if (GuiHelpers.ShowDialogEx(selectForm) != DialogResult.OK)
                return;
            setSourceLayers(selectForm.SelectedObjects.OfType<FeatureLayer>().ToArray());
        }

        private void setJoinedLayer(FeatureLayer[] layers)
        {
            joinedLayers = layers;
            if (joinedLayers != null)
            {
                textBoxJoinedLayers.Text = string.Join("; ", joinedLayers.Select(l => l.NameInTOC));
                var commonFields = joinedLayers.Select(l => l.ColumnNames)
                    .Aggregate((IEnumerable<string> currentFields, IEnumerable<string> nextFields) => currentFields.Select(p => p).Intersect(nextFields, StringComparer.OrdinalIgnoreCase));
                comboBoxJoinedLayersJoinField.DataSource = commonFields.ToList();

                // If the joined layers share the field chosen on the source side, it is
                // preselected so matching names need no second choice.
                if (comboBoxJoinField.SelectedItem is string selField && commonFields.Any(f => string.Equals(f, selField, StringComparison.OrdinalIgnoreCase)))
                    comboBoxJoinedLayersJoinField.SelectedItem = selField;
            }
            else
            {
                textBoxJoinedLayers.Text = null;
                comboBoxJoinedLayersJoinField.DataSource = null;
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            var rootLayer = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer, new FeatureLayerClassifier(), null);

            var selectForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootLayer, SelectFromTreeMode.Multiple, 1, int.MaxValue, joinedLayers);
            if (GuiHelpers.ShowDialogEx(selectForm) != DialogResult.OK)
                return;
            // A null picker result passes null on, which clears the joined side.
            setJoinedLayer(selectForm.SelectedObjects?.Cast<FeatureLayer>().ToArray());
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Marks the dialog as cancelled before closing; the Select handler does not close the
            // form, so several selections can be run in a row.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
