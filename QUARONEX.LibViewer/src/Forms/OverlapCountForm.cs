/*
 * Counts, for each feature of a chosen polyline layer, how many features of one or more other
 * layers stand in a chosen geometric relation to it, and writes that count into a numeric column
 * of the target layer. The fields featureLayer and overlappingFeatureLayers are filled by the two
 * layer-picker handlers and then read by button_ok_Click, so both pickers must be used before OK.
 * On OK, the handler checks the inputs and builds one relate group per overlapping layer. It opens
 * an edit session if needed, then counts inside main.Run into an array indexed by target-feature
 * position and writes that array back in one pass. The relation combo controls whether the DE-9IM
 * pattern controls are shown, and the pattern dialog fills the pattern box.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Counts, per target feature, the related features in the chosen layers and stores the count
    /// in a numeric field.
    /// </summary>
    public class OverlapCountForm : Form
    {
        /// <summary>
        /// Supplies the layer tree for the pickers, update batching, the Run host for the counting
        /// job and the close-on-success setting.
        /// </summary>
        private MapViewerManager main;
        /// <summary>
        /// Target layer set by setLayer. It stays null until a layer is picked, and OK refuses to
        /// run while it is null.
        /// </summary>
        private FeatureLayer? featureLayer;
        /// <summary>
        /// The whole array is replaced on each multi-select. Its order fixes the order of
        /// relateGroups in button_ok_Click.
        /// </summary>
        private FeatureLayer[]? overlappingFeatureLayers;
        private IContainer? components;
        private Button button_ok;
        private Label label1;
        private Button button_SelectLayer;
        private TextBox textBox_SelectedLayer;
        private ComboBox comboBox_field;
        private Label label2;
        private Button button_cancel;
        private Button button_selectOverlappinglayer;
        private TextBox textBox_overlappinglayer;
        private Label label3;
        private CheckBox checkBox_OnlySelected2;
        private CheckBox checkBox_OnlySelected1;
        private Button btnShowHelp;
        private Label label4;
        private ComboBox comboBoxRelation;
        private CheckBox checkBoxExcludeSelf;
        private Label label_Pattern;
        private TextBox textBox_DE9IM;
        private Button buttonAdjustDe9imPattern;

        public OverlapCountForm(MapViewerManager main)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            comboBoxRelation.DisplayMember = "Name";
            comboBoxRelation.ValueMember = "Value";
            // Because ValueMember is "Value", SelectedValue yields the GeometryRelation itself.
            // Both button_ok_Click and comboBoxRelation_SelectedIndexChanged read it that way.
            comboBoxRelation.DataSource = LocalizedEnums.Default.GetEnumLocalization<GeometryRelation>().GetLocVals();
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Only numeric columns that allow manual editing are offered. A null layer clears the name
        /// and the field list.
        /// </summary>
        private void setLayer(FeatureLayer layer)
        {
            // Clearing the list and resetting SelectedIndex means no column of a previous layer
            // stays selected. OK then fails its check until a field of the new layer is chosen.
            comboBox_field.Items.Clear();
            comboBox_field.SelectedIndex = -1;
            // The layer is stored even when it is null, so the null check in button_ok_Click stops
            // a run.
            this.featureLayer = layer;
            textBox_SelectedLayer.Text = "";
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;

                // DisplayMember shows each column's name, while SelectedItem remains the
                // DataColumn that button_ok_Click writes through.
                comboBox_field.DisplayMember = "ColumnName";
                foreach (DataColumn column in layer.FeatureTable.Columns)
                {
                    // Both filters must pass. For example, editable columns of type int, string
                    // and double yield only the int and double entries.
                    if (!layer.AllowManualEditing(column.Ordinal))
                        continue;
                    if (!column.DataType.IsNumericType())
                        continue;
                    comboBox_field.Items.Add(column);
                }
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only line layers that can enter an edit session are offered as the target.
            var wrapped = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PredicateLayerClassifier(l =>
        l is FeatureLayer f && f.IsEditSessionPossible && f.ShapeType == GeometryType.Polyline), null);

            var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrapped, featureLayer);
            // On any other result nothing changes. A selection that is not a FeatureLayer becomes
            // null through "as" and clears the form.
            if (dlg.ShowDialogEx() == DialogResult.OK)
                setLayer(dlg.SelectedObject as FeatureLayer);
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            // All inputs are checked before any group is built or an edit session is started.
            if (featureLayer == null || !(comboBox_field.SelectedItem is DataColumn col) || overlappingFeatureLayers == null || overlappingFeatureLayers.Length == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            // The disposer owns every relate group registered in the loop, including on early
            // return.
            using (var disposer = new Disposer())
            {
                // Entries are added only after AddRelateGroup succeeds for that layer.
                var relateGroups = new List<GeometryRelateGroups<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>>>();
                // The target side. Its enumeration order defines the counts indexes, and the write
                // loop walks this same collection to map each index back to its row.
                IReadOnlyCollection<FeatureRow> features = checkBox_OnlySelected1.Checked ? featureLayer.SelectedFeatures : featureLayer;
                // The target layer's tolerance is used as minPointDistance for every overlapping
                // layer's main group.
                double tol = featureLayer.FeatureTable.CoordinatePrecision.PointsIdenticalTol;
                // The null-forgiving cast relies on the combo being bound in the constructor, so a
                // relation is always selected.
                var relation = (GeometryRelation)comboBoxRelation.SelectedValue!;
                // The pattern is upper-cased with spaces removed, so "t f* 01" becomes "TF*01". It
                // is validated only for DE_9IM.
                string pattern = textBox_DE9IM.Text?.ToUpper()?.Replace(" ", string.Empty)!;
                if (relation == GeometryRelation.RelateDE9IM && !GeometryHelpers.IsValidDe9ImPattern(pattern, out var err))
                {
                    MessageBoxEx.Show(err, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                foreach (var overlappingFeatureLayer in overlappingFeatureLayers)
                {
                    // Each overlapping layer gets its own relate group. It is disposed with the
                    // others when the using block ends.
                    var relateGroup = disposer.Register(new GeometryRelateGroups<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>>());
                    IReadOnlyCollection<FeatureRow> features1 = checkBox_OnlySelected2.Checked ? overlappingFeatureLayer.SelectedFeatures : overlappingFeatureLayer;

                    var requiredGeoGroup = ProcessGeometriesHelper.CreateGroupFromFeatures(features1, false, true);
                    // The overlapping layer is the main side and the target features are the
                    // related side. Each main item adds one to every target feature it relates to.
                    relateGroup.SetMainGroup(requiredGeoGroup, overlappingFeatureLayer.ShapeType, minPointDistance: tol);

                    IProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> group;
                    // When both sides are the same layer with the same selection filter, the main
                    // group is reused as the related group, so both sides hold the same items.
                    if (overlappingFeatureLayer == featureLayer && checkBox_OnlySelected2.Checked == checkBox_OnlySelected1.Checked)
                        group = relateGroup.MainGroup;
                    else
                        group = ProcessGeometriesHelper.CreateGroupFromFeatures(features, false, true);

                    // Returning here happens before any edit session starts, so nothing is
                    // written. The disposer frees the groups built so far.
                    if (!relateGroup.AddRelateGroup(relation, pattern, group, featureLayer.ShapeType))
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.This_relation_not_applicable_for_the_chosen_geometry_types_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }


                    relateGroups.Add(relateGroup);
                }

                // create edit session if not yet created
                if (!featureLayer.Editing)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    // The session opens before main.Run, so the layer is already editing when the
                    // counting job writes the field.
                    featureLayer.StartEditing(true);
                }

                // The lambda below captures and updates this local. It is read for the message
                // after Run returns.
                int overallCount = 0;
                // BeginUpdate is paired with EndUpdate in the finally block, whether the run
                // succeeds, is cancelled or fails.
                main.BeginUpdate();
                try
                {
                    // The checkbox is read once here, and the lambda uses the captured bool
                    // instead of the control.
                    bool excludeSelf = checkBoxExcludeSelf.Checked;
                    main.Run(Text, processInfo =>
                    {
                        // pb is null when processInfo.Pbc is null. A using on null is allowed, and
                        // the progress call below is guarded.
                        using (var pb = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Default))
                        {
                            // Every group is prepared before any filterer is created or queried.
                            foreach (var relateGroup in relateGroups)
                                relateGroup.Prepare(processInfo);

                            // Each main-group item of every layer is one progress step. For
                            // example, layers of 200 and 300 items give 1/500 = 0.002 per item.
                            double progressIncrement = 1d / relateGroups.Sum(g => g.MainGroup.ItemCount);
                            // Counts accumulate across all overlapping layers. If the feature at
                            // position 4 relates to one item in each of two layers, counts[4] ends
                            // at 2.
                            var counts = new int[features.Count];

                            // relateGroups holds one entry per overlapping layer, in the same
                            // order, because any failure while building them returns before this
                            // point.
                            for (int iOverlappingFeatureTable = 0; iOverlappingFeatureTable < overlappingFeatureLayers.Length; iOverlappingFeatureTable++)
                            {
                                var relateGroup = relateGroups[iOverlappingFeatureTable];
                                // Each layer's filterer is disposed before the next layer's
                                // filterer is created.
                                using (var filterer = relateGroup.CreateFilterer())
                                {
                                    // A null predicate means no pair is skipped.
                                    Func<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>, bool>? skipPredicate = null;
                                    // This compares feature tables rather than layers, so it also
                                    // applies when two different layers share one table.
                                    if (excludeSelf && overlappingFeatureLayers[iOverlappingFeatureTable].FeatureTable == featureLayer.FeatureTable)
                                        skipPredicate = (a, b) => a.Item != b.Item; // we exclude ourselves

                                    for (var i = 0; i < relateGroup.MainGroup.Items.Length; i++)
                                    {
                                        // Item1 of each related entry is used as the target
                                        // feature's position in features. A target hit by three
                                        // main items gains three.
                                        foreach (var relatedItem in filterer.GetRelated(i, skipPredicate))
                                            counts[relatedItem.Item1]++;

                                        if (pb != null)
                                            pb.IncrementProgress(progressIncrement);
                                        // Cancellation is checked once per main item. The
                                        // OperationCanceledException it raises is caught below
                                        // without a message.
                                        processInfo.ThrowIfCancellationRequested();
                                    }
                                }
                            }

                            // Writing happens only after all layers have been counted. A cancel
                            // during counting therefore leaves the field unchanged.
                            int iFeature = 0;
                            foreach (var feature in features)
                            {
                                // Rows that fail IsValid keep their old field value and add
                                // nothing to overallCount.
                                if (feature.IsValid())
                                {
                                    int count = counts[iFeature];
                                    // The count is converted to the column's numeric type. If it
                                    // does not fit, for example 300 in a byte column, ChangeType
                                    // throws and the outer catch logs the error.
                                    feature[col] = Convert.ChangeType(count, col.DataType);
                                    overallCount += count;
                                }
                                // The index advances even for invalid features, which keep their
                                // old value, so later counts stay aligned.
                                iFeature++;
                            }
                        }
                        return 0;
                    });
                    // The total adds up the counts written to valid features. A feature related to
                    // three others contributes three.
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__overlaps_found_, overallCount), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    // Reached only if Run returns without throwing. Cancelled or failed runs leave
                    // the form open.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                        Close();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Other failures, such as a Convert.ChangeType overflow, are only logged. The
                    // summary message is skipped, and EndUpdate still runs.
                    ex.LogError();
                }
                finally
                {
                    main.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Unlike the target picker, any feature layer is accepted here, whatever its geometry
        /// type.
        /// </summary>
        private void button_selectOverlappinglayer_Click(object sender, EventArgs e)
        {
            var wrapped = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new FeatureLayerClassifier(), null);
            // The dialog requires at least one layer and has no upper limit. The current
            // overlapping layers are passed in along with the tree.
            var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrapped, SelectFromTreeMode.MultiSelect, 1, int.MaxValue, overlappingFeatureLayers);
            if (dlg.ShowDialogEx() == DialogResult.OK)
            {
                // A new selection replaces the previous list of overlapping layers.
                overlappingFeatureLayers = dlg.SelectedObjects.Cast<FeatureLayer>().ToArray();
                // The text box shows each layer's Name joined by "; ". The target text box uses
                // NameInTOC instead.
                textBox_overlappinglayer.Text = String.Join("; ", overlappingFeatureLayers.Select(p => p.Name));
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Closes without building groups or writing anything.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true and it has been set.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies their localized resources and wires the click and
        /// relation-change handlers. checkBoxExcludeSelf starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverlapCountForm));
            this.button_ok = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.comboBox_field = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_selectOverlappinglayer = new System.Windows.Forms.Button();
            this.textBox_overlappinglayer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBox_OnlySelected2 = new System.Windows.Forms.CheckBox();
            this.checkBox_OnlySelected1 = new System.Windows.Forms.CheckBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxRelation = new System.Windows.Forms.ComboBox();
            this.checkBoxExcludeSelf = new System.Windows.Forms.CheckBox();
            this.label_Pattern = new System.Windows.Forms.Label();
            this.textBox_DE9IM = new System.Windows.Forms.TextBox();
            this.buttonAdjustDe9imPattern = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button_ok
            // 
            resources.ApplyResources(this.button_ok, "button_ok");
            this.button_ok.Name = "button_ok";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button_SelectLayer
            // 
            this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // textBox_SelectedLayer
            // 
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // comboBox_field
            // 
            this.comboBox_field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_field.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_field, "comboBox_field");
            this.comboBox_field.Name = "comboBox_field";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_selectOverlappinglayer
            // 
            this.button_selectOverlappinglayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_selectOverlappinglayer, "button_selectOverlappinglayer");
            this.button_selectOverlappinglayer.Name = "button_selectOverlappinglayer";
            this.button_selectOverlappinglayer.UseVisualStyleBackColor = true;
            this.button_selectOverlappinglayer.Click += new System.EventHandler(this.button_selectOverlappinglayer_Click);
            // 
            // textBox_overlappinglayer
            // 
            this.textBox_overlappinglayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_overlappinglayer, "textBox_overlappinglayer");
            this.textBox_overlappinglayer.Name = "textBox_overlappinglayer";
            this.textBox_overlappinglayer.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBox_OnlySelected2
            // 
            resources.ApplyResources(this.checkBox_OnlySelected2, "checkBox_OnlySelected2");
            this.checkBox_OnlySelected2.Name = "checkBox_OnlySelected2";
            this.checkBox_OnlySelected2.UseVisualStyleBackColor = true;
            // 
            // checkBox_OnlySelected1
            // 
            resources.ApplyResources(this.checkBox_OnlySelected1, "checkBox_OnlySelected1");
            this.checkBox_OnlySelected1.Name = "checkBox_OnlySelected1";
            this.checkBox_OnlySelected1.UseVisualStyleBackColor = true;
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxRelation
            // 
            this.comboBoxRelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRelation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxRelation, "comboBoxRelation");
            this.comboBoxRelation.Name = "comboBoxRelation";
            this.comboBoxRelation.SelectedIndexChanged += new System.EventHandler(this.comboBoxRelation_SelectedIndexChanged);
            // 
            // checkBoxExcludeSelf
            // 
            resources.ApplyResources(this.checkBoxExcludeSelf, "checkBoxExcludeSelf");
            this.checkBoxExcludeSelf.Checked = true;
            this.checkBoxExcludeSelf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxExcludeSelf.Name = "checkBoxExcludeSelf";
            this.checkBoxExcludeSelf.UseVisualStyleBackColor = true;
            // 
            // label_Pattern
            // 
            resources.ApplyResources(this.label_Pattern, "label_Pattern");
            this.label_Pattern.Name = "label_Pattern";
            // 
            // textBox_DE9IM
            // 
            resources.ApplyResources(this.textBox_DE9IM, "textBox_DE9IM");
            this.textBox_DE9IM.Name = "textBox_DE9IM";
            // 
            // buttonAdjustDe9imPattern
            // 
            resources.ApplyResources(this.buttonAdjustDe9imPattern, "buttonAdjustDe9imPattern");
            this.buttonAdjustDe9imPattern.Image = global::QUARONEX.LibViewer.ResLibViewerImages.EditTargetLayer;
            this.buttonAdjustDe9imPattern.Name = "buttonAdjustDe9imPattern";
            this.buttonAdjustDe9imPattern.UseVisualStyleBackColor = true;
            this.buttonAdjustDe9imPattern.Click += new System.EventHandler(this.buttonAdjustDe9imPattern_Click);
            // 
            // OverlapCountForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonAdjustDe9imPattern);
            this.Controls.Add(this.textBox_DE9IM);
            this.Controls.Add(this.label_Pattern);
            this.Controls.Add(this.checkBoxExcludeSelf);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comboBoxRelation);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.checkBox_OnlySelected1);
            this.Controls.Add(this.checkBox_OnlySelected2);
            this.Controls.Add(this.button_selectOverlappinglayer);
            this.Controls.Add(this.textBox_overlappinglayer);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox_field);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OverlapCountForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void comboBoxRelation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The pattern controls are shown only for the DE_9IM relation.
            bool visible = comboBoxRelation.SelectedValue is GeometryRelation r && r == GeometryRelation.RelateDE9IM;
            // The label, text box and editor button are shown or hidden together.
            label_Pattern.Visible = textBox_DE9IM.Visible = buttonAdjustDe9imPattern.Visible = visible;
        }

        private void buttonAdjustDe9imPattern_Click(object sender, EventArgs e)
        {
            // The dialog starts from the current box text. Upper-casing and space removal happen
            // only later in button_ok_Click.
            using (var dlg = new De9imEditorDialog(textBox_DE9IM.Text!))
            {
                // The box changes only when the dialog returns OK.
                if (dlg.ShowDialogEx(this) == DialogResult.OK)
                    textBox_DE9IM.Text = dlg.Pattern;
            }
        }
    }
}
