/*
 * Merges the feature layers picked in the embedded layer selector into one new feature table
 * written at the output path. The start handler checks the input, then builds one combined column
 * list and, for each layer, a map from new column name to source column name. After the output
 * table is created, those maps are re-keyed through the name map the loader returns, and every
 * feature (or only the selected ones) is copied with its attributes and geometry. Per-row copy
 * errors are gathered and shown together. Any other exception is logged, editing is stopped with
 * false rather than true, and the table is disposed.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Forms;

public partial class MergeFeatureClassesForm : Form {

    private readonly MapViewerManager main;

    public MergeFeatureClassesForm(MapViewerManager main) {
        InitializeComponent();

        GuiHelpers.FixDpiScalingIssues(this);

        this.main = main;

            // The selector only offers layers that the classifier accepts, here polygon, line,
            // point and multipoint layers.
            selectAndSortLayersUserControl1.Initialize(this.main, this.main.LayerGroup,
                new TypedFeatureLayerClassifier(new List<GeometryType> {
                    GeometryType.Polygon, GeometryType.Line, GeometryType.Point, GeometryType.MultiPoint,
                }), false);


        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());

    }

    private void button_start_Click(object sender, EventArgs e) {

        // Input needs at least one layer, an output path, and a source field name when that option
        // is ticked; otherwise a warning is shown and nothing is written.
        if (!selectAndSortLayersUserControl1.Layers.Any() ||
            (checkBox_CreateSourceField.Checked && string.IsNullOrEmpty(textBox_SourceField.Text)) ||
            string.IsNullOrEmpty(textBox_output.Text)) {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Warning);
            return;
        }

        // Declared outside the try so the catch can stop editing and dispose a table that was
        // created before the failure.
        FeatureTable? featureTable = null;

        FeatureLayer[] layers = selectAndSortLayersUserControl1.Layers.Cast<FeatureLayer>().ToArray();

        try {

            // The first layer sets the geometry type that every other layer must match; a mismatch
            // returns inside the loop, before the output file is deleted at 278.
            GeometryType geomType = layers[0].ShapeType;

            List<DataColumn> dataColumns = new List<DataColumn>();
            Dictionary<FeatureLayer, Dictionary<string, string>> featureLayerSourceMappings = new Dictionary<FeatureLayer, Dictionary<string, string>>();

                // Passed to each CreateColumnCopy call and appended at the very end of the column
                // list, after the source field.
                List<DataColumn> temporaryColumns = new List<DataColumn>();

            // The output is Z-aware only if every input layer is; one flat layer makes it flat,
            // and Z values from the other layers are then adjusted at 319.
            bool zAware = true;

            for (int i = 0; i < layers.Length; i++) {

                zAware &= layers[i].ZAware;

                if (geomType!= layers[i].ShapeType) {
                    MessageBoxEx.Show(
                        ResLibViewerStrings.Different_geometry_types_selected_, Text, MessageBoxExButtons.OK,
                        MessageBoxExIcon.Warning);
                    return;
                }

                Dictionary<string, string> mapNewToOldColumn = new Dictionary<string, string>();

                foreach (DataColumn col in layers[i].FeatureTable.Columns) {

                    // Example: layer A and layer B both have NAME and merging is ticked, so B's
                    // NAME reuses A's column and maps NAME to NAME; primary keys and FID never
                    // take this path.
                    if (!layers[i].FeatureTable.IsPrimaryKey(col.Ordinal) &&
                        !col.ColumnName.Equals("FID", StringComparison.OrdinalIgnoreCase) &&
                        checkBox_MergeFieldsWithSameName.Checked &&
                        dataColumns.Select(c => c.ColumnName).Contains(col.ColumnName, StringComparer.InvariantCultureIgnoreCase)) {

                        mapNewToOldColumn.Add(col.ColumnName, col.ColumnName);

                    } else {

                        // If the copy comes back null, the column is left out of the new table and
                        // out of this layer's mapping.
                        DataColumn copy = FeatureTableHelpers.CreateColumnCopy(col,
                            dataColumns.Select(c => c.ColumnName).ToList(), !checkBoxKeepFid.Checked, false, temporaryColumns,
                            layers.Select(l=>l.FeatureTable).ToArray());
                        if (copy != null) {
                            dataColumns.Add(copy);
                            mapNewToOldColumn.Add(copy.ColumnName, col.ColumnName);
                        }
                    }
                }
                featureLayerSourceMappings.Add(layers[i], mapNewToOldColumn);

            }

            if (checkBox_CreateSourceField.Checked) {

                // The name comparison ignores case. On a clash the handler returns before any file
                // is touched.
                if (dataColumns.Select(c => c.ColumnName).Contains(textBox_SourceField.Text,
                        StringComparer.InvariantCultureIgnoreCase)) {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Fieldname_0_already_exists,
                        textBox_SourceField.Text), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                dataColumns.Add(DataTableHelpers.CreateColumn(textBox_SourceField.Text, typeof(string), null, true, 255));
            }
                dataColumns.AddRange(temporaryColumns);

            // Any existing data at the output path is deleted before the new table is created
            // there.
            FileHelpers.DeleteShapeFile(textBox_output.Text);

            // The loader may rename requested columns, and map holds each final name under its
            // requested name. That is why the source field is looked up through map at 286 and
            // each layer's mapping is re-keyed at 291.
            featureTable = FeatureTableLoader.CreateLoader(textBox_output.Text).CreateNew(geomType, zAware, dataColumns,
                    main.SpatialReference, main.SpatialReference,
                    out Dictionary<string, string> map, null);

                DataColumn? geomSourceColumn = null;
            if (checkBox_CreateSourceField.Checked) {
                    geomSourceColumn = featureTable.FindColumn(map[textBox_SourceField.Text]);
            }

            Dictionary<FeatureLayer, Dictionary<string, string>> mapSourceToNewColumns = new Dictionary<FeatureLayer, Dictionary<string, string>>();
            foreach (KeyValuePair<FeatureLayer, Dictionary<string, string>> pair in featureLayerSourceMappings) {
                mapSourceToNewColumns.Add(pair.Key, DataTableHelpers.GetAdjustedColumnMappings(pair.Value, map));
            }


            // One editing session wraps every insert and is committed at 327.
            featureTable.StartEditing();

            UniqueList<string> errorLog = new UniqueList<string>();

            foreach (FeatureLayer layer in layers) {

                // With only-selected ticked, a layer that has no selection adds no rows.
                IEnumerable<FeatureRow> featureRows = layer;
                if (checkBox_OnlySelected.Checked) {
                    featureRows = layer.SelectedFeatures;
                }

                foreach (FeatureRow row in featureRows) {
                    // The row is attached before its attributes are copied. A copy exception is
                    // logged, the loop goes on, and the row still receives its geometry below.
                    FeatureRow newRow = featureTable.CreateAndAttachNewFeature();
                    try {
                        FeatureTableHelpers.CopyAttributes(row, newRow, mapSourceToNewColumns[layer], errorLog);

                        if (geomSourceColumn != null) {
                                newRow[geomSourceColumn] = layer.Name;
                        }

                    } catch (Exception ex) {
                        errorLog.Add(ex.Message);
                    }

                    // Geometry is rebuilt only when the output is flat but this layer carries Z;
                    // in every other case it is assigned unchanged.
                    if (!zAware && layer.ZAware && row.Geometry != null) {
                        newRow.Geometry = row.Geometry.CreateAdjusted(main.SpatialReference, zAware);
                    } else {
                        newRow.Geometry = row.Geometry;
                    }
                }
            }

            featureTable.StopEditing(ProcessInfo.NoDialog, true);

            if (errorLog.Count > 0) {
                MessageBoxEx.Show(string.Join(Environment.NewLine, errorLog), Text, MessageBoxExButtons.OK,
                    MessageBoxExIcon.Warning);
            }

            // On Yes the new layer takes the table into the map; on No the table is disposed here.
            if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text, MessageBoxExButtons.YesNo,
                    MessageBoxExIcon.Question) == MessageBoxExResult.Yes) {
                main.AddLayers(new BaseLayer[] { FeatureLayer.CreateFromTable(featureTable, main, featureTable.TableName) });
            } else {
                featureTable.Dispose();
            }

            if (main.OtherSettings.CloseToolWindowsOnSuccess) {
                Close();
            }

        } catch (Exception exc) {

            GlobalLog.LogError(exc);

            if (featureTable != null) {
                if (featureTable.Editing) {
                    featureTable.StopEditing(ProcessInfo.NoDialog, false);
                }
                featureTable.Dispose();
            }

        }

    }

    private void button_BbrowseOutput_Click(object sender, EventArgs e) {
        // The suggested name is Merged. The picked layers are passed only when fewer than four are
        // chosen; otherwise null is passed.
        string? path = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Merged",
            selectAndSortLayersUserControl1.Layers.Count() < 4 ? selectAndSortLayersUserControl1.Layers.ToArray() : null);
        if (!string.IsNullOrEmpty(path)) {
            textBox_output.Text = path;
        }
    }

    private void button_cancel_Click(object sender, EventArgs e) {
        Close();
    }

    private void checkBox_CreateSourceField_CheckedChanged(object sender, EventArgs e) {
        textBox_SourceField.Enabled = checkBox_CreateSourceField.Checked;
    }
}
