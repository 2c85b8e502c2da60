/*
 * A dialog lets the user choose an area and a lowest raster level, then downloads the cached tiles
 * of a raster layer for that area at every level from the layer's maximum level down to the chosen
 * one. The area can be dragged as a rectangle, sketched as a polygon, typed into four coordinate
 * boxes, or reset from the current map view. Rectangle, polygon and reset changes go through
 * setExtent, which stores the geometry in the shared ExtentElement drawn on the map and writes its
 * bounds into the text boxes; their TextChanged handlers then refresh the cell size, pixel size
 * and tile estimate. Start projects the area into the layer's spatial reference, collects the tile
 * indices for each level, asks for confirmation above a threshold and then downloads level by
 * level while the map is locked. Closing removes the element from the map and unhooks the tool
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.Forms
    {
    /// <summary>
    /// Download tiles for a tms cache layer
    /// </summary>
    public class DownloadTmsCacheForm : Form
        {
        /// <summary>
        /// Viewer manager taken from the layer; supplies the map spatial reference, the graphics
        /// list, map refresh and the drawing lock.
        /// </summary>
        private readonly MapViewerManager main;
        private readonly RasterLayer layer;
        private readonly ExtentTool extentTool;
        private readonly GeometrySketchTool polygonTool;
        /// <summary>
        /// Holds the selected area in the map spatial reference; computeRasterSize and
        /// button_start_Click read its geometry, and a DMultiPolygon here switches the download to
        /// polygon-based tile selection.
        /// </summary>
        private readonly ShapeElement ExtentElement;

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="layer">tms cache layer</param>
        /// <param name="extent">extent to start with, empty if not applicable</param>
        public DownloadTmsCacheForm(RasterLayer layer, Extent extent)
            {
            // Must run first, because the tools below are bound to toolbar buttons that this call
            // creates.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.layer = layer;
            this.main = layer.Main;

            // Starts with no geometry; setExtent below assigns one before computeRasterSize reads
            // it.
            ExtentElement = new ShapeElement("Extent", null, main.FeatureEditingSettings.SketchLineSymbology);

            extentTool = new ExtentTool(main, toolStripButton_dragRect);
            extentTool.ExtentChanged += extentTool_ExtentChanged;

            polygonTool = new GeometrySketchTool(main,toolStripButton_drawPoly,null,false, GeometryType.MultiPolygon);
            polygonTool.GeometrySketchedEvent += polygonTool_GeometrySketchedEvent;

            // An empty extent falls back to the layer's full map extent.
            if (extent.isEmpty)
                {
                extent = layer.GetMapExtent();
                }

            // Added before setExtent so the first outline is visible; OnFormClosing removes it
            // again.
            main.GraphicElements.Add(ExtentElement);

            setExtent(new DEnvelope(extent,main.SpatialReference));

            // The level range is only known now, so the estimate is computed again explicitly for
            // the valid level range.
            numRasterLevel.Maximum = layer.RasterLevels.MaxLevel;
            computeRasterSize();
            toolStrip1.Renderer = new SystemToolStripRenderer();
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
            }

        /// <summary>
        /// Called when a new extent geometry is drawn with the polygon tool
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="geometry">incoming geometry</param>
        private void polygonTool_GeometrySketchedEvent(object sender, DGeometry geometry)
            {
            // The sketched geometry is stored as it is, so a polygon keeps its shape and Start
            // selects tiles by polygon rather than by bounding box.
            setExtent(geometry);
            }

        /// <summary>
        /// Called when a new extent rectangle is drawn with the extent tool
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="extent">incoming extent</param>
        private void extentTool_ExtentChanged(object sender, Extent extent)
            {
            // A dragged rectangle is wrapped as an envelope in the map spatial reference, so Start
            // uses the rectangle path.
            setExtent(new DEnvelope(extent,main.SpatialReference));
            }

        /// <summary>
        /// Reset extent to proper value
        /// </summary>
        private void resetExtent()
            {
            // Without any map control the reset does nothing and the current area stays.
            if (main.GetActiveOrFirstMapControl() != null)
                {
                var currentExtent = main.GetActiveOrFirstMapControl().MapInfo.Extent;
                currentExtent.Expand(.90, .90, true);

                var fullExtent = layer.GetMapExtent();

                // Intersecting with the layer's full extent keeps the result inside the layer's
                // coverage; when the view does not overlap the layer, the intersection is empty
                // and the full layer extent is used instead.
                var tempExtent = Extent.Intersect(ref fullExtent, ref currentExtent);

                if (tempExtent.isEmpty)
                    {
                    tempExtent = layer.GetMapExtent();
                    }
                setExtent(new DEnvelope(tempExtent, main.SpatialReference));
                }
            }

        /// <summary>
        /// Set the extent from an incoming geometry (can be an extent rectangle or polygon)
        /// </summary>
        /// <param name="extent">extent geometry</param>
        private void setExtent ( DGeometry extent )
            {
            // The inner catch reports a drawing failure briefly but still fills the text boxes;
            // the outer catch only logs failures while reading the bounds.
            try
                {
                try
                    {
                    DrawExtent(extent);
                    }
                catch ( Exception e )
                    {
                    main.ShowMessage(e.Message, 2000);
                    }
                // The round-trip "R" format lets GetExtent parse back exactly the same doubles;
                // each assignment raises TextChanged, which recomputes the tile estimate.
                textBox_xmin.Text = extent.Extent.Min.X.ToString("R");
                textBox_xmax.Text = extent.Extent.Max.X.ToString("R");
                textBox_ymin.Text = extent.Extent.Min.Y.ToString("R");
                textBox_ymax.Text = extent.Extent.Max.Y.ToString("R");
                }
            catch ( Exception ex )
                {
                GlobalLog.LogError(ex);
                }
            }
        /// <summary>
        /// Apply the drawing of the extent summary drawable or polygon
        /// </summary>
        /// <param name="extent">extent geometry</param>
        private void DrawExtent ( DGeometry extent )
            {
            // Only the graphics layer of the maps is refreshed, not the raster content.
            ExtentElement.geometry = extent;
            main.RefreshMaps(MapRefresh.Graphics);
            }

        /// <summary>
        /// Gets the current extent from the text boxes
        /// </summary>
        /// <returns>extent</returns>
        private Extent GetExtent ()
            {
            // double.Parse uses the current culture and throws on empty or malformed text;
            // textBox_Leave catches this and reports an invalid extent.
            return
                new Extent(
                    double.Parse(textBox_xmin.Text), double.Parse(textBox_ymin.Text), double.Parse(textBox_xmax.Text),
                    double.Parse(textBox_ymax.Text));
            }


        /// <summary>
        /// Update the raster size text box for current form settings
        /// </summary>
        /// <returns>number of tiles required to download the current settings</returns>
        private long computeRasterSize ()
            {
            try
                {
                // Level raster for the selected level; its cell size is shown so the user can
                // judge the resolution.
                var raster = layer.RasterLevels.GetLevelRaster((int) numRasterLevel.Value);
                txtCellSizeLevel.Text = raster.CellSize.X.ToString("R");
                var screenExtent = ExtentElement.geometry.Extent;
                // Pixel ranges and tile counts are in the layer's spatial reference, so the
                // map-space bounds are projected first.
                var targExtent = GeometryHelpers.ProjectExtent(screenExtent, main.SpatialReference, layer.SpatialReference);
                var range = raster.getRelevantPixelRange(targExtent);
                // A zero width or height means the area misses the raster; the fields are cleared
                // and -1 is returned.
                if (range.Width > 0 && range.Height > 0)
                    {
                    txtRasterSize.Text = range.Width + "x" + range.Height;
                    long tileCount = 0;
                    // Sums tiles over all levels from MaxLevel down to the selected level
                    // inclusive; with MaxLevel 5 and level 3 selected, levels 5, 4 and 3 are
                    // counted. The count uses the bounding extent even for a polygon area.
                    for (var level = layer.RasterLevels.MaxLevel; level >= numRasterLevel.Value; level--)
                        {
                        // Each level's reader is cast to IWmsRasterReader; a failed cast lands in
                        // the catch below and clears the fields.
                        var wms = (IWmsRasterReader) layer.RasterLevels.GetLevelRaster(level).RasterReaderWriter;
                        tileCount += wms.GetTileCountForExtent(targExtent);
                        }
                    textBox_TileCount.Text = tileCount.ToString();
                    return tileCount;
                    }
                textBox_TileCount.Text = null;
                txtRasterSize.Text = null;
                }
            catch
                {
                textBox_TileCount.Text = null;
                txtRasterSize.Text = null;
                }
            // Returned both for no overlap and for any error, so callers cannot tell the two
            // apart.
            return -1;
            }


        /// <summary>
        /// Called when the start button is clicked
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private void button_start_Click ( object sender , EventArgs e )
            {
            // Refreshes the estimate and refuses more than 10,000,000 tiles; the -1 result for no
            // overlap or an error is below the limit and passes on.
            if (computeRasterSize() > 10000000)
                {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
                    MessageBoxExIcon.Error);
                return;
                }

            Extent inputExtent;
            DMultiPolygon polyExtent;
            try
                {
                // Note, the geometry from the map is also transformed to the layer SR so that
                // all computations can be done in that SR
                inputExtent = GeometryHelpers.ProjectExtent(ExtentElement.geometry.Extent, main.SpatialReference,layer.SpatialReference);
                polyExtent = ExtentElement.geometry as DMultiPolygon;

                // The polygon is reprojected only when the two spatial references differ and a
                // transformation is possible; otherwise it is used unchanged.
                if ( polyExtent != null && !SpatRefHelpers.IsEqualOrCannotTransform(main.SpatialReference, layer.SpatialReference))
                    {
                    var xform = SpatRefHelpers.GetReprojectionTransform(main.SpatialReference,
                        layer.SpatialReference);
                    polyExtent = polyExtent.CreateTransformedMultiPolygon(xform);
                    xform.Dispose();
                    }
                }
            catch
                {
                // Any projection or transformation failure stops here, before the map is locked.
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.OK,
                    MessageBoxExIcon.Error);
                return;
                }
            // Drawing and the lock are taken before any work; the finally block releases both,
            // also on cancel, a No answer or an error.
            main.SuspendDrawing();
            main.EnterLock();
            try
                {
                long tileCount = 0;
                // Exact tile indices per level, keyed by level number; each level is visited once,
                // so Add never meets a duplicate key.
                var tilesForLevels = new Dictionary<int, List<Index2>>();
                using (var pi = ProcessInfo.Create(out var procInfo,Text))
                    {
                    // The first pass only enumerates tiles, so its progress display is
                    // indeterminate.
                    using (procInfo.Pbc?.Create(ResLibViewerStrings.Calculating_Tile_Count, ProgressStyle.Indeterminate))
                        {
                        for (var level = layer.RasterLevels.MaxLevel; level >= numRasterLevel.Value; level--)
                            {
                            var wms = (IWmsRasterReader) layer.RasterLevels.GetLevelRaster(level).RasterReaderWriter;
                            var list = new List<Index2>();
                            IEnumerable<Index2> enumerator;
                            if (polyExtent == null)
                                {
                                enumerator = wms.GetTilesForExtent(inputExtent);
                                }
                            else
                                {
                                enumerator = wms.GetTilesForPolygon(polyExtent);
                                }

                            foreach (var tile in enumerator)
                                {
                                tileCount++;
                                list.Add(tile);
                                // Cancellation is checked after every tile; returning here leaves
                                // nothing downloaded and the dialog open.
                                if (procInfo.Canceled)
                                    {
                                    return;
                                    }
                                }
                            tilesForLevels.Add(level,list);
                            }
                        }
                    }
                // Unlike the estimate, this count comes from the actual enumeration, including
                // polygon selection; above 50,000 tiles the user must confirm.
                if (tileCount > 50000)
                    {
                    if (MessageBoxEx.Show(string.Format(ResLibViewerStrings.Downloading__0__tiles, tileCount)+", "+ResLibViewerStrings.Continue ,  ResLibViewerStrings.Continue,MessageBoxExButtons.YesNo, MessageBoxExIcon.Warn) 
                        == MessageBoxExResult.No)
                        {
                        return;
                        }
                    }
                // A separate progress scope for the download pass; DownloadTilesCache receives it
                // for progress and cancellation.
                using (var pi = ProcessInfo.Create(out var procInfo, Text))
                    {
                        
                    foreach (var level in tilesForLevels.Keys)
                        {
                        var wms = (IWmsRasterReader) layer.RasterLevels.GetLevelRaster(level).RasterReaderWriter;
                        wms.DownloadTilesCache(procInfo, tilesForLevels[level]);
                        if (procInfo.Canceled)
                            {
                            return;
                            }
                        }
                    }
                // The dialog closes only after every level finished; cancellation or an error
                // leaves it open.
                Close();
                }
            catch (OperationCanceledException)
                {
                //Operation Canceled
                }
            catch (Exception ex)
                {
                GlobalLog.LogError(ex);
                }
            finally
                {
                main.ExitLock();
                main.ResumeDrawing();
                }
            }

        protected override void OnFormClosing(FormClosingEventArgs e)
            {
            // Disposes the rectangle tool and removes the outline from the map, refreshing so it
            // disappears at once.
            extentTool.Dispose();
            main.GraphicElements.Remove(ExtentElement);
            main.RefreshMaps(MapRefresh.Graphics);
            base.OnFormClosing(e);
            }

        protected override void OnFormClosed(FormClosedEventArgs e)
            {
            base.OnFormClosed(e);
            // Tool events are unhooked after the base close handling so no late sketch updates a
            // closed form.
            extentTool.ExtentChanged -= extentTool_ExtentChanged;
            polygonTool.GeometrySketchedEvent -= polygonTool_GeometrySketchedEvent;
            }

        /// <summary>
        /// Typed coordinates reach ExtentElement only here, when a coordinate box loses focus; the
        /// text boxes are not rewritten, so the user's text stays as typed.
        /// </summary>
        private void textBox_Leave(object sender, EventArgs e)
            {
            try
                {
                var tbox = GetExtent();
                try
                    {
                    // A parse failure goes to the outer catch with an invalid-extent message,
                    // while a drawing failure only shows a short map message.
                    DrawExtent(new DEnvelope(tbox, main.SpatialReference));
                    }
                catch (Exception exception)
                    {
                    main.ShowMessage(exception.Message, 2000);
                    }
                }
            catch
                {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.OK,
                    MessageBoxExIcon.Error);
                }
            }

        /// <summary>
        /// Bound to TextChanged of all four coordinate boxes, so every edit recomputes the estimate
        /// from the current ExtentElement geometry.
        /// </summary>
        private void rasterSize_Changed(object sender, EventArgs e)
            {
            computeRasterSize();
            }

        private void numRasterLevel_ValueChanged(object sender, EventArgs e)
            {
            computeRasterSize();
            }

        private void button_cancel_Click(object sender, EventArgs e)
            {
            // The closing path runs OnFormClosing, which removes the extent outline.
            DialogResult = DialogResult.Cancel;
            Close();
            }

        private void toolStripButton_clear_Click(object sender, EventArgs e)
            {
            resetExtent();
            }

        protected override void OnShown(EventArgs e)
            {
            base.OnShown(e);
            // When shown modally, panel1 is hidden; it holds the toolbar with the rectangle,
            // polygon and reset tools, so only typed coordinates remain.
            if (Modal)
                {
                panel1.Visible = false;
                }
            }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
            {
            // Disposes designer-owned components only during explicit disposal, not from the
            // finalizer path.
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle")]
        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadTmsCacheForm));
            this.label7 = new System.Windows.Forms.Label();
            this.textBox_ymin = new System.Windows.Forms.TextBox();
            this.textBox_ymax = new System.Windows.Forms.TextBox();
            this.textBox_xmax = new System.Windows.Forms.TextBox();
            this.textBox_xmin = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton_dragRect = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_drawPoly = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_clear = new System.Windows.Forms.ToolStripButton();
            this.label5 = new System.Windows.Forms.Label();
            this.txtRasterSize = new System.Windows.Forms.TextBox();
            this.lblRasterLevel = new System.Windows.Forms.Label();
            this.numRasterLevel = new System.Windows.Forms.NumericUpDown();
            this.txtCellSizeLevel = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.panel_rasterlevel = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel_allExtent = new System.Windows.Forms.Panel();
            this.panel_extent = new System.Windows.Forms.Panel();
            this.tblPanel_manualExtent = new System.Windows.Forms.TableLayoutPanel();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_TileCount = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRasterLevel)).BeginInit();
            this.panel_rasterlevel.SuspendLayout();
            this.panel_allExtent.SuspendLayout();
            this.panel_extent.SuspendLayout();
            this.tblPanel_manualExtent.SuspendLayout();
            this.SuspendLayout();
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBox_ymin
            // 
            resources.ApplyResources(this.textBox_ymin, "textBox_ymin");
            this.textBox_ymin.Name = "textBox_ymin";
            this.textBox_ymin.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_ymin.Leave += new System.EventHandler(this.textBox_Leave);
            // 
            // textBox_ymax
            // 
            resources.ApplyResources(this.textBox_ymax, "textBox_ymax");
            this.textBox_ymax.Name = "textBox_ymax";
            this.textBox_ymax.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_ymax.Leave += new System.EventHandler(this.textBox_Leave);
            // 
            // textBox_xmax
            // 
            resources.ApplyResources(this.textBox_xmax, "textBox_xmax");
            this.textBox_xmax.Name = "textBox_xmax";
            this.textBox_xmax.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_xmax.Leave += new System.EventHandler(this.textBox_Leave);
            // 
            // textBox_xmin
            // 
            resources.ApplyResources(this.textBox_xmin, "textBox_xmin");
            this.textBox_xmin.Name = "textBox_xmin";
            this.textBox_xmin.TextChanged += new System.EventHandler(this.rasterSize_Changed);
            this.textBox_xmin.Leave += new System.EventHandler(this.textBox_Leave);
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Name = "panel1";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_dragRect,
            this.toolStripButton_drawPoly,
            this.toolStripButton_clear});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripButton_dragRect
            // 
            this.toolStripButton_dragRect.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_rectangle;
            resources.ApplyResources(this.toolStripButton_dragRect, "toolStripButton_dragRect");
            this.toolStripButton_dragRect.Name = "toolStripButton_dragRect";
            this.toolStripButton_dragRect.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            // 
            // toolStripButton_drawPoly
            // 
            this.toolStripButton_drawPoly.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_polygon;
            resources.ApplyResources(this.toolStripButton_drawPoly, "toolStripButton_drawPoly");
            this.toolStripButton_drawPoly.Name = "toolStripButton_drawPoly";
            this.toolStripButton_drawPoly.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            // 
            // toolStripButton_clear
            // 
            this.toolStripButton_clear.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_rectangle_clear;
            resources.ApplyResources(this.toolStripButton_clear, "toolStripButton_clear");
            this.toolStripButton_clear.Name = "toolStripButton_clear";
            this.toolStripButton_clear.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolStripButton_clear.Click += new System.EventHandler(this.toolStripButton_clear_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // txtRasterSize
            // 
            this.txtRasterSize.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (235)))), ((int) (((byte) (240)))), ((int) (((byte) (245)))));
            resources.ApplyResources(this.txtRasterSize, "txtRasterSize");
            this.txtRasterSize.Name = "txtRasterSize";
            this.txtRasterSize.ReadOnly = true;
            // 
            // lblRasterLevel
            // 
            resources.ApplyResources(this.lblRasterLevel, "lblRasterLevel");
            this.lblRasterLevel.Name = "lblRasterLevel";
            // 
            // numRasterLevel
            // 
            resources.ApplyResources(this.numRasterLevel, "numRasterLevel");
            this.numRasterLevel.Name = "numRasterLevel";
            this.numRasterLevel.ValueChanged += new System.EventHandler(this.numRasterLevel_ValueChanged);
            // 
            // txtCellSizeLevel
            // 
            this.txtCellSizeLevel.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (235)))), ((int) (((byte) (240)))), ((int) (((byte) (245)))));
            resources.ApplyResources(this.txtCellSizeLevel, "txtCellSizeLevel");
            this.txtCellSizeLevel.Name = "txtCellSizeLevel";
            this.txtCellSizeLevel.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // panel_rasterlevel
            // 
            this.panel_rasterlevel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_rasterlevel.Controls.Add(this.label6);
            this.panel_rasterlevel.Controls.Add(this.label1);
            this.panel_rasterlevel.Controls.Add(this.numRasterLevel);
            this.panel_rasterlevel.Controls.Add(this.txtCellSizeLevel);
            this.panel_rasterlevel.Controls.Add(this.lblRasterLevel);
            resources.ApplyResources(this.panel_rasterlevel, "panel_rasterlevel");
            this.panel_rasterlevel.Name = "panel_rasterlevel";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel_allExtent
            // 
            this.panel_allExtent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_allExtent.Controls.Add(this.panel_extent);
            this.panel_allExtent.Controls.Add(this.panel1);
            resources.ApplyResources(this.panel_allExtent, "panel_allExtent");
            this.panel_allExtent.Name = "panel_allExtent";
            // 
            // panel_extent
            // 
            resources.ApplyResources(this.panel_extent, "panel_extent");
            this.panel_extent.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_extent.Controls.Add(this.tblPanel_manualExtent);
            this.panel_extent.Name = "panel_extent";
            // 
            // tblPanel_manualExtent
            // 
            resources.ApplyResources(this.tblPanel_manualExtent, "tblPanel_manualExtent");
            this.tblPanel_manualExtent.Controls.Add(this.textBox_ymax, 2, 1);
            this.tblPanel_manualExtent.Controls.Add(this.label7, 2, 2);
            this.tblPanel_manualExtent.Controls.Add(this.textBox_xmax, 3, 2);
            this.tblPanel_manualExtent.Controls.Add(this.textBox_ymin, 2, 3);
            this.tblPanel_manualExtent.Controls.Add(this.textBox_xmin, 1, 2);
            this.tblPanel_manualExtent.Name = "tblPanel_manualExtent";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_TileCount
            // 
            this.textBox_TileCount.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (235)))), ((int) (((byte) (240)))), ((int) (((byte) (245)))));
            resources.ApplyResources(this.textBox_TileCount, "textBox_TileCount");
            this.textBox_TileCount.Name = "textBox_TileCount";
            this.textBox_TileCount.ReadOnly = true;
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // DownloadTmsCacheForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_TileCount);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtRasterSize);
            this.Controls.Add(this.panel_allExtent);
            this.Controls.Add(this.panel_rasterlevel);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadTmsCacheForm";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRasterLevel)).EndInit();
            this.panel_rasterlevel.ResumeLayout(false);
            this.panel_rasterlevel.PerformLayout();
            this.panel_allExtent.ResumeLayout(false);
            this.panel_extent.ResumeLayout(false);
            this.tblPanel_manualExtent.ResumeLayout(false);
            this.tblPanel_manualExtent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            }
        /// <summary>
        /// Designer-created controls; the four coordinate boxes share rasterSize_Changed and
        /// textBox_Leave.
        /// </summary>
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_ymin;
        private System.Windows.Forms.TextBox textBox_ymax;
        private System.Windows.Forms.TextBox textBox_xmax;
        private System.Windows.Forms.TextBox textBox_xmin;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Panel panel1;
        private ToolStripEx toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton_drawPoly;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Read-only; shows the pixel width x height of the area at the selected level, or nothing
        /// when it misses the raster.
        /// </summary>
        private System.Windows.Forms.TextBox txtRasterSize;
        private System.Windows.Forms.Label lblRasterLevel;
        private System.Windows.Forms.NumericUpDown numRasterLevel;
        private System.Windows.Forms.TextBox txtCellSizeLevel;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Panel panel_rasterlevel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panel_allExtent;
        private System.Windows.Forms.Panel panel_extent;
        private System.Windows.Forms.TableLayoutPanel tblPanel_manualExtent;
        private System.Windows.Forms.ToolStripButton toolStripButton_clear;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Read-only; shows the tile estimate summed over all levels from the maximum down to the
        /// selected one.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_TileCount;
        private System.Windows.Forms.ToolStripButton toolStripButton_dragRect;
        #endregion
        }
    }
