/*
 * Renders the current map into a raster or image file over a user-chosen extent, cell size and
 * symbol scaling. The constructors seed the controls from the map, or from an area-of-interest
 * layer's extent. Edits to the cell size, extent or file name refresh the displayed pixel size,
 * the preset-button highlight and which checkboxes are enabled. The start handler validates its
 * inputs in a fixed order and adjusts MBTiles requests. It then draws under a wait cursor, a
 * tree-update bracket and a lock, and the finally block releases all three whether the draw
 * succeeds, is cancelled or fails.
 */
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Both constructors read the map control's Main object, map info and CellSizeRatio, so a map
    /// control must be passed in and kept for the dialog's lifetime.
    /// </summary>
    public class ExportMapForm : Form
    {
        /// <summary>
        /// Supplies the map's extent, cell size and CellSizeRatio, and through Main supplies the
        /// configuration, spatial reference, lock and tree-update calls used during export.
        /// </summary>
        private readonly MapControl mapControl;
        /// <summary>
        /// Stays null when the three-argument constructor is used, which is why the start handler
        /// checks it before toggling the layer.
        /// </summary>
        private readonly AoiLayer aoiLayer;
        /// <summary>
        /// Bound to textBox_file; its directory is stored only after a draw finishes without an
        /// exception.
        /// </summary>
        private readonly SaveFileBrowseHelper saveFileBrowseHelper;

        /// <summary>
        /// InitializeComponent must run first because every later statement reads or writes
        /// controls it creates. The suggested file name is the project name when a project is open,
        /// and otherwise the filename argument.
        /// </summary>
        public ExportMapForm(MapControl mapControl, string title, string filename = "Export")
        {
            InitializeComponent();
            this.FixDpiScalingIssues();

            if (!string.IsNullOrEmpty(title))
                this.Text = title;

            this.mapControl = mapControl;
            // The cell size can only be edited when the map has a proper scale.
            textBox_cellsize.Visible = label_cellsize.Visible = this.mapControl.Main.HasProperMapScale;

            // Overviews and the georeferenced formats (GeoTIFF, IMG, MBTiles) are offered only
            // when the AddData extension is enabled. Otherwise the default extension is jpg.
            bool createOverview = this.mapControl.Main.AppConfig.IsExtensionEnabled(@"AddData");
            checkBoxCreatePyramid.Visible = createOverview;
            saveFileBrowseHelper = new SaveFileBrowseHelper(textBox_file,
                GuiHelpers.RasterOutputRestoreKey,
                 this.mapControl.Main.OtherSettings.DefaultDataDirectory,
                 this.mapControl.Main.Project == null ? filename : mapControl.Main.Project.Name,
                 createOverview ? @"tif" : @"jpg",
                 (createOverview ? "GeoTIFF (*.tif)|*.tif|ERDAS Image(*.img)|*.img|MBTiles(*.mbtiles)|*.mbtiles|" : "") +
                 @"JPEG(*.jpg)|*.jpg|PNG(*.png)|*.png|EMF(*.emf)|*.emf",
                 false);

            // The extent control is seeded with the map's current extent, so the export covers the
            // visible map unless the user edits it.
            extentControl1.Initialize(this.mapControl.Main);
            extentControl1.SetExtent(mapControl.MapInfo.Extent);
            // The "R" round-trip format lets textBox_cellsize_TextChanged recognise preset values
            // by exact string comparison.
            textBox_cellsize.Text = mapControl.MapInfo.CellSize.X.ToString(@"R");
            // textBox_cellsize_TextChanged only recolours the preset buttons, so the pixel size
            // has to be computed explicitly here.
            SetRasterSize();
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// The chained constructor runs completely before this body, so the AOI layer is stored
        /// only after the controls are set up. A null aoiLayer would throw when its Geometry is
        /// read.
        /// </summary>
        public ExportMapForm(MapControl mapControl, AoiLayer aoiLayer, string title, string filename = "Export") : this(mapControl, title, filename)
        {
            this.aoiLayer = aoiLayer;
            // This replaces the map extent set by the chained constructor with the AOI geometry's
            // extent.
            extentControl1.SetExtent(this.aoiLayer.Geometry.Extent);
        }

        /// <summary>
        /// This shows the output size as WxH using the same formula as the export. An unparsable
        /// cell size or a missing extent leaves it blank.
        /// </summary>
        private void SetRasterSize()
        {
            try
            {
                double cellSize = double.Parse(textBox_cellsize.Text);
                // Reading Value on an empty nullable extent throws, which lands in the catch and
                // blanks the size.
                Extent ext = extentControl1.GetExtent().Value;
                textBox_rastersize.Text = (((int)(ext.Width / cellSize)).ToString() + "x" + ((int)((ext.Height / cellSize) * mapControl.CellSizeRatio)).ToString());
            }
            catch
            {
                textBox_rastersize.Text = "";
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            saveFileBrowseHelper.Browse();
        }

        /// <summary>
        /// Validation runs as file name, extent, cell size, then scaling. The first failure shows a
        /// warning and returns, and nothing has been locked or changed by then.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            string fileName = textBox_file.Text;
            if (string.IsNullOrEmpty(fileName))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }

            Extent ext;

            try
            {
                // Value throws when the extent control yields no extent, so the catch covers an
                // empty extent as well as a malformed one.
                ext = extentControl1.GetExtent().Value;
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }

            double cellSize;

            try
            {
                // Parsing follows the current culture, so the decimal separator must match the
                // user's locale.
                cellSize = double.Parse(textBox_cellsize.Text);
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Cellsize_entered, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }

            float symbolScaling;

            try
            {
                // Scaling is entered as a percentage: 100 means 1.0.
                symbolScaling = float.Parse(textBox_scaling.Text) / 100f;
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_symbol_scaling_entered_, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }

            bool createOverview = checkBoxCreatePyramid.Checked;


            var spatRef = mapControl.Main.SpatialReference;

            if (fileName.EndsWith(@".mbtiles", StringComparison.InvariantCultureIgnoreCase))
            {
                // MBTiles export requires the map to be in pseudo-Mercator. Any other spatial
                // reference aborts with a warning.
                if (SpatRefHelpers.IsEqual(spatRef, SpatRefHelpers.GcsPseudoMercator))
                {
                    // This replaces the map's reference with the shared pseudo-Mercator instance
                    // once they compare equal.
                    spatRef = SpatRefHelpers.GcsPseudoMercator;
                    // From here on, the snapped value replaces the typed one, so the pixel
                    // dimensions computed later come from the zoom-level cell size.
                    var idlCellsize = RasterHelpers.FindClosestMBTilesCellSize(cellSize, 256);
                    // The snapped zoom-level cell size is accepted silently when it is within 1%
                    // of the requested one. For example, a request of 10 that snaps to 9.55
                    // differs by 4.5%, so the user must confirm. Declining aborts the export.
                    if (Math.Abs(1 - idlCellsize / cellSize) > 0.01)
                    {
                        if (MessageBoxEx.Show(string.Format(ResLibViewerStrings.MBTiles_Zoom_Levels_Message,
                            idlCellsize), Text,
                            MessageBoxExButtons.YesNo,
                            MessageBoxExIcon.Question) != MessageBoxExResult.Yes)
                            return;
                    }
                    cellSize = idlCellsize;
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.MBTiles_MapSpatRef_Message, Text, MessageBoxExButtons.Ok,
                        MessageBoxExIcon.Warning);
                    return;
                }
                // MBTiles always gets overviews, even though the pyramid checkbox is disabled for
                // this extension.
                createOverview = true;
            }

            // This starts as false so that an exception thrown before the AOI state is read
            // re-checks nothing in the finally block.
            bool aoiLayerCheckedState = false;
            // The cursor, tree update and lock are taken before the try block, and the finally
            // block restores each of them.
            Cursor = Cursors.WaitCursor;
            mapControl.Main.BeginTreeUpdate();
            mapControl.Main.EnterLock();
            try {
            // The process provider created here is handed to the draw call and disposed when the
            // using block ends, including when an exception leaves it.
            using (ProcessInfo.Create(out var processProvider, Text, 
                true, null, null, LogLevel.Trace))
            {
                // The AOI layer is unchecked for the duration of the export. The finally block
                // re-checks it only if it was checked before, so a layer the user had unchecked
                // stays unchecked.
                if (aoiLayer != null)
                {
                    aoiLayerCheckedState = mapControl.IsChecked(aoiLayer);
                    mapControl.SetChecked(aoiLayer, false);
                }
                // Existing raster files at the target path are deleted before drawing, so a failed
                // or cancelled export leaves no old file behind.
                fileName.DeleteRasterFiles();

                // Selections are drawn into the output only when the user ticked that checkbox.
                DrawMapSettings drawMapSettings = DrawMapSettings.CreateDefault(mapControl, checkBoxDrawSelections.Checked, null);

                // A ticked transparency box is ignored while it is disabled, which is the case for
                // .jpg targets.
                bool drawTransparent = checkBoxTransparent.Enabled && checkBoxTransparent.Checked;
                if (drawTransparent)
                {
                    drawMapSettings.BackGroundColor = System.Drawing.Color.Transparent;
                }

                // Pixel width is the extent width divided by cell size, truncated. Height and Y
                // cell size are scaled by CellSizeRatio so that non-square map cells keep their
                // aspect. For example, a 1000x500 extent with cell size 2 and ratio 1 gives
                // 500x250 pixels; with ratio 2 it gives 500x500 pixels and a Y cell size of 1. The
                // last argument is DPI, so 150% scaling gives 1.5 * 96 = 144.
                QUARONEX.LibGo.Drawing.Vector.DrawMapInfo drawMapInfo = new QUARONEX.LibGo.Drawing.Vector.DrawMapInfo(
                    (int)(ext.Width / cellSize),
                    (int)((ext.Height / cellSize) * mapControl.CellSizeRatio),
                    ext.Min,
                    new DVector2(cellSize, cellSize / mapControl.CellSizeRatio),
                    spatRef,
                    symbolScaling * 96f
                );

                // The same transparency flag picks the background colour and requests an alpha
                // channel, so the two always agree. Overviews follow the checkbox, except that
                // MBTiles forces them on.
                DrawMapHelpers.DrawMapToFile(processProvider, drawMapSettings, drawMapInfo, fileName, RasterCreationOptions.Default,  mapControl.Main.HasProperMapScale, renderOverviewsIfPossible: createOverview, withAlpha: drawTransparent);

                saveFileBrowseHelper.StoreDirectory();
                // Closing happens inside the try block, so the finally block still releases the
                // lock and restores the tree and cursor.
                Close();
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
                return;
            }
            finally
            {
                // This undoes, in reverse order, the lock and tree update taken before the try
                // block.
                mapControl.Main.ExitLock();
                if (aoiLayerCheckedState && aoiLayer != null)
                {
                    mapControl.SetChecked(aoiLayer, aoiLayerCheckedState);
                }
                mapControl.Main.EndTreeUpdate();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// This handler is wired to the cell-size box's Leave event, so the pixel size refreshes
        /// whenever focus moves away after typing.
        /// </summary>
        private void textBox_Leave(object sender, EventArgs e)
        {
            try
            {
                SetRasterSize();
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
            }
        }

        /// <summary>
        /// Resets the cell size to the map's own value. Setting Text raises TextChanged, which
        /// highlights this button.
        /// </summary>
        private void btn1x_Click(object sender, EventArgs e)
        {
            textBox_cellsize.Text = mapControl.MapInfo.CellSize.X.ToString(@"R");
            SetRasterSize();
        }

        /// <summary>
        /// Halves the map cell size, doubling the output resolution. For example, a map cell size
        /// of 10 gives 5.
        /// </summary>
        private void btn2x_Click(object sender, EventArgs e)
        {
            textBox_cellsize.Text = (mapControl.MapInfo.CellSize.X / 2d).ToString(@"R");
            SetRasterSize();
        }

        /// <summary>
        /// Quarters the map cell size. For example, 10 becomes 2.5, which gives four times as many
        /// pixels along each axis.
        /// </summary>
        private void btn4x_Click(object sender, EventArgs e)
        {
            textBox_cellsize.Text = (mapControl.MapInfo.CellSize.X / 4d).ToString(@"R");
            SetRasterSize();
        }

        /// <summary>
        /// Setting DialogResult lets the caller distinguish a cancel from a successful export.
        /// </summary>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The comparison is by text in the same round-trip format the presets write. A typed
        /// "10.0" therefore highlights nothing even when the map cell size is 10, because that
        /// formats as "10".
        /// </summary>
        private void textBox_cellsize_TextChanged(object sender, EventArgs e)
        {
            // All preset buttons are reset first. At most one is then highlighted, and a custom
            // value highlights none.
            btn1x.BackColor = this.BackColor;
            btn2x.BackColor = this.BackColor;
            btn4x.BackColor = this.BackColor;
            if (textBox_cellsize.Text == mapControl.MapInfo.CellSize.X.ToString(@"R"))
            {
                btn1x.BackColor = Color.DarkGray;
                return;
            }
            if (textBox_cellsize.Text == ((mapControl.MapInfo.CellSize.X / 2d).ToString(@"R")))
            {
                btn2x.BackColor = Color.DarkGray;
                return;
            }
            if (textBox_cellsize.Text == ((mapControl.MapInfo.CellSize.X / 4d).ToString(@"R")))
            {
                btn4x.BackColor = Color.DarkGray;
                return;
            }
        }

        /// <summary>
        /// A changed or cleared extent updates the size display. A null extent blanks it through
        /// SetRasterSize's catch.
        /// </summary>
        private void extentControl1_ExtentChanged(object sender, Extent? extent)
        {
            SetRasterSize();
        }

        /// <summary>
        /// The extension test ignores case. For example, "map.PNG" disables pyramids and enables
        /// transparency, while "map.mbtiles" disables pyramids but still allows transparency.
        /// </summary>
        private void textBox_file_TextChanged(object sender, EventArgs e)
        {
            string fname = textBox_file.Text;
            // An empty file name enables both checkboxes. Pyramids apply only to .tif and .img
            // targets, and transparency to anything except .jpg.
            checkBoxCreatePyramid.Enabled = string.IsNullOrEmpty(fname) ||
                                            fname.EndsWith(@".tif", StringComparison.InvariantCultureIgnoreCase) ||
                                            fname.EndsWith(@".img", StringComparison.InvariantCultureIgnoreCase);

            checkBoxTransparent.Enabled = string.IsNullOrEmpty(fname) ||
                                          !fname.EndsWith(@".jpg", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Child controls are disposed by the base Form. Only the components container is released
        /// here, and only when disposing explicitly.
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
        /// Builds every control, applies the localized layout from the form's resources, and wires
        /// the event handlers. Layout is suspended until all controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportMapForm));
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.label_cellsize = new System.Windows.Forms.Label();
            this.textBox_cellsize = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btn2x = new System.Windows.Forms.Button();
            this.btn4x = new System.Windows.Forms.Button();
            this.btn1x = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.textBox_rastersize = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.checkBoxDrawSelections = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_scaling = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
            this.checkBoxCreatePyramid = new System.Windows.Forms.CheckBox();
            this.checkBoxTransparent = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);

            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            this.textBox_file.TextChanged += new System.EventHandler(this.textBox_file_TextChanged);

            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);

            resources.ApplyResources(this.label_cellsize, "label_cellsize");
            this.label_cellsize.Name = "label_cellsize";

            resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
            this.textBox_cellsize.Name = "textBox_cellsize";
            this.textBox_cellsize.TextChanged += new System.EventHandler(this.textBox_cellsize_TextChanged);
            this.textBox_cellsize.Leave += new System.EventHandler(this.textBox_Leave);

            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;

            resources.ApplyResources(this.btn2x, "btn2x");
            this.btn2x.Name = "btn2x";
            this.btn2x.UseVisualStyleBackColor = true;
            this.btn2x.Click += new System.EventHandler(this.btn2x_Click);

            resources.ApplyResources(this.btn4x, "btn4x");
            this.btn4x.Name = "btn4x";
            this.btn4x.UseVisualStyleBackColor = true;
            this.btn4x.Click += new System.EventHandler(this.btn4x_Click);

            resources.ApplyResources(this.btn1x, "btn1x");
            this.btn1x.Name = "btn1x";
            this.btn1x.UseVisualStyleBackColor = true;
            this.btn1x.Click += new System.EventHandler(this.btn1x_Click);

            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";

            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);

            resources.ApplyResources(this.textBox_rastersize, "textBox_rastersize");
            this.textBox_rastersize.Name = "textBox_rastersize";
            this.textBox_rastersize.ReadOnly = true;

            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";

            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";

            resources.ApplyResources(this.checkBoxDrawSelections, "checkBoxDrawSelections");
            this.checkBoxDrawSelections.Name = "checkBoxDrawSelections";
            this.checkBoxDrawSelections.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            resources.ApplyResources(this.textBox_scaling, "textBox_scaling");
            this.textBox_scaling.Name = "textBox_scaling";

            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";

            this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            this.extentControl1.ExtentChanged += new QUARONEX.LibViewer.Controls.ExtentControl.ExtentChangedEventHandler(this.extentControl1_ExtentChanged);

            resources.ApplyResources(this.checkBoxCreatePyramid, "checkBoxCreatePyramid");
            this.checkBoxCreatePyramid.Name = "checkBoxCreatePyramid";
            this.checkBoxCreatePyramid.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.checkBoxTransparent, "checkBoxTransparent");
            this.checkBoxTransparent.Name = "checkBoxTransparent";
            this.checkBoxTransparent.UseVisualStyleBackColor = true;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxTransparent);
            this.Controls.Add(this.checkBoxCreatePyramid);
            this.Controls.Add(this.extentControl1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_scaling);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxDrawSelections);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBox_rastersize);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btn2x);
            this.Controls.Add(this.btn4x);
            this.Controls.Add(this.btn1x);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label_cellsize);
            this.Controls.Add(this.textBox_cellsize);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportMapForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label_cellsize;
        private System.Windows.Forms.TextBox textBox_cellsize;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btn2x;
        private System.Windows.Forms.Button btn4x;
        private System.Windows.Forms.Button btn1x;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_cancel;
        /// <summary>
        /// Read-only display written only by SetRasterSize. Its text is never parsed back.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_rastersize;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox checkBoxDrawSelections;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Holds the symbol scaling as a percentage. The start handler divides it by 100 and
        /// multiplies the result by 96 to get the drawing DPI.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_scaling;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Source of the export extent. Its ExtentChanged event keeps the pixel-size display
        /// current.
        /// </summary>
        private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
        /// <summary>
        /// Hidden unless the AddData extension is enabled, and enabled only for .tif, .img or empty
        /// file names. Its value is overridden to true for MBTiles.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxCreatePyramid;
        /// <summary>
        /// Honoured only while enabled, so a box ticked before switching the target to .jpg is
        /// ignored.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxTransparent;
    }
}
