/*
 * Fills numeric attribute columns of a point or polygon feature layer with statistics taken from a
 * second layer, either raster bands or numeric columns of another feature layer. The user first
 * picks the target layer (setFeatureLayer) and then the value layer (SetValueLayer). SetValueLayer
 * builds a PropBag that maps each band or source column to a target column and shows it in the
 * property grid, and setPanel fills the mode list from the geometry type, the layer kind and the
 * buffer checkbox. button_start_Click checks the percentile and buffer inputs, opens an edit
 * session if needed and hands off to getZonalRasterStats or getZonalFeatureStats. Each of these
 * writes one value per mapped column into every processed row. Both read the chosen mode from
 * comboBox_mode's text for every row, so the selection must not change while they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public partial class CalculateZonalStatisticsForm : Form, IProperties
    {
        /// <summary>
        /// Supplies the layer tree, the map spatial reference, update batching, the raster lock and
        /// the close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Target layer whose rows receive the results; its table also supplies the column choices
        /// offered in propBag.
        /// </summary>
        private FeatureLayer featLayer;
        /// <summary>
        /// Source of the values: a RasterLayer (one property per band) or a FeatureLayer (one
        /// property per numeric column).
        /// </summary>
        private DataLayer valueLayer;
        /// <summary>
        /// Each property's Name is a band label or source column name, and its Value is the target
        /// column name or the _Empty_ marker; null until a value layer is chosen.
        /// </summary>
        private PropBag propBag;

        public CalculateZonalStatisticsForm(MapViewerManager main)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it adjusts the controls that call creates.
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void setFeatureLayer(FeatureLayer layer)
        {
            // Clears the grid and the mapping first, because the column choices were built from
            // the previous target layer's table and would point at the wrong columns.
            propertyGrid1.SelectedObject = null;
            propBag = null;
            // Runs before featLayer is replaced; with null it only resets the value-layer controls
            // and the mode list, so it never touches featLayer.FeatureTable.
            this.SetValueLayer(null);

            featLayer = layer;
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;
                // SetValueLayer reads featLayer.FeatureTable to build the choices, so a value
                // layer can only be picked once a target layer exists.
                button_SelectValueLayer.Enabled = true;
            }
            else
            {
                textBox_SelectedLayer.Text = null;
                button_SelectValueLayer.Enabled = false;
            }
            setPanel();
        }

        /// <summary>
        /// Rebuilds the mode list whenever a layer or the buffer option changes; with either layer
        /// missing the list stays empty.
        /// </summary>
        private void setPanel()
        {
            comboBox_mode.Items.Clear();
            if (featLayer != null && valueLayer != null)
            {
                // Unbuffered points on a raster are sampled at a single location, so only the two
                // interpolation modes apply; a buffered point becomes an area and gets the
                // statistic modes instead.
                if (featLayer.ShapeType == GeometryType.Point && valueLayer is RasterLayer && !checkBox_buffer.Checked)
                {
                    comboBox_mode.Items.Add(ResLibViewerStrings.Nearest_Neighbor);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Bilinear);
                }
                else
                {
                    comboBox_mode.Items.Add(ResLibViewerStrings.Mean);
                    comboBox_mode.Items.Add(ResLibViewerStrings.StdDev);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Min);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Max);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Sum);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Median);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Percentile);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Predominant);
                    comboBox_mode.Items.Add(ResLibViewerStrings.Variety);
                }
                // Selecting index 0 raises SelectedIndexChanged, which shows or hides the
                // percentile input for the new first entry.
                comboBox_mode.SelectedIndex = 0;
            }
            Refresh();
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            if (featLayer == null || valueLayer == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            double percentile = 0;
            // The percentile is typed as a percentage and parsed with the current culture, then
            // scaled to a fraction, e.g. "90" becomes 0.9.
            if (comboBox_mode.Text == ResLibViewerStrings.Percentile)
            {
                bool parseOk = double.TryParse(textBoxPercentile.Text, out percentile);
                if (!parseOk)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                percentile /= 100;
            }

            double bufferSize = 0;
            if (checkBox_buffer.Checked)
            {
                // The buffer distance is parsed with the current culture; an unparsable value
                // stops the run before any edit session starts.
                bool parseOk = double.TryParse(textBox_size.Text, out bufferSize);
                if (!parseOk)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                // A zero or negative distance is refused only for Point and MultiPolygon targets;
                // for other shape types it passes through, and zero later means no buffering at
                // all.
                if (bufferSize <= 0)
                {
                    if (featLayer.ShapeType == GeometryType.Point || featLayer.ShapeType == GeometryType.MultiPolygon)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }
                }

                // rough approximate
                if (main.SpatialReference != null)
                {
                    // Geographic references divide the distance by a fixed constant, while
                    // projected ones divide by GetLinearUnits, e.g. 100 with a factor of 0.5
                    // becomes 200 map units.
                    if (main.SpatialReference.IsGeographic())
                    {
                        bufferSize /= 111319.49079327358;
                    }
                    else
                    {
                        bufferSize /= main.SpatialReference.GetLinearUnits();
                    }
                }
            }

            try
            {
                // Results are written straight into the feature rows, so an edit session must be
                // open; StartEditing is called with true after the user is told about it.
                if (!featLayer.Editing)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    featLayer.StartEditing(true);
                }

                Cursor = Cursors.WaitCursor;

                // EndUpdate sits in the finally block so the map viewer leaves update mode even if
                // a worker throws.
                main.BeginUpdate();
                try
                {
                    IEnumerable<FeatureRow> rows;
                    int count;

                    // Selected rows are copied into an array, so the set being iterated stays
                    // fixed while rows are edited; count only drives the progress fraction.
                    if (checkBox_selectedTargetFeaturesOnly.Checked)
                    {
                        count = featLayer.SelectedFeatures.Count;
                        rows = featLayer.SelectedFeatures.ToArray();
                    }
                    else
                    {
                        count = featLayer.FeatureView.Count;
                        rows = featLayer;
                    }

                    // Median, Percentile, Predominant and Variety need the individual values, so
                    // the calculators are told to keep a value counter only for these modes.
                    bool withValueCounter = comboBox_mode.Text == ResLibViewerStrings.Predominant || comboBox_mode.Text == ResLibViewerStrings.Median ||
                        comboBox_mode.Text == ResLibViewerStrings.Percentile ||
                        comboBox_mode.Text == ResLibViewerStrings.Variety;

                    // Skewed rasters and rasters using RPC are read from their projected levels
                    // rather than the raw full raster.
                    RasterLayer valueRasterlayer = valueLayer as RasterLayer;
                    if (valueRasterlayer != null)
                    {
                        var raster = valueRasterlayer.RasterLevels.GetFullRaster();
                        if (raster.Skew != null || valueRasterlayer.UseRpc)
                        {
                            raster = valueRasterlayer.ProjectedLevels.GetFullRaster();
                        }
                        getZonalRasterStats(rows, count, raster, bufferSize, percentile, withValueCounter);
                    }
                    else if (valueLayer is FeatureLayer)
                    {
                        getZonalFeatureStats(rows, count, (FeatureLayer)valueLayer, checkBox_selectedValueFeaturesOnly.Checked, bufferSize, percentile, withValueCounter);
                    }
                }
                finally
                {
                    main.EndUpdate();
                }

                // Exceptions skip this step and go to the logger below, so after a failure the
                // form stays open.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    Close();
                }
            }
            catch (Exception exc)
            {
                // Worker failures, such as no mapped column or a duplicate target column, are
                // logged here rather than shown in a message box.
                GlobalLog.LogError(exc);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Combines, for each target row, every value feature whose geometry intersects the target
        /// (after optional buffering) and writes the chosen statistic into each mapped target
        /// column. Each target row is tested against every value feature.
        /// </summary>
        private void getZonalFeatureStats(IEnumerable<FeatureRow> rows, int count,
            FeatureLayer valueFeaturelayer, bool onlySelected, double buffersize, double percentile, bool withValueCounter)
        {
            IEnumerable<FeatureRow> values;
            if (onlySelected)
            {
                values = valueFeaturelayer.SelectedFeatures;
            }
            else
            {
                values = valueFeaturelayer;
            }

            var cols = new Dictionary<DataColumn, FeatureStatisticCalculator>();
            // The property Value names the target column and the property Name names the source
            // column in the value layer; a duplicate target column makes Dictionary.Add throw.
            foreach (PropBag.APropSpec prop in propBag.PropSpecs.Values)
            {
                if (prop.Value != null && (string)prop.Value != ResLibViewerStrings._Empty_)
                {
                    cols.Add(featLayer.FeatureTable.Columns[(string)prop.Value], new FeatureStatisticCalculator(valueFeaturelayer.FeatureTable.Columns[prop.Name], withValueCounter));
                }
            }
            // Stops with the generic input error when every property was left at _Empty_.
            if (cols.Count == 0)
            {
                throw new Exception(ResLibViewerStrings.Check_your_input_);
            }

            ProcessInfo pi;
            using (ProcessInfo.Create(out pi, Text))
            using (IProgressBar pbc = pi.Pbc?.Create(Text))
            {
                double n = 0;
                foreach (FeatureRow row in rows)
                {
                    if (pbc != null)
                    {
                        n++;
                        // n counts rows, so the fraction goes from 1/count up to 1.
                        pbc.SetProgress(n / count);
                    }
                    if (row.Geometry != null)
                    {
                        DGeometry target = row.Geometry;
                        // Each row is buffered separately and only its polygon parts are kept, so
                        // a buffered point is tested as an area.
                        if (buffersize != 0)
                        {
                            target = DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(target, buffersize));
                        }

                        if (target != null)
                        {
                            foreach (FeatureRow rowValue in values)
                            {
                                if (GeometryOperator.Intersects(target, rowValue.Geometry))
                                {
                                    // One intersecting feature feeds all calculators at once; each
                                    // calculator reads its own source column.
                                    foreach (FeatureStatisticCalculator calc in cols.Values)
                                    {
                                        calc.AddFeature(rowValue);
                                    }
                                }
                            }

                            foreach (var col in cols)
                            {
                                if (comboBox_mode.Text == ResLibViewerStrings.Mean)
                                {
                                    // Convert.ChangeType turns the double into the column's type
                                    // with invariant culture, e.g. a mean of 2.5 in an Int32
                                    // column becomes 2 because Convert rounds halves to even.
                                    row[col.Key] = Convert.ChangeType(col.Value.GetMean(), col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.StdDev)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.GetStdDev(), col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Min)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.Min, col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Max)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.Max, col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Sum)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.Sum, col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Median)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.GetMedian(), col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Percentile)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.GetPercentile(percentile), col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Predominant)
                                {
                                    row[col.Key] = Convert.ChangeType(col.Value.GetPredominant(), col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                else if (comboBox_mode.Text == ResLibViewerStrings.Variety)
                                {
                                    // Variety writes the number of distinct values in the counter,
                                    // which exists because withValueCounter was true for this
                                    // mode.
                                    row[col.Key] = Convert.ChangeType(col.Value.ValueCount.Count, col.Key.DataType, CultureInfo.InvariantCulture);
                                }
                                // Reset after every row keeps the next row's statistics from
                                // including this row's features.
                                col.Value.Reset();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Samples the raster under each target geometry and writes one value per mapped band into
        /// its target column: a direct pixel read for points, and a statistic over covered pixels
        /// for polygons and polylines.
        /// </summary>
        private void getZonalRasterStats(IEnumerable<FeatureRow> rows, int count,
            DataRaster raster, double buffersize, double percentile, bool withValueCounter)
        {
            Dictionary<int, DataColumn> propValues = new Dictionary<int, DataColumn>();
            int i = 0;
            // i counts every property, including skipped ones, so the key is the property's
            // position in PropSpecs and serves directly as the band index into pixel.
            foreach (PropBag.APropSpec prop in propBag.PropSpecs.Values)
            {
                if (prop.Value != null && (string)prop.Value != ResLibViewerStrings._Empty_)
                {
                    propValues.Add(i, featLayer.FeatureTable.Columns[(string)prop.Value]);
                }
                i++;
            }
            if (propValues.Count == 0)
            {
                throw new Exception(ResLibViewerStrings.Check_your_input_);
            }

            // ExitLock is in the finally block so the lock is released even when processing
            // throws.
            main.EnterLock();
            try
            {
                ProcessInfo pi;
                using (ProcessInfo.Create(out pi, Text))
                using (IProgressBar pbc = pi.Pbc?.Create(Text))
                using (RasterPixels pixel = raster.GetPixels())
                {
                    IReprojectionTransform trans = null;
                    // Target geometries are in the map's spatial reference; when that differs from
                    // the raster's and can be transformed, each geometry is reprojected before any
                    // pixel lookup.
                    if (!SpatRefHelpers.IsEqualOrCannotTransform(main.SpatialReference, raster.SpatRef))
                    {
                        trans = SpatRefHelpers.GetReprojectionTransform(main.SpatialReference, raster.SpatRef);
                    }

                    double n = 0;
                    foreach (FeatureRow row in rows)
                    {
                        if (pbc != null)
                        {
                            n++;
                            pbc.SetProgress(n / count);
                        }

                        DGeometry target = row.Geometry;
                        if (target != null)
                        {
                            // Buffering happens in map units before reprojection, matching how
                            // bufferSize was scaled in button_start_Click.
                            if (buffersize != 0)
                            {
                                target = DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(target, buffersize));
                            }

                            if (target != null)
                            {
                                if (trans != null)
                                {
                                    target = target.CreateTransformed(trans);
                                }

                                foreach (KeyValuePair<int, DataColumn> prop in propValues)
                                {
                                    DPoint pt = target as DPoint;
                                    if (pt != null)
                                    {
                                        // Nearest neighbour takes the integer cell containing the
                                        // point; bilinear uses fractional pixel coordinates to
                                        // interpolate.
                                        if (comboBox_mode.Text == ResLibViewerStrings.Nearest_Neighbor)
                                        {
                                            int cellX = raster.MapToPixelX(pt.X);
                                            int cellY = raster.MapToPixelY(pt.Y);

                                            row[prop.Value] = Convert.ChangeType(pixel[prop.Key].GetDoubleSafe(cellX, cellY), prop.Value.DataType, CultureInfo.InvariantCulture);
                                        }
                                        else
                                        {
                                            var cellX = raster.MapToDPixelX(pt.X);
                                            var cellY = raster.MapToDPixelY(pt.Y);

                                            row[prop.Value] = Convert.ChangeType(pixel[prop.Key].GetBilinear(cellX, cellY), prop.Value.DataType, CultureInfo.InvariantCulture);
                                        }
                                    }
                                    else
                                    {
                                        // A new calculator is made per band and per row, so no
                                        // Reset is needed between rows.
                                        StatisticCalculator calc = new ComputeStatsPixelProcessor(pixel[prop.Key], withValueCounter);

                                        DMultiPolygon mp = target as DMultiPolygon;
                                        if (mp != null)
                                        {
                                            ProcessRasterHelpers.ProcessWithPolygon(pi, (ComputeStatsPixelProcessor)calc, mp, true, 1);
                                            // If the polygon pass counted no pixels, the
                                            // calculator falls back to the cells under the
                                            // polygon's label points, skipping no-data values. Sum
                                            // skips this fallback, so an empty Sum is handled by
                                            // the no-data branch below.
                                            if (calc.Count == 0 && comboBox_mode.Text != ResLibViewerStrings.Sum)
                                            {
                                                calc.Reset();
                                                foreach (var vec in mp.LabelPoints)
                                                {
                                                    Index2 cell = raster.MapToPixel(vec);
                                                    double val = pixel[prop.Key].GetDoubleSafe(cell.X, cell.Y);

                                                    if (val != raster.DoubleNoDataValue)
                                                    {
                                                        calc.AddValue(val);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            DPolyline ls = target as DPolyline;
                                            if (ls != null)
                                            {
                                                // Polylines collect the cells along their path, and
                                                // no-data cells are left out of the statistics.
                                                foreach (Index2 cell in raster.GetPixelsAlongLine(ls))
                                                {
                                                    double val = pixel[prop.Key].GetDoubleSafe(cell.X, cell.Y);

                                                    if (val != raster.DoubleNoDataValue)
                                                    {
                                                        calc.AddValue(val);
                                                    }
                                                }
                                            }
                                        }

                                        // Any other geometry type, or a geometry that gathered no
                                        // valid pixels, leaves Count at 0 and falls to the branch
                                        // that writes a placeholder.
                                        if (calc.Count > 0)
                                        {
                                            if (comboBox_mode.Text == ResLibViewerStrings.Mean)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.GetMean(), prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.StdDev)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.GetStdDev(), prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Min)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.Min, prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Max)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.Max, prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Sum)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.Sum, prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Median)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.GetMedian(), prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Percentile)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.GetPercentile(percentile), prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Predominant)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.GetPredominant(), prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else if (comboBox_mode.Text == ResLibViewerStrings.Variety)
                                            {
                                                row[prop.Value] = Convert.ChangeType(calc.ValueCount.Count, prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else
                                        {
                                            // With no valid pixels, the raster's no-data value is
                                            // written if it has one, otherwise 0, converted to the
                                            // column type.
                                            if (raster.HasNoDataVal)
                                            {
                                                row[prop.Value] = Convert.ChangeType(raster.DoubleNoDataValue, prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                            else
                                            {
                                                row[prop.Value] = Convert.ChangeType(0, prop.Value.DataType, CultureInfo.InvariantCulture);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The transform is disposed inside the using block after all rows are
                    // processed.
                    if (trans != null)
                    {
                        trans.Dispose();
                    }
                }
            }
            finally
            {
                main.ExitLock();
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only point, polygon and multipolygon feature layers that can open an edit session
            // are offered as targets.
            RootWrappedObjectNode treeRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
              new PredicateLayerClassifier(
                (INode l) =>
                l is FeatureLayer editLayer && editLayer.IsEditSessionPossible &&
                (editLayer.ShapeType == GeometryType.Polygon || editLayer.ShapeType == GeometryType.MultiPolygon || editLayer.ShapeType == GeometryType.Point)
              ),
              null);

            SelectFromTreeForm tvf = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, treeRoot, featLayer);
            if (GuiHelpers.ShowDialogEx(tvf) == DialogResult.OK)
            {
                // A selection that is not a FeatureLayer becomes null here, which clears the
                // target layer and disables the value-layer button.
                setFeatureLayer(tvf.SelectedObject as FeatureLayer);
            }
        }

        private void button_SelectValueLayer_Click(object sender, EventArgs e)
        {
            // DataLayerClassifier decides which layers appear; SetValueLayer then treats
            // RasterLayer and FeatureLayer differently.
            RootWrappedObjectNode treeRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
              new DataLayerClassifier(),
              null);

            SelectFromTreeForm tvf = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, treeRoot, valueLayer);
            if (GuiHelpers.ShowDialogEx(tvf) == DialogResult.OK)
            {
                SetValueLayer(tvf.SelectedObject as DataLayer);
            }
        }

        /// <summary>
        /// Rebuilds the mapping from value bands or columns to target columns and the mode list; it
        /// needs featLayer set whenever a non-null layer is passed.
        /// </summary>
        private void SetValueLayer(DataLayer layer)
        {
            valueLayer = layer;
            textBox_ValueLayer.Text = null;
            // The checkbox is hidden by default and shown again only for feature value layers,
            // since raster values have no selection.
            checkBox_selectedValueFeaturesOnly.Visible = false;
            if (valueLayer != null)
            {
                textBox_ValueLayer.Text = valueLayer.NameInTOC;

                // Target choices are _Empty_ followed by the numeric columns of the target layer
                // that allow manual editing; _Empty_ means the band or column is ignored.
                List<string> choices = new List<string>();
                choices.Add(ResLibViewerStrings._Empty_);
                foreach (DataColumn col in featLayer.FeatureTable.Columns)
                {
                    if (featLayer.AllowManualEditing(col.Ordinal) && DataTableHelpers.IsNumericType(col.DataType))
                    {
                        choices.Add(col.ColumnName);
                    }
                }

                propBag = new PropBag();
                if (valueLayer is RasterLayer level)
                {
                    for (int i = 0; i < level.RasterLevels.FullRasterInfo.BandCount; i++)
                    {
                        string name = ResLibViewerStrings.Band + (i + 1).ToString();
                        // The default target column matches the band name ignoring case; an
                        // exact-case match, or failing that an all-uppercase match, takes
                        // precedence over the first case-insensitive hit.
                        string choice = choices.FirstOrDefault(s => s.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                        if (string.IsNullOrEmpty(choice))
                        {
                            choice = ResLibViewerStrings._Empty_;
                        }
                        if (choices.Contains(name))
                        {
                            choice = name;
                        }
                        else if (choices.Contains(name.ToUpper()))
                        {
                            choice = name.ToUpper();
                        }

                        // Each band becomes a string property with a drop-down of the choices; its
                        // insertion order defines the band index used in getZonalRasterStats.
                        propBag.addProperty(this, name, null, null, typeof(System.String), choice, false, false, null).setListConverter(true, true, choices);
                    }
                }
                else if (valueLayer is FeatureLayer layer1)
                {
                    checkBox_selectedValueFeaturesOnly.Visible = true;

                    foreach (DataColumn col in layer1.FeatureTable.Columns)
                    {
                        if (DataTableHelpers.IsNumericType(col.DataType))
                        {
                            string name = col.ColumnName;
                            // A source column is mapped by default to the target column of the
                            // same name ignoring case, otherwise to _Empty_.
                            string choice = choices.FirstOrDefault(s => s.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                            if (string.IsNullOrEmpty(choice))
                            {
                                choice = ResLibViewerStrings._Empty_;
                            }
                            propBag.addProperty(this, col.ColumnName, null, null, typeof(System.String), choice, false, false, null).setListConverter(true, true, choices);
                        }
                    }
                }

                propertyGrid1.SelectedObject = propBag;
                Refresh();
            }
            // Runs for null as well, so clearing the value layer also empties the mode list.
            setPanel();
        }

        /// <summary>
        /// Required by IProperties; no reaction is needed because the mapping is read from propBag
        /// only when Start is pressed.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
        }

        /// <summary>
        /// Also required by IProperties and left empty for the same reason.
        /// </summary>
        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void checkBox_buffer_CheckedChanged(object sender, EventArgs e)
        {
            textBox_size.Enabled = checkBox_buffer.Checked;
            // Buffering changes a point target into an area, so the mode list is rebuilt for the
            // new case.
            setPanel();
        }

        private void comboBox_mode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both the box and its label follow the selected mode; the box is parsed only when
            // Percentile is chosen.
            textBoxPercentile.Visible = labelPercentile.Visible = comboBox_mode.Text == ResLibViewerStrings.Percentile;
        }
    }
}
