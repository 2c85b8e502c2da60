/*
 * Builds polygons from the points of a chosen point layer and adds them to the map as a new layer.
 * The user picks a layer through button_SelectLayer_Click, which calls setFeatureLayer to store it
 * in featLayer and fill the group-field list. The user picks an output path through
 * button_browse_Click. button_start_Click then checks these inputs and gathers the point
 * geometries into one list per group value. It writes one convex hull, a set of Delaunay triangles
 * or a set of Voronoi cells for each group into a newly created polygon table.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.Forms
{
    public partial class PointsToPolygonForm : Form
    {
        /// <summary>
        /// Map manager used by the save dialog, as the source of the output spatial reference, to
        /// suspend and resume drawing, as the layer tree offered for selection, and to receive the
        /// result layer.
        /// </summary>
        private readonly MapViewerManager main;

        public PointsToPolygonForm(MapViewerManager main)
        {
            // InitializeComponent must run first, because the DPI fix and the help-button setup
            // below act on the controls it creates.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Stays null until a layer is chosen; button_start_Click refuses to run while it is null.
        /// </summary>
        private FeatureLayer featLayer;
        private void setFeatureLayer(FeatureLayer layer)
        {
            featLayer = layer;

            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;

                // Primary-key columns are left out, so they cannot be chosen as the grouping
                // field.
                List<DataColumn> columns = new List<DataColumn>();
                foreach (DataColumn col in featLayer.FeatureTable.Columns)
                    if (!featLayer.FeatureTable.IsPrimaryKey(col.Ordinal))
                        columns.Add(col);

                // Binding DataColumn objects means SelectedItem is a DataColumn, which
                // button_start_Click casts; DisplayMember only controls the text shown. With no
                // columns, nothing is selected and grouping is rejected at start.
                comboBox_GroupField.DataSource = columns;
                comboBox_GroupField.DisplayMember = "ColumnName";
                if (columns.Count > 0)
                    comboBox_GroupField.SelectedIndex = 0;
            }
            else
            {
                textBox_SelectedLayer.Text = null;
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            string fp = Helpers.BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Polygons", featLayer);
            // An empty result, as from a cancelled dialog, keeps the previous path.
            if (!string.IsNullOrEmpty(fp))
                textBox_file.Text = fp;
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            if (featLayer == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Select_features_first, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.WARNING);
                return;
            }
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.WARNING);
                return;
            }
            try
            {
                // Any existing output is deleted before any work starts; if that fails, the run
                // stops with nothing created.
                FileHelpers.DeleteShapeFile(textBox_file.Text);
            }
            catch
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.INFORMATION);
                return;
            }

            DataColumn groupCol = null;
            if (checkBox_Group.Checked)
            {
                groupCol = comboBox_GroupField.SelectedItem as DataColumn;
                if (groupCol == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.WARNING);
                    return;
                }
            }

            // Only the Delaunay branch can write Z values, so the notice is shown for the other
            // methods on Z-aware input. Its answer is not read and processing continues, and the
            // saved-response flags let the user suppress it.
            if (!radioButtonDelaunay.Checked && featLayer.ZAware)
            {
                WinFormsMessageBox msgBox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                msgBox.AllowSaveResponse = true;
                msgBox.UseSavedResponse = true;
                msgBox.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                msgBox.Icon = MessageBoxExIcon.QUESTION;
                msgBox.Caption = this.Text;
                msgBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                msgBox.ShowDialog();
            }

            Cursor = Cursors.WaitCursor;
            // Paired with ResumeDrawing in the finally block, so drawing resumes even after an
            // exception or an early return inside the try.
            main.SuspendDrawing();

            try
            {
                // status provides the Canceled flag polled below; Pbc may be null, hence the
                // conditional call.
                using (ProcessInfo.Create(out ProcessInfo status, this.Text, true, null, null, LogLevel.Trace, null))
                using (status.Pbc?.Create(this.Text, ProgressStyle.Determinate))
                {
                    // Maps each group value to the 3D position and feature key of every point in
                    // that group.
                    var valuesAndPoints = new Dictionary<object, List<(DVector3, object)>>();

                    IEnumerable<FeatureRow> features;
                    if (checkBox_selected.Checked)
                        features = featLayer.SelectedFeatures;
                    else
                        features = featLayer;

                    foreach (FeatureRow fr in features)
                    {
                        if (fr.Geometry is DPoint p)
                        {
                            // Without grouping, every point gets the layer name as its key, so all
                            // points form one group.
                            object groupValue = featLayer.Name;
                            if (groupCol != null)
                                groupValue = fr[groupCol];
                            // Null is replaced by an empty string because a Dictionary key cannot
                            // be null.
                            if (groupValue == null)
                                groupValue = "";

                            if (!valuesAndPoints.TryGetValue(groupValue, out List<(DVector3, object)> points))
                            {
                                points = new List<(DVector3, object)>();
                                valuesAndPoints.Add(groupValue, points);
                            }
                            points.Add((p.Vec3, fr.GetFeatureKey()));
                        }

                        // A cancel here returns before any table exists; the finally block still
                        // restores drawing and the cursor.
                        if (status.Canceled)
                            return;
                    }

                    // No point geometries were found, so the method returns without creating a
                    // table or showing a message.
                    if (valuesAndPoints.Count == 0)
                        return;

                    // Voronoi output gets a PointID column, and grouping adds a copy of the group
                    // column. If neither applies, a Name column is added so the table has at least
                    // one attribute column.
                    var columns = new List<DataColumn>();
                    if (radioButtonVoronoi.Checked)
                        columns.Add(DataTableHelpers.CreateColumn("PointID", typeof(string), null, true));
                    if (groupCol != null)
                        columns.Add(DataTableHelpers.CreateColumnCopy(groupCol));

                    if (columns.Count == 0)
                        columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 255));

                    FeatureTableLoader loader = FeatureTableLoader.CreateLoader(textBox_file.Text);
                    // The output is Z-aware only for Delaunay on Z-aware input. colMap gives, for
                    // each requested column name, the name used to index the new rows.
                    FeatureTable ft = loader.CreateNew(GeometryType.Polygon, radioButtonDelaunay.Checked && featLayer.ZAware,
                        columns, main.SpatialReference, null, out Dictionary<string, string> colMap);
                    ft.StartEditing();

                    try
                    {
                        foreach (KeyValuePair<object, List<(DVector3, object)>> kv in valuesAndPoints)
                        {
                            // Points are merged by XY. For example, (1,2,5), (1,2,7) and (3,4,0)
                            // give two entries: (1,2) holding two points and (3,4) holding one.
                            var groups = kv.Value.GroupBy(p => p.Item1.getVec2()).Select(p => (p.Key, p.ToArray())).ToArray();
                            // Fewer than three distinct XY positions produce no feature for that
                            // group.
                            if (groups.Length > 2)
                            {
                                if (radioButtonVoronoi.Checked)
                                {
                                    DVector2[] points = groups.Select(p => p.Item1).ToArray();
                                    // Cells are paired with input positions by index below, so
                                    // geos[i] is written with the keys of groups[i].
                                    DGeometry[] geos = GeometryOperator.ComputeVoronoiDiagram(new DMultiPoint(points.ToImmutableArray(), ft.DestSpatRef), null, 0).Geometries.ToArray();

                                    var mps = geos.Select(g => g.GetPolygonComponents().GetValidMultiPolygon(null)).ToArray();
                                    for (int i = 0; i < mps.Length; i++)
                                    {
                                        FeatureRow fr = ft.CreateAndAttachNewFeature();
                                        // All feature keys sharing one position are joined with
                                        // ';'; keys 4 and 9 give "4;9".
                                        fr[colMap["PointID"]] = string.Join(';', groups[i].Item2.Select(p => p.Item2));
                                        if (groupCol != null)
                                            fr[colMap[groupCol.ColumnName]] = kv.Key;
                                        fr.Geometry = mps[i];
                                    }
                                }
                                else if (radioButtonDelaunay.Checked)
                                {
                                    // Each vertex gets the mean Z of its merged points; Z values 5
                                    // and 7 give 6.
                                    var geos = GeometryOperator.ComputeDelaunayTriangulation(
                                        new DMultiPoint(groups.Select(p => new DVector3(p.Key, p.Item2.Sum(z => z.Item1.Z) / p.Item2.Length))
                                        .ToImmutableArray(), ft.DestSpatRef, ft.ZAware), 0);
                                    // Results that are null or have no polygon part are dropped,
                                    // and each remaining triangle becomes its own feature.
                                    var mps = geos?.Geometries.Select(g => g.GetPolygonComponents()?.GetValidMultiPolygon(null)).Where(p => p != null).ToArray();
                                    if (mps != null)
                                        foreach (DMultiPolygon mp in mps)
                                        {
                                            var fr = ft.CreateAndAttachNewFeature();
                                            if (groupCol != null)
                                                fr[colMap[groupCol.ColumnName]] = kv.Key;
                                            fr.Geometry = mp;
                                        }
                                }
                                else
                                {
                                    // One hull feature is written per group. A null result at any
                                    // step of the conditional chain writes nothing.
                                    var mp = GeometryOperator.ComputeConvexHull(new DMultiPoint(groups.Select(p => p.Item1).ToImmutableArray(), ft.DestSpatRef), GeoOpCheckMode.Repair)
                                        ?.GetPolygonComponents()?.GetValidMultiPolygon(null);

                                    if (mp != null)
                                    {
                                        FeatureRow fr = ft.CreateAndAttachNewFeature();
                                        if (groupCol != null)
                                            fr[colMap[groupCol.ColumnName]] = kv.Key;
                                        fr.Geometry = mp;
                                    }
                                }
                            }

                            // Cancellation is checked after each group; the edits are discarded
                            // and the partly written file is deleted.
                            if (status.Canceled)
                            {
                                ft.StopEditing(ProcessInfo.NoDialog, false);
                                ft.Dispose();
                                FileHelpers.DeleteShapeFile(textBox_file.Text);
                                return;
                            }
                        }

                        // The table is committed before it is wrapped as a layer and added to the
                        // map.
                        ft.StopEditing(ProcessInfo.NoDialog, true);

                        FeatureLayer fl = FeatureLayer.CreateFromTable(ft, main, null);
                        main.AddLayers(fl);
                        if (main.OtherSettings.CloseToolWindowsOnSuccess)
                            Close();
                    }
                    catch (Exception ex)
                    {
                        // A failure while writing discards the edits and removes the file. The
                        // outer catch only logs, for failures before the table is created.
                        ft.StopEditing(ProcessInfo.NoDialog, false);
                        ft.Dispose();
                        FileHelpers.DeleteShapeFile(textBox_file.Text);
                        GlobalLog.LogError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ResumeDrawing();
                Cursor = Cursors.Default;
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Offers the map's layer tree filtered by a PointFeatureLayerClassifier.
            RootWrappedObjectNode wrapNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PointFeatureLayerClassifier(), null);
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrapNode, featLayer);
            // The stored layer changes only on OK; a selection that is not a FeatureLayer becomes
            // null and clears it.
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
                setFeatureLayer(form.SelectedObject as FeatureLayer);
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // The designer also sets this button as CancelButton, so Escape reaches this handler.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void checkBox_Group_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the field list usable only while grouping is on; button_start_Click reads it
            // only in that case.
            comboBox_GroupField.Enabled = checkBox_Group.Checked;
        }
    }
}
