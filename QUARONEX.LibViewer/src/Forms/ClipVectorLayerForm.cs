/*
 * Lets the user clip or erase the features of one vector layer with the features of a second
 * layer, and writes the result to a new file that is added to the map as a layer. The two
 * layer-selection buttons call setFeatureLayer1 and setFeatureLayer2, and each of these rebuilds
 * the list of join columns shared by both layers. button_start_Click checks the input, copies the
 * first layer's columns and groups the features of both layers. For each group it builds a spatial
 * index on the second layer's features and hands each first-layer feature to an ItemWorker on a
 * worker thread. The workers write into one shared ConcurrentDictionary keyed by feature row, and
 * once all have finished the results are inserted in the first layer's feature order.
 */
using System;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ProgressBar = QUARONEX.LibGo.Helpers.IProgressBar;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public class ClipVectorLayerForm : Form
    {
        /// <summary>
        /// Supplies the layer group, spatial reference, settings, layer adding and the Run method
        /// that executes the processing.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Layer whose features are clipped or erased; its shape type also sets the output shape
        /// type. Null until a layer is chosen.
        /// </summary>
        private FeatureLayer featLayer1;
        /// <summary>
        /// Layer whose features cut the first layer's features; null until a layer is chosen.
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
        private RadioButton radioButton_Difference;
        private Button button_cancel;
        private Label label3;
        private CheckBox checkBox_UseJoinField;
        private ComboBox comboBox_JoinField;
        private CheckBox checkBoxPreventMultipart;
        private CheckBox checkBox_selected;
        private CheckBox checkBox_selected2;
        private RadioButton radioButton_Clip;

        public ClipVectorLayerForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;

            // The combo holds DataColumn objects, so this shows their names while SelectedItem
            // still returns the DataColumn used for the join.
            comboBox_JoinField.DisplayMember = "ColumnName";

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Stores the first layer and shows its name, or clears the box when null. For a Z-aware
        /// layer it warns that the result loses Z; the saved-response flags let a "do not show
        /// again" choice suppress later warnings. The join columns are rebuilt afterwards because
        /// they depend on both layers.
        /// </summary>
        private void setFeatureLayer1(FeatureLayer layer)
        {
            featLayer1 = layer;

            if (layer != null)
            {
                textBox_SelectedLayer1.Text = layer.NameInTOC;

                if (featLayer1.ZAware)
                {
                    var popUpBox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);

                    popUpBox.AllowSaveResponse = true;
                    popUpBox.UseSavedResponse = true;
                    popUpBox.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    popUpBox.Icon = MessageBoxExIcon.Warning;
                    popUpBox.Caption = Text;
                    popUpBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    popUpBox.ShowDialog();
                }
            }
            else
            {
                textBox_SelectedLayer1.Text = null;
            }

            populateJoinColumns();
            Refresh();
        }

        /// <summary>
        /// Same as setFeatureLayer1 for the cutting layer, without the Z warning.
        /// </summary>
        private void setFeatureLayer2(FeatureLayer layer)
        {
            featLayer2 = layer;

            if (layer != null)
            {
                textBox_SelectedLayer2.Text = layer.NameInTOC;
            }
            else
            {
                textBox_SelectedLayer2.Text = null;
            }

            populateJoinColumns();
            Refresh();
        }

        /// <summary>
        /// Offers only columns whose name exists in both tables, and leaves the list empty while
        /// either layer is unset. Example: layer 1 has ID and NAME, layer 2 has ID and AREA, so
        /// only ID is listed.
        /// </summary>
        private void populateJoinColumns()
        {
            comboBox_JoinField.Items.Clear();

            if (featLayer1 != null && featLayer2 != null)
            {
                foreach (DataColumn col in featLayer1.FeatureTable.Columns)
                {
                    if (featLayer2.FeatureTable.Columns.Contains(col.ColumnName))
                        comboBox_JoinField.Items.Add(col);
                }
            }
        }

        /// <summary>
        /// Validates the input, runs the clip or erase through main.Run, adds the resulting layer,
        /// and handles cancellation and errors.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            if (featLayer1 == null || featLayer2 == null || string.IsNullOrEmpty(textBox_Output.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            // Uses only the selected features when the checkbox is ticked, drops rows without
            // geometry, and materialises the list, which is later used both for grouping and for
            // the ordered insertion loop.
            var features1 = (checkBox_selected.Checked ? featLayer1.SelectedFeatures : (IEnumerable<FeatureRow>)featLayer1)
                            .Where(f => f.Geometry != null).ToList();

            var features2 = (checkBox_selected2.Checked ? featLayer2.SelectedFeatures : (IEnumerable<FeatureRow>)featLayer2)
                            .Where(f => f.Geometry != null).ToList();

            if (features1.Count == 0 || features2.Count == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            // Rejects a first layer whose geometry dimension exceeds the cutting layer's. The same
            // rule filters the list offered by button_SelectLayer2_Click.
            if (featLayer1.ShapeType.ToDimension() > featLayer2.ShapeType.ToDimension())
            {
                MessageBoxEx.Show(ResLibViewerStrings.This_operation_is_not_applicable_fo_the_chosen_geometry_types_,
                    Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            DataColumn joinCol1 = null;
            DataColumn joinCol2 = null;

            // With a join field, both layers must contain the chosen column by name; either
            // failure shows an error and stops before any processing.
            if (checkBox_UseJoinField.Checked)
            {
                joinCol1 = comboBox_JoinField.SelectedItem as DataColumn;

                if (joinCol1 == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }

                joinCol2 = featLayer2.FeatureTable.FindColumn(joinCol1.ColumnName);

                if (joinCol2 == null)
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__doesn_t_have_the_attribute__1__, featLayer2.Name, joinCol1.ColumnName),
                        Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }
            }

            // Collects the messages InsertFeature reports; they are shown together as one warning
            // after the run.
            var problems = new UniqueList<string>();

            try
            {
                // Maps each copied column's name back to its source column in layer 1, ignoring
                // case. CreateColumnCopy receives the names already taken, and a null result
                // leaves that column out of the output.
                var firstLayerColumnMapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                var columns = new List<DataColumn>();

                foreach (DataColumn col in featLayer1.FeatureTable.Columns)
                {
                    var col2 = FeatureTableHelpers.CreateColumnCopy(
                        col, columns.Select(c => c.ColumnName).ToList(),
                        false, false, null, featLayer1.FeatureTable);

                    if (col2 != null)
                    {
                        columns.Add(col2);
                        firstLayerColumnMapping.Add(col2.ColumnName, col.ColumnName);
                    }
                }

                // Control values are read into locals here so the processing lambda does not read
                // the controls.
                var difference = radioButton_Difference.Checked;
                var preventMultiParts = checkBoxPreventMultipart.Checked;
                var outputPath = textBox_Output.Text;

                // Run passes a processInfo that provides the progress bar factory, cancellation
                // and worker thread count; the table returned by the lambda becomes newTable.
                var newTable = main.Run(Text,
                    processInfo =>
                    {
                        using var progressBar = processInfo.Pbc?.Create(processInfo.ProcessTitle,
                                ProgressStyle.Blocks);

                        var spatialIndexOptions = SpatialIndexOptions.Default;

                        var fileLoader = FeatureTableLoader.CreateLoader(outputPath);
                        
                        // Creates the output with the first layer's shape type, the copied columns
                        // and the map's spatial reference. columnMapping reports how the loader
                        // mapped those columns, and GetAdjustedColumnMappings combines it with
                        // firstLayerColumnMapping for use during insertion.
                        var resultTable = fileLoader.CreateNew(featLayer1.ShapeType,
                            false, columns, main.SpatialReference, null, out var columnMapping);

                        try
                        {
                            var adjusted = DataTableHelpers.GetAdjustedColumnMappings(
                                firstLayerColumnMapping,
                                columnMapping);

                            resultTable.StartEditing();

                            // Groups the features of both layers; the join columns stay null when
                            // no join field is used.
                            var groups = new JoinedFeatureGroups(features1, joinCol1,
                                features2, joinCol2, difference, false);

                            var pointsIdenticalTol = resultTable.CoordinatePrecision.PointsIdenticalTol;
                            // Erasing adds GeosCheckAfter to the check mode, while clipping only
                            // fails on collection type mismatches.
                            var geoOpCheckMode = difference ? QUARONEX.LibGo.Vector.GeoOpCheckMode.GeosFailOnCollectionTypeMismatch | GeoOpCheckMode.GeosCheckAfter :
                                GeoOpCheckMode.GeosFailOnCollectionTypeMismatch;
                            var outputGeoCheckMode = GeometryOperator.GetOutputGeoCheckMode(geoOpCheckMode);

                            // One step per first-layer feature across all groups, for example 400
                            // features give 0.0025 per feature.
                            var progressBarIncrement = 1.0 / groups.Groups.Values.Sum(p => p.Features1.Count);
                            // Filled concurrently by the workers and keyed by the first-layer row,
                            // so the insertion loop can look up each feature's result.
                            var results = new ConcurrentDictionary<FeatureRow, QUARONEX.LibGo.Vector.DGeometry>();

                            using var disposer = new Disposer();

                            // Creates one worker per thread and registers each with the disposer,
                            // so their filterers are released when the lambda leaves, even on an
                            // exception.
                            var itemWorkers = new QUARONEX.LibGo.Threading.IItemWorker<(ItemWithGeometry<FeatureRow> item1, ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> item2)>[processInfo.WorkerThreadCount];

                            for (var i = 0; i < itemWorkers.Length; i++)
                            {
                                itemWorkers[i] = disposer.Register(new ItemWorker(outputGeoCheckMode,
                                    difference, spatialIndexOptions, resultTable.ShapeType, results));
                            }

                            var itemWaiter = new QUARONEX.LibGo.Threading.ItemWorkerWaiter<(ItemWithGeometry<FeatureRow> item1, ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> item2)>(itemWorkers);

                            foreach (var group1 in groups.Groups)
                            {
                                var processGeomsGroups = disposer.Register(new ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>>());
                                var features1Group = processGeomsGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(group1.Value.Features1, !difference, false, true));
                                var features2Group = processGeomsGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(group1.Value.Features2, true, true, true));

                                processGeomsGroups.FinishAndValidate(processInfo, null, geoOpCheckMode, ref spatialIndexOptions,
                                    pointsIdenticalTol, null, difference ? -1 : 0);
                                processInfo.ThrowIfCancellationRequested();

                                // Indexes the cutting features of this group, sized by the number
                                // of first-layer items that will query it.
                                features2Group.CreateSpatialIndex(features1Group.ItemCount, ref spatialIndexOptions);
                                processInfo.ThrowIfCancellationRequested();

                                // Progress advances for every item, including skipped ones, so the
                                // bar still reaches its end.
                                foreach (var item1 in features1Group.Items)
                                {
                                    if (progressBar != null)
                                        progressBar.IncrementProgress(progressBarIncrement);

                                    processInfo.ThrowIfCancellationRequested();

                                    // Items that failed preparation or have no geometry get no
                                    // entry in results and so produce no output feature.
                                    if (!item1.WasPrepared || item1.Geometry == null)
                                        continue;

                                    itemWaiter.RunWorkItem((item1, features2Group), true);
                                }
                            }

                            // The results are only complete after every queued item has finished,
                            // so this wait must come before they are read.
                            itemWaiter.WaitForAllToFinish();

                            // Iterates features1 rather than the dictionary so output rows keep
                            // the input order; features without a result are skipped.
                            foreach (var f in features1)
                            {
                                if (results.TryGetValue(f, out var geom))
                                    FeatureTableHelpers.InsertFeature(resultTable, geom, preventMultiParts, problems, Tuple.Create(f, adjusted));
                            }

                            resultTable.StopEditing(ProcessInfo.NoDialog, true);
                        }
                        catch
                        {
                            resultTable.Dispose();

                            throw;
                        }

                        return resultTable;
                    });

                if (problems.Count != 0)
                {
                    MessageBoxEx.Show(string.Join(Environment.NewLine, problems), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }

                // Names the new layer after the output file name without its extension.
                var newLayer = FeatureLayer.CreateFromTable(newTable, main, Path.GetFileNameWithoutExtension(textBox_Output.Text));
                main.AddLayers(newLayer);

                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (OperationCanceledException)
            {
                FileHelpers.DeleteShapeFile(textBox_Output.Text);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Processes one first-layer item at a time. It keeps a filterer for the current cutting
        /// group and reuses it while consecutive items share that group, and it stores non-null
        /// results in the shared dictionary.
        /// </summary>
        public class ItemWorker : IItemWorker<(ItemWithGeometry<FeatureRow> item1,
                                               ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> item2)>, IDisposable
        {
            private readonly GeoOpCheckMode geoOpCheckMode;
            private readonly bool difference;
            private readonly SpatialIndexOptions spatialIndexOptions;
            private readonly GeometryType resultShapeType;
            private readonly ConcurrentDictionary<FeatureRow, DGeometry> results;
            /// <summary>
            /// Reused for every item to collect the intersecting cutting geometries before they are
            /// unioned.
            /// </summary>
            private List<DGeometry> resultList = new List<DGeometry>();
            private ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> groupFeatures2;
            private ProcessGeometriesGroupFilterer<ItemWithGeometry<FeatureRow>> filtererGroup2;

            public ItemWorker(GeoOpCheckMode geoOpCheckMode, bool difference, SpatialIndexOptions spatialIndexOptions,
                GeometryType resultShapeType, ConcurrentDictionary<FeatureRow, DGeometry> results)

            {
                this.geoOpCheckMode = geoOpCheckMode;
                this.difference = difference;
                this.spatialIndexOptions = spatialIndexOptions;
                this.resultShapeType = resultShapeType;
                this.results = results;
            }

            public void Dispose()
            {
                filtererGroup2?.Dispose();
            }

            public void RunWorkItem((ItemWithGeometry<FeatureRow> item1,
                ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> item2) entry)
            {
                // A new group arrives when the main loop moves to the next join group. Items from
                // group A then group B create two filterers, and the first one is disposed here.
                if (!ReferenceEquals(groupFeatures2, entry.item2))
                {
                    filtererGroup2?.Dispose();

                    groupFeatures2 = entry.item2;
                    filtererGroup2 = groupFeatures2.CreateFilterer();
                }

                var (item1, _) = entry;
                var geom1 = item1.Geometry;
                DGeometry result;

                // With no cutting features, an erase keeps the feature unchanged, while a clip
                // produces nothing and the feature is left out.
                if (groupFeatures2.ItemCount > 0)
                {
                    resultList.Clear();

                    // Only candidates intersecting geom1 are unioned. For example, a parcel
                    // overlapping two polygons is cut once by their union instead of twice.
                    foreach (var item2 in filtererGroup2.GetPreparedIntersecting(geom1, in spatialIndexOptions))
                    {
                        resultList.Add(item2.Geometry);
                    }

                    var unionGeom2 = GeometryOperator.ComputeUnaryUnion(ProcessInfo.NoDialog, resultList, geoOpCheckMode);

                    if (difference)
                    {
                        result = GeometryOperator.ComputeDifference(geom1, unionGeom2, geoOpCheckMode);
                    }
                    else
                    {
                        result = GeometryOperator.ComputeIntersection(geom1, unionGeom2, geoOpCheckMode);
                    }
                }
                else if (difference)
                {
                    result = geom1;
                }
                else
                {
                    result = null;
                }

                if (result != null)
                {
                    // Reduces the result to components matching the output type, for example
                    // keeping only polygon parts when a polygon overlay also yields touching lines
                    // or points. A multipoint output keeps point components as well.
                    if (resultShapeType == GeometryType.Polygon)
                        result = result?.GetPolygonComponents();
                    else if (resultShapeType == GeometryType.Polyline)
                        result = result?.GetLineComponents()?.GetValidPolyline(null);
                    else if (resultShapeType == GeometryType.Point || resultShapeType == GeometryType.MultiPoint)
                        result = result?.GetPointComponents();
                        
                    // TryAdd keeps the first result if the same row is processed more than once.
                    if (result != null)
                        results.TryAdd(item1.Item, result);
                }
            }
        }
        
        /// <summary>
        /// Suggests "Clipped" or "Erased" as the default name depending on the mode; a cancelled
        /// dialog leaves the current path unchanged.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantDelegateCreation")]
        private void button_BrowseOutput_Click(object sender, EventArgs e)
        {
            string fileName = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey,
                radioButton_Clip.Checked ? "Clipped" : "Erased", featLayer1);
            if (!string.IsNullOrEmpty(fileName))
            {
                textBox_Output.Text = fileName;
            }
        }

        /// <summary>
        /// Offers only polygon, polyline and point feature layers; the chosen layer is passed to
        /// setFeatureLayer1.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantDelegateCreation")]
        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            var classifier = new PredicateLayerClassifier(
                l => l is FeatureLayer fl &&
                     (fl.ShapeType == GeometryType.Polygon || fl.ShapeType == GeometryType.Polyline || fl.ShapeType == GeometryType.Point));

            var layerWrapper = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, classifier);
            var formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layerWrapper, featLayer1);

            if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
                setFeatureLayer1(formSelect.SelectedObject as FeatureLayer);
        }

        [SuppressMessage("ReSharper", "RedundantDelegateCreation")]
        private void button_SelectLayer2_Click(object sender, EventArgs e)
        {
            // When a first layer is set, any feature layer of equal or higher dimension is
            // offered, matching the check in button_start_Click; otherwise the same three types as
            // for layer 1 are offered.
            var classifier = featLayer1 != null
                ? new PredicateLayerClassifier(l => l is FeatureLayer fl && fl.ShapeType.ToDimension() >= featLayer1.ShapeType.ToDimension())
                : new PredicateLayerClassifier(l => l is FeatureLayer fl &&
                           (fl.ShapeType == GeometryType.Polygon || fl.ShapeType == GeometryType.Polyline || fl.ShapeType == GeometryType.Point));

            var layerWrapper = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, classifier);
            var formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layerWrapper, featLayer2);

            if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
                setFeatureLayer2(formSelect.SelectedObject as FeatureLayer);
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Marks the dialog as cancelled before closing it, so a modal caller sees Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The combo is usable only while the join option is ticked; button_start_Click reads it
        /// only in that case.
        /// </summary>
        private void checkBox_UseJoinField_CheckedChanged(object sender, EventArgs e)
        {
            comboBox_JoinField.Enabled = checkBox_UseJoinField.Checked;
        }

        /// <summary>
        /// Releases the designer components before the base form cleanup.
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
        /// Builds the controls from resources. The clip radio button starts checked, so clip is the
        /// default mode, and both layer text boxes are read-only because they are filled only by
        /// the layer setters.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ClipVectorLayerForm));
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
            this.radioButton_Difference = new RadioButton();
            this.button_cancel = new Button();
            this.label3 = new Label();
            this.checkBox_UseJoinField = new CheckBox();
            this.comboBox_JoinField = new ComboBox();
            this.checkBoxPreventMultipart = new CheckBox();
            this.checkBox_selected = new CheckBox();
            this.checkBox_selected2 = new CheckBox();
            this.radioButton_Clip = new RadioButton();
            this.SuspendLayout();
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
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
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
            this.textBox_SelectedLayer1.BackColor = Color.FromArgb(235, 240, 245);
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
            this.textBox_SelectedLayer2.BackColor = Color.FromArgb(235, 240, 245);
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
            // radioButton_Difference
            // 
            resources.ApplyResources(this.radioButton_Difference, "radioButton_Difference");
            this.radioButton_Difference.Name = "radioButton_Difference";
            this.radioButton_Difference.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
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
            // radioButton_Clip
            // 
            this.radioButton_Clip.Checked = true;
            resources.ApplyResources(this.radioButton_Clip, "radioButton_Clip");
            this.radioButton_Clip.Name = "radioButton_Clip";
            this.radioButton_Clip.TabStop = true;
            this.radioButton_Clip.UseVisualStyleBackColor = true;
            // 
            // ClipVectorLayerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButton_Clip);
            this.Controls.Add(this.checkBox_selected2);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.checkBoxPreventMultipart);
            this.Controls.Add(this.comboBox_JoinField);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.radioButton_Difference);
            this.Controls.Add(this.textBox_SelectedLayer2);
            this.Controls.Add(this.button_SelectLayer2);
            this.Controls.Add(this.button_BrowseOutput);
            this.Controls.Add(this.textBox_Output);
            this.Controls.Add(this.textBox_SelectedLayer1);
            this.Controls.Add(this.button_SelectLayer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox_UseJoinField);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClipVectorLayerForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
