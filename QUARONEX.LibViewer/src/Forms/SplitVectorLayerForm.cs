/*
 * Splits the features of one polygon or polyline layer by the geometries of other layers and
 * writes the pieces to a new vector file, which is then added to the map. The user picks the input
 * layer (setFeatureLayer), the splitting layers (setSplitLayers) and an output path, and the
 * fields featLayer and splitLayers hold these choices between clicks. button_start_Click checks
 * the inputs and copies the column schema. It then gathers split polylines and split points, cuts
 * each feature again and again through SplitPolygons or SplitLines, and inserts every piece with
 * the source attributes.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Versioning;
using QUARONEX.LibGo.WinForms.Helpers;

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;

using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    [SupportedOSPlatform("windows")]
    public partial class SplitVectorLayerForm : Form
    {
        /// <summary>
        /// Supplies the layer tree, the spatial reference for new geometries and tables, and the
        /// close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Null until a layer is chosen; button_start_Click refuses to run while it is null.
        /// </summary>
        private FeatureLayer featLayer;
        /// <summary>
        /// Null before the first choice of splitting layers; afterwards it holds the layers picked
        /// in the last accepted selection dialog.
        /// </summary>
        private FeatureLayer[] splitLayers;

        public SplitVectorLayerForm(MapViewerManager main)
        {
            // InitializeComponent must run first, because the DPI fix and the help button setup
            // act on the controls it creates.
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Stores the input layer and shows its name, or clears the text box when the layer is
        /// null. Only a Z-aware layer raises the information box, and with UseSavedResponse a saved
        /// "do not show again" answer can skip it.
        /// </summary>
        private void setFeatureLayer(FeatureLayer layer)
        {
            this.featLayer = layer;
            if (layer != null)
            {
                this.textBox_SelectedLayer1.Text = layer.NameInTOC;
                if (this.featLayer.ZAware)
                {
                    WinFormsMessageBox msg = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                    msg.AllowSaveResponse = true;
                    msg.UseSavedResponse = true;
                    msg.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                    msg.Icon = MessageBoxExIcon.Information;
                    msg.Caption = this.Text;
                    msg.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    msg.ShowDialog();
                }
            }
            else
            {
                this.textBox_SelectedLayer1.Text = null;
            }
            this.Refresh();
        }

        #region Events
        private void button_start_Click(object sender, EventArgs e)
        {
            // Needs an input layer, at least one splitting layer and a non-empty output path;
            // otherwise the run stops with a message.
            if (this.featLayer == null || this.splitLayers == null || this.splitLayers.Length == 0 || string.IsNullOrEmpty(this.textBox_Output.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                return;
            }

            // Rejects a polygon input whenever any chosen splitting layer holds points, even if
            // line layers are also chosen. This still catches point layers picked before the input
            // layer was changed to polygons.
            if (featLayer.ShapeType == LibGo.Vector.GeometryType.MultiPolygon
                && this.splitLayers.Any(l=> l.ShapeType == LibGo.Vector.GeometryType.Point))
            {
                MessageBoxEx.Show(ResLibViewerStrings.This_operation_is_not_applicable_fo_the_chosen_geometry_types_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                return;
            }

            var errors = new UniqueList<string>();
            try
            {
                // Maps each new column name to its source column, ignoring case. The names already
                // copied are passed in so that CreateColumnCopy can avoid clashes, and a null
                // result leaves that column out.
                var mapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                var cols = new List<DataColumn>();
                foreach (DataColumn column in this.featLayer.FeatureTable.Columns)
                {
                    var newcol = FeatureTableHelpers.CreateColumnCopy(column, cols.Select(c => c.ColumnName).ToList(), false, false, null, new[] { this.featLayer.FeatureTable });
                    if (newcol != null)
                    {
                        cols.Add(newcol);
                        mapping.Add(newcol.ColumnName, column.ColumnName);
                    }
                }

                // pi.Pbc may be null, so pb may be null, which is why every progress call below is
                // guarded.
                using (ProcessInfo.Create(out var pi, this.Text))
                using (var pb = pi.Pbc?.Create(ResLibViewerStrings.Preparing___, ProgressStyle.Marquee))
                {
                    Dictionary<string, string> remappings;
                    var newTable = FeatureTableLoader.CreateLoader(this.textBox_Output.Text).CreateNew(
                        this.featLayer.ShapeType,
                        false, cols, this.main.SpatialReference, null, out remappings);

                    try
                    {
                        #region Prepare Data
                        var posMapping = mapping.GetAdjustedColumnMappings(remappings);

                        // Inserts need editing to be started; if anything throws before
                        // StopEditing, the catch below disposes newTable and rethrows to the outer
                        // handler.
                        newTable.StartEditing();

                        var features = featLayer.AsEnumerable();

                        if (this.checkBox_selected.Checked)
                        {
                            features = featLayer.SelectedFeatures;
                        }

                        // Only polyline and polygon splitting layers feed splitFeatures; point
                        // layers are handled separately as splitPoints.
                        List<FeatureRow> splitFeatures;
                        if (this.checkBox_selected2.Checked)
                        {
                            splitFeatures = this.splitLayers.Where(l => l.ShapeType == LibGo.Vector.GeometryType.Polyline || l.ShapeType == LibGo.Vector.GeometryType.MultiPolygon).SelectMany(l => l.SelectedFeatures).ToList();
                        }
                        else
                        {
                            splitFeatures = this.splitLayers.Where(l => l.ShapeType == LibGo.Vector.GeometryType.Polyline || l.ShapeType == LibGo.Vector.GeometryType.MultiPolygon).SelectMany(l => l).ToList();
                        }
                        List<DPolyline> splitPolylines;
                        // With connecting on, every line part of every split feature goes into one
                        // polyline that is validated, connected and cleaned. For example, three
                        // features with one part each give a single entry in splitPolylines; with
                        // no parts the list stays empty.
                        if (this.checkBoxConnectLines.Checked)
                        {
                            splitPolylines = new List<DPolyline>();
                            var lines = splitFeatures
                                .Select(f => f.Geometry?.ToPolyline())
                                .Where(l => l != null)
                                .SelectMany(l => l.Lines)
                                .ToList();
                            if (lines.Count > 0)
                            {
                                splitPolylines.Add(
                                    new DPolyline(lines, this.main.SpatialReference)
                                        .GetValidPolyline(null, false)?
                                        .ConnectLines(true)?
                                        .createCleanedVersion());
                            }
                        }
                        else
                        {
                            // Without connecting, each feature gives its own cleaned polyline, and
                            // features whose conversion yields null are dropped.
                            splitPolylines = splitFeatures
                                .Select(f => f.Geometry?.ToPolyline()?.createCleanedVersion())
                                .Where(l => l != null)
                                .ToList();
                        }

                        // Only point layers give split points, and only from geometries that
                        // really are DPoint.
                        List<DVector2> splitPoints;
                        if (this.checkBox_selected2.Checked)
                        {
                            splitPoints = this.splitLayers.Where(l => l.ShapeType == LibGo.Vector.GeometryType.Point).SelectMany(l => l.SelectedFeatures.Where(f => f.Geometry is DPoint).Select(f => ((DPoint)f.Geometry).Vec2)).ToList();
                        }
                        else
                        {
                            splitPoints = this.splitLayers.Where(l => l.ShapeType == LibGo.Vector.GeometryType.Point).SelectMany(l => l.Where(f => f.Geometry is DPoint).Select(f => ((DPoint)f.Geometry).Vec2)).ToList();
                        }
                        #endregion
                        #region Do work
                        if (pb is not null)
                        {
                            pb.SetStyle(ProgressStyle.Continuous, this.Text);
                        }

                        // count is a double, so count / total is a fraction: the 3rd of 4 features
                        // reports 0.75. With no features the loop does not run, so nothing is
                        // divided by zero.
                        var total = features.Count();
                        double count = 0;
                        foreach (var feature in features)
                        {
                            count++;
                            if (pb is not null)
                            {
                                pb.SetProgress(count / total);
                            }

                            // A feature without geometry writes no row.
                            if (feature.Geometry is not null)
                            {
                                if (newTable.ShapeType == LibGo.Vector.GeometryType.MultiPolygon)
                                {
                                    // Starts with the whole polygon, and each split line whose
                                    // extent meets the feature's extent cuts every current piece.
                                    // A polygon cut by two crossing lines can go from 1 piece to 2
                                    // and then to 4. Split points play no part for polygons.
                                    var geoms = new List<DMultiPolygon>() { (DMultiPolygon)feature.Geometry };
                                    foreach (var splitLine in splitPolylines)
                                    {
                                        if (Extent.Intersects(feature.Geometry.Extent, splitLine.Extent))
                                        {
                                            geoms = SplitPolygons(geoms, splitLine);
                                        }
                                    }

                                    foreach (var geom in geoms)
                                    {
                                        // Each piece gets the source feature's attributes through
                                        // posMapping, and insert problems are gathered in errors
                                        // instead of stopping the run.
                                        FeatureTableHelpers.InsertFeature(newTable, geom, true, errors, Tuple.Create(feature, posMapping));
                                    }
                                }
                                else if (newTable.ShapeType == LibGo.Vector.GeometryType.Polyline)
                                {
                                    var geoms = new List<DPolyline>() { (DPolyline)feature.Geometry };
                                    foreach (var splitLine in splitPolylines)
                                    {
                                        if (Extent.Intersects(feature.Geometry.Extent, splitLine.Extent))
                                        {
                                            // Each line part of a split polyline is applied on its
                                            // own, so the pieces from one part are cut again by
                                            // the next part.
                                            foreach (var line in splitLine.Lines)
                                            {
                                                geoms = SplitLines(geoms, line);
                                            }
                                        }
                                    }

                                    // All split points are applied once, after the line splits, to
                                    // every piece made so far.
                                    geoms = SplitLines(geoms, splitPoints);

                                    foreach (var geom in geoms)
                                    {
                                        FeatureTableHelpers.InsertFeature(newTable, geom, true, errors, Tuple.Create(feature, posMapping));
                                    }
                                }
                            }
                        }
                        #endregion

                        newTable.StopEditing(ProcessInfo.NoDialog, true);
                    }
                    catch
                    {
                        newTable.Dispose();
                        throw;
                    }

                    // Errors are reported, but the new layer is still added afterwards.
                    if (errors.Count > 0)
                        MessageBoxEx.Show(string.Join(Environment.NewLine, errors), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);

                    // The layer is named after the output file name without its extension and
                    // added to the input layer's Main.
                    var layer = FeatureLayer.CreateFromTable(newTable, this.featLayer.Main, System.IO.Path.GetFileNameWithoutExtension(this.textBox_Output.Text));

                    this.featLayer.Main.AddLayers(layer);
                }

                // When this setting is off, the form stays open for another run.
                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one rethrown from the editing block, ends here in the
                // log.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Splits every input by one split line and wraps each part from SplitPolygon in a new
        /// DMultiPolygon. The capacity of twice the input count is only a starting size.
        /// </summary>
        private List<DMultiPolygon> SplitPolygons(List<DMultiPolygon> inputs, DPolyline cleanedSplitLine)
        {
            var outputs = new List<DMultiPolygon>(inputs.Count * 2);

            foreach (var input in inputs)
            {
                foreach (var split in input.SplitPolygon(cleanedSplitLine, true, true))
                {
                    outputs.Add(new DMultiPolygon(split));
                }
            }

            return outputs;
        }

        /// <summary>
        /// Splits every input by a single line and collects all resulting polylines in input order.
        /// </summary>
        private List<DPolyline> SplitLines(List<DPolyline> inputs, DLine splitLine)
        {
            var outputs = new List<DPolyline>(inputs.Count * 2);
            foreach (var input in inputs)
            {
                outputs.AddRange(input.SplitLine(splitLine, true));
            }

            return outputs;
        }

        /// <summary>
        /// Applies all points to each input in one SplitLine call.
        /// </summary>
        private List<DPolyline> SplitLines(List<DPolyline> inputs, List<DVector2> splitPoints)
        {
            var outputs = new List<DPolyline>(inputs.Count * 2);

            foreach (var input in inputs)
            {
                outputs.AddRange(input.SplitLine(splitPoints));
            }

            return outputs;
        }


        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            // Only polygon and polyline feature layers are offered, and the current input layer is
            // passed so the dialog can preselect it.
            var wrappedLayers = LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup,
               new Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is FeatureLayer fl && (fl.ShapeType == LibGo.Vector.GeometryType.MultiPolygon || fl.ShapeType == LibGo.Vector.GeometryType.Polyline)));
            var form = new LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrappedLayers, this.featLayer);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                // If the chosen object is not a FeatureLayer, this is null and setFeatureLayer
                // clears the selection.
                var layer = form.SelectedObject as FeatureLayer;

                setFeatureLayer(layer);
            }
        }

        private void button_BrowseOutput_Click(object sender, EventArgs e)
        {
            // "Splitted" is the suggested file name; an empty result, as on cancel, keeps the
            // earlier path.
            var savePath = Helpers.BrowseHelpers.BrowseSaveVector(this.main, GuiHelpers.VectorOutputRestoreKey, "Splitted", this.featLayer);
            if (!string.IsNullOrEmpty(savePath))
            {
                this.textBox_Output.Text = savePath;
            }
        }

        private void button_SelectLayer2_Click(object sender, EventArgs e)
        {
            Helpers.WrappedLayerClassifiers.PredicateLayerClassifier filter = null;
            // With a polygon input, point layers are hidden; with a polyline input or no input
            // chosen yet, point layers are offered too.
            if (this.featLayer != null
                && this.featLayer.ShapeType == LibGo.Vector.GeometryType.MultiPolygon)
            {
                filter = new Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is FeatureLayer fl && (fl.ShapeType == LibGo.Vector.GeometryType.Polyline || fl.ShapeType == LibGo.Vector.GeometryType.MultiPolygon));
            }
            else
            {
                filter = new Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is FeatureLayer fl && (fl.ShapeType == LibGo.Vector.GeometryType.Polyline || fl.ShapeType == LibGo.Vector.GeometryType.Point || fl.ShapeType == LibGo.Vector.GeometryType.MultiPolygon));
            }

            var wrappedLayers = LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup,
                filter);
            // Multiple selection with at least one layer, preselecting the current splitting
            // layers.
            var form = new LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrappedLayers, LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.Multiple
                , 1, int.MaxValue, this.splitLayers);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                this.setSplitLayers(form.SelectedObjects);
            }
        }

        private void setSplitLayers(object[] layer)
        {
            var layers = new List<FeatureLayer>(layer.Length);
            // Rebuilds the text as names each followed by "; ", for example "Roads; Rivers; ".
            this.textBox_SelectedLayer2.Text = string.Empty;
            if (layer != null && layer.Length > 0)
            {
                foreach (var l in layer.Cast<FeatureLayer>())
                {
                    this.textBox_SelectedLayer2.Text += l.NameInTOC + "; ";
                    layers.Add(l);
                }
            }

            this.splitLayers = layers.ToArray();
        }


        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Sets the dialog result to Cancel before closing, so a caller of ShowDialog sees a
            // cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        } 
        #endregion
    }
}
