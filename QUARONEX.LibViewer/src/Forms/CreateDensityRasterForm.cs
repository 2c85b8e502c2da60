/*
 * Builds a raster whose cells count the features of one chosen layer that touch them, through a
 * dialog that collects the layer, output path, extent and cell size. Choosing a layer through
 * setFeatureLayer fills in a suggested cell size and the layer's extent, and each change to either
 * refreshes the read-only size preview. Starting a run checks the inputs, locks the viewer,
 * creates a zeroed raster on disk and fills it in one of two ways. One way tests every pixel
 * square against every feature; the other rasterizes each feature once as area, points or line.
 * The featLayer field is the shared state between selection and the run, and the run optionally
 * adds the finished file back to the map as a layer.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

/// <summary>
/// Dialog that counts, for each cell of a new UInt32 raster, how many features of the chosen layer
/// touch it, and writes the result to a file.
/// </summary>
public class CreateDensityRasterForm : Form
{
    /// <summary>
    /// Supplies the viewer lock, drawing suspension, spatial reference, settings and the layer list
    /// the new raster is added to.
    /// </summary>
    private readonly MapViewerManager main;
    /// <summary>
    /// Stays null until setFeatureLayer accepts a layer that has at least one feature;
    /// button_start_Click refuses to run while it is null.
    /// </summary>
    private FeatureLayer? featLayer;
    /// <summary>The required designer variable.</summary>
    private System.ComponentModel.IContainer? components = null;
    /// <summary>
    /// Controls below are created and wired in InitializeComponent, so they are non-null only after
    /// the constructor has called it.
    /// </summary>
    private Button button_start;
    private Label lblCellSize;
    private TextBox textBox_cellsize;
    private Button btnShowHelp;
    private Button button_browse;
    private Label label2;
    private TextBox textBox_file;
    private TextBox txtRasterSize;
    private Button button_cancel;
    private Panel panel_custcellsize;
    private Label label4;
    private Label label5;
    private TextBox textBox_SelectedLayer;
    private Button button_SelectLayer;
    private Label label1;
    private Label label8;
    /// <summary>
    /// Enabled only while the selected layer is a polygon layer; it switches the fill to the
    /// per-pixel overlap test.
    /// </summary>
    private CheckBox checkBox_CountFullPixelExtent;
    /// <summary>
    /// Provides the output extent; its ExtentChanged event refreshes the size preview.
    /// </summary>
    private ExtentControl extentControl1;

    public CreateDensityRasterForm(MapViewerManager main)
    {
        this.main = main;
        // Must run before extentControl1.Initialize below, because that control is only created
        // here.
        InitializeComponent();
        this.FixDpiScalingIssues();
        // Initialize Extent control
        extentControl1.Initialize(this.main);
        // Initialize Help
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
    }
    /// <summary>
    /// Preview of the output size. Any parse failure, or a missing extent, clears the text instead
    /// of raising.
    /// </summary>
    private void computeRasterSize()
    {
        try
        {
            // GetExtent may return null; ext.Value then throws and the catch clears the preview.
            var ext = extentControl1.GetExtent();
            double c_size = double.Parse(textBox_cellsize.Text);
            // The +.99 rounds a partial cell up unless it is under 1% of a cell. For example, 1000
            // / 300 = 3.33 gives 4 columns. Max keeps at least one. This must match the formula in
            // button_start_Click.
            int w = Math.Max(1, (int)(ext.Value.Width / c_size + .99));
            int h = Math.Max(1, (int)(ext.Value.Height / c_size + .99));
            // For example, a 1000 by 600 extent with cell size 300 shows "4x2".
            txtRasterSize.Text = w + "x" + h;
        }
        catch { txtRasterSize.Text = null; }
    }
    /// <summary>
    /// The browsed path replaces the text only when non-empty, so cancelling the save dialog keeps
    /// the previous path.
    /// </summary>
    private void button_browse_Click(object sender, EventArgs e)
    {
        string outputFile = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "Density",
            [featLayer!]);
        if (!string.IsNullOrEmpty(outputFile))
            textBox_file.Text = outputFile;
    }
    /// <summary>
    /// Inputs are checked in this order: layer, file path, removal of old output, extent, cell
    /// size. Each failure shows a message and returns before the viewer lock is taken. Old output
    /// is already removed by the time the extent and cell size are checked.
    /// </summary>
    private void button_start_Click(object sender, EventArgs e)
    {
        if (featLayer == null)
        {
            MessageBoxEx.Show(ResLibViewerStrings.Select_Layer, Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Error);
            return;
        }
        if (string.IsNullOrEmpty(textBox_file.Text))
        {
            MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Error);
            return;
        }

        try
        {
            // Existing output is removed first. If that fails, the file is taken as locked and
            // nothing is written.
            FileHelpers.DeleteRasterFiles(textBox_file.Text);
        }
        catch
        {
            MessageBoxEx.Show(String.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Warning);
            return;
        }
        // Check extent
        Extent extent;
        try
        {
            // A null extent makes .Value throw, which is reported as an invalid extent.
            extent = extentControl1.GetExtent()!.Value;
        }
        catch
        {
            MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Error);
            return;
        }

        double cell_size;
        // Check sizes
        try
        {
            // Parsed with the current culture, matching how setFeatureLayer writes the suggested
            // value; unparsable text throws and lands in the catch.
            cell_size = double.Parse(textBox_cellsize.Text);
            // Zero or negative sizes are rejected so the width and height divisions stay finite.
            if (cell_size <= 0)
                throw new Exception();
        }
        catch
        {
            MessageBoxEx.Show(ResLibViewerStrings.Invalid_Cellsize_entered, Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Error);
            return;
        }

        // Read once here so the raster file and the layer added afterwards use the same path.
        string filename = textBox_file.Text;
        // Paired with ExitLock and ResumeDrawing in the finally block, so every return and
        // exception path releases them.
        main.SuspendDrawing();
        main.EnterLock();
        try
        {
            // Start processing
            using (var process = ProcessInfo.Create(out var processInfo, Text, null, null, null, LogLevel.Trace, null))
            using (var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Create_Interpolated_Raster))
            {
                // Create Raster
                int width = Math.Max(1, (int)(extent.Width / cell_size + .99));
                // Example with cell size 10: a width of 1000 gives 100 + .99 = 100.99, truncated
                // to 100, while a height of 1000.5 gives 101.04, truncated to 101.
                int height = Math.Max(1, (int)(extent.Height / cell_size + .99));

                // uint.MaxValue is reserved as the null value, so the counts live below it.
                RasterInformation rinfo = new(width, height, RasterPixelType.PT_ULONG,
                    uint.MaxValue, 1, extent.Min,
                    new DVector2(cell_size, cell_size),
                    main.SpatialReference);
                // Declared inside the using block, so the raster and its pixels are disposed
                // before the file is reopened as a layer below.
                using var raster = RasterCreator.CreateRaster(filename, rinfo);
                // Every cell starts at zero, so cells touched by no feature end up as 0 rather
                // than the null value.
                raster[0].SetAllTo(processInfo.NoProgressBars(), 0);

                // Create image pixels
                using var dat = ((IBand<uint>)raster[0]).GetPixels();
                // Fill image
                if (checkBox_CountFullPixelExtent.Checked && featLayer!.ShapeType == GeometryType.Polygon)
                {
                    // Each pixel tests every feature, so the work grows with cells times features;
                    // progress is reported once per row.
                    for (int y = 0; y < raster.Height; ++y)
                    {
                        for (int x = 0; x < raster.Width; ++x)
                        {
                            // Make polygon of current pixel
                            var mapPixel = raster.PixelToMap(x, y);
                            // One-cell square centred on the mapped pixel position.
                            DMultiPolygon pixelPoly = new(new Extent(mapPixel.X - cell_size / 2, mapPixel.Y - cell_size / 2, mapPixel.X + cell_size / 2, mapPixel.Y + cell_size / 2), raster.SpatRef);

                            foreach (FeatureRow fr in featLayer)
                            {
                                // A feature adds at most one to a pixel however it overlaps it.
                                if (GeometryOperator.Overlaps(pixelPoly, fr.Geometry))
                                {
                                    // x and y come from the loop bounds, so they always lie inside
                                    // the raster.
                                    dat.GetDangerousRefValueUnsafe(x, y) = dat.GetDangerousRefValueUnsafe(x, y) + 1;
                                }
                            }
                        }
                        // The fraction reaches (Height - 1) / Height on the last row, not 1.
                        pb?.SetProgress((double)y / raster.Height);
                    }
                }
                else
                {
                    // Feature counter, used only for progress.
                    double cell = 0;

                    // get polygon cuts
                    List<double> cuts = new List<double>();
                    // A feature is tried as area, point and line in turn. Each conversion that
                    // returns non-null adds its own counts.
                    foreach (FeatureRow fr in featLayer!)
                    {
                        // Area
                        var mpolygon = fr.Geometry.ToMultiPolygon(true);
                        // mpolygon is null when the geometry has no area form, and the scanline
                        // fill is then skipped.
                        if (mpolygon != null)
                        {
                            var idxExtent = raster.getRelevantPixelRange(fr.Geometry.Extent);

                            // The row range is inclusive at both ends.
                            for (int row = idxExtent.Start.Y; row <= idxExtent.End.Y; row++)
                            {
                                cuts.Clear();
                                // Scanline fill: the sorted cuts of the row's map Y pair up as
                                // inside spans. An odd trailing cut is skipped by the Count - 1
                                // bound.
                                mpolygon.getCutsAtY(ref cuts, raster.PixelToMapY(row));
                                // Pairing only works on ascending cuts, because entry and exit
                                // crossings must follow each other.
                                cuts.Sort();

                                // For example, cuts [2.0, 5.0, 8.0] give Count - 1 = 2, so only
                                // the pair (2.0, 5.0) is filled.
                                for (int i = 0; i < cuts.Count - 1; i += 2)
                                {
                                    // make indices
                                    int colMin = (int)Math.Ceiling(raster.MapToDPixelX(cuts[i]));
                                    // A span starting right of the image is dropped, and one
                                    // starting left is clipped to column 0.
                                    if (colMin < 0)
                                        colMin = 0;
                                    else if (colMin >= raster.Width)
                                        continue;

                                    // Floor takes the last column at or left of the right cut;
                                    // with 5.7 the span above covers columns 3 to 5.
                                    int colMax = (int)Math.Floor(raster.MapToDPixelX(cuts[i + 1]));
                                    // A span ending left of the image is dropped, and one ending
                                    // right is clipped to the last column.
                                    if (colMax < 0)
                                        continue;
                                    if (colMax >= raster.Width)
                                        colMax = raster.Width - 1;

                                    // When both cuts fall between the same two column positions,
                                    // colMin exceeds colMax and the span adds nothing.
                                    for (int col = colMin; col <= colMax; ++col)
                                    {
                                        dat.GetDangerousRefValueUnsafe(col, row) = dat.GetDangerousRefValueUnsafe(col, row) + 1;
                                    }
                                }
                            }
                        }

                        // Point
                        var mpoint = fr.Geometry.ToMultiPoint(true);
                        if (mpoint != null)
                        {
                            // Each point adds separately, so two points in one cell add 2 to it.
                            foreach (var vec in mpoint.Points)
                            {
                                // Fractional pixel coordinates. The test below accepts X from
                                // -0.51 to Width - 0.49, so with Width 10 the range is -0.51 to
                                // 9.51.
                                var pix = raster.MapToDPixel(vec);
                                // pixel is outside image -> ignore
                                if (pix.X < -.51 || pix.X > raster.Width - .49 || pix.Y < -.51 || pix.Y > raster.Height - .49)
                                    continue;

                                // Clamping makes the coordinates non-negative, so the (int)(x +
                                // .5) below rounds to the nearest pixel instead of truncating
                                // toward zero.
                                if (pix.X < 0)
                                    pix.X = 0;
                                if (pix.Y < 0)
                                    pix.Y = 0;
                                // After clamping, 9.51 becomes 9, and 9 + .5 truncates back to
                                // column 9, so the index stays in range.
                                if (pix.X > raster.Width - 1)
                                    pix.X = raster.Width - 1;
                                if (pix.Y > raster.Height - 1)
                                    pix.Y = raster.Height - 1;
                                dat.GetDangerousRefValue((int)(pix.X + .5), ((int)(pix.Y + .5))) =
                                    dat.GetDangerousRefValue((int)(pix.X + .5), (int)(pix.Y + .5)) + 1;
                            }
                        }

                        // Polyline
                        var pline = fr.Geometry.ToPolyline(true);
                        // pline is null when the geometry has no line form.
                        if (pline != null)
                        {
                            // Every pixel index yielded for the line adds one to that cell.
                            foreach (var idx in raster.GetPixelsAlongLine(pline))
                            {
                                dat.GetDangerousRefValue(idx.X, idx.Y) = dat.GetDangerousRefValue(idx.X, idx.Y) + 1;
                            }
                        }
                        // Progress is per feature, not per row.
                        pb?.SetProgress(cell++ / featLayer.FeatureCount);
                    }
                }
            }

            ///////////////////////////////////////
            // Add Raster
            ///////////////////////////////////////

            if (MessageBoxEx.Show(ResLibViewerStrings.Add_Layer_to_map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) ==
                MessageBoxExResult.Yes)
            {

                // Runs after the using block above has closed, so the file is read back from disk
                // as written.
                var rlay = RasterLayer.CreateRasterLayer(filename, main);
                // The new layer shows the counts with the green-red ramp, stretched from minimum
                // to maximum.
                rlay.ColorRamp = ColorRampManager.Default.CheckColorRampName("green-red");
                rlay.StretchType = StretchType.MinMax;
                rlay.UpdatePropertyVisibility();
                // Only reached when the user answers Yes; otherwise the file stays on disk without
                // a layer.
                main.AddLayers(rlay);
            }

            // Without this setting the dialog stays open after success; the return inside try
            // still runs the finally block.
            if (main.OtherSettings.CloseToolWindowsOnSuccess)
                Close();
            return;
        }
        catch (Exception exc)
        {
            // Errors are only logged, and the dialog stays open so the run can be retried.
            GlobalLog.LogError(exc);
            return;
        }
        finally
        {
            // Released in reverse order of acquisition: the lock first, then drawing.
            main.ExitLock();
            main.ResumeDrawing();
        }
    }

    /// <summary>
    /// Wired to the cell size box's TextChanged, so each keystroke refreshes the preview.
    /// </summary>
    private void rasterSize_Changed(object sender, EventArgs e)
    {
        computeRasterSize();
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        // Closing with Cancel leaves any file written by an earlier run in place.
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void button_SelectLayer_Click(object sender, EventArgs e)
    {
        // Builds a layer tree from the map's layer group, filtered by a classifier for feature
        // layers.
        var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
            new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.FeatureLayerClassifier());
        var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, featLayer);

        // Anything but OK keeps the current selection unchanged.
        if (GuiHelpers.ShowDialogEx(dlg) != DialogResult.OK)
            return;
        // The as cast yields null for any other object, and setFeatureLayer then clears the
        // selection.
        setFeatureLayer(dlg.SelectedObject as FeatureLayer);
    }

    private void setFeatureLayer(FeatureLayer? layer)
    {
        // State is reset before validation, so rejecting an empty layer leaves no layer selected
        // and the full-extent option off.
        featLayer = null;
        textBox_SelectedLayer.Text = "";
        checkBox_CountFullPixelExtent.Enabled = false;
        checkBox_CountFullPixelExtent.Checked = false;
        if (layer != null)
        {
            // A layer without features is refused, leaving nothing selected after the reset above.
            if (layer.FeatureCount == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, MessageBoxExButtons.OK,
                    MessageBoxExIcon.Information);
                return;
            }

            featLayer = layer;
            textBox_SelectedLayer.Text = layer.NameInTOC;
            // Only polygon layers can use the per-pixel overlap mode.
            checkBox_CountFullPixelExtent.Enabled = featLayer.ShapeType == GeometryType.Polygon;
            var ext = layer.FullExtent;
            // Suggests about 100 cells along the longer side of the layer. For example, 5230 / 100
            // = 52.3 before GetNiceNumber.
            double cellsize =
                MiscHelpers.GetNiceNumber(Math.Max(ext.Width, ext.Height) / 100, 2);
            // The current culture is used to match double.Parse, which reads the box back with the
            // current culture.
            textBox_cellsize.Text = cellsize.ToString(CultureInfo.CurrentCulture);
            // Set ExtentControl defaults and update values
            extentControl1.DefaultExtent = ext;
            // Setting the cell size text above already raised TextChanged, which computed the
            // preview against the extent current at that moment.
            extentControl1.SetExtent(extentControl1.DefaultExtent);
        }
    }

    private void extentControl1_ExtentChanged(object sender, Extent? extent)
    {
        computeRasterSize();
    }

    /// <summary>
    /// The components container is disposed only on an explicit Dispose, not during finalization.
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
    /// Creates every control, applies the resource values for each one, and wires the handlers: the
    /// start, browse, cancel and select buttons, the cell size TextChanged event and the extent
    /// control's ExtentChanged event.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateDensityRasterForm));
        this.button_start = new System.Windows.Forms.Button();
        this.lblCellSize = new System.Windows.Forms.Label();
        this.textBox_cellsize = new System.Windows.Forms.TextBox();
        this.btnShowHelp = new System.Windows.Forms.Button();
        this.button_browse = new System.Windows.Forms.Button();
        this.label2 = new System.Windows.Forms.Label();
        this.textBox_file = new System.Windows.Forms.TextBox();
        this.txtRasterSize = new System.Windows.Forms.TextBox();
        this.button_cancel = new System.Windows.Forms.Button();
        this.panel_custcellsize = new System.Windows.Forms.Panel();
        this.label4 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
        this.button_SelectLayer = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.label8 = new System.Windows.Forms.Label();
        this.checkBox_CountFullPixelExtent = new System.Windows.Forms.CheckBox();
        this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
        this.panel_custcellsize.SuspendLayout();
        this.SuspendLayout();
        // 
        // button_start
        // 
        resources.ApplyResources(this.button_start, "button_start");
        this.button_start.Name = "button_start";
        this.button_start.UseVisualStyleBackColor = true;
        this.button_start.Click += new System.EventHandler(this.button_start_Click);
        // 
        // lblCellSize
        // 
        resources.ApplyResources(this.lblCellSize, "lblCellSize");
        this.lblCellSize.Name = "lblCellSize";
        // 
        // textBox_cellsize
        // 
        resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
        this.textBox_cellsize.Name = "textBox_cellsize";
        this.textBox_cellsize.TextChanged += new System.EventHandler(this.rasterSize_Changed);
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
        // button_browse
        // 
        resources.ApplyResources(this.button_browse, "button_browse");
        this.button_browse.Name = "button_browse";
        this.button_browse.UseVisualStyleBackColor = true;
        this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // textBox_file
        // 
        resources.ApplyResources(this.textBox_file, "textBox_file");
        this.textBox_file.Name = "textBox_file";
        // 
        // txtRasterSize
        // 
        resources.ApplyResources(this.txtRasterSize, "txtRasterSize");
        this.txtRasterSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
        this.txtRasterSize.Name = "txtRasterSize";
        this.txtRasterSize.ReadOnly = true;
        // 
        // button_cancel
        // 
        resources.ApplyResources(this.button_cancel, "button_cancel");
        this.button_cancel.Name = "button_cancel";
        this.button_cancel.UseVisualStyleBackColor = true;
        this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
        // 
        // panel_custcellsize
        // 
        resources.ApplyResources(this.panel_custcellsize, "panel_custcellsize");
        this.panel_custcellsize.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panel_custcellsize.Controls.Add(this.label4);
        this.panel_custcellsize.Controls.Add(this.textBox_cellsize);
        this.panel_custcellsize.Controls.Add(this.lblCellSize);
        this.panel_custcellsize.Name = "panel_custcellsize";
        // 
        // label4
        // 
        resources.ApplyResources(this.label4, "label4");
        this.label4.Name = "label4";
        // 
        // label5
        // 
        resources.ApplyResources(this.label5, "label5");
        this.label5.Name = "label5";
        // 
        // textBox_SelectedLayer
        // 
        this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
        resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
        this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
        this.textBox_SelectedLayer.ReadOnly = true;
        // 
        // button_SelectLayer
        // 
        this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
        resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
        this.button_SelectLayer.Name = "button_SelectLayer";
        this.button_SelectLayer.UseVisualStyleBackColor = true;
        this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // label8
        // 
        resources.ApplyResources(this.label8, "label8");
        this.label8.Name = "label8";
        // 
        // checkBox_CountFullPixelExtent
        // 
        resources.ApplyResources(this.checkBox_CountFullPixelExtent, "checkBox_CountFullPixelExtent");
        this.checkBox_CountFullPixelExtent.Name = "checkBox_CountFullPixelExtent";
        this.checkBox_CountFullPixelExtent.UseVisualStyleBackColor = true;
        // 
        // extentControl1
        // 
        this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        resources.ApplyResources(this.extentControl1, "extentControl1");
        this.extentControl1.Name = "extentControl1";
        this.extentControl1.ExtentChanged += new QUARONEX.LibViewer.Controls.ExtentControl.ExtentChangedEventHandler(this.extentControl1_ExtentChanged);
        // 
        // CreateDensityRasterForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.extentControl1);
        this.Controls.Add(this.checkBox_CountFullPixelExtent);
        this.Controls.Add(this.label8);
        this.Controls.Add(this.textBox_SelectedLayer);
        this.Controls.Add(this.button_SelectLayer);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.txtRasterSize);
        this.Controls.Add(this.panel_custcellsize);
        this.Controls.Add(this.button_cancel);
        this.Controls.Add(this.button_browse);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.textBox_file);
        this.Controls.Add(this.btnShowHelp);
        this.Controls.Add(this.button_start);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "CreateDensityRasterForm";
        this.panel_custcellsize.ResumeLayout(false);
        this.panel_custcellsize.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
