/*
 * Collects two feature layers, an output path, a result geometry type and a few options, then
 * writes the intersection of the two layers into a new feature table and adds it to the map as a
 * layer. Picking a layer goes through setFeatureLayer1 or setFeatureLayer2. Each one stores the
 * layer, rebuilds the result type choices, shows a warning for Z-aware input and rebuilds the join
 * column list. The start handler checks the input, builds the output columns from both layers and
 * creates the output table. Inside main.Run it splits the features into groups with
 * JoinedFeatureGroups and intersects them pair by pair through a spatial index. The two layer
 * fields are the state that every step reads.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Form for choosing the parameters for intersecting two vector layers
    /// </summary>
    public class IntersectVectorLayerForm : Form
    {
        #region Fields

        /// <summary>
        /// Viewer manager that supplies the layer tree, the table cache, the spatial reference, the
        /// run helper and settings used by this form.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// First input, assigned only in setFeatureLayer1 and null until a layer is picked. Its
        /// columns are copied first, its DataColumn objects fill the join combo, and its features
        /// form the primary side of each group.
        /// </summary>
        private FeatureLayer featLayer1;
        /// <summary>
        /// Second input, assigned only in setFeatureLayer2. Its features form the secondary group
        /// that gets the spatial index, and its columns are copied after those of layer 1.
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
        private Label label3;
        private ComboBox comboBoxResultGeometryType;

        #endregion

        #region Constructors

        //CTOR
        public IntersectVectorLayerForm(MapViewerManager main)
        {
            // This must run first, because the lines below set up combos that it creates.
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;

            // Items are LocVal entries. The name is shown and the GeometryType value is returned
            // through SelectedValue.
            comboBoxResultGeometryType.DisplayMember = nameof(LocVal<Nothing>.Name);
            comboBoxResultGeometryType.ValueMember = nameof(LocVal<Nothing>.Value);
            // The join combo holds DataColumn objects, so the column name is the text shown for
            // each item.
            comboBox_JoinField.DisplayMember = nameof(DataColumn.ColumnName);
            // Wires the help button to a topic keyed by this form's type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the first input and refreshes what depends on it. On null, which the picker gives
        /// when its selection is not a FeatureLayer, only the text box is cleared, and the result
        /// type list keeps its earlier entries.
        /// </summary>
        private void setFeatureLayer1(FeatureLayer layer)
        {
            featLayer1 = layer;
            if (layer != null)
            {
                textBox_SelectedLayer1.Text = layer.NameInTOC;
                // The type list is rebuilt before the modal Z warning appears, so the combo
                // already matches the new layer pairing.
                setResultGeometryTypes();

                // Z values are not carried into the result. The saved response lets the user turn
                // this warning off.
                if (featLayer1.ZAware)
                {
                    WinFormsMessageBox wfef = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                    wfef.AllowSaveResponse = true;
                    wfef.UseSavedResponse = true;
                    wfef.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    wfef.Icon = MessageBoxExIcon.Warning;
                    wfef.Caption = Text;
                    wfef.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    wfef.ShowDialog();
                }
            }
            else
            {
                textBox_SelectedLayer1.Text = null;
            }

            // Join candidates are rebuilt on every layer change. The list stays empty until both
            // layers are set.
            populateJoinColumns();
            // Repaints so the new text box and combo contents show at once.
            Refresh();
        }

        /// <summary>
        /// Works out the lowest-dimension input type, offers every type up to that dimension and
        /// selects it. For example, layer 1 polygon (dimension 2) and layer 2 line (dimension 1): 2
        /// &lt; 1 is false, so the type is Polyline, and the list is Point and Polyline with
        /// Polyline selected. With no layer set, the method returns and leaves the combo unchanged.
        /// </summary>
        private void setResultGeometryTypes()
        {
            GeometryType geometryType;
            if (featLayer1 != null && featLayer2 != null)
            {
                // A strict less-than sends ties to layer 2's type. Only polygon, line and point
                // layers can be picked, so equal dimensions mean equal types.
                if (featLayer1.ShapeType.ToDimension() < featLayer2.ShapeType.ToDimension())
                {
                    geometryType = featLayer1.ShapeType;
                }
                else
                {
                    geometryType = featLayer2.ShapeType;
                }
            }
            else if (featLayer1 != null)
            {
                // With only one layer set, its own type caps the list. The start handler still
                // refuses to run until both are set.
                geometryType = featLayer1.ShapeType;
            }
            else if (featLayer2 != null)
            {
                geometryType = featLayer2.ShapeType;
            }
            else
            {
                return;
            }

            List<LocVal<GeometryType>> geoTypes = new List<LocVal<GeometryType>>();

            // The offered types grow with the lower input dimension: points always, lines from
            // dimension 1, polygons from dimension 2.
            geoTypes.AddRange(LocalizedEnums.Default.GetEnumLocalization<GeometryType>().GetSomeLocVals(GeometryType.Point));
            if (geometryType.ToDimension() > 0)
            {
                geoTypes.AddRange(LocalizedEnums.Default.GetEnumLocalization<GeometryType>().GetSomeLocVals(GeometryType.Polyline));
            }
            if (geometryType.ToDimension() > 1)
            {
                geoTypes.AddRange(LocalizedEnums.Default.GetEnumLocalization<GeometryType>().GetSomeLocVals(GeometryType.MultiPolygon));
            }

            // Setting DataSource can change the selection and raise SelectedIndexChanged, which
            // updates the multipart checkbox. Setting SelectedValue on the next line fires that
            // handler again for the final choice.
            comboBoxResultGeometryType.DataSource = geoTypes.ToArray();
            // This must come after DataSource is set so the value can be found. It defaults to the
            // highest type the inputs allow.
            comboBoxResultGeometryType.SelectedValue = geometryType;
        }

        /// <summary>
        /// Same steps as setFeatureLayer1 for the second input, including the same warning text and
        /// saved-response settings for Z-aware layers.
        /// </summary>
        private void setFeatureLayer2(FeatureLayer layer)
        {
            featLayer2 = layer;
            if (layer != null)
            {
                textBox_SelectedLayer2.Text = layer.NameInTOC;
                setResultGeometryTypes();

                if (featLayer2.ZAware)
                {
                    WinFormsMessageBox wfef = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                    wfef.AllowSaveResponse = true;
                    wfef.UseSavedResponse = true;
                    wfef.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    wfef.Icon = MessageBoxExIcon.Warning;
                    wfef.Caption = Text;
                    wfef.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    wfef.ShowDialog();
                }
            }
            else
            {
                textBox_SelectedLayer2.Text = null;
            }

            // Runs on set and on clear alike, so removing either layer empties the join list.
            populateJoinColumns();
            Refresh();
        }

        /// <summary>
        /// Offers the columns of layer 1 whose names also exist in layer 2, in layer 1's column
        /// order. For example, layer 1 with ID and Name and layer 2 with id and Area gives only ID.
        /// When either layer is missing, the list stays empty.
        /// </summary>
        private void populateJoinColumns()
        {
            // Clearing the items also drops the current selection, so the join field must be
            // picked again after any layer change.
            comboBox_JoinField.Items.Clear();
            if (featLayer1 != null && featLayer2 != null)
            {
                foreach (DataColumn col in featLayer1.FeatureTable.Columns)
                {
                    // DataColumnCollection.Contains matches names case-insensitively.
                    if (featLayer2.FeatureTable.Columns.Contains(col.ColumnName))
                    {
                        comboBox_JoinField.Items.Add(col);
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Checks in order for missing inputs, then a result dimension that is too high, then the
        /// join column. Each failed check shows a warning and returns before any output is created.
        /// After that it builds the schema, creates the table, runs the intersection, shows any
        /// problems, and adds the layer.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            // Only emptiness of the path is checked here. Whether the path can be written is left
            // to the loader that creates the table.
            if (featLayer1 == null || featLayer2 == null || string.IsNullOrEmpty(textBox_Output.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // The result cannot have a higher dimension than the lower-dimension input. A polygon
            // layer (2) against a line layer (1) allows only points or lines.
            if (((GeometryType)comboBoxResultGeometryType.SelectedValue).ToDimension() > Math.Min(featLayer1.ShapeType.ToDimension(), featLayer2.ShapeType.ToDimension()))
            {
                MessageBoxEx.Show(ResLibViewerStrings.This_operation_is_not_applicable_fo_the_chosen_geometry_types_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // Both stay null when the join option is off, and JoinedFeatureGroups receives them
            // that way.
            DataColumn joinCol1 = null;
            DataColumn joinCol2 = null;

            if (checkBox_UseJoinField.Checked)
            {
                // The combo holds layer 1's DataColumn objects, so layer 2's column is looked up
                // by name.
                joinCol1 = comboBox_JoinField.SelectedItem as DataColumn;
                if (joinCol1 == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                joinCol2 = featLayer2.FeatureTable.FindColumn(joinCol1.ColumnName);
                // A null here means layer 2 has no column found under that name. The warning names
                // layer 2 and the missing column.
                if (joinCol2 == null)
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__doesn_t_have_the_attribute__1__, featLayer2.Name, joinCol1.ColumnName), Text, MessageBoxExButtons.OK,
                      MessageBoxExIcon.Warning);
                    return;
                }
            }

            // Collects problems reported by InsertFeature over the whole run. They are read only
            // after main.Run returns.
            UniqueList<string> problems = new UniqueList<string>();
            try
            {
                // Dictionary.Add throws on a key already present when case is ignored. Each column
                // copy is therefore made against the list of output names already taken.
                Dictionary<string, string> firstLayerColumnMapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                Dictionary<string, string> secondLayerColumnMapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                {
                    // columns is the output schema in order. reservedColumns is handed to every
                    // CreateColumnCopy call and added to the end afterwards.
                    List<DataColumn> columns = new List<DataColumn>();
                    List<DataColumn> reservedColumns = new List<DataColumn>();

                    foreach (DataColumn sc in featLayer1.FeatureTable.Columns)
                    {
                        // Layer 1 columns are copied first, so each layer 2 copy is checked
                        // against names already taken by layer 1. A null result means the column
                        // is left out. Each mapping runs from output name to source name,
                        // case-insensitively.
                        DataColumn nc = FeatureTableHelpers.CreateColumnCopy(sc, columns.Select(c => c.ColumnName).ToList(), false, false, reservedColumns, featLayer1.FeatureTable, featLayer2.FeatureTable);
                        if (nc != null)
                        {
                            columns.Add(nc);
                            firstLayerColumnMapping.Add(nc.ColumnName, sc.ColumnName);
                        }
                    }

                    foreach (DataColumn sc in featLayer2.FeatureTable.Columns)
                    {
                        // The list of taken names is rebuilt on each call. It holds every layer 1
                        // copy and every layer 2 copy made earlier in this loop.
                        DataColumn nc = FeatureTableHelpers.CreateColumnCopy(sc, columns.Select(c => c.ColumnName).ToList(), false, false, reservedColumns, featLayer1.FeatureTable, featLayer2.FeatureTable);
                        if (nc != null)
                        {
                            columns.Add(nc);
                            secondLayerColumnMapping.Add(nc.ColumnName, sc.ColumnName);
                        }
                    }

                    // Reserved columns go after the columns of both layers.
                    columns.AddRange(reservedColumns);

                    // The control values are read into locals here, before main.Run, so the run
                    // works from these values and not from the controls.
                    GeometryType geometryType = (GeometryType)comboBoxResultGeometryType.SelectedValue;

                    // Point results are always written as single parts, whatever the disabled
                    // checkbox shows.
                    bool singleParts = checkBoxPreventMultipart.Checked || geometryType == GeometryType.Point;
                    bool selectedOnly1 = checkBox_selected.Checked;
                    bool selectedOnly2 = checkBox_selected2.Checked;

                    // Creates the output table at the chosen path with the selected type and the
                    // viewer's spatial reference. columnRenames reports names the format changed.
                    // If creation throws, the general catch below logs the error and the dialog
                    // stays open.
                    SharedUsage<FeatureTable> featureClassUsage = main.OpenedFeatureTablesCache.MakeShared(FeatureTableLoader.CreateLoader(textBox_Output.Text).CreateNew(geometryType, false,
                      columns, main.SpatialReference, null, out Dictionary<string, string> columnRenames));
                    try
                    {
                        // Runs with the form's title and allows cancellation. If an
                        // OperationCanceledException leaves Run, the outer handler deletes the
                        // output file.
                        main.Run(Text, processInfo =>
                        {
                            // pb is null when no progress bar factory is available. Every later
                            // use goes through ?., so the run also works without one.
                            using (IProgressBar pb = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Continuous))
                            {
                                // Success is set only after every group is processed. A
                                // cancellation or error leaves it unset.
                                using (FeatureTableEdit fcUpdate = featureClassUsage.Resource.Edit(false))
                                {
                                    // The same table opened for editing. Its ShapeType decides
                                    // which intersection components are kept, and its
                                    // CoordinatePrecision gives the tolerance.
                                    FeatureTable output = featureClassUsage.Resource;

                                    // CreateNew may rename columns for the output format, so both
                                    // mappings must be rewritten to the final names before any
                                    // feature is inserted.
                                    Dictionary<string, string> firstColumnMapping = firstLayerColumnMapping.GetAdjustedColumnMappings(columnRenames);
                                    Dictionary<string, string> secondColumnMapping = secondLayerColumnMapping.GetAdjustedColumnMappings(columnRenames);

                                    // Picks layer 1's selected features or all of its features, as
                                    // set by the first selection checkbox.
                                    FeatureRow[] featuresFromOne;
                                    if (selectedOnly1)
                                    {
                                        // Features without geometry are dropped before grouping
                                        // and never intersected.
                                        featuresFromOne = featLayer1.SelectedFeatures.Where(f => f.Geometry != null).ToArray();
                                    }
                                    else
                                    {
                                        featuresFromOne = featLayer1.Where(f => f.Geometry != null).ToArray();
                                    }

                                    // Same choice for layer 2, driven by the second selection
                                    // checkbox.
                                    FeatureRow[] featuresFromTwo;
                                    if (selectedOnly2)
                                    {
                                        featuresFromTwo = featLayer2.SelectedFeatures.Where(f => f.Geometry != null).ToArray();
                                    }
                                    else
                                    {
                                        featuresFromTwo = featLayer2.Where(f => f.Geometry != null).ToArray();
                                    }

                                    // Both join columns are null when the join field is unchecked.
                                    JoinedFeatureGroups groups = new JoinedFeatureGroups(featuresFromOne, joinCol1, featuresFromTwo, joinCol2, false, false);

                                    // Passed by ref to validation, index creation and every query,
                                    // so all of them share and may update one set of options.
                                    SpatialIndexOptions spatialIndexOptions = SpatialIndexOptions.Default;
                                    // The tolerance for identical points comes from the output's
                                    // precision and goes to FinishAndValidate.
                                    double eps = output.CoordinatePrecision.PointsIdenticalTol;
                                    // Progress advances once per primary item, so each step is one
                                    // share of all primary features across groups. For example,
                                    // groups with 3 and 5 primary features give 1/8 = 0.125 per
                                    // feature. With no primary features the double division gives
                                    // infinity instead of throwing, but then no primary item is
                                    // looped to apply it.
                                    double incStep = 1.0 / groups.Groups.Values.Sum(g => g.Features1.Count);

                                    // One pass per group key. Progress and cancellation carry
                                    // across groups through incStep and processInfo.
                                    foreach (KeyValuePair<string, JoinedFeatureGroup> set in groups.Groups)
                                    {
                                        // Each group gets its own helper, so features are only
                                        // intersected against features under the same group key.
                                        using (ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>> helper = new ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>>())
                                        {
                                            // Layer 1's features become the primary group and
                                            // layer 2's the secondary. Both go into the same
                                            // helper, so they are validated together.
                                            ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> primary = helper.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(set.Value.Features1));

                                            ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> secondary = helper.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(set.Value.Features2));
                                            // Inputs are prepared in this mode, and the mode for
                                            // intersection results is derived from it.
                                            GeoOpCheckMode prepCheckMode = GeoOpCheckMode.PrepareOutputs;
                                            GeoOpCheckMode outGeoCheckMode = GeometryOperator.GetOutputGeoCheckMode(prepCheckMode);

                                            // Must run before the index is built and before
                                            // WasPrepared is read below.
                                            helper.FinishAndValidate(processInfo, null, prepCheckMode, ref spatialIndexOptions, eps, null, -1, false, false, false, false);
                                            // The index is built on the secondary group and sized
                                            // by the primary count, since every primary item
                                            // queries it once.
                                            secondary.CreateSpatialIndex(primary.ItemCount, ref spatialIndexOptions);
                                            // The filterer is scoped to this group's secondary
                                            // items and is disposed with the group.
                                            using (ProcessGeometriesGroupFilterer<ItemWithGeometry<FeatureRow>> withIndex = secondary.CreateFilterer())
                                            {
                                                foreach (ItemWithGeometry<FeatureRow> pf in primary.Items)
                                                {
                                                    // Unprepared primary features are skipped but still
                                                    // advance the progress bar below.
                                                    if (pf.WasPrepared)
                                                    {
                                                        DGeometry dg1 = pf.Geometry;
                                                        if (dg1 != null)
                                                        {
                                                            // Returns the secondary items that the index finds
                                                            // intersecting dg1. Only these pairs are
                                                            // intersected.
                                                            foreach (ItemWithGeometry<FeatureRow> sf in withIndex.GetPreparedIntersecting(dg1, ref spatialIndexOptions))
                                                            {
                                                                // The result can be null and is checked before
                                                                // insertion.
                                                                DGeometry intersection = GeometryOperator.ComputeIntersection(dg1, sf.Geometry, outGeoCheckMode);
                                                                // An intersection can hold parts of several
                                                                // dimensions. Only the components matching the
                                                                // output type are kept.
                                                                if (intersection != null)
                                                                {
                                                                    // At most one of these three checks matches the
                                                                    // output type. MultiPoint output also keeps point
                                                                    // components, and ?. carries a null component result
                                                                    // through to InsertFeature.
                                                                    if (output.ShapeType == GeometryType.MultiPolygon)
                                                                    {
                                                                        intersection = intersection?.GetPolygonComponents();
                                                                    }
                                                                    if (output.ShapeType == GeometryType.Polyline)
                                                                    {
                                                                        intersection = intersection?.GetLineComponents();
                                                                    }
                                                                    if (output.ShapeType == GeometryType.Point || output.ShapeType == GeometryType.MultiPoint)
                                                                    {
                                                                        intersection = intersection?.GetPointComponents();
                                                                    }
                                                                    // Writes the geometry with the single-part flag and
                                                                    // appends any problem to the list. Attributes come
                                                                    // from both source rows through their adjusted
                                                                    // mappings, with the secondary row passed first and
                                                                    // the primary second.
                                                                    FeatureTableHelpers.InsertFeature(output, intersection, singleParts, problems, Tuple.Create(sf.Item, secondColumnMapping), Tuple.Create(pf.Item, firstColumnMapping));
                                                                }
                                                                // Cancellation is checked after each pair as well as
                                                                // after each primary feature, so a primary with many
                                                                // overlaps can still be stopped quickly.
                                                                processInfo.ThrowIfCancellationRequested();
                                                            }
                                                        }
                                                    }
                                                    // Advances once per primary item, whether or not it
                                                    // produced output.
                                                    pb?.IncrementProgress(incStep);

                                                    processInfo.ThrowIfCancellationRequested();
                                                }
                                            }
                                        }
                                    }
                                    // Reached only when every group finished without an exception.
                                    fcUpdate.Success = true;
                                }
                                // main.Run expects a value, and Nothing.Value serves as that empty
                                // result.
                                return Nothing.Value;
                            }
                        }, CancellationValue.CreateAllowed()
                        );
                        // Insert problems are gathered during the run and shown once at the end.
                        // The layer is still added.
                        if (problems.Count > 0)
                        {
                            // All collected problems are shown in one message, one per line.
                            MessageBoxEx.Show(string.Join(Environment.NewLine, problems), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                        }

                        // The share is offered here, before the finally block disposes this usage.
                        FeatureLayer outputLayer = FeatureLayer.Create(featureClassUsage.OfferShare(), main,
                          Path.GetFileNameWithoutExtension(textBox_Output.Text));

                        // The new layer uses the file name without extension as its name.
                        main.AddLayers(outputLayer);
                    }
                    finally
                    {
                        // This runs whether Run completes or throws.
                        featureClassUsage?.Dispose();
                    }
                    // This is reached only when the run was not cancelled and did not throw.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    {
                        // Closes only when the viewer setting asks for it. Otherwise the dialog
                        // stays open for another run.
                        Close();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled run removes the partly written output file.
                FileHelpers.DeleteShapeFile(textBox_Output.Text);
            }
            catch (Exception ex)
            {
                // Other errors are only logged. The dialog stays open.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Opens a layer tree picker with the current first layer preselected. Only OK applies the
        /// choice, and a choice that is not a FeatureLayer arrives as null.
        /// </summary>
        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            // Only polygon, line and point layers are offered. The dimension logic relies on this.
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
              new PredicateLayerClassifier(l => l is FeatureLayer c && (c.ShapeType == GeometryType.MultiPolygon || c.ShapeType == GeometryType.Polyline || c.ShapeType == GeometryType.Point)));
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, featLayer1);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                setFeatureLayer1(form.SelectedObject as FeatureLayer);
            }
        }

        private void button_BrowseOutput_Click(object sender, EventArgs e)
        {
            // Asks for a save path with a suggested name built from the inputs. An empty result,
            // such as a cancelled dialog, leaves the current path as it is.
            string s = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Intersected", featLayer1, featLayer2);
            if (!string.IsNullOrEmpty(s))
            {
                textBox_Output.Text = s;
            }
        }

        private void button_SelectLayer2_Click(object sender, EventArgs e)
        {
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
              new PredicateLayerClassifier(l => l is FeatureLayer c && (c.ShapeType == GeometryType.MultiPolygon || c.ShapeType == GeometryType.Polyline || c.ShapeType == GeometryType.Point)));
            // Same picker as for layer 1, preselecting the current second layer.
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, featLayer2);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                setFeatureLayer2(form.SelectedObject as FeatureLayer);
            }
        }

        /// <summary>
        /// Closes the form with a Cancel result and does not start anything.
        /// </summary>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// SelectedValue is an object, so the boxed value is compared with Equals. A null value
        /// enables the checkbox.
        /// </summary>
        private void comboBoxResultGeometryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This mirrors the forced single-part rule for points applied when the run starts.
            checkBoxPreventMultipart.Enabled = !GeometryType.Point.Equals(comboBoxResultGeometryType.SelectedValue);
        }

        /// <summary>
        /// The combo's enabled state follows the checkbox. The start handler reads the combo only
        /// when the box is checked.
        /// </summary>
        private void checkBox_UseJoinField_CheckedChanged(object sender, EventArgs e)
        {
            comboBox_JoinField.Enabled = checkBox_UseJoinField.Checked;
        }
        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer container when it exists, then lets the base form release its
        /// controls.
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
        /// Creates the controls, applies their layout and text from the form's resources, and hooks
        /// up the click, check and selection handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IntersectVectorLayerForm));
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
            this.label3 = new Label();
            this.comboBoxResultGeometryType = new ComboBox();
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxResultGeometryType
            // 
            this.comboBoxResultGeometryType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxResultGeometryType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxResultGeometryType, "comboBoxResultGeometryType");
            this.comboBoxResultGeometryType.Name = "comboBoxResultGeometryType";
            this.comboBoxResultGeometryType.SelectedIndexChanged += new EventHandler(this.comboBoxResultGeometryType_SelectedIndexChanged);
            // 
            // IntersectVectorLayerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxResultGeometryType);
            this.Controls.Add(this.label3);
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
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IntersectVectorLayerForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
