/*
 * Runs a dialog that exports a chosen extent of a raster layer, at a chosen cell size, to a new
 * raster file in a chosen target spatial reference. The extent is kept as target coordinates in
 * four text boxes and drawn on the map as a graphic element. It can be typed, dragged with the
 * extent tool, taken from another layer or reset to the full raster. Four coordinate transforms
 * between map, target and raster are held in fields and rebuilt by initTransforms each time
 * setSpatRef changes the target. setExtent uses them to snap the extent to the raster grid and to
 * draw it, and button_start_Click reads all inputs and hands the chosen level or rendered raster
 * to copyToRaster. Reads of layer and map state in setup, transform building and extent handling
 * are done between main.EnterLock and main.ExitLock, and closing the form disposes the transforms
 * and removes the graphic.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows.Forms;
#nullable enable

namespace QUARONEX.LibViewer.Forms
{
    public partial class ExportRasterForm : Form
    {
        /// <summary>
        /// Taken from layer.Main. Its lock is entered around every step below that reads the layer
        /// or the map, and it outlives the dialog, which is why its event is unsubscribed in
        /// OnFormClosed.
        /// </summary>
        private readonly MapViewerManager main;
        private readonly RasterLayer layer;
        /// <summary>
        /// Null means the user is asked after a successful export whether to add the file to the
        /// map. True or false answers that question without asking.
        /// </summary>
        private bool? addNewLayer;

        /// <summary>
        /// Drag-rectangle tool bound to toolStripButton1. It reports map coordinates through
        /// extentTool_ExtentChanged and is disposed in OnFormClosing.
        /// </summary>
        private readonly ExtentTool extentTool;
        /// <summary>
        /// Set once in the constructor from the level 0 raster. When true and raw values are
        /// exported, resampling is locked to nearest.
        /// </summary>
        private readonly bool isIndexed;
        /// <summary>
        /// Map graphic that shows the current extent. Its geometry is always given in map
        /// coordinates, because DrawExtent's callers transform it with target2mainTransform first.
        /// </summary>
        private readonly ShapeElement ExtentElement;
        /// <summary>
        /// System of the extent boxes and of the output file. It is null only until the
        /// constructor's first setSpatRef call, and briefly while Main_SpatialReferenceChangedEvent
        /// re-applies it.
        /// </summary>
        private ISpatRef? targetSpatRef;
        /// <summary>
        /// Raster to target. resetExtent uses it to bring the full raster extent into target
        /// coordinates.
        /// </summary>
        private ICoordTransform? raster2targetTransform;
        /// <summary>
        /// Target to raster. Whether it is null decides two things: setExtent snaps only when it is
        /// null, and copyToRaster warps through it when it is set.
        /// </summary>
        private ICoordTransform? target2rasterTransform;
        /// <summary>
        /// Map to target, used for extents from the extent tool and from a selected layer. It is
        /// null when the two systems are equal or cannot be transformed.
        /// </summary>
        private ICoordTransform? main2targetTransform;
        /// <summary>
        /// Target to map, used only to draw the extent on the map.
        /// </summary>
        private ICoordTransform? target2mainTransform;
        /// <summary>
        /// Result of the reprojection lookup in initTransforms. Its null state decides whether the
        /// two raster transforms are kept.
        /// </summary>
        private RasterInformation? projectedRasterInfo;
        /// <summary>
        /// X cell size of the full-resolution raster. It is the base for finding pyramid levels and
        /// the fallback cell size.
        /// </summary>
        private double cellsizeLevel0;

        /// <summary>
        /// Rebuilds all four transforms for the current target. It disposes the old ones first, so
        /// calling it on every target change does not leak. With a custom transformation the
        /// layer's transforms are reused and projectedRasterInfo stays null. The early return still
        /// runs the finally and releases the lock.
        /// </summary>
        private void initTransforms()
        {
            // disposeTransforms also clears projectedRasterInfo, so the custom-transformation path
            // below leaves it null.
            disposeTransforms();
            main.EnterLock();
            try
            {
                // The map transforms exist only when the target differs from the map system and a
                // transform between them is possible.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(this.targetSpatRef, main.SpatialReference))
                {
                    main2targetTransform = SpatRefHelpers.GetReprojectionTransform(main.SpatialReference, this.targetSpatRef);
                    target2mainTransform = SpatRefHelpers.GetReprojectionTransform(this.targetSpatRef, main.SpatialReference);
                }
                else
                {
                    main2targetTransform = null;
                    target2mainTransform = null;
                }

                if (layer.CustomTransformation != null)
                {
                    // These are borrowed from the layer. disposeTransforms recognises them by
                    // reference and leaves them undisposed.
                    raster2targetTransform = layer.FwTransform;
                    target2rasterTransform = layer.BwTransform;
                    return;
                }

                // Passes the full raster info, the target system and the layer's RPC and DEM
                // settings. The two out transforms come from this call, and the block below
                // overrides them when no projected info is returned.
                projectedRasterInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(layer.RasterLevels.FullRasterInfo, null, this.targetSpatRef, layer.UseRpc, layer.GetRpcDem(), true, layer.RpcDemIsGeoidal, noDataIfDemNoData: true, out raster2targetTransform, out target2rasterTransform, out _);
                // No reprojection is needed or possible, so both raster transforms stay null. The
                // export then copies in the raster's own grid, and setExtent may snap to it.
                if (projectedRasterInfo == null)
                {
                    raster2targetTransform = null;
                    target2rasterTransform = null;
                }
            }
            finally { main.ExitLock(); }
        }

        /// <summary>
        /// The given extent may be null or in any system. After the defaults below are chosen, its
        /// system becomes the first target.
        /// </summary>
        public ExportRasterForm(RasterLayer layer, bool? addNewLayer, DEnvelope? extent)
        {
            this.main = layer.Main;
            // The lock spans the whole setup. The finally releases it even if a step throws.
            main.EnterLock();
            try
            {
                InitializeComponent();
                this.FixDpiScalingIssues();
                // Index 0 is the default renderer-band choice. It only matters once the
                // apply-renderer option is checked.
                comboBoxRendererBands.SelectedIndex = 0;
                // The layer must be assigned before textBox_file.Text is set, because setting it
                // raises textBox_file_TextChanged, which reads layer.
                this.layer = layer;
                this.addNewLayer = addNewLayer;
                // Proposes a free file name built from the layer name plus "_Export" in the
                // last-used raster output directory. Because it ends in .tif, the TextChanged
                // handler enables the cell-definition choice.
                textBox_file.Text = FileHelpers.getFreeFilePath(GuiHelpers.GetInitialDirectory(GuiHelpers.RasterOutputRestoreKey, main.OtherSettings.DefaultDataDirectory), System.IO.Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(this.layer.Name, true)) + "_Export", ".tif", false);
                // Subscribed here and removed in OnFormClosed.
                main.SpatialReferenceChangedEvent += Main_SpatialReferenceChangedEvent;

                ExtentElement = new ShapeElement("Extent", null, main.FeatureEditingSettings.SketchLineSymbology);
                extentTool = new ExtentTool(main, toolStripButton1, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, main.ViewingSettings.DragRectangleSymbology, null);
                extentTool.ExtentChanged += extentTool_ExtentChanged;
                // The graphic is registered before any geometry is set. setSpatRef below gives it
                // its first rectangle through setExtent and DrawExtent.
                main.GraphicElements.Add(ExtentElement);
                comboBox_resampling.Items.Add(ResamplingTypes.NEAREST);
                comboBox_resampling.Items.Add(ResamplingTypes.BILINEAR);
                comboBox_resampling.Items.Add(ResamplingTypes.CUBIC);
                // Classified data defaults to nearest. Indexed data exported as raw values is
                // locked to nearest, since interpolating palette indices would yield indices of
                // unrelated colours.
                comboBox_resampling.SelectedItem = layer.RendererType == RendererType.Classified ? ResamplingTypes.NEAREST : ResamplingTypes.BILINEAR;
                // Level 0 is checked for unique-value colours, which marks palette-indexed data.
                isIndexed = layer.RasterLevels.HasUniqueValueColors(0);
                // At this point chkApplyRenderer still has its designer state.
                // chkApplyRenderer_CheckedChanged keeps the lock in step when the user toggles it
                // later.
                if (isIndexed && !chkApplyRenderer.Checked)
                {
                    comboBox_resampling.SelectedItem = ResamplingTypes.NEAREST;
                    comboBox_resampling.Enabled = false;
                }
                toolStrip1.Renderer = new SystemToolStripRenderer();
                HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
                // Runs before the extent boxes are filled, so the parse fails and the size box is
                // left blank. Filling the boxes below raises rasterSize_Changed, which recomputes
                // it.
                computeRasterSize();
                // With a custom transformation, the target system cannot be chosen and the extent
                // is kept in the map's spatial reference. An extent given in another system is
                // projected into it first.
                if (layer.CustomTransformation != null)
                {
                    // textBox_file_TextChanged also keeps both buttons disabled whenever a custom
                    // transformation is set.
                    button_selSpatRef.Enabled = button_mapSpatRef.Enabled = false;
                    if (extent == null)
                    {
                        extent = new DEnvelope(layer.GetMapExtent(), main.SpatialReference);
                    }
                    else if (!extent.SpatRef.IsEqualOrCannotTransform(main.SpatialReference))
                    {
                        extent = new DEnvelope(GeometryHelpers.ProjectExtent(extent.Extent, extent.SpatRef, main.SpatialReference), main.SpatialReference);
                    }
                }
                // RPC or skewed rasters default to their map extent, not to their own axis-aligned
                // extent.
                if (layer.UseRpc || layer.RasterLevels.FullRasterInfo.Skew != null)
                {
                    if (extent == null)
                    {
                        extent = new DEnvelope(layer.GetMapExtent(), main.SpatialReference);
                    }
                }
                // Otherwise the extent defaults to the full raster in the raster's own spatial
                // reference.
                if (extent == null)
                {
                    extent = new DEnvelope(layer.RasterLevels.FullRasterInfo.Extent, layer.RasterLevels.FullRasterInfo.SpatRef!);
                }
                // "R" keeps the full double precision, so GetExtent parses back exactly the value
                // written. Each assignment raises rasterSize_Changed.
                textBox_xmin.Text = extent.Extent.Min.X.ToString("R");
                textBox_xmax.Text = extent.Extent.Max.X.ToString("R");
                textBox_ymin.Text = extent.Extent.Min.Y.ToString("R");
                textBox_ymax.Text = extent.Extent.Max.Y.ToString("R");
                // The full-resolution X cell size is read here rather than in a field initialiser,
                // because the layer is only known from this constructor.
                cellsizeLevel0 = this.layer.RasterLevels.FullRasterInfo.CellSize.X;
                // With targetSpatRef still null, setSpatRef skips projecting the boxes. It only
                // sets the target, builds the transforms, snaps the extent and draws it.
                setSpatRef(extent.SpatRef);
                // The checkbox starts out mirroring whether the source raster defines no-data.
                checkBox_UseNoDataValue.Checked = this.layer.RasterLevels.FullRasterInfo.HasNoDataVal;
                double? n = DataRaster.GetTransformedNoDataValue(layer.RasterLevels.GetFullRaster());
                // Falls back to the pixel type's default when the raster defines no no-data value.
                // The checkbox above still decides whether it is used.
                if (!n.HasValue) { n = layer.RasterLevels.FullRasterInfo.PixelType.GetDefaultNoDataValue(); }
                textBox_NoDataValue.Text = n.Value.ToString("R");
                // The default band mapping covers every band of the full raster, in order.
                textBoxBands.Text = RasterHelpers.GetBandMappingString(layer.RasterLevels.FullRasterInfo.BandCount.GetDefaultMapping());
                try
                {
                    // Read from the source raster's metadata. The value is written back by
                    // setPointOrArea under the same key on export.
                    string? areaOrPoint = layer.RasterLevels.RasterReaderWriter.GetMetaDataItem("AREA_OR_POINT", null);
                    // Index 0 means area and index 1 means point. Only a case-insensitive "POINT"
                    // selects point; missing or other values select area. A failed read is logged
                    // and the selection is left as it was.
                    comboBoxCellDefinition.SelectedIndex = String.IsNullOrEmpty(areaOrPoint) || !areaOrPoint.Equals("POINT", StringComparison.InvariantCultureIgnoreCase) ? 0 : 1;
                }
                catch (Exception ex) { GlobalLog.LogWarning(ex, "Could not get AREA_OR_POINT MetaData Item."); }
            }
            finally { main.ExitLock(); }
        }

        /// <summary>
        /// With a custom transformation, the target follows the map. Otherwise the field is cleared
        /// and the previous target is applied again from an empty state, so the transforms are
        /// rebuilt against the new map reference.
        /// </summary>
        private void Main_SpatialReferenceChangedEvent(MapViewerManager manager, ISpatRef? newSpatRef)
        {
            // A null new map system is ignored, so the current target and transforms stay as they
            // are.
            if (newSpatRef != null)
            {
                var t = targetSpatRef;
                if (layer.CustomTransformation != null)
                {
                    // The target follows the new map system, and setSpatRef projects the boxes
                    // from the old target into it.
                    t = main.SpatialReference;
                }
                else
                {
                    // With targetSpatRef cleared, setSpatRef cannot return early on an equal
                    // system. It also skips projecting the boxes, so the numbers stay as they were
                    // while the transforms are rebuilt.
                    targetSpatRef = null;
                }
                setSpatRef(t);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A modal dialog blocks input to the map, so the toolbar for drawing, clearing or
            // picking the extent is hidden.
            if (this.Modal)
            {
                panel1.Visible = false;
            }
        }

        /// <summary>
        /// The ProjectExtent call and setExtent both need the lock's protection, so it is taken
        /// around the pair.
        /// </summary>
        private void extentTool_ExtentChanged(object? sender, Extent extent)
        {
            main.EnterLock();
            try
            {
                // The extent tool reports map coordinates, and the text boxes hold target
                // coordinates.
                extent = GeometryHelpers.ProjectExtent(extent, main2targetTransform, double.NaN);
                // Snapping is allowed, so a dragged rectangle is moved onto the level grid when no
                // reprojection applies.
                setExtent(ref extent);
            }
            finally { main.ExitLock(); }
        }

        /// <summary>
        /// Restores the full raster extent, converted into target coordinates and snapped like any
        /// other extent.
        /// </summary>
        private void resetExtent()
        {
            main.EnterLock();
            try
            {
                Extent extent = this.layer.RasterLevels.FullRasterInfo.Extent;
                // The full raster extent starts in raster coordinates. setExtent then snaps it
                // unless a target-to-raster transform exists.
                extent = GeometryHelpers.ProjectExtent(extent, raster2targetTransform, double.NaN);
                setExtent(ref extent);
            }
            finally { main.ExitLock(); }
        }

        /// <summary>
        /// The extent is passed by ref, so callers receive the snapped value, and
        /// buttonSnapCenter_Click depends on this. allowSnap false is used by layer selection and
        /// by the second step of centre snapping.
        /// </summary>
        private void setExtent(ref Extent extent, bool allowSnap = true)
        {
            main.EnterLock();
            // Callers such as extentTool_ExtentChanged already hold the lock, so this enter nests
            // inside theirs. Every failure is logged rather than thrown, because this runs from UI
            // events.
            try
            {
                // Snapping only makes sense when target and raster share one grid. If a
                // target-to-raster transform exists, the extent is kept as entered. Both operands
                // are plain bools, so the non-short-circuit & changes nothing.
                if (target2rasterTransform == null & allowSnap)
                {
                    //Snap to level
                    int desiredLevel = 0;
                    // Snaps to level 0 unless the typed cell size matches a pyramid level's cell
                    // size exactly. A parse failure or a near match also falls back to level 0.
                    if (!checkBox_FullLevel.Checked)
                    {
                        try
                        {
                            // Uses the current culture, like every other parse of the boxes.
                            double cellsize = double.Parse(textBox_cellsize.Text);
                            // The export in button_start_Click picks its level with the same call
                            // and arguments, so snapping and export agree whenever the cell size
                            // matches a level exactly.
                            int l = layer.RasterLevels.GetSuggestedLevel(cellsize, 1.7);
                            if (l != 0)
                            {
                                DataRaster levelRaster = layer.RasterLevels.GetLevelRaster(l);
                                if (RasterHelpers.IsIdenticalCellSize(new DVector2(cellsize), levelRaster.CellSize))
                                {
                                    desiredLevel = l;
                                }
                            }
                        }
                        catch { }
                    }
                    DataRaster raster = layer.RasterLevels.GetLevelRaster(desiredLevel);
                    // Turns the extent into cell indices of the chosen level and clamps them to
                    // the raster. getExtent then rebuilds an extent from whole cells, so its
                    // borders lie on that level's cell edges.
                    IndexExtent ex = raster.getIndexExtent(extent);
                    raster.ClampIndexExtent(ref ex);
                    // If the extent lies fully outside the raster, the clamped index range is
                    // empty and the extent is left unsnapped.
                    if (!ex.isEmpty)
                    {
                        extent = raster.getExtent(ex);
                    }
                }

                // Writing the boxes raises rasterSize_Changed, which refreshes the size preview
                // for the snapped extent.
                textBox_xmin.Text = extent.Min.X.ToString("R");
                textBox_xmax.Text = extent.Max.X.ToString("R");
                textBox_ymin.Text = extent.Min.Y.ToString("R");
                textBox_ymax.Text = extent.Max.Y.ToString("R");
                try
                {
                    // The rectangle is built in target coordinates and drawn in map coordinates.
                    // If this transform fails, only a message is shown and the boxes keep their
                    // new values.
                    DrawExtent(new DMultiPolygon(extent, targetSpatRef).CreateTransformedMultiPolygon(target2mainTransform, double.NaN));
                }
                catch (Exception ex)
                {
                    main.ShowMessage(ex.Message, 2000);
                }
            }
            catch (Exception ex) { GlobalLog.LogError(ex); }
            finally { main.ExitLock(); }
        }

        /// <summary>
        /// Only graphics are refreshed, not map layers, so redrawing the rectangle does not
        /// re-render the rasters.
        /// </summary>
        private void DrawExtent(DMultiPolygon extent)
        {
            ExtentElement.geometry = extent;
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Parses with the current culture, matching the "R" formatting used to fill the boxes. It
        /// throws on invalid text, and every caller catches that.
        /// </summary>
        private Extent GetExtent()
        {
            return new Extent(double.Parse(textBox_xmin.Text), double.Parse(textBox_ymin.Text), double.Parse(textBox_xmax.Text), double.Parse(textBox_ymax.Text));
        }

        /// <summary>
        /// Previews the output size as columns x rows. It uses the same rounding as the
        /// RasterInformation created in button_start_Click, so the preview matches the file.
        /// </summary>
        private void computeRasterSize()
        {
            try
            {
                var extent = GetExtent();
                Double cellsize = Double.Parse(textBox_cellsize.Text);
                // Rounds to the nearest whole cell. For example, a width of 1000 with cell size 30
                // gives 33.33 + 0.5, which truncates to 33 columns.
                int cols = (int)((extent.Width / cellsize) + 0.5);
                int rows = (int)((extent.Height / cellsize) + 0.5);
                txtRasterSize.Text = cols.ToString() + "x" + rows.ToString();
            }
            catch
            {
                // Any unparsable box blanks the size instead of showing a stale value.
                txtRasterSize.Text = null;
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // MBTiles is offered as an extra output type. An empty result, such as a cancelled
            // dialog, leaves the file box unchanged.
            string filePath = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "Export", new KnownFileExtension[] { new KnownFileExtension(".mbtiles", "MBTiles", true) }, this.layer);
            if (!String.IsNullOrEmpty(filePath))
            {
                // Setting the text raises textBox_file_TextChanged. For an .mbtiles path that can
                // switch the target to pseudo-mercator and force the renderer and overview
                // options.
                textBox_file.Text = filePath;
            }
        }

        /// <summary>
        /// Picks one of three copy paths. A reprojection warps through the transform. A same-system
        /// source whose cell size or borders differ is resampled. An identical grid is copied cell
        /// for cell, which needs no resampling.
        /// </summary>
        private static void copyToRaster(ProcessInfo processInfo, DataRaster newRaster, DataRaster usedRaster, bool? setAsPoint, ICoordTransform? target2rasterTransform,
            bool applyRenderer, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes resamplingType, bool requestImmediateWrite)
        {
            // A null setAsPoint leaves the AREA_OR_POINT metadata of the new file untouched.
            if (setAsPoint.HasValue)
            {
                setPointOrArea(newRaster.RasterReaderWriter, setAsPoint.Value);
            }
            if (target2rasterTransform != null)
            {
                // Kept as a nullable value, so the finally can also restore "no no-data value".
                double? oldNoDataVal = usedRaster.NullableNoDataValue;
                try
                {
                    // When raw values are exported and only the target defines no-data, the source
                    // borrows the target's no-data value for the insert. The finally puts the old
                    // value back, even when the insert throws or is cancelled.
                    if (!applyRenderer && !usedRaster.HasNoDataVal && newRaster.HasNoDataVal)
                    {
                        usedRaster.SetNoDataVal(newRaster.DoubleNoDataValue);
                    }
                    // Fills the whole new raster. Source cells are located through the
                    // target-to-raster transform, and no-data from the source is not inserted.
                    newRaster.InsertTransformed(processInfo, target2rasterTransform, usedRaster, bandMapping, projectionQuality, resamplingType, 0, insertNoData: false, targetIndexExtent: newRaster.getFullIndexExtent(), requestImmediateWrite: requestImmediateWrite);
                    // A cancelled run becomes an OperationCanceledException, which
                    // button_start_Click catches to delete the partial file.
                    processInfo.ThrowIfCancellationRequested();
                }
                finally
                {
                    // The value is compared, so it is restored only when the borrow above actually
                    // changed it.
                    if (oldNoDataVal != usedRaster.NullableNoDataValue)
                    {
                        usedRaster.SetNoDataVal(oldNoDataVal);
                    }
                }
            }
            else
            {
                // Same system, but a different cell size or a shifted grid, so values must be
                // resampled. The no-data borrow works as in the branch above.
                if (!RasterHelpers.HasIdenticalCellSizeAndCellBorders(usedRaster, newRaster))
                {
                    double? oldNoDataVal = usedRaster.NullableNoDataValue;
                    try
                    {
                        if (!applyRenderer && !usedRaster.HasNoDataVal && newRaster.HasNoDataVal)
                        {
                            usedRaster.SetNoDataVal(newRaster.DoubleNoDataValue);
                        }
                        newRaster.InsertResampled(processInfo, usedRaster, bandMapping, resamplingType, 0, insertNoData: false, targetIndexExtent: newRaster.getFullIndexExtent(), requestImmediateWrite: requestImmediateWrite);
                        processInfo.ThrowIfCancellationRequested();
                    }
                    finally
                    {
                        if (oldNoDataVal != usedRaster.NullableNoDataValue)
                        {
                            usedRaster.SetNoDataVal(oldNoDataVal);
                        }
                    }

                }
                else
                {
                    // Worked example with cell size 10: new raster 0 to 100 and source 50 to 200
                    // overlap from 50 to 100. Shrinking by 5 on each side gives 55 to 95, the
                    // centres of the five shared columns. Both range lookups then work from cell
                    // centres instead of shared edges.
                    Extent overlap = Extent.Intersect(newRaster.Extent, usedRaster.Extent);
                    // Both grids share cell size and borders here, so every overlap edge lies on a
                    // cell border. Moving each edge in by half a cell puts it on the centre of the
                    // outermost shared cell. Source and destination ranges then cover the same
                    // cells.
                    overlap.Expand(-newRaster.CellSize.X / 2.0, -newRaster.CellSize.Y / 2.0);

                    var srcRange = usedRaster.getRelevantPixelRange(overlap);
                    var dstRange = newRaster.getRelevantPixelRange(overlap);

                    // Copies the source cells in srcRange to the new raster, starting at the
                    // destination position of the same overlap, so shared cells line up.
                    newRaster.InsertData(processInfo, usedRaster, bandMapping, false, dstRange.Start, srcRange, requestImmediateWrite);
                    processInfo.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// A failure is only logged, so the export goes on without the cell-definition tag.
        /// </summary>
        private static void setPointOrArea(IRasterReaderWriter readerWriter, bool setAsPoint)
        {
            try
            {
                // "POINT" and "AREA" are the two values the constructor recognises when it reads
                // this item.
                readerWriter.SetMetaDataItem("AREA_OR_POINT", null, setAsPoint ? "POINT" : "AREA");
            }
            catch (Exception ex) { GlobalLog.LogWarning(ex, "Could not set AREA_OR_POINT MetaData Item."); }
        }

        /// <summary>
        /// Only the two raster transforms can be borrowed. When the layer has a custom
        /// transformation they are the layer's own FwTransform and BwTransform, which the layer
        /// still owns and must not be disposed here. The two map transforms are always created by
        /// initTransforms, so they are always disposed. Fields are nulled so a second call does
        /// nothing.
        /// </summary>
        private void disposeTransforms()
        {
            projectedRasterInfo = null;
            if (raster2targetTransform != null)
            {
                // Compared by reference. Only the layer's own FwTransform object is spared.
                if (raster2targetTransform != layer.FwTransform)
                {
                    raster2targetTransform.Dispose();
                }
                raster2targetTransform = null;
            }
            if (target2rasterTransform != null)
            {
                if (target2rasterTransform != layer.BwTransform)
                {
                    target2rasterTransform.Dispose();
                }
                target2rasterTransform = null;
            }
            if (main2targetTransform != null)
            {
                main2targetTransform.Dispose();
                main2targetTransform = null;
            }
            if (target2mainTransform != null)
            {
                target2mainTransform.Dispose();
                target2mainTransform = null;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Transforms are disposed here and the extent graphic is removed from the shared map,
            // so nothing of the dialog stays drawn.
            disposeTransforms();
            // The map tool is released here, before the form is gone.
            extentTool.Dispose();
            // Removing the element and refreshing graphics clears the rectangle from the shared
            // map.
            main.GraphicElements.Remove(ExtentElement);
            main.RefreshMaps(MapRefresh.Graphics);
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // The map manager outlives the dialog. Unsubscribing stops it from keeping the form
            // alive or calling into a closed form.
            extentTool.ExtentChanged -= extentTool_ExtentChanged;
            main.SpatialReferenceChangedEvent -= Main_SpatialReferenceChangedEvent;
        }

        /// <summary>
        /// Makes spatRef the export's target; null (a cancelled selection) and the current target change nothing.
        /// The extent in the boxes is projected from the old target into the new one, the transforms are rebuilt
        /// and the extent is set again.
        /// </summary>
        private void setSpatRef(ISpatRef? spatRef)
        {
            if (spatRef == null || SpatRefHelpers.IsEqual(targetSpatRef, spatRef))
            {
                return;
            }
            // GetExtent throws on unparsable boxes, which happens before any field has changed.
            Extent extent = GetExtent();
            if (targetSpatRef != null)
            {
                // A failed projection shows a message and keeps the unprojected numbers, but the
                // target still switches.
                try
                {
                    extent = GeometryHelpers.ProjectExtent(extent, targetSpatRef, spatRef);
                }
                catch (Exception ex)
                {
                    main.ShowMessage(ex.Message, 2000);
                }
            }
            targetSpatRef = spatRef;
            textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(spatRef);
            // Must come before setExtent, which reads target2rasterTransform to decide snapping
            // and target2mainTransform to draw the rectangle.
            initTransforms();
            setExtent(ref extent);
        }

        private void button_selSpatRef_Click(object sender, EventArgs e)
        {
            // Opens with the current target preselected. A cancelled dialog returns null, which
            // setSpatRef ignores.
            var spatRef = SelectSpatialReferenceForm.SelectSpatialReference(targetSpatRef, layer.Main);
            setSpatRef(spatRef);
        }

        /// <summary>
        /// Wired to the Leave event of the four extent boxes. The typed extent is redrawn without
        /// snapping, so the numbers stay as typed.
        /// </summary>
        private void textBox_Leave(object sender, EventArgs e)
        {
            main.EnterLock();
            try
            {
                // The outer catch handles a parse failure with a warning box. The inner one
                // handles a failing transform with a short map message.
                Extent ex = GetExtent();
                try
                {
                    DrawExtent(new DMultiPolygon(ex, targetSpatRef).CreateTransformedMultiPolygon(target2mainTransform, double.NaN));
                }
                catch (Exception ex1)
                {
                    main.ShowMessage(ex1.Message, 2000);
                }
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }
            finally
            {
                main.ExitLock();
            }
        }

        private void chkApplyRenderer_CheckedChanged(object sender, EventArgs e)
        {
            // The renderer-band choice only applies to rendered output.
            comboBoxRendererBands.Enabled = chkApplyRenderer.Checked;
            // Rendered colours get no no-data value. Raw values take it over from the source
            // raster.
            checkBox_UseNoDataValue.Checked = !chkApplyRenderer.Checked && layer != null && layer.RasterLevels.FullRasterInfo.HasNoDataVal;
            // Reads the Checked value set on the previous line. Setting Checked also raises
            // checkBox_UseNoDataValue_CheckedChanged, which computes the same state.
            textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Enabled && checkBox_UseNoDataValue.Checked;
            // A band mapping only applies to raw values. Rendered output builds its own mapping in
            // button_start_Click.
            textBoxBands.Enabled = !chkApplyRenderer.Checked;
            // Palette indices may only be interpolated once they have been turned into colours.
            if (isIndexed)
            {
                if (chkApplyRenderer.Checked)
                {
                    comboBox_resampling.Enabled = true;
                }
                else
                {
                    comboBox_resampling.SelectedItem = ResamplingTypes.NEAREST;
                    comboBox_resampling.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Wired to the TextChanged event of the four extent boxes and the cell-size box, so it
        /// runs on every keystroke.
        /// </summary>
        private void rasterSize_Changed(object sender, EventArgs e)
        {
            computeRasterSize();
            try
            {
                double cellSize = double.Parse(textBox_cellsize.Text), closestCellSize;
                // The nearest pyramid level is found from the level 0 cell size. Its cell size is
                // compared exactly on the next line.
                closestCellSize = cellsizeLevel0.FindClosestLevelCellSize(cellSize, out int level);
                // "=" only when the typed cell size equals a level's cell size exactly. Otherwise
                // "≈" and the nearest level.
                labelPyramidLevel.Text = $"{ResLibViewerStrings.Pyramid_Level} {(closestCellSize == cellSize ? "=" : "≈")} {level}";
            }
            catch { labelPyramidLevel.Text = string.Empty; }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close, so a modal caller sees Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void toolStripButton_clear_Click(object sender, EventArgs e)
        {
            // Resets to the full raster extent, snapped unless a reprojection applies.
            resetExtent();
        }

        private void button_mapSpatRef_Click(object sender, EventArgs e)
        {
            // A map without a spatial reference leaves the target as it is.
            if (main.SpatialReference != null)
            {
                setSpatRef(main.SpatialReference);
            }
        }

        private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
        {
            // The box is editable only while the checkbox is both enabled and checked.
            textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Enabled && checkBox_UseNoDataValue.Checked;
        }

        /// <summary>
        /// Null unless the box is enabled, checked and non-blank. Text that does not parse throws
        /// to the caller.
        /// </summary>
        private double? GetNoDataValue()
        {
            // Blank or whitespace text means "no no-data value" rather than a parse error.
            if (checkBox_UseNoDataValue.Enabled && checkBox_UseNoDataValue.Checked && textBox_NoDataValue.Text != null && textBox_NoDataValue.Text.Trim().Length > 0)
            {
                return double.Parse(textBox_NoDataValue.Text);
            }
            return null;
        }

        private void toolStripButton_SelectLayer_Click(object sender, EventArgs e)
        {
            // Builds a tree of the map's layers for the selection dialog.
            RootWrappedObjectNode data = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer, new LayerClassifier());
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, data);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                main.EnterLock();
                try
                {
                    // The chosen layer's extent is in map coordinates. It is taken without
                    // snapping, and a selection that is not a BaseLayer ends in the logged
                    // exception.
                    Extent extent = GeometryHelpers.ProjectExtent((form.SelectedObject as BaseLayer).GetMapExtent(), main2targetTransform, double.NaN);
                    // Snapping is off, so the exported area keeps the selected layer's own
                    // borders.
                    setExtent(ref extent, false);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
                finally
                {
                    main.ExitLock();
                }
            }
        }

        /// <summary>
        /// Runs on every keystroke and on every programmatic change of the path, including the
        /// constructor's default and the browse result.
        /// </summary>
        private void textBox_file_TextChanged(object sender, EventArgs e)
        {
            var fileName = textBox_file.Text;
            // The cell definition is offered only for .tif output.
            comboBoxCellDefinition.Enabled = labelCellDefinition.Enabled = !String.IsNullOrEmpty(fileName) && fileName.EndsWith(".tif", StringComparison.InvariantCultureIgnoreCase);
            bool fileNameIsMBTilesDb = !String.IsNullOrEmpty(fileName) && fileName.EndsWith(".mbtiles", StringComparison.InvariantCultureIgnoreCase);
            if (fileNameIsMBTilesDb)
            {
                // MBTiles takes only 1-, 3- or 4-band byte data. Any other raster must be exported
                // as rendered colours, so the renderer option is forced on and locked.
                if ((layer.RasterLevels.FullRasterInfo.BandCount != 1 && layer.RasterLevels.FullRasterInfo.BandCount != 3 && layer.RasterLevels.FullRasterInfo.BandCount != 4) || layer.RasterLevels.FullRasterInfo.PixelType != RasterPixelType.PT_UCHAR)
                {
                    chkApplyRenderer.Checked = true;
                    chkApplyRenderer.Enabled = false;
                }
                else
                {
                    chkApplyRenderer.Enabled = true;
                }
                comboBoxRendererBands.Enabled = chkApplyRenderer.Checked;
                // MBTiles output always gets overviews, and the checkbox is locked below.
                if (!chkCreateOverviews.Checked)
                {
                    chkCreateOverviews.Checked = true;
                }
                // The target is switched to pseudo-mercator, except when a custom transformation
                // fixes the target to the map system.
                if (layer.CustomTransformation == null)
                {
                    // setSpatRef does nothing if pseudo-mercator is already the target, so
                    // repeated keystrokes cause no repeated reprojection.
                    setSpatRef(SpatRefHelpers.GcsPseudoMercator);
                }
            }
            else
            {
                // Leaving MBTiles unlocks the renderer option but does not uncheck it, so a forced
                // check stays until the user changes it.
                chkApplyRenderer.Enabled = true;
                comboBoxRendererBands.Enabled = chkApplyRenderer.Checked;
            }
            // MBTiles fixes the target, and a custom transformation fixes it to the map, so in
            // both cases the target buttons are disabled.
            button_mapSpatRef.Enabled = !fileNameIsMBTilesDb && layer.CustomTransformation == null;
            button_selSpatRef.Enabled = !fileNameIsMBTilesDb && layer.CustomTransformation == null;
            // The overview checkbox is re-enabled off MBTiles but keeps whatever checked state it
            // had.
            chkCreateOverviews.Enabled = !fileNameIsMBTilesDb;
        }

        /// <summary>
        /// Moves to the level nearest to factor times the current cell size: 2.0 for the up button,
        /// 0.5 for the down button. Unparsable text resets to the level 0 cell size. The extent is
        /// then snapped again to the new level, and any failure there is ignored.
        /// </summary>
        private void setCellSizeOfNearestLevel(double factor)
        {
            double closestCellSize;
            try
            {
                double cellSize = double.Parse(textBox_cellsize.Text);
                // The nearest level cell size is taken for factor times the current value. The
                // level number itself is not used here.
                closestCellSize = cellsizeLevel0.FindClosestLevelCellSize(factor * cellSize, out int level);
            }
            catch
            {
                closestCellSize = cellsizeLevel0;
            }
            // Writing the text raises rasterSize_Changed, which updates the size preview and the
            // level label.
            textBox_cellsize.Text = closestCellSize.ToString("R");
            try
            {
                Extent extent = GetExtent();
                // A box that fails to parse skips the re-snap silently. The new cell size is still
                // kept.
                setExtent(ref extent);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the extent in the boxes at the cell size to the file: the level nearest the cell
        /// size (level 0 with the full level box), rendered as RGB, RGBA or gray (the first band
        /// of the rendering) or as raw values of the chosen bands, copied through copyToRaster.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            string filePath = textBox_file.Text;
            Extent extent;
            double cellSize;
            double? noDataValue;
            int[]? bandMapping;
            try
            {
                extent = GetExtent();
                cellSize = double.Parse(textBox_cellsize.Text);
                noDataValue = GetNoDataValue();
                // A NaN cell size parses but fails the positive test, and an empty extent or an
                // unparsable band mapping is rejected the same way. Every failure leads to the one
                // warning below.
                if (string.IsNullOrWhiteSpace(filePath) || extent.isEmpty || !(cellSize > 0) || !RasterHelpers.TryParseBandMapping(textBoxBands.Text, out bandMapping))
                    throw new FormatException();
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            // All control values are read into locals here. The lambda passed to main.Run uses
            // these fixed copies, not the controls.
            bool applyRenderer = chkApplyRenderer.Checked;
            int rendererBands = comboBoxRendererBands.SelectedIndex;
            // Null when the cell-definition choice is disabled, which happens for a non-.tif path,
            // so copyToRaster leaves that metadata alone.
            bool? setAsPoint = comboBoxCellDefinition.Enabled ? comboBoxCellDefinition.SelectedIndex == 1 : null;
            var resamplingType = (ResamplingTypes)comboBox_resampling.SelectedItem;
            var projectionQuality = checkBox_rigorousReprojection.Checked ? ProjectionQuality.Full : ProjectionQuality.Medium;
            bool createOverviews = chkCreateOverviews.Checked;
            // The full-level box forces level 0. Otherwise the pyramid level is chosen from the
            // cell size, by the same call setExtent uses.
            int level = checkBox_FullLevel.Checked ? 0 : layer.RasterLevels.GetSuggestedLevel(cellSize, 1.7);
            try
            {
                // written is the lambda's result, so false means the run was cancelled after the
                // file was created.
                bool written = main.Run(Text, processInfo =>
                {
                    DataRaster source = applyRenderer
                        ? new QUARONEX.LibGo.Drawing.Raster.RenderedRasterReader(layer.CreateRasterRenderer(level, false, layer.NoDataColorValue, false), rendererBands == 1, null, true).GetRaster(true)
                        : layer.RasterLevels.GetLevelRaster(level);
                    try
                    {
                        // Renderer index 2 yields a one-band mapping of band 0. Other rendered
                        // outputs take every band the rendering produced, and raw output takes the
                        // parsed mapping or, if that is null, every source band.
                        int[] mapping = applyRenderer ? (rendererBands == 2 ? new[] { 0 } : source.BandCount.GetDefaultMapping()) : bandMapping ?? source.BandCount.GetDefaultMapping();
                        // Worked example: a width of 1000 at cell size 30 gives 33 columns from
                        // extent.Min. The file then ends at Min + 990, not at the typed maximum.
                        // Rendered output is stored as bytes and gets no no-data value.
                        var info = new RasterInformation((int)((extent.Width / cellSize) + 0.5), (int)((extent.Height / cellSize) + 0.5), applyRenderer ? RasterPixelType.PT_UCHAR : source.PixelType,
                            applyRenderer ? null : noDataValue, mapping.Length, extent.Min, new DVector2(cellSize, cellSize), targetSpatRef);
                        // The using declaration disposes the new raster when the lambda returns,
                        // after any pyramid is built or the raster is discarded.
                        using var newRaster = RasterCreator.CreateRaster(filePath, info, RasterCreationOptions.Default);
                        copyToRaster(processInfo, newRaster, source, setAsPoint, target2rasterTransform, applyRenderer, mapping, projectionQuality, resamplingType, false);
                        // Overviews use nearest when nearest resampling was chosen, and averaging
                        // otherwise.
                        if (createOverviews && !processInfo.Canceled)
                            newRaster.RasterReaderWriter.CreatePyramid(processInfo, new PyramidOptions(resamplingType == ResamplingTypes.NEAREST ? PyramidResampleType.NEAREST : PyramidResampleType.AVERAGE, ""));
                        if (processInfo.Canceled)
                            newRaster.Discard();
                        return !processInfo.Canceled;
                    }
                    finally
                    {
                        // Only the rendered raster is made here; level rasters belong to the layer.
                        if (applyRenderer)
                            source.Dispose();
                    }
                });
                if (!written)
                {
                    // The partial file and its side files are deleted before returning.
                    FileHelpers.DeleteRasterFiles(filePath);
                    return;
                }
                // The user is asked only when addNewLayer is null.
                if (addNewLayer ?? (MessageBoxEx.Show(ResLibViewerStrings.Add_Layer_to_map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes))
                    main.AddLayerFromFile(filePath);
                // A modal dialog always closes on success. A modeless one closes only when the
                // setting asks for it.
                if (Modal || main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (OperationCanceledException)
            {
                FileHelpers.DeleteRasterFiles(filePath);
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, and the dialog stays open.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Snaps the extent in the boxes to the cell borders of the raster level of the cell size,
        /// as setExtent does.
        /// </summary>
        private void buttonSnapEdge_Click(object sender, EventArgs e)
        {
            try
            {
                Extent extent = GetExtent();
                setExtent(ref extent);
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }
        }

        /// <summary>
        /// Snaps the extent to the cell borders like buttonSnapEdge, then moves its borders in by
        /// half a cell onto the centres of the outer cells. Without a common grid (a reprojecting
        /// target) nothing is snapped.
        /// </summary>
        private void buttonSnapCenter_Click(object sender, EventArgs e)
        {
            try
            {
                Extent extent = GetExtent();
                // setExtent updates extent by ref, so the next steps work on the snapped borders.
                setExtent(ref extent);
                if (target2rasterTransform == null)
                {
                    double cellSize = double.Parse(textBox_cellsize.Text);
                    // Worked example: a snapped extent from 0 to 100 with cell size 10 becomes 5
                    // to 95, the centres of the first and last cells.
                    extent.Expand(-cellSize / 2, -cellSize / 2);
                    // Snapping is off here, since snapping again would move the borders back onto
                    // the cell edges.
                    setExtent(ref extent, false);
                }
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }
        }

        private void button_cellsizeUp_Click(object sender, EventArgs e)
        {
            setCellSizeOfNearestLevel(2.0);
        }

        private void button_cellsizeDown_Click(object sender, EventArgs e)
        {
            setCellSizeOfNearestLevel(0.5);
        }

        /// <summary>
        /// Holds designer components such as toolTip1, and Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_ymin;
        private System.Windows.Forms.TextBox textBox_ymax;
        private System.Windows.Forms.TextBox textBox_xmax;
        private System.Windows.Forms.TextBox textBox_xmin;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label lblCellSize;
        /// <summary>
        /// Source of the cell size for the size preview, the level label, snapping and the export
        /// itself.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_cellsize;
        private System.Windows.Forms.Button button_selSpatRef;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_SpatRef;
        private System.Windows.Forms.ComboBox comboBox_resampling;
        private System.Windows.Forms.Label lblResampleType;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.CheckBox chkApplyRenderer;
        /// <summary>
        /// Holds the extent toolbar. OnShown hides it when the dialog is modal.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx toolStrip1;
        /// <summary>
        /// Its clicks are handled by extentTool, not by a handler in this form.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtRasterSize;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Panel panel_allExtent;
        private System.Windows.Forms.Panel panel_extent;
        private System.Windows.Forms.TableLayoutPanel tblPanel_manualExtent;
        private System.Windows.Forms.CheckBox checkBox_rigorousReprojection;
        /// <summary>
        /// When checked, both snapping and export use level 0 whatever the cell size.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox_FullLevel;
        private System.Windows.Forms.ToolStripButton toolStripButton_clear;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button button_mapSpatRef;
        private System.Windows.Forms.CheckBox checkBox_UseNoDataValue;
        private System.Windows.Forms.TextBox textBox_NoDataValue;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ToolStripButton toolStripButton_SelectLayer;
        private System.Windows.Forms.TextBox textBoxBands;
        private System.Windows.Forms.Label labelBands;
        private System.Windows.Forms.Label labelCellDefinition;
        private System.Windows.Forms.ComboBox comboBoxCellDefinition;
        private System.Windows.Forms.CheckBox chkCreateOverviews;
        private System.Windows.Forms.Button button_cellsizeDown;
        private System.Windows.Forms.Button button_cellsizeUp;
        private System.Windows.Forms.Label labelPyramidLevel;
        private System.Windows.Forms.Button buttonSnapCenter;
        /// <summary>
        /// Index 1 is passed as a flag to the rendered-raster reader. Index 2 makes the export keep
        /// only band 0 of the rendering.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxRendererBands;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonSnapEdge;

        /// <summary>
        /// Only the designer container is released here. Transforms, the extent tool and the map
        /// graphic are cleaned up in OnFormClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Each of the four extent boxes has both TextChanged and Leave
        /// handlers, while the cell-size box has only TextChanged, so typing a cell size never
        /// redraws the extent.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportRasterForm));
            this.label7 = new System.Windows.Forms.Label();
            this.textBox_ymin = new System.Windows.Forms.TextBox();
            this.textBox_ymax = new System.Windows.Forms.TextBox();
            this.textBox_xmax = new System.Windows.Forms.TextBox();
            this.textBox_xmin = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.lblCellSize = new System.Windows.Forms.Label();
            this.textBox_cellsize = new System.Windows.Forms.TextBox();
            this.button_selSpatRef = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_SpatRef = new System.Windows.Forms.TextBox();
            this.comboBox_resampling = new System.Windows.Forms.ComboBox();
            this.lblResampleType = new System.Windows.Forms.Label();
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.chkApplyRenderer = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_clear = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_SelectLayer = new System.Windows.Forms.ToolStripButton();
            this.label5 = new System.Windows.Forms.Label();
            this.txtRasterSize = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBox_FullLevel = new System.Windows.Forms.CheckBox();
            this.panel_allExtent = new System.Windows.Forms.Panel();
            this.panel_extent = new System.Windows.Forms.Panel();
            this.tblPanel_manualExtent = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonSnapCenter = new System.Windows.Forms.Button();
            this.buttonSnapEdge = new System.Windows.Forms.Button();
            this.checkBox_rigorousReprojection = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.button_mapSpatRef = new System.Windows.Forms.Button();
            this.checkBox_UseNoDataValue = new System.Windows.Forms.CheckBox();
            this.textBox_NoDataValue = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxBands = new System.Windows.Forms.TextBox();
            this.labelBands = new System.Windows.Forms.Label();
            this.labelCellDefinition = new System.Windows.Forms.Label();
            this.comboBoxCellDefinition = new System.Windows.Forms.ComboBox();
            this.chkCreateOverviews = new System.Windows.Forms.CheckBox();
            this.labelPyramidLevel = new System.Windows.Forms.Label();
            this.button_cellsizeDown = new System.Windows.Forms.Button();
            this.button_cellsizeUp = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.comboBoxRendererBands = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel_allExtent.SuspendLayout();
            this.panel_extent.SuspendLayout();
            this.tblPanel_manualExtent.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            resources.ApplyResources(this.textBox_ymin, "textBox_ymin");
            this.textBox_ymin.Name = "textBox_ymin";
            this.textBox_ymin.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_ymin.Leave += new System.EventHandler(this.textBox_Leave);
            resources.ApplyResources(this.textBox_ymax, "textBox_ymax");
            this.textBox_ymax.Name = "textBox_ymax";
            this.textBox_ymax.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_ymax.Leave += new System.EventHandler(this.textBox_Leave);
            resources.ApplyResources(this.textBox_xmax, "textBox_xmax");
            this.textBox_xmax.Name = "textBox_xmax";
            this.textBox_xmax.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_xmax.Leave += new System.EventHandler(this.textBox_Leave);
            resources.ApplyResources(this.textBox_xmin, "textBox_xmin");
            this.textBox_xmin.Name = "textBox_xmin";
            this.textBox_xmin.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_xmin.Leave += new System.EventHandler(this.textBox_Leave);
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            resources.ApplyResources(this.lblCellSize, "lblCellSize");
            this.lblCellSize.Name = "lblCellSize";
            resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
            this.textBox_cellsize.Name = "textBox_cellsize";
            this.textBox_cellsize.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
            this.button_selSpatRef.Name = "button_selSpatRef";
            this.button_selSpatRef.UseVisualStyleBackColor = true;
            this.button_selSpatRef.Click += new System.EventHandler(this.button_selSpatRef_Click);
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.textBox_SpatRef.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
            this.textBox_SpatRef.Name = "textBox_SpatRef";
            this.textBox_SpatRef.ReadOnly = true;
            this.comboBox_resampling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_resampling.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_resampling, "comboBox_resampling");
            this.comboBox_resampling.Name = "comboBox_resampling";
            resources.ApplyResources(this.lblResampleType, "lblResampleType");
            this.lblResampleType.Name = "lblResampleType";
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            this.textBox_file.TextChanged += new System.EventHandler(this.textBox_file_TextChanged);
            resources.ApplyResources(this.chkApplyRenderer, "chkApplyRenderer");
            this.chkApplyRenderer.Name = "chkApplyRenderer";
            this.chkApplyRenderer.UseVisualStyleBackColor = true;
            this.chkApplyRenderer.CheckedChanged += new System.EventHandler(this.chkApplyRenderer_CheckedChanged);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton_clear,
            this.toolStripButton_SelectLayer});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripButton1.Image = ResLibViewerImages.select_rectangle;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_clear.Image = ResLibViewerImages.select_rectangle_clear;
            resources.ApplyResources(this.toolStripButton_clear, "toolStripButton_clear");
            this.toolStripButton_clear.Name = "toolStripButton_clear";
            this.toolStripButton_clear.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_clear.Click += new System.EventHandler(this.toolStripButton_clear_Click);
            this.toolStripButton_SelectLayer.Image = ResLibViewerImages.layer_select;
            resources.ApplyResources(this.toolStripButton_SelectLayer, "toolStripButton_SelectLayer");
            this.toolStripButton_SelectLayer.Name = "toolStripButton_SelectLayer";
            this.toolStripButton_SelectLayer.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_SelectLayer.Click += new System.EventHandler(this.toolStripButton_SelectLayer_Click);
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.txtRasterSize.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.txtRasterSize, "txtRasterSize");
            this.txtRasterSize.Name = "txtRasterSize";
            this.txtRasterSize.ReadOnly = true;
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            resources.ApplyResources(this.checkBox_FullLevel, "checkBox_FullLevel");
            this.checkBox_FullLevel.Name = "checkBox_FullLevel";
            this.checkBox_FullLevel.UseVisualStyleBackColor = true;
            this.panel_allExtent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_allExtent.Controls.Add(this.panel_extent);
            this.panel_allExtent.Controls.Add(this.panel1);
            resources.ApplyResources(this.panel_allExtent, "panel_allExtent");
            this.panel_allExtent.Name = "panel_allExtent";
            resources.ApplyResources(this.panel_extent, "panel_extent");
            this.panel_extent.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_extent.Controls.Add(this.tblPanel_manualExtent);
            this.panel_extent.Name = "panel_extent";
            resources.ApplyResources(this.tblPanel_manualExtent, "tblPanel_manualExtent");
            this.tblPanel_manualExtent.Controls.Add(this.textBox_ymax, 2, 1);
            this.tblPanel_manualExtent.Controls.Add(this.label7, 2, 2);
            this.tblPanel_manualExtent.Controls.Add(this.textBox_xmax, 3, 2);
            this.tblPanel_manualExtent.Controls.Add(this.textBox_ymin, 2, 3);
            this.tblPanel_manualExtent.Controls.Add(this.textBox_xmin, 1, 2);
            this.tblPanel_manualExtent.Controls.Add(this.panel2, 0, 3);
            this.tblPanel_manualExtent.Name = "tblPanel_manualExtent";
            this.tblPanel_manualExtent.SetColumnSpan(this.panel2, 2);
            this.panel2.Controls.Add(this.buttonSnapCenter);
            this.panel2.Controls.Add(this.buttonSnapEdge);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.tblPanel_manualExtent.SetRowSpan(this.panel2, 2);
            resources.ApplyResources(this.buttonSnapCenter, "buttonSnapCenter");
            this.buttonSnapCenter.BackColor = System.Drawing.SystemColors.ControlDark;
            this.buttonSnapCenter.Image = ResLibViewerImages.center;
            this.buttonSnapCenter.Name = "buttonSnapCenter";
            this.toolTip1.SetToolTip(this.buttonSnapCenter, resources.GetString("buttonSnapCenter.ToolTip"));
            this.buttonSnapCenter.UseVisualStyleBackColor = false;
            this.buttonSnapCenter.Click += new System.EventHandler(this.buttonSnapCenter_Click);
            resources.ApplyResources(this.buttonSnapEdge, "buttonSnapEdge");
            this.buttonSnapEdge.BackColor = System.Drawing.SystemColors.ControlDark;
            this.buttonSnapEdge.Image = ResLibViewerImages.edge;
            this.buttonSnapEdge.Name = "buttonSnapEdge";
            this.toolTip1.SetToolTip(this.buttonSnapEdge, resources.GetString("buttonSnapEdge.ToolTip"));
            this.buttonSnapEdge.UseVisualStyleBackColor = false;
            this.buttonSnapEdge.Click += new System.EventHandler(this.buttonSnapEdge_Click);
            resources.ApplyResources(this.checkBox_rigorousReprojection, "checkBox_rigorousReprojection");
            this.checkBox_rigorousReprojection.Name = "checkBox_rigorousReprojection";
            this.checkBox_rigorousReprojection.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            resources.ApplyResources(this.button_mapSpatRef, "button_mapSpatRef");
            this.button_mapSpatRef.Name = "button_mapSpatRef";
            this.button_mapSpatRef.UseVisualStyleBackColor = true;
            this.button_mapSpatRef.Click += new System.EventHandler(this.button_mapSpatRef_Click);
            resources.ApplyResources(this.checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
            this.checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
            this.checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
            this.checkBox_UseNoDataValue.CheckedChanged += new System.EventHandler(this.checkBox_UseNoDataValue_CheckedChanged);
            resources.ApplyResources(this.textBox_NoDataValue, "textBox_NoDataValue");
            this.textBox_NoDataValue.Name = "textBox_NoDataValue";
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            resources.ApplyResources(this.textBoxBands, "textBoxBands");
            this.textBoxBands.Name = "textBoxBands";
            resources.ApplyResources(this.labelBands, "labelBands");
            this.labelBands.Name = "labelBands";
            resources.ApplyResources(this.labelCellDefinition, "labelCellDefinition");
            this.labelCellDefinition.Name = "labelCellDefinition";
            this.comboBoxCellDefinition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCellDefinition.FormattingEnabled = true;
            this.comboBoxCellDefinition.Items.AddRange(new object[] {
            resources.GetString("comboBoxCellDefinition.Items"),
            resources.GetString("comboBoxCellDefinition.Items1")});
            resources.ApplyResources(this.comboBoxCellDefinition, "comboBoxCellDefinition");
            this.comboBoxCellDefinition.Name = "comboBoxCellDefinition";
            resources.ApplyResources(this.chkCreateOverviews, "chkCreateOverviews");
            this.chkCreateOverviews.Name = "chkCreateOverviews";
            this.chkCreateOverviews.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.labelPyramidLevel, "labelPyramidLevel");
            this.labelPyramidLevel.Name = "labelPyramidLevel";
            this.button_cellsizeDown.Image = ResLibViewerImages.smallDown;
            resources.ApplyResources(this.button_cellsizeDown, "button_cellsizeDown");
            this.button_cellsizeDown.Name = "button_cellsizeDown";
            this.button_cellsizeDown.UseVisualStyleBackColor = true;
            this.button_cellsizeDown.Click += new System.EventHandler(this.button_cellsizeDown_Click);
            this.button_cellsizeUp.Image = ResLibViewerImages.smallUp;
            resources.ApplyResources(this.button_cellsizeUp, "button_cellsizeUp");
            this.button_cellsizeUp.Name = "button_cellsizeUp";
            this.button_cellsizeUp.UseVisualStyleBackColor = true;
            this.button_cellsizeUp.Click += new System.EventHandler(this.button_cellsizeUp_Click);
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            this.comboBoxRendererBands.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxRendererBands, "comboBoxRendererBands");
            this.comboBoxRendererBands.FormattingEnabled = true;
            this.comboBoxRendererBands.Items.AddRange(new object[] {
            resources.GetString("comboBoxRendererBands.Items"),
            resources.GetString("comboBoxRendererBands.Items1"),
            resources.GetString("comboBoxRendererBands.Items2")});
            this.comboBoxRendererBands.Name = "comboBoxRendererBands";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxRendererBands);
            this.Controls.Add(this.labelPyramidLevel);
            this.Controls.Add(this.button_cellsizeDown);
            this.Controls.Add(this.button_cellsizeUp);
            this.Controls.Add(this.chkCreateOverviews);
            this.Controls.Add(this.checkBox_FullLevel);
            this.Controls.Add(this.comboBoxCellDefinition);
            this.Controls.Add(this.lblResampleType);
            this.Controls.Add(this.textBox_cellsize);
            this.Controls.Add(this.comboBox_resampling);
            this.Controls.Add(this.labelCellDefinition);
            this.Controls.Add(this.lblCellSize);
            this.Controls.Add(this.labelBands);
            this.Controls.Add(this.textBoxBands);
            this.Controls.Add(this.checkBox_UseNoDataValue);
            this.Controls.Add(this.textBox_NoDataValue);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.button_mapSpatRef);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBox_rigorousReprojection);
            this.Controls.Add(this.txtRasterSize);
            this.Controls.Add(this.panel_allExtent);
            this.Controls.Add(this.textBox_SpatRef);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.chkApplyRenderer);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_selSpatRef);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportRasterForm";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel_allExtent.ResumeLayout(false);
            this.panel_extent.ResumeLayout(false);
            this.tblPanel_manualExtent.ResumeLayout(false);
            this.tblPanel_manualExtent.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
