/*
 * Lets the user pick a feature layer, choose fields whose shared values group its features, add
 * statistics per field, and write the merged groups to a new output table that is then added to
 * the map. Picking a layer through setFeatureLayer fills the dissolve field list, clears the
 * statistics grid and sets featLayer, the state every other handler reads. button_start_Click then
 * runs inside main.Run: it builds groups keyed on the dissolve values, derives the output geometry
 * type and columns, creates the table, writes one row per dissolved feature and wraps the result
 * in a new FeatureLayer.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class DissolveForm : Form
    {
        private readonly MapViewerManager main;
        private FeatureLayer featLayer;
        /// <summary>
        /// Holds the checkbox text as set by the designer, so setFeatureLayer can restore it after
        /// showing the polygon-specific wording.
        /// </summary>
        private string origCheckBoxText;

        public DissolveForm(MapViewerManager main)
        {
            this.InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            this.origCheckBoxText = this.checkBox_PreventMultiParts.Text;
            // These three operations are set on the column, so every row offers them; numeric-only
            // operations are added per cell when a statistics field is added.
            this.Column_Operation.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.Empty, ResLibViewerStrings._Empty_));
            this.Column_Operation.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.FirstSet, ResLibViewerStrings.First_Set));
            this.Column_Operation.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.Concatenate, ResLibViewerStrings.Concatenate));
            // With ValueMember set to "Value", a cell's Value is the DissolveStatsOperation itself
            // rather than the LocVal wrapper, which is what the start handler casts it back to.
            this.Column_Operation.ValueMember = "Value";
            this.Column_Operation.DisplayMember = "Name";

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Both lists are cleared first, so fields and statistics from an earlier layer never carry
        /// over, even when the new layer is rejected.
        /// </summary>
        private void setFeatureLayer(FeatureLayer layer)
        {
            this.checkedListBoxDissolveFields.Items.Clear();
            this.dataGridViewStatsFields.Rows.Clear();
            if(layer != null && layer.ShapeType != GeometryType.Unknown)
            {
                this.featLayer = layer;
                this.textBox_SelectedLayer.Text = layer.NameInTOC;
                foreach(DataColumn col in this.featLayer.FeatureTable.Columns)
                {
                    // Primary key and non-editable columns are left out; the statistics picker
                    // uses the same filter, so both lists offer the same columns.
                    if(this.featLayer.FeatureTable.IsPrimaryKey(col.Ordinal)
                        || !this.featLayer.FeatureTable.AllowManualEditing(col.Ordinal))
                    {
                        continue;
                    }
                    this.checkedListBoxDissolveFields.Items.Add(col.ColumnName);
                }

                // Multipolygon layers show a different checkbox label; any other accepted layer
                // gets the designer text back.
                if(layer.ShapeType == GeometryType.MultiPolygon)
                {
                    this.checkBox_PreventMultiParts.Text = ResLibViewerStrings.OnlyMergeIntersectingPolygons;
                }
                else
                {
                    this.checkBox_PreventMultiParts.Text = this.origCheckBoxText;
                }

                // The warning can be suppressed: AllowSaveResponse and UseSavedResponse let a
                // saved "do not show again" answer skip the dialog next time.
                if(featLayer.ZAware)
                {
                    WinFormsMessageBox msgBox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                    msgBox.AllowSaveResponse = true;
                    msgBox.UseSavedResponse = true;
                    msgBox.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    msgBox.Icon = MessageBoxExIcon.Warning;
                    msgBox.Caption = this.Text;
                    msgBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    msgBox.ShowDialog();
                }
            }
            else
            {
                // A null layer, from a cancelled or non-feature selection, is reset without a
                // message.
                if(layer != null)
                {
                    if(layer.ShapeType == GeometryType.Unknown || layer.ShapeType == GeometryType.GeometryCollection)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Can_not_dissolve_unknown_geometry_type_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Question);
                    }
                }
                // Returning to the no-layer state means the start handler rejects the run until a
                // valid layer is chosen.
                this.checkBox_PreventMultiParts.Text = this.origCheckBoxText;
                this.featLayer = null;
                this.textBox_SelectedLayer.Text = null;
            }
            this.Refresh();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the run is refused when there is no layer, no
        /// output path, or when "selected only" is checked and nothing is selected.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            if(this.featLayer == null || string.IsNullOrEmpty(this.textBox_Output.Text)
                || this.checkBox_selected.Checked && this.featLayer.SelectedFeaturesCount == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return;
            }

            // Checked items are column names, so each is looked up again in the source table to
            // get its DataColumn.
            List<DataColumn> dissolveFields = new List<DataColumn>();
            foreach(string selectedItem in this.checkedListBoxDissolveFields.CheckedItems)
            {
                dissolveFields.Add(this.featLayer.FeatureTable.Columns[selectedItem]);
            }
            // All features are used unless "selected only" is checked, in which case only the
            // selected ones are grouped.
            IEnumerable<FeatureRow> features = this.featLayer;
            if(this.checkBox_selected.Checked)
            {
                features = this.featLayer.SelectedFeatures;
            }
            bool onlyMergeIntersecting = this.checkBox_PreventMultiParts.Checked;
            SpatialIndexOptions spatialIndexOptions = SpatialIndexOptions.Default;
            try
            {
                // Filled inside the lambda below and read there too; keys are the joined dissolve
                // values.
                var dissolvedFeatureGroups = new Dictionary<string, DissolvedFeatureGroup>();
                string outputPath = this.textBox_Output.Text;
                // main.Run executes the lambda with a processInfo for progress and cancellation;
                // the table it returns becomes a layer named after the output file name without
                // its extension.
                FeatureLayer resultLayer = FeatureLayer.CreateFromTable(this.main.Run(this.Text, (processInfo) =>
                {
                    using(processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.MarqueeAnimation))
                    {
                        // With no dissolve fields every feature lands in one group under the empty
                        // key with an empty values list, so the whole input merges together.
                        if(dissolveFields.Count == 0)
                        {
                            DissolvedFeatureGroup group = new DissolvedFeatureGroup(null);
                            group.dissolveFieldValues = new List<object>();
                            group.AddRange(features);
                            dissolvedFeatureGroups.Add(string.Empty, group);
                        }
                        else
                        {
                            foreach(FeatureRow feat in features)
                            {
                                List<object> values = new List<object>();
                                // The key joins each value's ToString followed by "|||", with
                                // "null|||" for null values; for fields A and B holding 5 and null
                                // the key is "5|||null|||".
                                string key = "";
                                foreach(DataColumn field in dissolveFields)
                                {
                                    if(feat.IsNull(field))
                                    {
                                        key += "null|||";
                                        values.Add(DBNull.Value);
                                    }
                                    else
                                    {
                                        key = key + feat[field]?.ToString() + "|||";
                                        values.Add(feat[field]);
                                    }
                                }

                                // The first feature with a given key creates the group and stores
                                // its values; later features with the same key are only added to
                                // it.
                                if(!dissolvedFeatureGroups.TryGetValue(key, out DissolvedFeatureGroup group))
                                {
                                    group = new DissolvedFeatureGroup(null);
                                    group.dissolveFieldValues = values;
                                    dissolvedFeatureGroups.Add(key, group);
                                }
                                group.Add(feat);
                            }
                        }

                        // Points become MultiPoint unless only intersecting parts are merged,
                        // polygons become MultiPolygon, and other types keep the layer's type.
                        GeometryType outputGeometryType = featLayer.ShapeType;
                        if(outputGeometryType == GeometryType.Point && !onlyMergeIntersecting)
                        {
                            outputGeometryType = GeometryType.MultiPoint;
                        }
                        else if(outputGeometryType == GeometryType.Polyline)
                        {
                            outputGeometryType = GeometryType.Polyline;
                        }
                        else if(outputGeometryType == GeometryType.Polygon)
                        {
                            outputGeometryType = GeometryType.MultiPolygon;
                        }

                        // Create output t/f
                        List<DataColumn> fields = new List<DataColumn>();
                        // Dissolve fields are copied so the output columns keep the source
                        // definitions.
                        foreach(DataColumn field in dissolveFields)
                        {
                            fields.Add(DataTableHelpers.CreateColumnCopy(field));
                        }
                        // One statistics column per grid row, in grid order; this order is what
                        // indexes the Stats array of each dissolved feature.
                        DissolveColumnStatsInfo[] statColumns = new DissolveColumnStatsInfo[this.dataGridViewStatsFields.Rows.Count];
                        DataColumn[] statDataColumns = new DataColumn[statColumns.Length];
                        // Suffixes are added to every statistics column when the user asks, when a
                        // statistics field is also a dissolve field, or when the same field
                        // appears in two rows; rows "Area Sum" and "Area Max" become "Area_Sum"
                        // and "Area_Max".
                        bool usingPostfix = this.checkBoxAddOperationName.Checked || this.dataGridViewStatsFields.Rows.Cast<DataGridViewRow>().Any(p => dissolveFields.Any(r => string.Equals(r.ColumnName, (string)p.Cells[0].Value, StringComparison.OrdinalIgnoreCase)))
                                                                                    || this.dataGridViewStatsFields.Rows.Cast<DataGridViewRow>().GroupBy(p => (((string)p.Cells[0].Value).ToLower())).Any(p => p.Count() > 1)
;                        for(int i = 0; i < statColumns.Length; i++)
                        {
                            // Cell 0 holds the column name and cell 1 the chosen operation value.
                            DataColumn statField = this.featLayer.FeatureTable.Columns[(string)this.dataGridViewStatsFields.Rows[i].Cells[0].Value];
                            DissolveStatsOperation statOperation = (DissolveStatsOperation)this.dataGridViewStatsFields.Rows[i].Cells[1].Value;
                            statColumns[i] = new DissolveColumnStatsInfo(statField, statOperation);
                            Type newColType = statField.DataType;
                            int newColLength = statField.MaxLength;
                            // Mean, Max, Min and Sum produce double columns; Concatenate produces
                            // a string with length -1; any other operation keeps the source type
                            // and length.
                            if(statOperation == DissolveStatsOperation.Mean
                                || statOperation == DissolveStatsOperation.Max
                                || statOperation == DissolveStatsOperation.Min
                                || statOperation == DissolveStatsOperation.Sum)
                            {
                                newColType = typeof(double);
                            }
                            else if(statOperation == DissolveStatsOperation.Concatenate)
                            {
                                newColType = typeof(string);
                                newColLength = -1;
                            }

                            string newColname = statField.ColumnName;
                            if(usingPostfix)
                            {
                                newColname = newColname + "_" + statOperation.ToString();
                            }
                            // The name is changed by MiscHelpers.nextName until it no longer
                            // matches, ignoring case, any statistics column already named in this
                            // loop.
                            while(statDataColumns.Any(p => p != null && string.Equals(p.ColumnName, newColname, StringComparison.OrdinalIgnoreCase)))
                            {
                                MiscHelpers.nextName(ref newColname);
                            }

                            statDataColumns[i] = DataTableHelpers.CreateColumn(newColname, newColType, null, true, newColLength);
                        }

                        fields.AddRange(statDataColumns);

                        // CreateNew reports through transformedFieldNames the name each requested
                        // column got in the new table, used below to find the real columns.
                        FeatureTable outTable = FeatureTableLoader.CreateLoader(outputPath).CreateNew(
                        outputGeometryType,
                        false,
                        fields,
                        this.main.SpatialReference,
                        this.main.DataLayerSpatialReference,
                        out Dictionary<string, string> transformedFieldNames);
                        List<DataColumn> outDissolveFields = new List<DataColumn>();
                        foreach(DataColumn field in dissolveFields)
                        {
                            // Dissolve columns are resolved by their requested name so rows are
                            // written to the columns that actually exist in the output.
                            outDissolveFields.Add(outTable.Columns[transformedFieldNames[field.ColumnName]]);
                        }
                        for(int i = 0; i < statDataColumns.Length; i++)
                        {
                            // The requested column objects are replaced by the output table's own
                            // columns, since rows can only be written through those.
                            statDataColumns[i] = outTable.Columns[transformedFieldNames[statDataColumns[i].ColumnName]];
                        }

                        // Editing starts before rows are attached; on any failure, including
                        // cancellation, the table is disposed and the exception passes on to the
                        // outer handlers.
                        outTable.StartEditing();
                        try
                        {
                            using IProgressBar pb = dissolvedFeatureGroups.Count > 5 ? processInfo.Pbc?.Create(ResLibViewerStrings.Computing_Union_Geometries___, ProgressStyle.Continuous) : null;
                            // Kept as double so the division gives a fraction between 0 and 1; the
                            // bar is only created for more than five groups.
                            double i = 0;
                            foreach(var kv in dissolvedFeatureGroups)
                            {
                                // Cancellation is checked once per group; the resulting
                                // OperationCanceledException ends the run without a message.
                                processInfo.ThrowIfCancellationRequested();
                                if(pb != null)
                                {
                                    pb.SetProgress(i++ / dissolvedFeatureGroups.Count);
                                }
                                // Each dissolved feature yielded for a group becomes one output
                                // row that carries the group's dissolve values.
                                foreach(DissolvedFeature f in kv.Value.GetDissolvedFeatures(processInfo, onlyMergeIntersecting, statColumns, spatialIndexOptions, outTable.ShapeType, false, outTable.DestSpatRef))
                                {
                                    FeatureRow row = outTable.CreateAndAttachNewFeature();
                                    row.Geometry = f.Geometry;
                                    for(int j = 0; j < statDataColumns.Length; j++)
                                    {
                                        // A null statistic leaves that cell unset instead of
                                        // writing null.
                                        if(f.Stats[j] != null)
                                        {
                                            row[statDataColumns[j]] = f.Stats[j];
                                        }
                                    }
                                    for(int j = 0; j < outDissolveFields.Count; j++)
                                    {
                                        // The stored values are in dissolve field order, so index
                                        // j matches the resolved output column at the same
                                        // position.
                                        row[outDissolveFields[j]] = kv.Value.dissolveFieldValues[j];
                                    }
                                }
                            }
                        }
                        catch
                        {
                            outTable.Dispose();
                            throw;
                        }
                        // Editing is stopped without a dialog before the table is returned to be
                        // wrapped as a layer.
                        outTable.StopEditing(ProcessInfo.NoDialog, true);
                        return outTable;
                    }
                }), this.featLayer.Main, Path.GetFileNameWithoutExtension(outputPath));
                // The new layer is added to the source layer's Main, and the form closes only when
                // the close-on-success setting is on.
                this.featLayer.Main.AddLayers(resultLayer);
                if(this.main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    this.Close();
                }
            }
            catch(OperationCanceledException)
            {

            }
            catch(Exception ex)
            {
                // Any other error is logged and the form stays open with its inputs.
                GlobalLog.LogError(ex);
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The picker offers polygon, line, point and geometry-less layers; a None layer passes
            // setFeatureLayer because only Unknown is rejected there.
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>() { GeometryType.MultiPolygon, GeometryType.Polygon, GeometryType.Polyline, GeometryType.Polyline, GeometryType.Point, GeometryType.MultiPoint, GeometryType.None }));
            SelectFromTreeForm frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.featLayer);
            if(frm.ShowDialogEx() == DialogResult.OK)
            {
                setFeatureLayer(frm.SelectedObject as FeatureLayer);
            }
        }

        /// <summary>
        /// Nothing happens without a layer, since the field list comes from its table.
        /// </summary>
        private void button_AddStatisticsField_Click(object sender, EventArgs e)
        {
            if(featLayer != null)
            {
                MultiSelectFromTreeForm frm2 = new MultiSelectFromTreeForm(this.labelStatsFields.Text, this.labelStatsFields.Text, this.featLayer.FeatureTable.Columns.Cast<DataColumn>().Where(c =>
                !this.featLayer.FeatureTable.IsPrimaryKey(c.Ordinal) && this.featLayer.FeatureTable.AllowManualEditing(c.Ordinal)
                ).ToList(), null, "ColumnName", null, null);
                if(frm2.ShowDialogEx() == DialogResult.OK)
                {
                    foreach(DataColumn item in frm2.SelectedObjects)
                    {
                        // Each chosen field gets a new row with Empty as its starting operation;
                        // choosing a field twice gives two rows.
                        int index = this.dataGridViewStatsFields.Rows.Add([item.ColumnName, DissolveStatsOperation.Empty]);
                        var cmd = (DataGridViewComboBoxCell)this.dataGridViewStatsFields.Rows[index].Cells[1];

                        // Sum, Min, Max and Mean are added to this row's cell only, so non-numeric
                        // fields are not offered them.
                        if(item.DataType.IsNumber())
                        {
                            cmd.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.Sum, ResLibViewerStrings.Sum));
                            cmd.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.Min, ResLibViewerStrings.Min));
                            cmd.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.Max, ResLibViewerStrings.Max));
                            cmd.Items.Add(new LocVal<DissolveStatsOperation>(DissolveStatsOperation.Mean, ResLibViewerStrings.Mean));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every selected row; with full-row selection a selected cell selects its whole
        /// row.
        /// </summary>
        private void button_RemoveStatisticsField_Click(object sender, EventArgs e)
        {
            foreach(DataGridViewRow row in this.dataGridViewStatsFields.SelectedRows)
            {
                this.dataGridViewStatsFields.Rows.Remove(row);
            }
        }

        private void button_BrowseOutput_Click(object sender, EventArgs e)
        {
            string path;
            // Layers with geometry, or no layer yet, get the full vector format list with the
            // configured default format if it can be created, else "shp"; tables without geometry
            // are limited to dbf, csv and GeoPackage.
            if(this.featLayer == null || featLayer.ShapeType != GeometryType.None)
            {
                path = BrowseHelpers.BrowseSaveVector(FeatureTableLoader.GetSupportedFileExtensions().GetCreateFileFilter(), FeatureTableLoader.GetSupportedFileExtensions().CanCreate("." + this.main.OtherSettings.DefaultVectorFormat)? this.main.OtherSettings.DefaultVectorFormat : "shp", this.main, GuiHelpers.VectorOutputRestoreKey, "Dissolved", this.featLayer);
            }
            else
            {
                path = BrowseHelpers.BrowseSaveVector("dbf|*.dbf|csv|*.csv|GeoPackage|*.gpkg", "dbf", this.main, GuiHelpers.VectorOutputRestoreKey, "Dissolved", this.featLayer);
            }
            // An empty path, as from a cancelled dialog, leaves the current output text unchanged.
            if(!string.IsNullOrEmpty(path))
            {
                this.textBox_Output.Text = path;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Checks every dissolve field.
        /// </summary>
        private void button_all_Click(object sender, EventArgs e)
        {
            for(int i = 0; i < this.checkedListBoxDissolveFields.Items.Count; i++)
            {
                this.checkedListBoxDissolveFields.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Unchecks every dissolve field.
        /// </summary>
        private void button_none_Click(object sender, EventArgs e)
        {
            for(int i = 0; i < this.checkedListBoxDissolveFields.Items.Count; i++)
            {
                this.checkedListBoxDissolveFields.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Flips the checked state of each dissolve field.
        /// </summary>
        private void button_inv_Click(object sender, EventArgs e)
        {
            for(int i = 0; i < this.checkedListBoxDissolveFields.Items.Count; i++)
            {
                this.checkedListBoxDissolveFields.SetItemChecked(i, !this.checkedListBoxDissolveFields.GetItemChecked(i));
            }
        }
    }
}
