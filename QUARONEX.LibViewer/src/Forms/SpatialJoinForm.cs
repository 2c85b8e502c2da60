/*
 * Builds a spatial join of two map feature layers and writes the result to a new vector file. The
 * constructor fills the relation list, and the selection and browse handlers store the input
 * layer, the join layer and the output path in fields. button_start_Click then checks the options
 * and turns the selected features into geometry groups. It relates every input unit to its join
 * candidates inside a cancellable run and writes one output feature per match, or one per unit in
 * one-to-one mode. Afterwards it offers to add the result as a layer.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SpatialJoinForm : Form
    {
        /// <summary>
        /// Map host used for the spatial reference, the layer tree, running the job, adding the
        /// result layer and reading the close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;

        /// <summary>
        /// Both layers stay null until picked in the tree dialogs, and button_start_Click refuses
        /// to run while either is null.
        /// </summary>
        private FeatureLayer inputLayer;
        private FeatureLayer joinLayer;

        public SpatialJoinForm(MapViewerManager main)
        {
            InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;

            // Display and value members are set before DataSource, so each item shows its
            // localized name and SelectedValue yields the GeometryRelation value that
            // button_start_Click casts.
            comboBoxRelation.DisplayMember = nameof(LocVal<object>.Name);
            comboBoxRelation.ValueMember = nameof(LocVal<object>.Value);
            comboBoxRelation.DataSource = LocalizedEnums.Default.GetEnumLocalization<GeometryRelation>().GetLocVals();

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }
        private void button_start_Click(object sender, EventArgs e)
        {
            if (inputLayer == null || joinLayer == null || string.IsNullOrEmpty(textBox_output.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, icon: MessageBoxExIcon.Info);
                return;
            }

            // One-to-many writes one row per related join feature. One-to-one keeps a single match
            // per input unit, chosen by overlap size when several relate.
            bool oneToMany = radioButton_OneToMany.Checked;

            // The buffer stays 0 when the box is unchecked, and 0 turns off every buffer branch
            // below.
            double buffer = 0;
            if (checkBox_Buffer.Checked)
            {
                if (!double.TryParse(textBox_buffersize.Text, out buffer))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, icon: MessageBoxExIcon.Info);
                    return;
                }

                // Converts the typed size into map units. A geographic reference divides by a
                // fixed constant, otherwise the size is divided by GetLinearUnits, e.g. 10 with a
                // value of 2 gives 5. With no spatial reference the value is used unchanged.
                if (main.SpatialReference != null)
                {
                    if (main.SpatialReference.IsGeographic())
                    {
                        buffer /= 111319.49079327358;
                    }
                    else
                    {
                        buffer /= main.SpatialReference.GetLinearUnits();
                    }
                }
            }

            GeometryRelation rel = (GeometryRelation)comboBoxRelation.SelectedValue;
            // The pattern is upper-cased and stripped of spaces, and null text stays null. It is
            // validated only for RelateDE9IM but passed to AddRelateGroup for every relation.
            string de9imPattern = textBox_DE9IM.Text?.ToUpper()?.Replace(" ", string.Empty);
            if (rel == GeometryRelation.RelateDE9IM && !GeometryHelpers.IsValidDe9ImPattern(de9imPattern, out string error))
            {
                MessageBoxEx.Show(error, Text, icon: MessageBoxExIcon.Info);
                return;
            }

            // Requiring Enabled means a box left checked from an earlier layer whose shape type
            // disables it is ignored.
            bool useSourceOutlines = checkBoxSourceOutlinesOnly.Enabled && checkBoxSourceOutlinesOnly.Checked;
            GeometryType sourceShapeType = inputLayer.ShapeType;
            if (useSourceOutlines)
            {
                sourceShapeType = GeometryType.Polyline;
            }
            // A positive buffer always makes the source processing type MultiPolygon, even after
            // the outline choice set it to Polyline.
            if (buffer > 0)
            {
                sourceShapeType = GeometryType.MultiPolygon;
            }

            bool useLocationOutlines = checkBoxLocationOutlinesOnly.Enabled && checkBoxLocationOutlinesOnly.Checked;
            GeometryType locationShapeType = joinLayer.ShapeType;
            if (useLocationOutlines)
            {
                locationShapeType = GeometryType.Polyline;
            }

            // The using block disposes the relate groups on every exit path, including the early
            // returns below.
            using (GeometryRelateGroups<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>> groups = new GeometryRelateGroups<ItemWithGeometry<FeatureRow>, ItemWithGeometry<FeatureRow>>())
            {
                double minPointDistance = inputLayer.FeatureTable.CoordinatePrecision.PointsIdenticalTol;
                Func<FeatureRow, DGeometry> geoGetter;
                IReadOnlyCollection<FeatureRow> selectedItems;
                // The "only selected" box decides whether the group is built from the layer's
                // selected features or from the whole layer.
                IReadOnlyCollection<FeatureRow> fromFeatures = checkBox_OnlySelected.Checked ? (selectedItems = inputLayer.SelectedFeatures) : (selectedItems = inputLayer);
                if (useSourceOutlines && buffer != 0)
                {
                    geoGetter = f => DGeometry.GetPolygonComponents(f.Geometry == null ? null : GeometryOperator.ComputeBuffered(f.Geometry.ToPolyline(false, false), buffer));	//Note out of operator for buffered polyline is polygon again here
                }
                else if (useSourceOutlines)
                {
                    geoGetter = f => f.Geometry?.ToPolyline(false, false);
                }
                else if (buffer != 0)
                {
                    geoGetter = f => DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(f.Geometry, buffer));
                }
                else
                {
                    geoGetter = f => f.Geometry;
                }
                ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> mainGroup = ProcessGeometriesHelper.CreateGroup(fromFeatures, geoGetter);
                // Input geometries are marked as possibly invalid, and the same mode later sets
                // the check mode for the intersections.
                GeoOpCheckMode inputCheckMode = GeoOpCheckMode.AssumeInvalid;
                groups.SetMainGroup(mainGroup, processingMode: sourceShapeType, minPointDistance: minPointDistance, inputCheckMode: inputCheckMode);

                IProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> joinedGroup;
                // The main group is reused as the join side only when both sides come from the
                // same layer and feature set, use the same outline choice and have no buffer.
                // Otherwise a second group is built from the join layer with the plain or outline
                // geometry getter.
                if (inputLayer == joinLayer && checkBox_OnlySelected.Checked == checkBox_joinselected.Checked && useSourceOutlines == useLocationOutlines && buffer == 0)
                {
                    joinedGroup = groups.MainGroup;
                }
                else
                {
                    IReadOnlyCollection<FeatureRow> joinedItems = checkBox_joinselected.Checked ? (selectedItems = joinLayer.SelectedFeatures) : (selectedItems = joinLayer);
                    Func<FeatureRow, DGeometry> joinedGeoGetter = useLocationOutlines ? f => f.Geometry?.ToPolyline(false, false) : f => f.Geometry;
                    joinedGroup = ProcessGeometriesHelper.CreateGroup(joinedItems, joinedGeoGetter);
                }

                // A false result means the relation can't be evaluated for the chosen processing
                // types, so nothing is created.
                if (!groups.AddRelateGroup(rel, de9imPattern, joinedGroup, locationShapeType))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.This_relation_not_applicable_for_the_chosen_geometry_types_, Text, icon: MessageBoxExIcon.Info);
                    return;
                }

                FeatureTable joinedTable = null;
                try
                {
                    // Maps output column name to source column name, case-insensitively. Add
                    // throws if the same output name comes up twice.
                    Dictionary<string, string> inputColMappings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    Dictionary<string, string> joinedColMappings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    List<DataColumn> outTableSchema = new List<DataColumn>();
                    List<DataColumn> columnsToDispose = new List<DataColumn>();
                    foreach (DataColumn c in inputLayer.FeatureTable.Columns)
                    {
                        // Each copy gets the names already in the schema, input columns first,
                        // then join columns. A null result leaves the column out and out of the
                        // mappings.
                        DataColumn newCol = FeatureTableHelpers.CreateColumnCopy(c, outTableSchema.Select(x => x.ColumnName).ToList(), false, false, columnsToDispose, inputLayer.FeatureTable, joinLayer.FeatureTable);
                        if (newCol != null)
                        {
                            outTableSchema.Add(newCol);

                            inputColMappings.Add(newCol.ColumnName, c.ColumnName);
                        }
                    }
                    foreach (DataColumn c in joinLayer.FeatureTable.Columns)
                    {
                        DataColumn newCol = FeatureTableHelpers.CreateColumnCopy(c, outTableSchema.Select(x => x.ColumnName).ToList(), false, false, columnsToDispose, inputLayer.FeatureTable, joinLayer.FeatureTable);
                        if (newCol != null)
                        {
                            outTableSchema.Add(newCol);

                            joinedColMappings.Add(newCol.ColumnName, c.ColumnName);
                        }
                    }
                    // Columns that CreateColumnCopy put into columnsToDispose are appended after
                    // all copied columns.
                    outTableSchema.AddRange(columnsToDispose);
                    // The writer may rename columns, so outMappings is folded into both mappings
                    // before any attribute is copied.
                    joinedTable = FeatureTableLoader.CreateLoader(textBox_output.Text).CreateNew(inputLayer.ShapeType, inputLayer.ZAware, new List<DataColumn>(outTableSchema), main.SpatialReference, main.SpatialReference, out var outMappings);
                    Dictionary<string, string> inputMapping = DataTableHelpers.GetAdjustedColumnMappings(inputColMappings, outMappings);
                    Dictionary<string, string> joinedMapping = DataTableHelpers.GetAdjustedColumnMappings(joinedColMappings, outMappings);
                    joinedTable.StartEditing();
                    UniqueList<string> problems = new UniqueList<string>();
                    bool keepUnjoined = checkBox_keepUnjoined.Checked;

                    // Runs under the host's process info with progress and cancellation. Groups
                    // must be prepared before the filterer is made, and index i of the main items
                    // is the index GetRelated expects.
                    main.Run(Text, processInfo =>
                    {
                        using IProgressBar progress = processInfo.Pbc?.Create(processInfo.ProcessTitle);
                        groups.Prepare(processInfo);

                        using var relateFilter = groups.CreateFilterer(0);

                        ItemWithGeometry<FeatureRow>[] units = groups.MainGroup.Items;
                        GeoOpCheckMode outputCheckMode = GeometryOperator.GetOutputGeoCheckMode(groups.InputCheckMode);

                        List<(ItemWithGeometry<FeatureRow>, double size)> relatedItems = new List<(ItemWithGeometry<FeatureRow>, double size)>();
                        // Each unit adds 1/n to progress, e.g. 4 units add 0.25 each. With 0 units
                        // the loop never runs.
                        double step = 1.0 / units.Length;
                        for (int i = 0; i < units.Length; i++)
                        {
                            var u = units[i];
                            var f = u.Item;

                            // The list is reused for every unit, so it is cleared first. Item2 of
                            // each related pair is the join-side item, stored with size 0 until
                            // the one-to-one branch measures it.
                            relatedItems.Clear();
                            foreach (var o in relateFilter.GetRelated(i))
                            {
                                relatedItems.Add((o.Item2, 0));
                            }

                            if (relatedItems.Count == 0)
                            {
                                // Unmatched units are written only when "keep unjoined" is on, and
                                // then with input attributes only.
                                if (keepUnjoined)
                                {
                                    FeatureRow newFeature = joinedTable.CreateAndAttachNewFeature();
                                    newFeature.Geometry = f.Geometry;
                                    FeatureTableHelpers.CopyAttributes(f, newFeature, inputMapping, problems);
                                }
                            }
                            else if (oneToMany || relatedItems.Count == 1)
                            {
                                // Join attributes are copied before input attributes. Output rows
                                // keep the feature's original geometry, never the buffered or
                                // outline geometry used for relating.
                                foreach (var r in relatedItems)
                                {
                                    var o = r.Item1;
                                    FeatureRow newFeature = joinedTable.CreateAndAttachNewFeature();
                                    newFeature.Geometry = f.Geometry;
                                    FeatureTableHelpers.CopyAttributes(o.Item, newFeature, joinedMapping, problems);
                                    FeatureTableHelpers.CopyAttributes(f, newFeature, inputMapping, problems);
                                }
                            }
                            else
                            {
                                for (int j = 0; j < relatedItems.Count; j++)
                                {
                                    var o = relatedItems[j].Item1;
                                    // Intersects the unit's group geometry with each candidate to
                                    // rank the candidates by overlap.
                                    var intersection = GeometryOperator.ComputeIntersection(u.Geometry, o.Geometry, outputCheckMode);

                                    // Polygon overlaps are ranked by area times 1e10, line
                                    // overlaps by total length, and anything else, such as
                                    // point-only results, by 0. For example, an area of 0.0002
                                    // scores 2,000,000 and beats a shared line of length 50.
                                    double size = 0;
                                    DMultiPolygon p = DGeometry.GetPolygonComponents(intersection);
                                    if (p != null)
                                    {
                                        size = p.Area * 1e10;
                                    }
                                    else
                                    {
                                        DPolyline pl = DGeometry.GetLineComponents(intersection);
                                        if (pl != null)
                                        {
                                            size = pl.TotalLength;
                                        }
                                    }

                                    relatedItems[j] = (o, size);
                                }
                                // The candidate with the largest size supplies the join attributes
                                // for the single output row.
                                FeatureRow farmost = relatedItems.MaxBy(o => o.Item2).Item1.Item;
                                FeatureRow newFeature = joinedTable.CreateAndAttachNewFeature();
                                newFeature.Geometry = f.Geometry;
                                FeatureTableHelpers.CopyAttributes(farmost, newFeature, joinedMapping, problems);
                                FeatureTableHelpers.CopyAttributes(f, newFeature, inputMapping, problems);
                            }

                            // Cancellation is checked after each unit, so the unit being processed
                            // is always written in full first.
                            processInfo.ThrowIfCancellationRequested();
                            progress?.IncrementProgress(step);
                        }

                        // Ends editing with true, while the catch block ends it with false.
                        joinedTable.StopEditing(processInfo, true);

                        return default(Nothing);
                    });


                    // Problems from attribute copying are collected without duplicates and shown
                    // once after the run.
                    if (problems.Count != 0)
                    {
                        MessageBoxEx.Show(string.Join(Environment.NewLine, problems), Text, icon: MessageBoxExIcon.Info);
                    }

                    // Yes hands the table to a new map layer. No disposes it here because nothing
                    // else refers to it.
                    if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                    {
                        main.AddLayers(FeatureLayer.CreateFromTable(joinedTable, main, joinedTable.TableName));
                    }
                    else
                    {
                        joinedTable.Dispose();
                    }

                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    {
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    // Cancellation is not logged but is cleaned up the same way. A table still in
                    // editing mode is closed with false before it is disposed.
                    if (!(ex is OperationCanceledException))
                    {
                        GlobalLog.LogError(ex);
                    }

                    if (joinedTable != null)
                    {
                        if (joinedTable.Editing)
                        {
                            joinedTable.StopEditing(ProcessInfo.NoDialog, false);
                        }

                        joinedTable.Dispose();
                    }
                }
            }
        }

        private void button_SelectInput_Click(object sender, EventArgs e)
        {
            // Offers only feature layers whose shape type is in the list, with the current input
            // layer passed in as the initial selection.
            var rn = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>() { GeometryType.MultiPolygon, GeometryType.Polygon, GeometryType.Polyline, GeometryType.Polyline, GeometryType.Point, GeometryType.MultiPoint }));
            SelectFromTreeForm treeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rn, inputLayer);
            if (treeForm.ShowDialogEx() == DialogResult.OK)
            {
                // The text is cleared before the type check, so choosing something other than a
                // FeatureLayer leaves the box empty while the inputLayer field is not reassigned.
                textBox_InputLayer.Text = "";
                if (treeForm.SelectedObject is FeatureLayer)
                {
                    inputLayer = (FeatureLayer)(treeForm.SelectedObject);
                    textBox_InputLayer.Text = inputLayer.NameInTOC;
                    // Source outlines can be chosen only when the shape type's numeric enum value
                    // is 5 or more.
                    checkBoxSourceOutlinesOnly.Enabled = (int)inputLayer.ShapeType >= 5;
                    if (inputLayer.ZAware)
                    {
                        // Z-aware layers trigger a notice that the user can turn off through the
                        // saved-response option.
                        var mb = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.Different_heights_are_not_considered_for_the_relation_);
                        mb.AllowSaveResponse = true;
                        mb.UseSavedResponse = true;
                        mb.Text = ResLibViewerStrings.Different_heights_are_not_considered_for_the_relation_;
                        mb.Icon = MessageBoxExIcon.Info;
                        mb.Caption = this.Text;
                        mb.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                        mb.ShowDialog();
                    }
                }
            }
        }
        private void button_BbrowseOutput_Click(object sender, EventArgs e)
        {
            // An empty result leaves the previous output path unchanged. Both layers are passed to
            // the save browser, even when still null.
            string output = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Joined", inputLayer, joinLayer);
            if (!string.IsNullOrEmpty(output))
            {
                textBox_output.Text = output;
            }
        }

        private void button_selectJoinLayer_Click(object sender, EventArgs e)
        {
            // Same filtered layer tree as for the input layer, with the current join layer passed
            // in as the initial selection.
            var rn = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>() { GeometryType.MultiPolygon, GeometryType.Polygon, GeometryType.Polyline, GeometryType.Polyline, GeometryType.Point, GeometryType.MultiPoint }));
            SelectFromTreeForm treeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rn, joinLayer);
            if (treeForm.ShowDialogEx() == DialogResult.OK)
            {
                textBox_joinLayer.Text = "";
                if (treeForm.SelectedObject is FeatureLayer)
                {
                    joinLayer = (FeatureLayer)(treeForm.SelectedObject);
                    textBox_joinLayer.Text = joinLayer.NameInTOC;
                    // Location outlines can be chosen only when the shape type's numeric enum
                    // value is 5 or more.
                    checkBoxLocationOutlinesOnly.Enabled = (int)joinLayer.ShapeType >= 5;
                    if (joinLayer.ZAware)
                    {
                        var mb = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.Different_heights_are_not_considered_for_the_relation_);
                        mb.AllowSaveResponse = true;
                        mb.UseSavedResponse = true;
                        mb.Text = ResLibViewerStrings.Different_heights_are_not_considered_for_the_relation_;
                        mb.Icon = MessageBoxExIcon.Info;
                        mb.Caption = this.Text;
                        mb.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                        mb.ShowDialog();
                    }
                }
            }
        }
        private void checkBox_Buffer_CheckedChanged(object sender, EventArgs e)
        {
            // The size box is editable only while buffering is on. button_start_Click reads it
            // only when the box is checked.
            textBox_buffersize.Enabled = checkBox_Buffer.Checked;
        }
        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void comboBoxRelation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The pattern box and its editor button are shown only for RelateDE9IM. Any text in
            // them is kept when hidden.
            if (comboBoxRelation.SelectedValue is GeometryRelation geoRel && geoRel == GeometryRelation.RelateDE9IM)
            {
                textBox_DE9IM.Visible = true;
                buttonAdjustDe9imPattern.Visible = true;
            }
            else
            {
                textBox_DE9IM.Visible = false;
                buttonAdjustDe9imPattern.Visible = false;
            }
        }

        private void buttonAdjustDe9imPattern_Click(object sender, EventArgs e)
        {
            // The editor is seeded with the current text, and the box changes only when the dialog
            // returns OK.
            using (var editor = new De9imEditorDialog(textBox_DE9IM.Text))
            {
                if (editor.ShowDialogEx(this) == DialogResult.OK)
                {
                    textBox_DE9IM.Text = editor.Pattern;
                }
            }
        }
    }
}
