/*
 * Computes a symmetric difference of two feature layers: for each feature of each layer, the part
 * not covered by the other layer's features is written to a new output feature table. The user
 * picks two layers, an output path, an optional shared attribute column, whether to use only
 * selected features, and whether to split multipart results. On start, an output schema is built
 * from both layers' columns, the table is created and shared through the main manager's cache, and
 * `main.Run` groups the features by join value. For each group, `CreateDifferenceFeatures` runs
 * twice with the layer roles swapped. The result is added as a new layer, and the output file is
 * deleted if the run is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog form that collects the inputs and runs the operation directly from the start button's
    /// click handler.
    /// </summary>
    public class SymmetricDifferenceVectorLayerForm : Form
    {
        /// <summary>
        /// Main program.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// First input layer, null until chosen and only changed through setFeatureLayer1; its
        /// columns come first in the output schema and its shape type sets the output geometry
        /// type.
        /// </summary>
        private FeatureLayer featLayer1;
        /// <summary>
        /// Second input layer, only changed through setFeatureLayer2; its shape type must equal the
        /// first layer's before the start button proceeds.
        /// </summary>
        private FeatureLayer featLayer2;

        private IContainer components;
        private Button button_start;
        private Label label1;
        private Button btnShowHelp;
        private Button button_SelectLayer1;
        private TextBox textBox_SelectedLayer1;
        private Label label4;
        private TextBox textBox_Output;
        private Button button_BrowseOutput;
        private TextBox textBox_SelectedLayer2;
        private Button button_SelectLayer2;
        private Label label2;
        private Button button_cancel;
        private CheckBox checkBox_UseJoinField;
        private ComboBox comboBox_JoinField;
        private CheckBox checkBoxPreventMultipart;
        private CheckBox checkBox_selected;
        private CheckBox checkBox_selected2;

        public SymmetricDifferenceVectorLayerForm(MapViewerManager main)
        {
            this.InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;

            // The combo holds DataColumn objects rather than strings, so it is told to show each
            // column's ColumnName.
            this.comboBox_JoinField.DisplayMember = "ColumnName";
            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Stores the first layer and syncs the UI: the multipart option is enabled only for
        /// non-point layers, and clearing the layer re-enables it.
        /// </summary>
        private void setFeatureLayer1(FeatureLayer layer)
        {
            this.featLayer1 = layer;
            if (layer != null)
            {
                this.textBox_SelectedLayer1.Text = layer.NameInTOC;
                this.checkBoxPreventMultipart.Enabled = layer.ShapeType != GeometryType.Point;
                // Z-aware input only triggers an information box; the box can remember its
                // response, so the user may suppress it for later selections.
                if (this.featLayer1.ZAware)
                {
                    WinFormsMessageBox messageBox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                    messageBox.AllowSaveResponse = true;
                    messageBox.UseSavedResponse = true;
                    messageBox.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    messageBox.Icon = MessageBoxExIcon.Information;
                    messageBox.Caption = this.Text;
                    messageBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    messageBox.ShowDialog();
                }
            }
            else
            {
                this.textBox_SelectedLayer1.Text = null;
                this.checkBoxPreventMultipart.Enabled = true;
            }

            // The join column list depends on both layers, so it is rebuilt after every change of
            // either one.
            this.populateJoinColumns();
            this.Refresh();
        }

        /// <summary>
        /// Mirrors setFeatureLayer1 for the second layer but leaves the multipart option untouched.
        /// </summary>
        private void setFeatureLayer2(FeatureLayer layer)
        {
            this.featLayer2 = layer;
            if (layer != null)
            {
                this.textBox_SelectedLayer2.Text = layer.NameInTOC;
                if (this.featLayer2.ZAware)
                {
                    WinFormsMessageBox messageBox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                    messageBox.AllowSaveResponse = true;
                    messageBox.UseSavedResponse = true;
                    messageBox.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    messageBox.Icon = MessageBoxExIcon.Information;
                    messageBox.Caption = this.Text;
                    messageBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    messageBox.ShowDialog();
                }
            }
            else
            {
                this.textBox_SelectedLayer2.Text = null;
            }

            this.populateJoinColumns();
            this.Refresh();
        }

        /// <summary>
        /// Lists the first layer's columns whose names also exist in the second layer; e.g. ID,
        /// NAME, AREA against ID, CODE yields only ID. Clearing first drops columns from an earlier
        /// pair, and with either layer null the list stays empty.
        /// </summary>
        private void populateJoinColumns()
        {
            this.comboBox_JoinField.Items.Clear();
            if ((this.featLayer1 != null) && (this.featLayer2 != null))
            {
                foreach (DataColumn column in this.featLayer1.FeatureTable.Columns)
                {
                    if (this.featLayer2.FeatureTable.Columns.Contains(column.ColumnName))
                    {
                        this.comboBox_JoinField.Items.Add(column);
                    }
                }
            }
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            // Checks run in order: both layers and an output path, then matching shape types, then
            // (if joining) a chosen column present in both tables.
            if ((this.featLayer1 == null) || (this.featLayer2 == null) || string.IsNullOrEmpty(this.textBox_Output.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                return;
            }
            if (this.featLayer1.ShapeType != this.featLayer2.ShapeType)
            {
                MessageBoxEx.Show(ResLibViewerStrings.This_operation_is_not_applicable_fo_the_chosen_geometry_types_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                return;
            }

            // Both stay null when the join option is off, and null is then passed to
            // JoinedFeatureGroups.
            DataColumn joinCol1 = null;
            DataColumn joinCol2 = null;
            if (this.checkBox_UseJoinField.Checked)
            {
                joinCol1 = this.comboBox_JoinField.SelectedItem as DataColumn;
                if (joinCol1 == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    return;
                }

                // The combo item belongs to the first table, so the second table's column is
                // looked up again by name.
                joinCol2 = this.featLayer2.FeatureTable.FindColumn(joinCol1.ColumnName);
                if (joinCol2 == null)
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__doesn_t_have_the_attribute__1__, this.featLayer2.Name, joinCol1.ColumnName), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    return;
                }
            }

            // Collects problem messages passed to InsertFeature; they are shown joined by newlines
            // after the run, and the output layer is still added.
            UniqueList<string> problems = new UniqueList<string>();
            try
            {
                // Map each output column name to its source column name in one layer, with
                // case-insensitive keys.
                Dictionary<string, string> firstLayerColumnMapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                Dictionary<string, string> secondLayerColumnMapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

                List<DataColumn> columns = new List<DataColumn>();
                List<DataColumn> helperColumns = new List<DataColumn>();
                foreach (DataColumn column in this.featLayer1.FeatureTable.Columns)
                {
                    // Each copy receives the names already used by earlier copies and both source
                    // tables; a null result means the column is neither added nor mapped.
                    DataColumn newColumn = column.CreateColumnCopy(columns.Select(c => c.ColumnName).ToList(), false, false, helperColumns, this.featLayer1.FeatureTable, this.featLayer2.FeatureTable);
                    if (newColumn != null)
                    {
                        columns.Add(newColumn);
                        firstLayerColumnMapping.Add(newColumn.ColumnName, column.ColumnName);
                    }
                }

                // The second layer is processed after the first, so its copies see every name the
                // first layer already claimed.
                foreach (DataColumn column in this.featLayer2.FeatureTable.Columns)
                {
                    DataColumn newColumn = column.CreateColumnCopy(columns.Select(c => c.ColumnName).ToList(), false, false, helperColumns, this.featLayer1.FeatureTable, this.featLayer2.FeatureTable);
                    if (newColumn != null)
                    {
                        columns.Add(newColumn);
                        secondLayerColumnMapping.Add(newColumn.ColumnName, column.ColumnName);
                    }
                }

                // Helper columns gathered by CreateColumnCopy go after all copied columns.
                columns.AddRange(helperColumns);

                bool singleParts = this.checkBoxPreventMultipart.Checked;
                // This local is updated by ref in FinishAndValidate for each group but passed by
                // value to CreateDifferenceFeatures, so changes made inside that method do not
                // flow back here.
                SpatialIndexOptions spatialIndexOptions = SpatialIndexOptions.Default;
                var featureTableCache = FeatureTableLoader.CreateLoader(this.textBox_Output.Text);
                // The output table takes the first layer's shape type and the main spatial
                // reference; columnRenames reports output names that differ from the requested
                // ones and is applied to both mappings inside the run.
                SharedUsage<FeatureTable> featureClassUsage = this.main.OpenedFeatureTablesCache.MakeShared(featureTableCache.CreateNew(this.featLayer1.ShapeType, false, columns, this.main.SpatialReference, null, out Dictionary<string, string> columnRenames));
                // The finally block releases this method's usage of the table even when Run or the
                // layer creation throws.
                try
                {
                    this.main.Run(this.Text, processInfo =>
                    {
                        using (IProgressBar progressBar = processInfo.Pbc?.Create(processInfo.ProcessTitle))
                        {
                            FeatureTable targetFeatureTable = featureClassUsage.Resource;

                            // adjust mapping with renames
                            Dictionary<string, string> firstLayerColumnMappingAdjusted = DataTableHelpers.GetAdjustedColumnMappings(firstLayerColumnMapping, columnRenames);
                            Dictionary<string, string> secondLayerColumnMappingAdjusted = DataTableHelpers.GetAdjustedColumnMappings(secondLayerColumnMapping, columnRenames);

                            // Editing is opened once for all groups and closed by StopEditing
                            // after the last group.
                            targetFeatureTable.StartEditing();

                            // A FeatureLayer is itself the collection of all its features; the
                            // checkbox swaps in only the current selection.
                            IReadOnlyCollection<FeatureRow> features = this.featLayer1;
                            if (this.checkBox_selected.Checked)
                            {
                                features = this.featLayer1.SelectedFeatures;
                            }

                            IReadOnlyCollection<FeatureRow> otherFeatures = this.featLayer2;
                            if (this.checkBox_selected2.Checked)
                            {
                                otherFeatures = this.featLayer2.SelectedFeatures;
                            }

                            // Each feature in a group is inserted once, so the steps add up to
                            // one; e.g. 30 + 70 features gives 0.01 per feature. With both counts
                            // zero, the double division yields infinity rather than throwing.
                            double progressStep = 1.0 / (features.Count + otherFeatures.Count);

                            // split by the join column
                            JoinedFeatureGroups joinedFeatureGroups = new JoinedFeatureGroups(features, joinCol1, otherFeatures, joinCol2, true, true);

                            // The output table's point tolerance is the one used to validate every
                            // group's input.
                            double pointsIdenticalTol = targetFeatureTable.CoordinatePrecision.PointsIdenticalTol;

                            // Groups are processed independently, so a feature is only reduced by
                            // features of the other layer that share its join value.
                            foreach (KeyValuePair<string, JoinedFeatureGroup> kvp in joinedFeatureGroups.Groups)
                            {
                                JoinedFeatureGroup group = kvp.Value;
                                // apply operation
                                using (ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>> processGroups = new ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>>())
                                {
                                    ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> processGroup1 = processGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(group.Features1));
                                    ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> processGroup2 = processGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(group.Features2));

                                    // The output check mode is derived from the input mode and is
                                    // the one used by the union and difference calls.
                                    GeoOpCheckMode inputCheckMode = GeoOpCheckMode.PrepareInputPairs;
                                    GeoOpCheckMode outputCheckMode = GeometryOperator.GetOutputGeoCheckMode(inputCheckMode);

                                    // Must run before CreateDifferenceFeatures, which builds a
                                    // spatial index on each group and queries it.
                                    processGroups.FinishAndValidate(processInfo, null, inputCheckMode, ref spatialIndexOptions, pointsIdenticalTol);

                                    // First pass: layer one minus layer two, with attributes
                                    // mapped from layer one's columns.
                                    CreateDifferenceFeatures(processInfo, progressBar, progressStep, problems, processGroup1, processGroup2, outputCheckMode, spatialIndexOptions, targetFeatureTable, singleParts, firstLayerColumnMappingAdjusted);
                                    // Second pass swaps the roles: layer two minus layer one, with
                                    // layer two's mapping; the two passes together form the
                                    // symmetric difference.
                                    CreateDifferenceFeatures(processInfo, progressBar, progressStep, problems, processGroup2, processGroup1, outputCheckMode, spatialIndexOptions, targetFeatureTable, singleParts, secondLayerColumnMappingAdjusted);

                                    // Cancellation is also checked per feature inside each pass;
                                    // the OperationCanceledException is caught below.
                                    processInfo.ThrowIfCancellationRequested();
                                }
                            }

                            // Commits the inserts without a dialog; it is reached only if every
                            // group finished.
                            targetFeatureTable.StopEditing(ProcessInfo.NoDialog, true);
                        }

                        return default(Nothing);
                    }, (CancellationValue)true);

                    if (problems.Count != 0)
                    {
                        MessageBoxEx.Show(string.Join(Environment.NewLine, problems), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    }

                    // The new layer is named after the output file without extension, e.g.
                    // "diff.shp" gives "diff".
                    FeatureLayer layer = FeatureLayer.Create(featureClassUsage.OfferShare(), this.main, System.IO.Path.GetFileNameWithoutExtension(this.textBox_Output.Text));
                    this.main.AddLayers(layer);
                }
                finally
                {
                    featureClassUsage?.Dispose();
                }

                // The form closes on success only when the user's settings request it; problems
                // reported above still count as success.
                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    this.Close();
                }
            }
            catch (OperationCanceledException)
            {
                // After a cancel, the partly written output is removed as a shapefile; other
                // exceptions are only logged, and the output file stays.
                FileHelpers.DeleteShapeFile(this.textBox_Output.Text);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
        /// <summary>
        /// Writes, for each item of features, its geometry minus the union of the intersecting
        /// geometries in otherFeatures. The last parameter receives the mapping for whichever layer
        /// supplied features. spatialIndexOptions is a by-value copy, so its ref updates stay
        /// local.
        /// </summary>
        public static void CreateDifferenceFeatures(ProcessInfo processInfo, IProgressBar progressBar, double progressStep, UniqueList<string> problems, ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> features, ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> otherFeatures, GeoOpCheckMode outputCheckMode, SpatialIndexOptions spatialIndexOptions, FeatureTable targetFeatureTable, bool singleParts, Dictionary<string, string> firstLayerColumnMappingAdjusted)
        {
            // create spatial index
            otherFeatures.CreateSpatialIndex(features.ItemCount, ref spatialIndexOptions);

            // One list is reused and cleared for each feature.
            List<DGeometry> otherGeometries = new List<DGeometry>();
            using (ProcessGeometriesGroupFilterer<ItemWithGeometry<FeatureRow>> f = otherFeatures.CreateFilterer())
            {
                foreach (ItemWithGeometry<FeatureRow> itemWithGeometry in features.Items)
                {
                    FeatureRow feature = itemWithGeometry.Item;

                    DGeometry geom = itemWithGeometry.Geometry;

                    // A feature with a null geometry skips the overlay and still reaches
                    // InsertFeature with null.
                    if (geom != null)
                    {
                        otherGeometries.Clear();
                        // Only candidates returned by the spatial filter are subtracted; e.g.
                        // polygon A overlapped by B1 and B2 becomes A minus (B1 ∪ B2).
                        foreach (ItemWithGeometry<FeatureRow> itemWithGeometry2 in f.GetPreparedIntersecting(geom, ref spatialIndexOptions))
                        {
                            otherGeometries.Add(itemWithGeometry2.Geometry);
                        }

                        // With no intersecting geometry, the feature's geometry is written
                        // unchanged.
                        if (otherGeometries.Count > 0)
                        {
                            DGeometry geomUnion = GeometryOperator.ComputeUnaryUnion(ProcessInfo.NoDialog, otherGeometries, outputCheckMode);
                            geom = GeometryOperator.ComputeDifference(geom, geomUnion, outputCheckMode);
                        }
                    }

                    // convert geometry to a correct type for the target table
                    if (targetFeatureTable.ShapeType == GeometryType.Polygon)
                        geom = geom?.GetPolygonComponents();
                    else if (targetFeatureTable.ShapeType == GeometryType.Polyline)
                        geom = geom?.GetLineComponents();
                    else
                        geom = geom?.GetPointComponents();

                    // Pairs the source row with this side's column mapping; problems are added to
                    // the shared list rather than thrown.
                    targetFeatureTable.InsertFeature(geom, singleParts, problems, Tuple.Create(feature, firstLayerColumnMappingAdjusted));

                    processInfo.ThrowIfCancellationRequested();

                    // The progress bar may be null when no progress controller exists.
                    progressBar?.IncrementProgress(progressStep);
                }
            }
        }

        /// <summary>
        /// Offers only point, polyline or polygon feature layers; a selected object that is not a
        /// FeatureLayer becomes null and clears the first layer.
        /// </summary>
        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            PredicateLayerClassifier classifier = new PredicateLayerClassifier(l => (l is FeatureLayer) && ((((FeatureLayer)l).ShapeType == GeometryType.Polygon) || (((FeatureLayer)l).ShapeType == GeometryType.Polyline) || (((FeatureLayer)l).ShapeType == GeometryType.Point)));
            SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, classifier), this.featLayer1);
            if (f.ShowDialogEx() == DialogResult.OK)
            {
                this.setFeatureLayer1(f.SelectedObject as FeatureLayer);
            }
        }

        /// <summary>
        /// Suggests a default output name from the two input layers; an empty result keeps the
        /// previous path.
        /// </summary>
        private void button_BrowseOutput_Click(object sender, EventArgs e)
        {
            // Get the output file
            string output = this.main.BrowseSaveVector(GuiHelpers.VectorOutputRestoreKey, "SymmetricalDifference", new BaseLayer[] { this.featLayer1, this.featLayer2 });
            if (!string.IsNullOrEmpty(output))
            {
                this.textBox_Output.Text = output;
            }
        }

        /// <summary>
        /// Once a first layer exists, only layers with its shape type are offered. Changing the
        /// first layer later does not recheck this one, so the start button compares the shape
        /// types again.
        /// </summary>
        private void button_SelectLayer2_Click(object sender, EventArgs e)
        {
            PredicateLayerClassifier classifier = new PredicateLayerClassifier(l => (l is FeatureLayer) && ((((FeatureLayer)l).ShapeType == GeometryType.Polygon) || (((FeatureLayer)l).ShapeType == GeometryType.Polyline) || (((FeatureLayer)l).ShapeType == GeometryType.Point)));
            if (this.featLayer1 != null)
            {
                classifier = new PredicateLayerClassifier(l => (l is FeatureLayer) && (((FeatureLayer)l).ShapeType == this.featLayer1.ShapeType));
            }

            SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, classifier), this.featLayer2);
            if (f.ShowDialogEx() == DialogResult.OK)
            {
                this.setFeatureLayer2(f.SelectedObject as FeatureLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult lets a caller showing the form modally see the cancellation.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void checkBox_UseJoinField_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the combo usable only while the join option is checked.
            this.comboBox_JoinField.Enabled = this.checkBox_UseJoinField.Checked;
        }

        /// <summary>
        /// Disposes designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: control properties come from the form's resources, and the click and
        /// CheckedChanged handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SymmetricDifferenceVectorLayerForm));
            this.button_start = new Button();
            this.label1 = new Label();
            this.btnShowHelp = new Button();
            this.button_SelectLayer1 = new Button();
            this.textBox_SelectedLayer1 = new TextBox();
            this.label4 = new Label();
            this.textBox_Output = new TextBox();
            this.button_BrowseOutput = new Button();
            this.textBox_SelectedLayer2 = new TextBox();
            this.button_SelectLayer2 = new Button();
            this.label2 = new Label();
            this.button_cancel = new Button();
            this.checkBox_UseJoinField = new CheckBox();
            this.comboBox_JoinField = new ComboBox();
            this.checkBoxPreventMultipart = new CheckBox();
            this.checkBox_selected = new CheckBox();
            this.checkBox_selected2 = new CheckBox();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new EventHandler(this.button_start_Click);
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
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer1
            // 
            resources.ApplyResources(this.button_SelectLayer1, "button_SelectLayer1");
            this.button_SelectLayer1.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer1.Name = "button_SelectLayer1";
            this.button_SelectLayer1.UseVisualStyleBackColor = true;
            this.button_SelectLayer1.Click += new EventHandler(this.button_SelectLayer1_Click);
            // 
            // textBox_SelectedLayer1
            // 
            resources.ApplyResources(this.textBox_SelectedLayer1, "textBox_SelectedLayer1");
            this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
            this.textBox_SelectedLayer1.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_Output
            // 
            resources.ApplyResources(this.textBox_Output, "textBox_Output");
            this.textBox_Output.Name = "textBox_Output";
            // 
            // button_BrowseOutput
            // 
            resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
            this.button_BrowseOutput.Name = "button_BrowseOutput";
            this.button_BrowseOutput.UseVisualStyleBackColor = true;
            this.button_BrowseOutput.Click += new EventHandler(this.button_BrowseOutput_Click);
            // 
            // textBox_SelectedLayer2
            // 
            resources.ApplyResources(this.textBox_SelectedLayer2, "textBox_SelectedLayer2");
            this.textBox_SelectedLayer2.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer2.Name = "textBox_SelectedLayer2";
            this.textBox_SelectedLayer2.ReadOnly = true;
            // 
            // button_SelectLayer2
            // 
            resources.ApplyResources(this.button_SelectLayer2, "button_SelectLayer2");
            this.button_SelectLayer2.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer2.Name = "button_SelectLayer2";
            this.button_SelectLayer2.UseVisualStyleBackColor = true;
            this.button_SelectLayer2.Click += new EventHandler(this.button_SelectLayer2_Click);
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
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // checkBox_UseJoinField
            // 
            resources.ApplyResources(this.checkBox_UseJoinField, "checkBox_UseJoinField");
            this.checkBox_UseJoinField.Name = "checkBox_UseJoinField";
            this.checkBox_UseJoinField.UseVisualStyleBackColor = true;
            this.checkBox_UseJoinField.CheckedChanged += new EventHandler(this.checkBox_UseJoinField_CheckedChanged);
            // 
            // comboBox_JoinField
            // 
            this.comboBox_JoinField.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_JoinField, "comboBox_JoinField");
            this.comboBox_JoinField.FormattingEnabled = true;
            this.comboBox_JoinField.Name = "comboBox_JoinField";
            // 
            // checkBoxPreventMultipart
            // 
            resources.ApplyResources(this.checkBoxPreventMultipart, "checkBoxPreventMultipart");
            this.checkBoxPreventMultipart.Name = "checkBoxPreventMultipart";
            this.checkBoxPreventMultipart.UseVisualStyleBackColor = true;
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // checkBox_selected2
            // 
            resources.ApplyResources(this.checkBox_selected2, "checkBox_selected2");
            this.checkBox_selected2.Name = "checkBox_selected2";
            this.checkBox_selected2.UseVisualStyleBackColor = true;
            // 
            // SymmetricDifferenceVectorLayerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkBox_selected2);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.checkBoxPreventMultipart);
            this.Controls.Add(this.comboBox_JoinField);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.textBox_SelectedLayer2);
            this.Controls.Add(this.button_SelectLayer2);
            this.Controls.Add(this.button_BrowseOutput);
            this.Controls.Add(this.textBox_Output);
            this.Controls.Add(this.textBox_SelectedLayer1);
            this.Controls.Add(this.button_SelectLayer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox_UseJoinField);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymmetricDifferenceVectorLayerForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
