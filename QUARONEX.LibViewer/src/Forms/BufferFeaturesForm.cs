/*
 * Builds a new polygon shapefile from a chosen feature layer, using one of three modes: a
 * fixed-size buffer, a buffer whose size comes from a numeric attribute, or an axis-aligned
 * rectangle around each feature's extent centre (polyline layers only). The layer is picked
 * through a tree dialog, which fills the attribute list and enables the options that fit its
 * geometry. Start validates the inputs, converts metre sizes into map units, deletes any existing
 * output, copies the attribute columns and writes one polygon per source feature through the
 * static BufferFeature or CreateRectangle. The result is added to the map as a new layer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class BufferFeaturesForm : Form
    {
        /// <summary>
        /// Divisor that turns a size in metres into degrees when the map is geographic, applied as
        /// one value regardless of latitude; for example 1000 m becomes about 0.009 degrees.
        /// </summary>
        private const double MetersPerDegree = 111319.49079327358;

        /// <summary>
        /// Map viewer that supplies the spatial reference, layer tree, drawing suspension, settings
        /// and the target for the new layer.
        /// </summary>
        readonly MapViewerManager main;
        /// <summary>
        /// Null until a layer is chosen; Start refuses to run while it is null.
        /// </summary>
        private FeatureLayer featLayer;

        public BufferFeaturesForm(MapViewerManager main)
        {
            InitializeComponent();
            // Runs after InitializeComponent so it acts on the controls the designer created.
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Stores the chosen layer and adapts the form to it; a null layer only clears the name box
        /// and leaves the previous attribute list in place.
        /// </summary>
        void setFeatureLayer(FeatureLayer layer)
        {
            // Clears the old selection before the data source is replaced.
            comboBox_buffersizeattribute.SelectedIndex = -1;
            featLayer = layer;
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;
                // Rectangles are allowed only for polylines, so any other shape type forces the
                // plain buffer mode.
                if (featLayer.ShapeType != GeometryType.Polyline)
                {
                    radioButton_Buffer.Checked = true;
                    radioButton_retangle.Enabled = false;
                }
                else radioButton_retangle.Enabled = true;

                // The outline option is offered only for two-dimensional geometry.
                checkBoxUseOutLines.Enabled = featLayer.ShapeType.ToDimension() == 2;

                List<DataColumn> cols = new List<DataColumn>();
                foreach (DataColumn col in featLayer.FeatureTable.Columns)
                {
                    if (col.DataType.IsNumericType())
                    {
                        cols.Add(col);
                    }
                }
                // Only numeric columns can serve as buffer sizes; the combo box shows them by
                // ColumnName.
                comboBox_buffersizeattribute.DataSource = cols;
                if (cols.Count > 0)
                {
                    // The last numeric column is preselected, so Start has a value even if the
                    // user never opens the list.
                    comboBox_buffersizeattribute.SelectedItem = cols[cols.Count - 1];
                }
            }
            else
            {
                textBox_SelectedLayer.Text = null;
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            var fn = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Buffered", new BaseLayer[] { featLayer });
            // An empty result means the dialog was cancelled, which keeps the previous path.
            if (!string.IsNullOrEmpty(fn))
            {
                textBox_file.Text = fn;
            }
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            // With "selected only" checked, an empty selection counts the same as no layer.
            if (featLayer is null || (checkBox_selected.Checked && featLayer.SelectedFeaturesCount == 0))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Select_features_first, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            if (featLayer.FeatureCount == 0 || string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            DataColumn bufferColumn = null;

            if (radioButton_BufferAttribute.Checked)
            {
                bufferColumn = comboBox_buffersizeattribute.SelectedItem as DataColumn;
                if (bufferColumn is null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }

            // Rectangle mode uses these: a projected map divides metres by its linear units, and a
            // geographic map gets a per-feature scale later.
            bool isGeographic = false;
            double linearUnits = 1;
            if (main.SpatialReference != null)
            {
                if (main.SpatialReference.IsGeographic())
                {
                    isGeographic = true;
                }
                else linearUnits = main.SpatialReference.GetLinearUnits();
            }

            double size = 0;
            double width = 0;
            double height = 0;

            if (radioButton_Buffer.Checked)
            {
                try
                {
                    size = double.Parse(textBox_size.Text);
                    // Zero or negative sizes are rejected only for points and lines; polygon
                    // layers let them through to the buffer.
                    if (size <= 0 && featLayer.ShapeType.ToDimension() < 2) throw new Exception();
                }
                catch
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                if (main.SpatialReference != null)
                {
                    if (main.SpatialReference.IsGeographic())
                    {
                        // The size is typed in metres; with linear units of 2 a size of 100
                        // becomes 50 in the projected branch below.
                        size /= MetersPerDegree;
                        // The key combines the form type and the message, so a saved "do not show
                        // again" answer is tied to this warning.
                        WinFormsMessageBox messageBox = WinFormsMessageBoxManager.CreateMessageBox($"{GetType()}_" +
                            ResLibViewerStrings.The_Size_m__is_converted_to_degrees);
                        messageBox.AllowSaveResponse = true;
                        messageBox.UseSavedResponse = true;
                        messageBox.Text = ResLibViewerStrings.The_Size_m__is_converted_to_degrees;
                        messageBox.Icon = MessageBoxExIcon.Question;
                        messageBox.Caption = Text;
                        messageBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                        messageBox.ShowDialog();
                    }
                    else size /= main.SpatialReference.GetLinearUnits();
                }
            }
            else if (radioButton_retangle.Checked)
            {
                try
                {
                    width = double.Parse(textBox_width.Text);
                    height = double.Parse(textBox_height.Text);
                    if (width <= 0 || height <= 0) throw new Exception();
                }
                catch
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text,
                        MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }

            try
            {
                // Any existing output is removed first; failing to remove it stops the run before
                // anything is written.
                FileHelpers.DeleteShapeFile(textBox_file.Text);
            }
            catch
            {
                MessageBoxEx.Show(String.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            Cursor = Cursors.WaitCursor;
            // Drawing is suspended until the finally block, which runs on success, cancellation
            // and error alike.
            main.SuspendDrawing();
            try
            {
                int invalidValueCount = 0;
                using (ProcessInfo.Create(out var info, Text))
                {
                    using (var progressBar = info.Pbc?.Create(Text, ProgressStyle.Percentage))
                    {
                        // Copies every attribute column except the geometry and temporary id
                        // columns to define the output schema.
                        List<DataColumn> initColumns = new List<DataColumn>();
                        foreach (DataColumn col in featLayer.FeatureTable.Columns)
                        {
                            if (!featLayer.FeatureTable.IsGeometryColumn(col.Ordinal) &&
                                    !featLayer.FeatureTable.IsTempFidColumn(col.Ordinal))
                            {
                                initColumns.Add(DataTableHelpers.CreateColumnCopy(col));
                            }
                        }

                        // The output is always a polygon table in the map's spatial reference,
                        // whatever the source shape type.
                        var tbl = FeatureTableLoader.CreateLoader(textBox_file.Text).CreateNew(GeometryType.Polygon,
                            false, initColumns, main.SpatialReference, null, out var oldFieldNames, null);

                        // The field names reported by the loader feed the mapping, so each source
                        // column is matched to its target column by BufferFeature and
                        // CreateRectangle.
                        DataColumnMapping[] columnMapping = FeatureTableHelpers.CreateColumnMapping(featLayer.FeatureTable, tbl, oldFieldNames);

                        tbl.StartEditing();

                        // Requiring Enabled ignores a box left checked from an earlier polygon
                        // layer after a switch to another layer.
                        bool useOutLines = checkBoxUseOutLines.Enabled && checkBoxUseOutLines.Checked;
                        double counter = 0;
                        IEnumerable<FeatureRow> featEnumerator;
                        double count;
                        // The count feeds the progress fraction and matches the enumerated set.
                        if (checkBox_selected.Checked)
                        {
                            featEnumerator = featLayer.SelectedFeatures;
                            count = featLayer.SelectedFeatures.Count;
                        }
                        else
                        {
                            featEnumerator = featLayer;
                            count = featLayer.FeatureCount;
                        }


                        foreach (FeatureRow fe in featEnumerator)
                        {
                            // Features without geometry are skipped and do not advance the
                            // progress counter.
                            if (fe.Geometry != null)
                            {
                                if (radioButton_Buffer.Checked)
                                {
                                    BufferFeature(fe, tbl, size, columnMapping, useOutLines);
                                }
                                else if (radioButton_retangle.Checked)
                                {
                                    DVector2 meterScale = new(linearUnits, linearUnits);
                                    if (isGeographic)
                                    {
                                        // For geographic maps the scale comes from the feature's
                                        // centre latitude, so X and Y can be divided by different
                                        // amounts.
                                        meterScale = fe.Geometry.Extent.Center.Y.GetMeterDegreeScale();
                                    }
                                    CreateRectangle(fe, tbl, width / meterScale.X, height / meterScale.Y, columnMapping);
                                }
                                else
                                {
                                    try
                                    {
                                        // Read per feature in attribute mode; a value that fails
                                        // to convert, or is not positive for a point or line
                                        // layer, is counted and skipped.
                                        size = Convert.ToDouble(fe[bufferColumn]);
                                        if (size <= 0 && featLayer.ShapeType.ToDimension() < 2)
                                        {
                                            invalidValueCount++;
                                            // The continue also skips the progress update and
                                            // cancellation check below.
                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                        invalidValueCount++;
                                        continue;
                                    }

                                    if (checkBox_halfWidth.Checked)
                                    {
                                        // Half-width treats the attribute as a full width; an
                                        // attribute of 10 becomes a buffer of 5 before unit
                                        // conversion.
                                        size *= 0.5;
                                    }

                                    if (main.SpatialReference != null)
                                    {
                                        if (main.SpatialReference.IsGeographic())
                                        {
                                            size /= MetersPerDegree;
                                        }
                                        else size /= main.SpatialReference.GetLinearUnits();
                                    }

                                    BufferFeature(fe, tbl, size, columnMapping, useOutLines);
                                }

                                // Progress is reported as a fraction in the range 0 to 1.
                                progressBar?.SetProgress(counter++ / count);
                                if (info.Canceled)
                                {
                                    // On cancel, edits are discarded, the table is closed and the
                                    // partial file deleted; the finally block still restores
                                    // drawing and the cursor.
                                    tbl.StopEditing(ProcessInfo.NoDialog, false);
                                    tbl.Dispose();
                                    FileHelpers.DeleteShapeFile(textBox_file.Text);
                                    return;
                                }
                            }
                        }

                        // Edits are committed only after every feature is processed.
                        tbl.StopEditing(ProcessInfo.NoDialog, true);

                        var layer = FeatureLayer.CreateFromTable(tbl, main, tbl.TableName);
                        main.AddLayers(new BaseLayer[] { layer });
                    }
                }
                // The skipped-feature count is reported after the layer has been added, not
                // instead of adding it.
                if (invalidValueCount > 0)
                {
                    MessageBoxEx.Show(String.Format(ResLibViewerStrings._0__features_have_an_invalid_value_, invalidValueCount), Text,
                        MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
                }
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than shown; the finally block still restores the map
                // and cursor.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ResumeDrawing();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Buffers one feature into target and copies its mapped attributes; returns null without
        /// adding a row when the buffer yields no polygon.
        /// </summary>
        public static FeatureRow BufferFeature(FeatureRow myFeature, FeatureTable target, double buffer, DataColumnMapping[] columnMapping, bool outline = false)
        {
            var polylines = myFeature.Geometry;
            // With outline set, the geometry is first turned into its boundary lines, so the
            // buffer forms a band around the boundary rather than enlarging the filled shape.
            if (outline) polylines = polylines.ToPolyline(false, true);
            var res = polylines.ComputeBuffered(buffer, 8, GeoOpCheckMode.HandleAll);
            // Keeps only the polygon part of the buffer result, because the target table holds
            // polygons.
            var polygon = DGeometry.GetPolygonComponents(res);
            if (polygon is null) return null;
            var newRow = target.CreateNewFeature();
            newRow.Geometry = polygon;
            newRow.BeginEdit();
            foreach (var dataColumnMapping in columnMapping)
            {
                // Each mapping copies source column A into target column B.
                newRow[dataColumnMapping.B] = myFeature[dataColumnMapping.A];
            }
            newRow.EndEdit();
            // The row joins the table only after its geometry and attributes are set.
            target.AttachNewFeature(newRow);
            return newRow;
        }

        /// <summary>
        /// Builds an axis-aligned rectangle centred on the feature's extent centre, with width and
        /// height already in map units.
        /// </summary>
        public static FeatureRow CreateRectangle(FeatureRow myFeature, FeatureTable target, double width, double height,
            DataColumnMapping[] columnMapping)
        {
            // For a centre of (10, 20), width 4 and height 2, the rectangle spans (8, 19) to (12,
            // 21).
            var rect = new DMultiPolygon
                (new Extent(myFeature.Geometry.Extent.Center.X - width / 2, myFeature.Geometry.Extent.Center.Y - height / 2,
                        myFeature.Geometry.Extent.Center.X + width / 2, myFeature.Geometry.Extent.Center.Y + height / 2),
                myFeature.Geometry.SpatRef);
            var newRow = target.CreateNewFeature();
            newRow.Geometry = rect;
            newRow.BeginEdit();
            foreach (var dataColumnMapping in columnMapping)
            {
                newRow[dataColumnMapping.B] = myFeature[dataColumnMapping.A];
            }
            newRow.EndEdit();
            target.AttachNewFeature(newRow);
            return newRow;
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only feature layers are offered, from the map's layer tree, with the current layer
            // passed in.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new FeatureLayerClassifier());
            SelectFromTreeForm dlg = new SelectFromTreeForm(
                ResLibViewerStrings.Select_Layer, root, featLayer) { };
            if (GuiHelpers.ShowDialogEx(dlg) == DialogResult.OK)
            {
                // A chosen object that is not a FeatureLayer becomes null, which clears the
                // selection.
                setFeatureLayer(dlg.SelectedObject as FeatureLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Shared by all three mode buttons, so each input is enabled only in the mode that reads
        /// it.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            textBox_width.Enabled = textBox_height.Enabled = radioButton_retangle.Checked;
            textBox_size.Enabled = radioButton_Buffer.Checked;
            comboBox_buffersizeattribute.Enabled = radioButton_BufferAttribute.Checked;
            // Half-width applies only to attribute-driven sizes.
            checkBox_halfWidth.Enabled = radioButton_BufferAttribute.Checked;
        }
    }
}
