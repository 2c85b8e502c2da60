/*
 * Builds a polygon feature table with one footprint feature per raster, or per band, and adds it
 * to the map as a new layer. The Load handler checks the input and collects (connection, name)
 * pairs, either from a folder scan or from the map's raster layers. It then settles the output
 * spatial reference, creates the table with its attribute columns, and filters each raster against
 * an optional clip extent. For each raster or band it calls createExtentFeature, which builds the
 * geometry (full extent or traced data area) and fills the attributes. The radio-button handlers
 * keep the shared spatRef field in step with the chosen reference option. Load holds the map lock
 * for its whole run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using HelpTopicProvider = QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider;

namespace QUARONEX.LibViewer.Forms
{
    public class CreateRasterExtentShapeForm : System.Windows.Forms.Form
    {
        #region fields
        /// <summary>
        /// Supplies the raster layers, map spatial reference, layer check states, lock and
        /// settings, and receives the finished layer.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// The output spatial reference. It is set by the reference radio handlers and the select
        /// button, may be filled by Load from the first raster, and is read by createExtentFeature
        /// as the reprojection target. It starts null, which matches the designer's first-raster
        /// default.
        /// </summary>
        private ISpatRef spatRef;
        #endregion

        #region constructor
        /// <summary>
        /// The designer sets the default Checked values before it attaches the CheckedChanged
        /// handlers. The handlers therefore do not run during construction, and the initial enabled
        /// states come from the designer resources.
        /// </summary>
        public CreateRasterExtentShapeForm(MapViewerManager main)
        {
            // Must run first, because every line below touches controls that it creates.
            this.InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            // The extent control later supplies the optional clip area through GetExtent.
            extentControl1.Initialize(this.main, null, null, null);

            // This is the default filter, a semicolon-separated list of patterns.
            textBox_filter.Text = "*.img;*.tif;*.tiff;*.dt2;*.dt1;*.dt0;*.ecw;*.sid;*.jp2";
            // The map's reference is preferred when the map has one. Otherwise the designer
            // default, first raster, stays checked.
            if (this.main.SpatialReference != null)
                radioButton_map_SR.Checked = true;
            // Wires the help button to a topic chosen by this form's type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }
        #endregion

        #region methods
        /// <summary>
        /// Runs the whole job: validate, collect rasters, choose the output reference, create the
        /// table, write the features, then add the layer. Problems with individual rasters are
        /// logged and skipped. Any other exception, including cancellation, removes the partial
        /// output.
        /// </summary>
        private void button_Load_Click(object sender, EventArgs e)
        {
            // An output path is required in both source modes.
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            // Folder mode also needs a folder and a non-empty filter. TOC mode needs neither.
            if (radioButtonFromFolder.Checked)
            {
                if (string.IsNullOrEmpty(textBox_folder.Text) || string.IsNullOrEmpty(textBox_filter.Text))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }

            // This value is used only in data-extent mode with a user-supplied nodata value.
            var noDataVal = 0.0;
            // TryParse without a culture argument uses the current culture, so the decimal
            // separator follows the user's settings. For example, "1,5" may fail or parse
            // differently depending on that culture.
            if (radioButtonDataExtent.Checked && this.radioButtonUseValue.Checked)
            {
                if (!double.TryParse(textBoxNoDataValue.Text, out noDataVal))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }

            // pi supplies cancellation checks and the error log. When Pbc is null, the second
            // using receives null, which C# allows.
            using (ProcessInfo.Create(out var pi, this.Text, true))
            using (pi.Pbc?.Create(Text, ProgressStyle.Marquee))
            {
                // This lock is paired with ExitLock in the finally block. The early returns inside
                // the try still release it.
                this.main.EnterLock();
                // Declared outside the try so the catch can dispose it after a failure.
                FeatureTable rasterCatalog = null;
                try
                {
                    // Any existing output is deleted before the new table is created at the same
                    // path.
                    FileHelpers.DeleteShapeFile(textBox_file.Text);
                    // A null extent means no clip area, and every raster is kept.
                    var ext = extentControl1.GetExtent();
                    DEnvelope newEnv = null;
                    if (ext.HasValue)
                    {
                        // The extent from the control is taken to be in the map's spatial
                        // reference.
                        newEnv =new DEnvelope(ext.Value,this.main.SpatialReference);
                    }

                    // The name part is used only for the LayerName column. In folder mode it is
                    // the subdataset name.
                    var rasters = new List<(string connection, string name)>();
                    if (radioButtonFromFolder.Checked)
                    {
                        // The output file was already deleted above, so returning here still
                        // leaves no file at the output path.
                        var lst = FS.GetFilesEx(textBox_folder.Text, textBox_filter.Text, true, true);
                        if (lst.Length == 0)
                        {
                            MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                            return;
                        }

                        foreach (var connection in lst)
                        {
                            // This check sits outside the per-file try. Cancellation therefore
                            // skips the per-file catch and reaches the outer catch.
                            pi.ThrowIfCancellationRequested();
                            try
                            {
                                // One file can yield several subdatasets, and each becomes its own
                                // raster. A file that fails is logged and the scan continues.
                                RasterCreator.GetSubDatasets(connection)
                                    .ForEach(r => rasters.Add((r.Connection, r.Name)));
                            }
                            catch (Exception exp)
                            {
                                // The logged message carries the failing connection string.
                                pi.LogError(exp, string.Format(ResLibViewerStrings.Error_at_loading, connection));
                            }
                        }
                    }
                    else
                    {
                        // Layers are taken in the reverse of RasterLayers order.
                        foreach (var l in main.RasterLayers.Reverse())
                        {
                            // When the option is off, every raster layer is considered, including
                            // unchecked ones.
                            if (!checkBoxOnlyActivated.Checked || this.main.CombinedLayerCheckStates.IsFullyChecked(l))
                            {
                                // Layers with unsaved edits or without a file path are skipped,
                                // because footprints are read from disk.
                                if (!l.RasterHasEdits && !string.IsNullOrWhiteSpace(l.FilePath))
                                {
                                    // The layer's file path serves as the connection that is
                                    // opened later.
                                    rasters.Add((l.FilePath,l.NameInTOC));
                                }
                            }
                        }

                        // Reached when no layer qualifies, for example when every layer has edits
                        // or only-activated is on and none is fully checked.
                        if (rasters.Count == 0)
                        {
                            MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, MessageBoxExButtons.OK,
                                MessageBoxExIcon.Stop);
                            return;
                        }
                    }

                    // This block runs when the first-raster option is checked, and also when the
                    // selected option is checked but nothing has been picked yet. The first raster
                    // whose info opens decides the output reference. A raster with RPC parameters
                    // gives WGS84 geographic. Rasters that fail to open are skipped without
                    // logging. If none yields a reference, the field keeps whatever value it
                    // already held.
                    if (spatRef == null || radioButton_firstRaster_SR.Checked)
                        foreach (var r in rasters.Select(p => p.connection))
                        {
                            // Outside the inner try, so cancellation is not swallowed by the empty
                            // catch below.
                            pi.ThrowIfCancellationRequested();
                            try
                            {
                                // The raster is opened here only to read its metadata. It is
                                // opened again in the feature loop.
                                var @base = RasterCreator.OpenRasterInfo(r);
                                if (@base.RpcParameters != null)
                                {
                                    spatRef = SpatRefHelpers.GcsWgs84;
                                    break;
                                }

                                if (@base.SpatRef != null)
                                {
                                    spatRef = @base.SpatRef;
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }

                    // On the folder path this can still be zero when every file failed or had no
                    // subdatasets. Nothing is written then, and no message is shown.
                    if (rasters.Count > 0)
                    {
                        // String columns are 254 wide. The numeric columns take the defaults of
                        // CreateColumn. Optional columns are added only when their option applies,
                        // and createExtentFeature checks for them by name.
                        var cols = new List<DataColumn>();
                        // Path holds the connection as given. RelPath holds it relative to the
                        // output folder.
                        cols.Add(DataTableHelpers.CreateColumn("Path", typeof(string), null, true, 254));
                        cols.Add(DataTableHelpers.CreateColumn("RelPath", typeof(string), null, true, 254));
                        cols.Add(DataTableHelpers.CreateColumn("File", typeof(string), null, true, 254));

                        if (this.checkBoxEachBand.Checked)
                        {
                            // This column is added whenever the box is checked, even in
                            // raster-extent mode where the box is disabled but may still be
                            // checked.
                            cols.Add(DataTableHelpers.CreateColumn("Band", typeof(string), null, true, 10));
                        }

                        if (radioButtonFromToc.Checked && checkBoxAddTOCNameField.Checked)
                        {
                            cols.Add(DataTableHelpers.CreateColumn("LayerName", typeof(string), null, true, 254));
                        }

                        cols.Add(DataTableHelpers.CreateColumn("SpatRef", typeof(string), null, true, 254));
                        cols.Add(DataTableHelpers.CreateColumn("CellsizeX", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("CellsizeY", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("XMin", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("YMin", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("XMax", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("YMax", typeof(double), null, true));
                        // These four hold bounds in WGS84 geographic degrees, filled in
                        // createExtentFeature.
                        cols.Add(DataTableHelpers.CreateColumn("dd_XMin", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("dd_YMin", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("dd_XMax", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("dd_YMax", typeof(double), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("Width", typeof(int), null, true));
                        cols.Add(DataTableHelpers.CreateColumn("Height", typeof(int), null, true));
                        // This column name comes from the shapefile defaults for the
                        // polyline-length special column, not from a literal.
                        cols.Add(DataTableHelpers.CreateColumn(
                            SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Shapefile, 
                           SpecialColumn.Polyline_Length), typeof(double),null, true));

                        // The output reference may be null if no raster supplied one.
                        rasterCatalog =
                            FeatureTableLoader.CreateLoader(textBox_file.Text)
                                .CreateNew(GeometryType.Polygon, false, cols, spatRef, null);

                        // Every feature is created inside this edit scope. The layer is added only
                        // after the scope has been disposed.
                        using (FeatureTableEditHelpers.Edit(rasterCatalog))
                        {                         
                            foreach (var p in rasters)
                            {
                                // Also outside the per-raster try, so cancellation ends the whole
                                // run instead of being logged as one raster's error.
                                pi.ThrowIfCancellationRequested();
                                var file = p.connection;
                                try
                                {
                                    // A file that fails to open is caught below and logged under
                                    // its connection.
                                    using (var rp = RasterCreator.OpenRasterLevels(file, ResamplingTypes.Average, null, NeverCreatePyramid.Instance, false))
                                    {
                                        // An RPC raster takes its footprint from the RPC extent
                                        // rather than from the grid extent.
                                        var polygon = rp.GetFullRaster().GetExtentPolygon();
                                        if (rp.FullRasterInfo.RpcParameters != null)
                                        {
                                            polygon = rp.GetFullRaster().GetRpcExtent();
                                        }

                                        // Extent is passed by ref to Intersects below, so it is
                                        // copied into a local that can be replaced by its
                                        // projection.
                                        var rasterExt = polygon.Extent;
                                        // The extent is reprojected only for the intersection test
                                        // against the clip area. The polygon stored on the feature
                                        // is not changed here.
                                        if (newEnv != null && !polygon.SpatRef.IsEqualOrCannotTransform(newEnv.SpatRef))
                                        {
                                            // Built only when the two references differ and a
                                            // transform exists. The transform is disposed right
                                            // after use.
                                            var tr = polygon.SpatRef.GetReprojectionTransform(newEnv.SpatRef);
                                            rasterExt = rasterExt.ProjectExtent(tr);
                                            tr.Dispose();
                                        }

                                        // With no clip area, this test is skipped and every opened
                                        // raster is written.
                                        if (newEnv != null)
                                        {
                                            var envExt = newEnv.Extent;
                                            // A raster outside the chosen area is skipped.
                                            // `continue` leaves the using block, so `rp` is still
                                            // disposed.
                                            if (!Extent.Intersects(ref rasterExt, ref envExt))
                                                continue;
                                        }
                                        // The raster extent is the same for every band, so
                                        // raster-extent mode writes a single feature using band 0.
                                        if (radioButtonRasterExtent.Checked || !checkBoxEachBand.Checked)
                                            createExtentFeature(file, rp, 0, polygon, noDataVal, rasterCatalog, p.name);
                                        else
                                        {
                                            // Bands are zero-based here, while the Band field is
                                            // one-based: band 0 is stored as "Band 1".
                                            for (var band = 0; band < rp.FullRasterInfo.BandCount; band++)
                                            {
                                                // Each band gets its own feature and its own trace.
                                                // The attributes other than Band repeat for each
                                                // band. Without per-band output, a data-extent trace
                                                // looks at band 0 only.
                                                createExtentFeature(file, rp, band, polygon, noDataVal, rasterCatalog, p.name);
                                            }
                                        }
                                    }
                                }
                                catch (Exception exp)
                                {
                                    // A failure on one raster is logged, and the remaining rasters
                                    // are still processed.
                                    pi.LogError(exp, string.Format(ResLibViewerStrings.Error_at_loading, file));
                                }
                            }
                        }

                        // The layer is named after the output file without its extension, so
                        // "footprints.shp" gives "footprints". It is added even when some rasters
                        // failed or the clip area filtered all of them out.
                        main.AddLayers(FeatureLayer.CreateFromTable(rasterCatalog,main,Path.GetFileNameWithoutExtension(textBox_file.Text)));
                        // Otherwise the form stays open for another run.
                        if (main.OtherSettings.CloseToolWindowsOnSuccess)
                            Close();
                    }
                }
                catch (Exception exp)
                {
                    // Any failure or cancellation disposes the table and deletes the partly
                    // written file. Cancellation is not logged.
                    rasterCatalog?.Dispose();
                    FileHelpers.DeleteShapeFile(textBox_file.Text);
                    // Cancellations come from the three ThrowIfCancellationRequested calls, which
                    // all sit outside the per-item catches.
                    if (!(exp is OperationCanceledException))
                        pi.LogError(exp);
                }
                finally
                {
                    // Runs on every path, including the early returns and exceptions above.
                    main.ExitLock();
                }
            }
        }

        /// <summary>
        /// Builds one feature for a raster and band. The geometry starts as the extent polygon
        /// passed in, in the raster's own reference. In data-extent mode it is replaced by a traced
        /// outline, then undone for skew, then reprojected to spatRef. The bounds attributes always
        /// come from the extent polygon passed in, not from the final geometry.
        /// </summary>
        private void createExtentFeature(string file, ManagedRasterLevels rasterLevels, int band, DMultiPolygon rasterExtentPolygon,
            double newNoData, FeatureTable rasterCatalog,string tocName)
        {
            // Short aliases; polygon is the working geometry that the steps below may replace.
            var rp = rasterLevels;
            var polygon = rasterExtentPolygon;
            // For rasters with RPC parameters, the extent passed in is always kept, so data-extent
            // tracing never runs for them.
            if (rp.FullRasterInfo.RpcParameters != null)
            {
                polygon = rasterExtentPolygon;
            }
            else if (radioButtonDataExtent.Checked)
            {
                // Tracing needs a value to trace against: either the raster's own nodata or the
                // user's value. Without one, the full raster extent is kept even in data-extent
                // mode.
                if (rp.FullRasterInfo.HasNoDataVal || radioButtonUseValue.Checked)
                {
                    // newNoData is 0.0 unless the user-value option was checked and parsed in
                    // Load.
                    var nd = newNoData;
                    // A user-entered value overrides the raster's own nodata.
                    if (!radioButtonUseValue.Checked)
                        nd = rp.FullRasterInfo.DoubleNoDataValue;
                    // The numeric arguments in these calls are passed through unchanged.
                    if (!checkBoxExact.Checked)
                    {
                        // Approximate tracing of the given band. The exact paths below are used
                        // when the exact option is checked.
                        polygon = RasterAlgorithms.GetApproximateDataExtent(rp, nd, 1000,band);
                    }
                    else if (!this.checkBoxWithIslands.Checked)
                    {
                        // Exact tracing without islands keeps only the outer rings of the data
                        // area.
                        polygon = DataMasks.ComputeOuterDataRings(rp.GetFullRaster()[band], nd, 1.0);
                    }
                    else
                    {
                        // With islands, every polygon from the data mask is kept.
                        polygon = DMultiPolygon.Create(
                            DataMasks.createOtherPolys(rp.GetFullRaster(), nd, false, band,out var dataMask).Values
                            .SelectMany(p => p.Polygon.Polygons)
                            .ToImmutableArray());
                        // The mask produced by the trace is discarded once its polygons are taken.
                        dataMask.Discard();
                    }

                    // Traced polygons are mapped through the inverse skew transform only when the
                    // raster has skew. A null result is left as it is.
                    if (polygon != null && rp.FullRasterInfo.Skew != null)
                    {
                        // Both transforms are produced, but only the inverse is applied. Both are
                        // disposed.
                        rp.GetFullRaster().GetSkewTransforms(out var skewTransform,out var invSkewTransform);
                        polygon = polygon.CreateTransformedMultiPolygon(invSkewTransform);
                        skewTransform.Dispose();
                        invSkewTransform.Dispose();
                    }
                }
            }

            // The geometry is reprojected to the output reference unless the two are equal or
            // cannot be transformed.
            if (polygon != null && !polygon.SpatRef.IsEqualOrCannotTransform(spatRef))
            {
                // The result is the stored geometry, in the same reference the table was created
                // with.
                var tr = polygon.SpatRef.GetReprojectionTransform(spatRef);
                polygon = polygon.CreateTransformedMultiPolygon(tr);
                tr.Dispose();
            }

            // A feature is still created and given attributes when tracing returned null.
            var feature = rasterCatalog.CreateAndAttachNewFeature();


            feature.Geometry = polygon;
            feature["Path"] = file;
            // The path is made relative to the folder of the output file, not to the source
            // folder.
            feature["RelPath"] = PathEx.RelativePathTo(
                Path.GetDirectoryName(this.textBox_file.Text),
                file);

            // Only the last path segment, so "folder\dem.tif" gives "dem.tif".
            feature["File"] = Path.GetFileName(file);
            // The Band column exists whenever per-band output was checked. In raster-extent mode
            // only band 0 is written, so the label reads "Band 1".
            if (rasterCatalog.Columns.Contains("Band"))
            {
                // For example, band index 2 is written as "Band 3".
                feature["Band"] = "Band " + (band + 1);
            }

            // This column exists only when the rasters come from the TOC and the layer-name option
            // is checked.
            if (rasterCatalog.Columns.Contains("LayerName"))
            {
                feature["LayerName"] = tocName;
            }

            // The SpatRef column stays empty for rasters without a reference.
            if (rp.FullRasterInfo.SpatRef != null)
            {
                // For example, a 300-character name keeps its first 250 characters.
                var s = rp.FullRasterInfo.SpatRef.Name;
                // The name is truncated to 250 characters to fit the 254-wide SpatRef column.
                if (s.Length > 250)
                    s = s.Substring(0, 250);
                feature["SpatRef"] = s;
            }

            // Cell size comes from the full-resolution info, so it is the same for every band of a
            // raster.
            feature["CellsizeX"] = rp.FullRasterInfo.CellSize.X;
            feature["CellsizeY"] = rp.FullRasterInfo.CellSize.Y;

            // The bounds come from the full raster extent polygon in the raster's own reference.
            // The traced or reprojected geometry is not used here, so these fields never reflect
            // the data-extent options.
            feature["XMin"] = rasterExtentPolygon.Extent.Min.X;
            feature["YMin"] = rasterExtentPolygon.Extent.Min.Y;
            feature["XMax"] = rasterExtentPolygon.Extent.Max.X;
            feature["YMax"] = rasterExtentPolygon.Extent.Max.Y;

            // The dd_ fields hold WGS84 geographic bounds. If no transform to WGS84 is possible,
            // the untransformed coordinates are stored instead.
            var lllp = rasterExtentPolygon;
            // The extent polygon is reprojected as a whole, and its envelope is taken afterwards.
            // That envelope can be larger than the polygon's own bounds would suggest.
            if (!lllp.SpatRef.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84))
            {
                lllp = lllp.To<DMultiPolygon>(SpatRefHelpers.GcsWgs84);
            }

            feature["dd_XMin"] = lllp.Extent.Min.X;
            feature["dd_YMin"] = lllp.Extent.Min.Y;
            feature["dd_XMax"] = lllp.Extent.Max.X;
            feature["dd_YMax"] = lllp.Extent.Max.Y;

            // Pixel counts of the full-resolution raster.
            feature["Width"] = rp.FullRasterInfo.Width;
            feature["Height"] = rp.FullRasterInfo.Height;
        }

        /// <summary>
        /// Fills the folder box for folder mode. An empty or blank result leaves it unchanged.
        /// </summary>
        private void button_browse_Click(object sender, EventArgs e)
        {
            var folder = BrowseHelpers.BrowseFolder(this.main, GuiHelpers.RasterInputRestoreKey);
            if (!string.IsNullOrWhiteSpace(folder))
                textBox_folder.Text = folder;
        }

        /// <summary>
        /// A non-null result makes Load skip the first-raster search, because the first-raster
        /// option is not checked while this button is enabled.
        /// </summary>
        private void button_selSpatRef_Click(object sender, EventArgs e)
        {
            spatRef = SelectSpatialReferenceForm.SelectSpatialReference(null, this.main);
            textBox_SpatRef.Text = spatRef.GetSpatRefWkt();
        }

        /// <summary>
        /// The map's reference can be null when the user picks this option by hand. spatRef is then
        /// null, and Load falls back to the first raster's reference.
        /// </summary>
        private void radioButton_map_SR_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_map_SR.Checked)
            {
                spatRef = this.main.SpatialReference;
                textBox_SpatRef.Text = spatRef.GetSpatRefWkt();
                button_selSpatRef.Enabled = false;
            }
        }

        /// <summary>
        /// The select button is disabled because this option needs no picked reference.
        /// </summary>
        private void radioButton_firstRaster_SR_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_firstRaster_SR.Checked)
            {
                // The field is cleared so that Load resolves the reference from the rasters.
                spatRef = null;
                textBox_SpatRef.Text = string.Empty;
                button_selSpatRef.Enabled = false;
            }
        }

        /// <summary>
        /// Enables the select button, which is the only way to set spatRef under this option.
        /// </summary>
        private void radioButton_selected_SR_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_selected_SR.Checked)
            {
                // The field is cleared until the user picks a reference. Until then, Load falls
                // back to the first raster.
                spatRef = null;
                textBox_SpatRef.Text = string.Empty;
                button_selSpatRef.Enabled = true;
            }
        }

        /// <summary>
        /// Passes "RasterFootprint" as the name the save dialog suggests.
        /// </summary>
        private void button_browseRC_Click(object sender, EventArgs e)
        {
            var f = BrowseHelpers.BrowseSaveVector(this.main, GuiHelpers.VectorOutputRestoreKey, "RasterFootprint");
            if (!string.IsNullOrEmpty(f))
                textBox_file.Text = f;
        }
        /// <summary>
        /// Sets the dialog result before closing, for callers that show this form as a dialog.
        /// </summary>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Both source radios sit directly on the form and form one exclusive group. Checking TOC
        /// unchecks Folder, which fires this handler too.
        /// </summary>
        private void radioButtonFromFolder_CheckedChanged(object sender, EventArgs e)
        {
            textBox_folder.Enabled = 
           textBox_filter.Enabled = button_browse.Enabled = radioButtonFromFolder.Checked;

            // These options only affect loading from the TOC.
            checkBoxOnlyActivated.Enabled = checkBoxAddTOCNameField.Enabled =  radioButtonFromToc.Checked;
        }
        /// <summary>
        /// Shared by the exact checkbox and both radios of the extent and nodata groups. Every
        /// enabled state is recomputed from the current values, so it does not matter which control
        /// fired.
        /// </summary>
        private void radioButtonExtent_CheckedChanged(object sender, EventArgs e)
        {
            radioButtonUseNoData.Enabled = radioButtonUseValue.Enabled = radioButtonDataExtent.Checked;
            checkBoxExact.Enabled = radioButtonDataExtent.Checked;
            // The islands option applies only to exact tracing in data-extent mode.
            checkBoxWithIslands.Enabled = checkBoxExact.Checked && radioButtonDataExtent.Checked;

            textBoxNoDataValue.Enabled = radioButtonDataExtent.Checked && radioButtonUseValue.Checked;
            // Per-band output is offered only outside raster-extent mode.
            checkBoxEachBand.Enabled = !radioButtonRasterExtent.Checked;
        }
        #endregion

        #region designer
        /// <summary>
        /// Holds designer components and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Load;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_filter;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_folder;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.RadioButton radioButton_map_SR;
        private System.Windows.Forms.RadioButton radioButton_firstRaster_SR;
        private System.Windows.Forms.RadioButton radioButton_selected_SR;
        private System.Windows.Forms.Button button_selSpatRef;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_SpatRef;
        private System.Windows.Forms.Button button_browseRC;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.RadioButton radioButtonFromFolder;
        private System.Windows.Forms.RadioButton radioButtonFromToc;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox checkBoxOnlyActivated;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.RadioButton radioButtonDataExtent;
        private System.Windows.Forms.RadioButton radioButtonRasterExtent;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TextBox textBoxNoDataValue;
        private System.Windows.Forms.RadioButton radioButtonUseValue;
        private System.Windows.Forms.RadioButton radioButtonUseNoData;
        private System.Windows.Forms.CheckBox checkBoxWithIslands;
        private System.Windows.Forms.CheckBox checkBoxExact;
        private System.Windows.Forms.CheckBox checkBoxEachBand;
        /// <summary>
        /// Supplies the optional clip extent read in Load.
        /// </summary>
        private ExtentControl extentControl1;
        private System.Windows.Forms.CheckBox checkBoxAddTOCNameField;

        /// <summary>
        /// Releases the designer container before the base form is disposed.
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
        /// Creates the controls, applies the localized resources, and wires the handlers. panel2,
        /// panel3 and panel4 each hold one radio group, so the reference, extent-mode and nodata
        /// choices stay exclusive independently of the source radios on the form.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateRasterExtentShapeForm));
            this.button_Load = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_filter = new System.Windows.Forms.TextBox();
            this.button_browse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_folder = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.radioButton_map_SR = new System.Windows.Forms.RadioButton();
            this.radioButton_firstRaster_SR = new System.Windows.Forms.RadioButton();
            this.radioButton_selected_SR = new System.Windows.Forms.RadioButton();
            this.button_selSpatRef = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_SpatRef = new System.Windows.Forms.TextBox();
            this.button_browseRC = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.radioButtonFromFolder = new System.Windows.Forms.RadioButton();
            this.radioButtonFromToc = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkBoxOnlyActivated = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.checkBoxWithIslands = new System.Windows.Forms.CheckBox();
            this.checkBoxExact = new System.Windows.Forms.CheckBox();
            this.radioButtonDataExtent = new System.Windows.Forms.RadioButton();
            this.radioButtonRasterExtent = new System.Windows.Forms.RadioButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.textBoxNoDataValue = new System.Windows.Forms.TextBox();
            this.radioButtonUseValue = new System.Windows.Forms.RadioButton();
            this.radioButtonUseNoData = new System.Windows.Forms.RadioButton();
            this.checkBoxEachBand = new System.Windows.Forms.CheckBox();
            this.extentControl1 = new ExtentControl();
            this.checkBoxAddTOCNameField = new System.Windows.Forms.CheckBox();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Load
            // 
            resources.ApplyResources(this.button_Load, "button_Load");
            this.button_Load.Name = "button_Load";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new System.EventHandler(this.button_Load_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_filter
            // 
            resources.ApplyResources(this.textBox_filter, "textBox_filter");
            this.textBox_filter.Name = "textBox_filter";
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_folder
            // 
            resources.ApplyResources(this.textBox_folder, "textBox_folder");
            this.textBox_folder.Name = "textBox_folder";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // radioButton_map_SR
            // 
            resources.ApplyResources(this.radioButton_map_SR, "radioButton_map_SR");
            this.radioButton_map_SR.Name = "radioButton_map_SR";
            this.radioButton_map_SR.TabStop = true;
            this.radioButton_map_SR.UseVisualStyleBackColor = true;
            this.radioButton_map_SR.CheckedChanged += new System.EventHandler(this.radioButton_map_SR_CheckedChanged);
            // 
            // radioButton_firstRaster_SR
            // 
            resources.ApplyResources(this.radioButton_firstRaster_SR, "radioButton_firstRaster_SR");
            this.radioButton_firstRaster_SR.Checked = true;
            this.radioButton_firstRaster_SR.Name = "radioButton_firstRaster_SR";
            this.radioButton_firstRaster_SR.TabStop = true;
            this.radioButton_firstRaster_SR.UseVisualStyleBackColor = true;
            this.radioButton_firstRaster_SR.CheckedChanged += new System.EventHandler(this.radioButton_firstRaster_SR_CheckedChanged);
            // 
            // radioButton_selected_SR
            // 
            resources.ApplyResources(this.radioButton_selected_SR, "radioButton_selected_SR");
            this.radioButton_selected_SR.Name = "radioButton_selected_SR";
            this.radioButton_selected_SR.TabStop = true;
            this.radioButton_selected_SR.UseVisualStyleBackColor = true;
            this.radioButton_selected_SR.CheckedChanged += new System.EventHandler(this.radioButton_selected_SR_CheckedChanged);
            // 
            // button_selSpatRef
            // 
            resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
            this.button_selSpatRef.Name = "button_selSpatRef";
            this.button_selSpatRef.UseVisualStyleBackColor = true;
            this.button_selSpatRef.Click += new System.EventHandler(this.button_selSpatRef_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_SpatRef
            // 
            resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
            this.textBox_SpatRef.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SpatRef.Name = "textBox_SpatRef";
            this.textBox_SpatRef.ReadOnly = true;
            // 
            // button_browseRC
            // 
            resources.ApplyResources(this.button_browseRC, "button_browseRC");
            this.button_browseRC.Name = "button_browseRC";
            this.button_browseRC.UseVisualStyleBackColor = true;
            this.button_browseRC.Click += new System.EventHandler(this.button_browseRC_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // radioButtonFromFolder
            // 
            resources.ApplyResources(this.radioButtonFromFolder, "radioButtonFromFolder");
            this.radioButtonFromFolder.Checked = true;
            this.radioButtonFromFolder.Name = "radioButtonFromFolder";
            this.radioButtonFromFolder.TabStop = true;
            this.radioButtonFromFolder.UseVisualStyleBackColor = true;
            this.radioButtonFromFolder.CheckedChanged += new System.EventHandler(this.radioButtonFromFolder_CheckedChanged);
            // 
            // radioButtonFromToc
            // 
            resources.ApplyResources(this.radioButtonFromToc, "radioButtonFromToc");
            this.radioButtonFromToc.Name = "radioButtonFromToc";
            this.radioButtonFromToc.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButton_selected_SR);
            this.panel2.Controls.Add(this.radioButton_firstRaster_SR);
            this.panel2.Controls.Add(this.radioButton_map_SR);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // checkBoxOnlyActivated
            // 
            resources.ApplyResources(this.checkBoxOnlyActivated, "checkBoxOnlyActivated");
            this.checkBoxOnlyActivated.Name = "checkBoxOnlyActivated";
            this.checkBoxOnlyActivated.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.checkBoxWithIslands);
            this.panel3.Controls.Add(this.checkBoxExact);
            this.panel3.Controls.Add(this.radioButtonDataExtent);
            this.panel3.Controls.Add(this.radioButtonRasterExtent);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // checkBoxWithIslands
            // 
            resources.ApplyResources(this.checkBoxWithIslands, "checkBoxWithIslands");
            this.checkBoxWithIslands.Name = "checkBoxWithIslands";
            this.checkBoxWithIslands.UseVisualStyleBackColor = true;
            // 
            // checkBoxExact
            // 
            resources.ApplyResources(this.checkBoxExact, "checkBoxExact");
            this.checkBoxExact.Name = "checkBoxExact";
            this.checkBoxExact.UseVisualStyleBackColor = true;
            this.checkBoxExact.CheckedChanged += new System.EventHandler(this.radioButtonExtent_CheckedChanged);
            // 
            // radioButtonDataExtent
            // 
            resources.ApplyResources(this.radioButtonDataExtent, "radioButtonDataExtent");
            this.radioButtonDataExtent.Name = "radioButtonDataExtent";
            this.radioButtonDataExtent.UseVisualStyleBackColor = true;
            this.radioButtonDataExtent.CheckedChanged += new System.EventHandler(this.radioButtonExtent_CheckedChanged);
            // 
            // radioButtonRasterExtent
            // 
            this.radioButtonRasterExtent.Checked = true;
            resources.ApplyResources(this.radioButtonRasterExtent, "radioButtonRasterExtent");
            this.radioButtonRasterExtent.Name = "radioButtonRasterExtent";
            this.radioButtonRasterExtent.TabStop = true;
            this.radioButtonRasterExtent.UseVisualStyleBackColor = true;
            this.radioButtonRasterExtent.CheckedChanged += new System.EventHandler(this.radioButtonExtent_CheckedChanged);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.textBoxNoDataValue);
            this.panel4.Controls.Add(this.radioButtonUseValue);
            this.panel4.Controls.Add(this.radioButtonUseNoData);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // textBoxNoDataValue
            // 
            resources.ApplyResources(this.textBoxNoDataValue, "textBoxNoDataValue");
            this.textBoxNoDataValue.Name = "textBoxNoDataValue";
            // 
            // radioButtonUseValue
            // 
            resources.ApplyResources(this.radioButtonUseValue, "radioButtonUseValue");
            this.radioButtonUseValue.Name = "radioButtonUseValue";
            this.radioButtonUseValue.UseVisualStyleBackColor = true;
            this.radioButtonUseValue.CheckedChanged += new System.EventHandler(this.radioButtonExtent_CheckedChanged);
            // 
            // radioButtonUseNoData
            // 
            this.radioButtonUseNoData.Checked = true;
            resources.ApplyResources(this.radioButtonUseNoData, "radioButtonUseNoData");
            this.radioButtonUseNoData.Name = "radioButtonUseNoData";
            this.radioButtonUseNoData.TabStop = true;
            this.radioButtonUseNoData.UseVisualStyleBackColor = true;
            this.radioButtonUseNoData.CheckedChanged += new System.EventHandler(this.radioButtonExtent_CheckedChanged);
            // 
            // checkBoxEachBand
            // 
            resources.ApplyResources(this.checkBoxEachBand, "checkBoxEachBand");
            this.checkBoxEachBand.Name = "checkBoxEachBand";
            this.checkBoxEachBand.UseVisualStyleBackColor = true;
            // 
            // extentControl1
            // 
            this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            // 
            // checkBoxAddTOCNameField
            // 
            resources.ApplyResources(this.checkBoxAddTOCNameField, "checkBoxAddTOCNameField");
            this.checkBoxAddTOCNameField.Name = "checkBoxAddTOCNameField";
            this.checkBoxAddTOCNameField.UseVisualStyleBackColor = true;
            // 
            // CreateRasterExtentShapeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxAddTOCNameField);
            this.Controls.Add(this.extentControl1);
            this.Controls.Add(this.checkBoxEachBand);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.checkBoxOnlyActivated);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.radioButtonFromToc);
            this.Controls.Add(this.radioButtonFromFolder);
            this.Controls.Add(this.button_selSpatRef);
            this.Controls.Add(this.textBox_SpatRef);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_browseRC);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.textBox_folder);
            this.Controls.Add(this.textBox_filter);
            this.Controls.Add(this.button_Load);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateRasterExtentShapeForm";
            this.ShowIcon = false;
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
