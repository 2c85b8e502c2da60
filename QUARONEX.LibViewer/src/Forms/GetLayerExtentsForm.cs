/*
 * Lets the user pick layers and turns their extents into output: either a new polygon feature
 * table written to a chosen file and added to the map, or area-of-interest graphics layers.
 * GetExtents yields (name, extent, polygon) tuples for each layer, and both branches of
 * button_start_Click consume them. The layers list is shared state, filled only by the selection
 * dialog. UpdateGui keeps the controls consistent and runs after every selection and every
 * checkbox or radio change.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class GetLayerExtentsForm : Form
    {
        private readonly MapViewerManager main;
        /// <summary>
        /// Stays null until the selection dialog is confirmed, and start refuses to run while it is
        /// null.
        /// </summary>
        private List<BaseLayer> layers;

        public GetLayerExtentsForm(MapViewerManager main)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;

            // Index 0 is the fallback in GetExtents that uses the axis-aligned envelope of each
            // feature.
            comboBox1.SelectedIndex = 0;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            if (layers == null || (radioButtonOutputFile.Checked && string.IsNullOrWhiteSpace(textBox_file.Text)))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            try
            {
                if (radioButtonOutputFile.Checked)
                {
                    // Name and path columns are capped at 254 characters, and the bounding
                    // coordinates are stored as doubles. The last column is named by the simple
                    // default for the polygon-area special column. The map's spatial reference is
                    // passed for both references.
                    var featureTable = FeatureTableLoader.CreateLoader(textBox_file.Text).CreateNew(
                        GeometryType.Polygon, false,
                        new List<DataColumn>
                        {
                        DataTableHelpers.CreateColumn("Layer", typeof(string), null, true, 254),
                        DataTableHelpers.CreateColumn("Path", typeof(string), null, true, 254),
                        DataTableHelpers.CreateColumn("RelPath", typeof(string), null, true, 254),
                        DataTableHelpers.CreateColumn("File", typeof(string), null, true, 254),
                        DataTableHelpers.CreateColumn("xmin", typeof(double), null, true),
                        DataTableHelpers.CreateColumn("ymin", typeof(double), null, true),
                        DataTableHelpers.CreateColumn("xmax", typeof(double), null, true),
                        DataTableHelpers.CreateColumn("ymax", typeof(double), null, true),
                        DataTableHelpers.CreateColumn(SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Simple, SpecialColumn.Polygon_Area), typeof(double), null, true)
                        }, main.SpatialReference, main.SpatialReference);
                    // Rows are created between StartEditing and StopEditing, so the new layer is
                    // built only after the table is committed.
                    featureTable.StartEditing();
                    foreach (var baseLayer in layers)
                    {
                        // Only a DataLayer has a file path, so rows from other layers leave Path,
                        // RelPath and File unset.
                        string path = null;
                        var layer = baseLayer as DataLayer;
                        if (layer != null)
                        {
                            path = layer.FilePath;
                        }
                        foreach (var ext in GetExtents(baseLayer))
                        {
                            var newFeature = featureTable.CreateAndAttachNewFeature();
                            newFeature["Layer"] = ext.layerName;

                            if (!string.IsNullOrEmpty(path))
                            {
                                newFeature["Path"] = path;
                                // The relative path is taken from the output file's directory, so
                                // it stays valid when the output and the sources move together.
                                newFeature["RelPath"] = PathEx.RelativePathTo(System.IO.Path.GetDirectoryName(textBox_file.Text), path);
                                newFeature["File"] = System.IO.Path.GetFileName(path);
                            }

                            // The polygon can be null when a shape computation in GetExtents
                            // returns null, and the row then has no geometry.
                            newFeature.Geometry = ext.polygon?.GetValidMultiPolygon(null);

                            var extent = ext.extent;
                            // An extent is empty, for example, when a feature set has no
                            // geometries; its row is still written but without coordinates.
                            if (!extent.isEmpty)
                            {
                                newFeature["xmin"] = extent.Min.X;
                                newFeature["ymin"] = extent.Min.Y;
                                newFeature["xmax"] = extent.Max.X;
                                newFeature["ymax"] = extent.Max.Y;
                            }
                        }
                    }
                    featureTable.StopEditing(ProcessInfo.NoDialog, true);

                    var featureLayer = FeatureLayer.CreateFromTable(featureTable, main, featureTable.TableName);
                    main.AddLayers(featureLayer);
                }
                else
                {
                    // Combined mode unions every extent into one AOI. Otherwise each non-empty
                    // extent becomes its own AoiLayer. The polygon from GetExtents is not used
                    // here.
                    var extent = Extent.Empty;
                    var graphicsLayers = new List<BaseGraphicsLayer>();
                    foreach (var baseLayer in layers)
                    {
                        foreach (var ext in GetExtents(baseLayer))
                        {
                            // The tuple is copied to a local because the foreach variable is
                            // read-only and cannot be passed by ref to Union.
                            var current = ext;
                            if (checkBoxCombinedAoi.Checked)
                            {
                                extent.Union(ref current.extent);
                            }
                            else if (!current.extent.isEmpty)
                            {
                                graphicsLayers.Add(new AoiLayer(main, current.layerName, new DEnvelope(current.extent, main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create()));
                            }
                        }
                    }
                    // If every extent was empty, no combined AOI is added.
                    if (checkBoxCombinedAoi.Checked && !extent.isEmpty)
                    {
                        graphicsLayers.Add(new AoiLayer(main, "AOI", new DEnvelope(extent, main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create()));
                    }
                    main.AddGraphicsLayers(graphicsLayers.ToArray());
                }

                // On failure the exception is only logged and the form stays open.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    Close();
                }
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception);
            }
        }

        /// <summary>
        /// Handles three cases. A non-feature layer, or a layer with neither option in effect,
        /// yields one tuple with the whole map extent. Per-feature mode yields one tuple per
        /// feature with geometry. Otherwise one tuple is yielded with the union of the chosen
        /// features. The method is a lazy iterator, so the checkbox state is read when
        /// button_start_Click enumerates it.
        /// </summary>
        private IEnumerable<(string layerName, Extent extent, DMultiPolygon polygon)> GetExtents(BaseLayer layer)
        {
            // Enabled is checked as well as Checked because UpdateGui can disable the box while
            // leaving it ticked.
            if (!(layer is FeatureLayer featureLayer)
                || (!checkBoxSelectedFeatures.Checked && (!this.checkBoxFeatureExtents.Enabled || !this.checkBoxFeatureExtents.Checked)))
            {
                var extent = layer.GetMapExtent();
                yield return (layer.Name, extent, new DMultiPolygon(extent, main.SpatialReference));
            }
            else
            {
                // The layer itself is enumerated as its full feature set, and the selection
                // replaces it when that option is ticked.
                IEnumerable<FeatureRow> features = featureLayer;
                if (checkBoxSelectedFeatures.Checked)
                {
                    features = featureLayer.SelectedFeatures;
                }

                if (this.checkBoxFeatureExtents.Enabled && this.checkBoxFeatureExtents.Checked)
                {
                    // Shape modes are 1 for the rotated rectangle, 2 for the bounding circle and 3
                    // for the convex hull; any other index gives the envelope. The extent part of
                    // the tuple is always the axis-aligned envelope, whatever the shape.
                    var shapeMode = this.comboBox1.SelectedIndex;
                    foreach (var feature in features)
                    {
                        if (feature.Geometry == null)
                        {
                            continue;
                        }
                        var extent = feature.Geometry.Extent;

                        DMultiPolygon polygon;
                        if (shapeMode == 1)
                        {
                            polygon = feature.Geometry.ComputeMinimumRotatedRectangle()?.GetPolygonComponents();
                        }
                        else if (shapeMode == 2)
                        {
                            polygon = feature.Geometry.ComputeMinimumBoundingCircle(out _, out _)?.GetPolygonComponents();
                        }
                        else if (shapeMode == 3)
                        {
                            polygon = feature.Geometry.ComputeConvexHull()?.GetPolygonComponents();
                        }
                        else
                        {
                            polygon = new DMultiPolygon(feature.Geometry.Extent, main.SpatialReference);
                        }

                        // The name is the layer name plus the feature key, for example "Roads,
                        // 17".
                        yield return (layer.Name + ", " + feature.GetFeatureKey(), extent, polygon);
                    }
                }
                else
                {
                    // If no feature has geometry, this still yields a single tuple with an empty
                    // extent.
                    var extent = Extent.Empty;
                    foreach (var feature in features)
                    {
                        if (feature.Geometry != null)
                        {
                            var itemExtent = feature.Geometry.Extent;
                            extent.Include(ref itemExtent);
                        }
                    }
                    yield return (layer.Name, extent, new DMultiPolygon(extent, main.SpatialReference));
                }
            }
        }

        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            var window = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer,
                BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
                    main.RootLayer, new LayerClassifier(), null), QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.Multiple, 1,
                    int.MaxValue, layers?.ToArray());
            if (window.ShowDialogEx() == DialogResult.OK)
            {
                // The list and text are rebuilt only on OK, giving text such as "A; B; ". A
                // cancelled dialog keeps the previous layers, but UpdateGui runs either way.
                textBox_SelectedLayer1.Text = string.Empty;
                layers = new List<BaseLayer>();
                foreach (var layer in window.SelectedObjects.Cast<BaseLayer>())
                {
                    layers.Add(layer);
                    textBox_SelectedLayer1.Text += layer.Name + "; ";
                }
            }
            UpdateGui();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // The layers are passed to the save dialog only when fewer than four are selected.
            var path = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Extents",
                (layers != null && layers.Count < 4) ? layers.ToArray() : null);
            if (path != null)
            {
                textBox_file.Text = path;
            }
        }

        private void checkedChanged(object sender, EventArgs e)
        {
            UpdateGui();
        }

        private void UpdateGui()
        {
            // Combining only applies to AOI output, and the file controls only apply to file
            // output.
            checkBoxCombinedAoi.Enabled = radioButtonAoiLayers.Checked;

            textBox_file.Enabled = button_browse.Enabled = radioButtonOutputFile.Checked;
            // Selected-features mode needs only one feature layer, because GetExtents gives
            // non-feature layers their whole extent.
            checkBoxSelectedFeatures.Enabled = layers != null && layers.Any(l => l is FeatureLayer);
            // Per-feature extents require every selected layer to be a feature layer, and they are
            // disabled when AOIs are combined into one.
            checkBoxFeatureExtents.Enabled = layers?.Count > 0 && layers.All(l => l is FeatureLayer) && (!radioButtonAoiLayers.Checked || !checkBoxCombinedAoi.Checked);
            // The shape choice matters only for file output, because the AOI branch ignores the
            // polygon.
            comboBox1.Enabled = checkBoxFeatureExtents.Enabled && checkBoxFeatureExtents.Checked && !radioButtonAoiLayers.Checked;

            if (radioButtonAoiLayers.Checked)
            {
                // Resetting to the envelope keeps AOI mode on the default shape while the combo is
                // disabled.
                comboBox1.SelectedIndex = 0;
            }
        }
    }
}
