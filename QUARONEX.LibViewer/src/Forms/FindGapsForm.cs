/*
 * Finds areas that a set of polygon layers leaves uncovered and saves them as a new polygon file
 * that is added to the map. The layer picker handlers fill featLayers and frameLayer, and the
 * CheckedChanged handlers keep the frame controls enabled to match the chosen options. The start
 * handler reads that shared state together with the control values. It checks the input, deletes
 * any existing output, and builds an optional frame hull. It then unions the input polygons and
 * turns either the frame minus the union, or the union's holes, into gaps that it writes to the
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Nothing computed is kept between runs; each click on start rebuilds the hull, union and gaps
    /// from the current controls and the two layer fields.
    /// </summary>
    public class FindGapsForm : Form
    {
        /// <summary>
        /// Null until a layer is chosen in the frame picker; it can hold a feature, rectangle or
        /// polygon layer, and only layer mode checks it for null.
        /// </summary>
        private BaseLayer frameLayer;
        /// <summary>
        /// Supplies the layer tree, spatial references and settings, and receives the finished gap
        /// layer.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Replaced as a whole by setFeatureLayer; while it is empty the start button only shows
        /// the input warning.
        /// </summary>
        private readonly List<FeatureLayer> featLayers = [];

        /// <summary>
        /// InitializeComponent does not assign this, so it stays null unless set elsewhere, and
        /// Dispose skips it when null.
        /// </summary>
        private IContainer components;
        private Button button_start;
        private Label label1;
        private Button btnShowHelp;
        private Button button_browse;
        private Label label2;
        private TextBox textBox_file;
        private Button button_SelectLayer;
        private TextBox textBox_SelectedLayer;
        private Button button_cancel;
        private Button buttonSelectFrameLayer;
        private TextBox textBoxFrameLayer;
        private CheckBox checkBoxSelectedInputFeatures;
        private CheckBox checkBoxSelectedFrameFeatures;
        private CheckBox checkBoxFrame;
        private ExtentControl extentControl1;
        private RadioButton radioButtonFrameLayer;
        private RadioButton radioButtonFrameExtent;
        private Panel panel1;

        /// <summary>
        /// The order matters: the controls exist only after InitializeComponent, and main must be
        /// assigned before the extent control receives it.
        /// </summary>
        public FindGapsForm(MapViewerManager main)
        {
            this.InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            // Passes the map manager and three null arguments; the extent it returns is read by
            // the start handler in extent mode.
            extentControl1.Initialize(this.main, null, null, null);
            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            string ret = BrowseHelpers.BrowseSaveVector(this.main, "VectorChecksOutput", "Gaps");
            // A null or empty result, such as a cancelled dialog, leaves any earlier path in
            // place.
            if (!string.IsNullOrEmpty(ret))
            {
                textBox_file.Text = ret;
            }
        }

        /// <summary>
        /// The checks run first: layers and frame, then the output path, then clearing the old
        /// file. The geometry work follows inside one try block, so a failure at any later step
        /// ends the run the same way.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            // A frame is required only when the frame checkbox is on, and only for the chosen
            // mode: a layer in layer mode, an extent in extent mode.
            if (featLayers.Count == 0 || (checkBoxFrame.Checked && ((radioButtonFrameLayer.Checked && frameLayer == null) ||
                (radioButtonFrameExtent.Checked && extentControl1.GetExtent() == null))))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text);
                return;
            }

            // Only an empty path is rejected here; other problems with the path show up later, in
            // DeleteShapeFile or when the table is created.
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text);
                return;
            }

            try
            {
                // An existing output file is removed before any processing. If that fails, the run
                // stops so the result is never written over a file that is still in use.
                FileHelpers.DeleteShapeFile(textBox_file.Text);
            }
            catch
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            try
            {
                // The progress bar is optional because Pbc may be null; the marquee style shows
                // activity without a percentage.
                using (ProcessInfo.Create(out var processInfo, this.Text))
                using (processInfo.Pbc?.Create(this.Text, ProgressStyle.Marquee))
                {
                    // The hull stays null and the extent empty unless a frame produces polygons;
                    // both nulls later select hole-only gap detection and unfiltered input.
                    DMultiPolygon? extentProcessHull = null;
                    // Extent.Empty together with its isEmpty flag is what the input loop reads as
                    // "no spatial filter".
                    var updateExtent = Extent.Empty;
                    if (this.checkBoxFrame.Checked)
                    {
                        if (this.radioButtonFrameLayer.Checked)
                        {
                            var polys = new List<DSinglePolygon>();
                            // A frame layer of any other kind matches none of these branches, so
                            // polys stays empty and no frame is applied.
                            if (this.frameLayer is FeatureLayer frameFeatureLayer)
                            {
                                // With the checkbox off, the layer itself is enumerated, so every
                                // feature is used.
                                var rows = checkBoxSelectedFrameFeatures.Checked ? frameFeatureLayer.SelectedFeatures : frameFeatureLayer as IEnumerable<FeatureRow>;
                                foreach (var row in rows!)
                                {
                                    if (row.Geometry is DMultiPolygon mpoly)
                                    {
                                        polys.AddRange(mpoly.Polygons);
                                    }
                                    else if (row.Geometry is DSinglePolygon polygon)
                                    {
                                        polys.Add(polygon);
                                    }
                                }
                            }
                            else if (this.frameLayer is RectangleLayer rectangleLayer)
                            {
                                polys.AddRange(rectangleLayer.GetPolygon().Polygons);
                            }
                            else if (this.frameLayer is PolygonLayer polygonLayer)
                            {
                                polys.AddRange(((DMultiPolygon)polygonLayer.Geometry).Polygons);
                            }
                            // If the frame yields no polygons, for example when nothing is
                            // selected in it, extentProcessHull stays null and the search runs as
                            // if no frame were set.
                            if (polys.Count > 0)
                            {
                                // The union merges overlapping frame parts into one outline, so
                                // the later difference is taken against a single shape; for
                                // example, two overlapping selected squares become one L-shaped or
                                // rectangular hull.
                                extentProcessHull = GeometryOperator.ComputeUnionCascaded(polys, GeoOpCheckMode.Nothing);
                                updateExtent = extentProcessHull.Extent;
                            }
                        }
                        else
                        {
                            // The typed extent becomes a rectangular hull in the map's spatial
                            // reference.
                            extentProcessHull = new DMultiPolygon(extentControl1.GetExtent()!.Value, this.main.SpatialReference);
                            updateExtent = extentProcessHull.Extent;
                        }
                    }

                    // Parts of multipolygons from all input layers are gathered into one flat
                    // list, so the union treats every part the same way regardless of which layer
                    // or feature it came from.
                    var polys2 = new List<DSinglePolygon>();
                    foreach (var layer in featLayers)
                    {
                        // The selected-only option applies to every input layer alike; a layer
                        // with nothing selected adds no polygons.
                        var rows = checkBoxSelectedInputFeatures.Checked ? layer.SelectedFeatures : layer as IEnumerable<FeatureRow>;
                        foreach (var row in rows!)
                        {
                            // The filter tests against updateExtent, the frame's bounding extent,
                            // not the frame shape, so features outside the frame but inside its
                            // extent still join the union. An empty extent means no spatial
                            // filter.
                            if (row.Geometry is not null && (updateExtent.isEmpty || row.Geometry.HitTest(updateExtent)))
                            {
                                if (row.Geometry is DMultiPolygon mpoly)
                                {
                                    polys2.AddRange(mpoly.Polygons);
                                }
                                else if (row.Geometry is DSinglePolygon polygon)
                                {
                                    polys2.Add(polygon);
                                }
                            }
                        }
                    }
                    // A null union leaves gaps empty, which reports "no gaps" instead of failing.
                    DMultiPolygon result = GeometryOperator.ComputeUnionCascaded(polys2, GeoOpCheckMode.Nothing);

                    // Each entry becomes one output feature.
                    List<DMultiPolygon> gaps = [];

                    if (result is not null)
                    {
                        // Example: the frame is the square 0..10 by 0..10, and the inputs cover
                        // the bands y 0..6 and y 7..10 across the full width. The difference is
                        // the strip y 6..7, which becomes one gap. Without a frame the same union
                        // has no hole, so nothing is found.
                        if (extentProcessHull is not null)
                        {
                            // With a frame, every part of the frame that the inputs leave
                            // uncovered becomes a gap, including strips along the frame's edge
                            // that no hole encloses.
                            var r = GeometryOperator.ComputeDifference(extentProcessHull, result);
                            var pc = DGeometry.GetPolygonComponents(r);
                            // When the difference has no polygon components, for example because
                            // the inputs cover the whole frame, gaps stays empty.
                            if (pc is not null)
                            {
                                // Each component of the difference becomes a separate feature in
                                // the output.
                                gaps.AddRange(pc.Polygons.Select(p => new DMultiPolygon(p)));
                            }
                        }
                        else
                        {
                            // Example: a union polygon with outer ring 0..10 and an inner ring
                            // 4..6 gives exactly one gap, the 4..6 square.
                            foreach (var p in result.Polygons)
                            {
                                foreach (var inner in p.InRings)
                                {
                                    // Without a frame, only holes fully enclosed by the union
                                    // count as gaps. Each inner ring is reversed so it can stand
                                    // as the outer ring of its own polygon. Open space outside the
                                    // union's outer boundary is never reported.
                                    gaps.Add(new DMultiPolygon(new DSinglePolygon(inner.getReversedRing())));
                                }
                            }
                        }
                    }

                    // Gaps is empty either when the input union is null or when the frame or hole
                    // step produced nothing.
                    if (gaps.Count == 0)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.No_gaps_found_, this.Text, icon: MessageBoxExIcon.Information);
                        // The close-on-success setting also applies when nothing was found.
                        if (main.OtherSettings.CloseToolWindowsOnSuccess)
                        {
                            this.Close();
                        }
                        return;
                    }

                    // Column definitions for the new table.
                    var dataColumns = new List<DataColumn>();
                    // Both attribute columns are created, but the loop below sets only geometry.
                    dataColumns.Add(DataTableHelpers.CreateColumn("Checked", typeof(string), null, true, 50));
                    dataColumns.Add(DataTableHelpers.CreateColumn(LibGo.Data.Feature.SpecialColumns.SpecialColumnNames.GetDefault(LibGo.Data.Feature.SpecialColumns.SpecialColumnNamesDefaultsType.Shapefile, LibGo.Data.Feature.SpecialColumns.SpecialColumn.Polygon_Area), typeof(double), null, true));
                    // The loader is created from the output path, and the same data-layer spatial
                    // reference is passed in both spatial reference positions.
                    var table = FeatureTableLoader.CreateLoader(textBox_file.Text)
                                                .CreateNew(GeometryType.Polygon, false, dataColumns,
                                                    this.main.DataLayerSpatialReference,
                                                    this.main.DataLayerSpatialReference);
                    // Editing must be started before features can be created and attached.
                    table.StartEditing();
                    foreach (var g in gaps)
                    {
                        table.CreateAndAttachNewFeature().Geometry = g;
                    }
                    // Stopping the edit with true commits the features to the file before the
                    // layer is built from it.
                    table.StopEditing(ProcessInfo.NoDialog, true);
                    // The layer is named after the file name without its extension; for example,
                    // "Gaps.shp" becomes "Gaps".
                    var lyr = FeatureLayer.CreateFromTable(table, this.main, Path.GetFileNameWithoutExtension(textBox_file.Text));
                    this.main.AddLayers(lyr);
                    // The dialog closes only after the layer has been added; if the setting is
                    // off, it stays open for another run.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    {
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; no message is shown and the dialog stays open.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// The candidates come from main.LayerGroup, while the frame picker below starts from
        /// main.RootLayer.
        /// </summary>
        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only polygon feature layers are offered, with 1 to 100 picks, and the current list
            // is preselected.
            var lyrs = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new PolygonFeatureLayerClassifier());
            using var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, lyrs, SelectFromTreeMode.Multiple, 1, 100, featLayers.ToArray());
            // Any result other than OK keeps the current input list unchanged.
            if (frm.ShowDialogEx() == DialogResult.OK)
            {
                setFeatureLayer(frm.SelectedObjects!);
            }
        }

        /// <summary>
        /// Rebuilds both the list and the textbox from scratch, so layers from an earlier pick that
        /// are not picked again are dropped. Cast throws if any object is not a FeatureLayer.
        /// </summary>
        private void setFeatureLayer(object[] layers)
        {
            featLayers.Clear();
            this.textBox_SelectedLayer.Text = "";

            foreach (FeatureLayer item in layers.Cast<FeatureLayer>())
            {
                // The spatial reference mismatch only triggers a warning; the layer is still
                // added. The saved response can suppress the box on later runs.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(this.main.DataLayerSpatialReference, item.SpatialReference))
                {
                    // The answer from this dialog is not read; it only informs the user.
                    var messageBox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.TopologyInDifferentSpatRefWarning);
                    messageBox.AllowSaveResponse = true;
                    messageBox.UseSavedResponse = true;
                    messageBox.Text = ResLibViewerStrings.TopologyInDifferentSpatRefWarning;
                    messageBox.Icon = MessageBoxExIcon.Question;
                    messageBox.Caption = this.Text;
                    messageBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    messageBox.ShowDialog();
                }
                // Every name, including the last, is followed by "; ".
                this.textBox_SelectedLayer.Text += item.NameInTOC + "; ";
                featLayers.Add(item);
            }
            // Repaints the form so the updated layer text is shown.
            base.Refresh();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close lets a caller that showed the form modally see
            // Cancel.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Wired to checkBoxFrame. Disabling panel1 disables every frame control inside it at once,
        /// whatever each control's own Enabled value is.
        /// </summary>
        private void checkBoxFrameLayer_CheckedChanged(object sender, EventArgs e)
        {
            panel1.Enabled = this.checkBoxFrame.Checked;
            // Reuses the radio handler so the frame controls follow both the checkbox and the
            // chosen mode.
            this.radioButtonFrameLayer_CheckedChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// The tree shows only layers this predicate accepts: polygon or multipolygon feature
        /// layers, polygon layers and rectangle layers.
        /// </summary>
        private void buttonSelectFrameLayer_Click(object sender, EventArgs e)
        {
            // The accepted layer kinds match the three frame branches in button_start_Click. Any
            // other layer would yield no frame polygons.
            var lyrs = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.RootLayer, new PredicateLayerClassifier(l => l switch
            {
                FeatureLayer { ShapeType: GeometryType.Polygon or GeometryType.MultiPolygon } => true,
                PolygonLayer => true,
                RectangleLayer => true,
                _ => false
            }));
            // Single-select picker, with the current frame layer preselected.
            using var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, lyrs, this.frameLayer);
            if (frm.ShowDialogEx() == DialogResult.OK)
            {
                // If the picked object is not a BaseLayer, the as cast gives null and the textbox
                // below is cleared.
                this.frameLayer = frm.SelectedObject as BaseLayer;
                // Only feature layers have a selection, so the selected-features option applies to
                // them alone.
                checkBoxSelectedFrameFeatures.Enabled = this.frameLayer is FeatureLayer;
                this.textBoxFrameLayer.Text = this.frameLayer is not null ? this.frameLayer.Name : string.Empty;
            }
        }

        /// <summary>
        /// Wired only to radioButtonFrameLayer's CheckedChanged event. Because both radio buttons
        /// sit in panel1, switching either one changes this button too, so the handler runs on
        /// every mode change.
        /// </summary>
        private void radioButtonFrameLayer_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxSelectedFrameFeatures.Enabled = this.frameLayer is FeatureLayer;
            // The frame-layer controls are enabled only when the frame is on and layer mode is
            // chosen.
            this.textBoxFrameLayer.Enabled = this.buttonSelectFrameLayer.Enabled = this.checkBoxSelectedFrameFeatures.Enabled
                = this.radioButtonFrameLayer.Checked && this.checkBoxFrame.Checked;
            // The extent editor is usable only when the frame is on and extent mode is chosen, the
            // reverse of the layer controls above.
            this.extentControl1.Enabled = this.radioButtonFrameExtent.Checked && this.checkBoxFrame.Checked;
        }

        /// <summary>
        /// Standard form disposal; components is disposed only when disposing from code and only
        /// when it is not null.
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
        /// Creates every control, applies localized resources to each by name, and wires the Click
        /// and CheckedChanged handlers. The frame controls are placed inside panel1. Layout is
        /// suspended until all controls are added so that layout runs once at the end, and
        /// radioButtonFrameLayer starts checked, so layer mode is the default.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FindGapsForm));
            this.button_start = new Button();
            this.label1 = new Label();
            this.btnShowHelp = new Button();
            this.button_browse = new Button();
            this.label2 = new Label();
            this.textBox_file = new TextBox();
            this.button_SelectLayer = new Button();
            this.textBox_SelectedLayer = new TextBox();
            this.button_cancel = new Button();
            this.buttonSelectFrameLayer = new Button();
            this.textBoxFrameLayer = new TextBox();
            this.checkBoxSelectedInputFeatures = new CheckBox();
            this.checkBoxSelectedFrameFeatures = new CheckBox();
            this.checkBoxFrame = new CheckBox();
            this.extentControl1 = new ExtentControl();
            this.radioButtonFrameLayer = new RadioButton();
            this.radioButtonFrameExtent = new RadioButton();
            this.panel1 = new Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new EventHandler(this.button_start_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new EventHandler(this.button_browse_Click);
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
            // button_SelectLayer
            // 
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new EventHandler(this.button_SelectLayer_Click);
            // 
            // textBox_SelectedLayer
            // 
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // buttonSelectFrameLayer
            // 
            resources.ApplyResources(this.buttonSelectFrameLayer, "buttonSelectFrameLayer");
            this.buttonSelectFrameLayer.Image = ResLibViewerImages.select_layer_small;
            this.buttonSelectFrameLayer.Name = "buttonSelectFrameLayer";
            this.buttonSelectFrameLayer.UseVisualStyleBackColor = true;
            this.buttonSelectFrameLayer.Click += new EventHandler(this.buttonSelectFrameLayer_Click);
            // 
            // textBoxFrameLayer
            // 
            resources.ApplyResources(this.textBoxFrameLayer, "textBoxFrameLayer");
            this.textBoxFrameLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBoxFrameLayer.Name = "textBoxFrameLayer";
            this.textBoxFrameLayer.ReadOnly = true;
            // 
            // checkBoxSelectedInputFeatures
            // 
            resources.ApplyResources(this.checkBoxSelectedInputFeatures, "checkBoxSelectedInputFeatures");
            this.checkBoxSelectedInputFeatures.Name = "checkBoxSelectedInputFeatures";
            this.checkBoxSelectedInputFeatures.UseVisualStyleBackColor = true;
            // 
            // checkBoxSelectedFrameFeatures
            // 
            resources.ApplyResources(this.checkBoxSelectedFrameFeatures, "checkBoxSelectedFrameFeatures");
            this.checkBoxSelectedFrameFeatures.Name = "checkBoxSelectedFrameFeatures";
            this.checkBoxSelectedFrameFeatures.UseVisualStyleBackColor = true;
            // 
            // checkBoxFrame
            // 
            resources.ApplyResources(this.checkBoxFrame, "checkBoxFrame");
            this.checkBoxFrame.Name = "checkBoxFrame";
            this.checkBoxFrame.UseVisualStyleBackColor = true;
            this.checkBoxFrame.CheckedChanged += new EventHandler(this.checkBoxFrameLayer_CheckedChanged);
            // 
            // extentControl1
            // 
            this.extentControl1.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            // 
            // radioButtonFrameLayer
            // 
            resources.ApplyResources(this.radioButtonFrameLayer, "radioButtonFrameLayer");
            this.radioButtonFrameLayer.Checked = true;
            this.radioButtonFrameLayer.Name = "radioButtonFrameLayer";
            this.radioButtonFrameLayer.TabStop = true;
            this.radioButtonFrameLayer.UseVisualStyleBackColor = true;
            this.radioButtonFrameLayer.CheckedChanged += new EventHandler(this.radioButtonFrameLayer_CheckedChanged);
            // 
            // radioButtonFrameExtent
            // 
            resources.ApplyResources(this.radioButtonFrameExtent, "radioButtonFrameExtent");
            this.radioButtonFrameExtent.Name = "radioButtonFrameExtent";
            this.radioButtonFrameExtent.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonFrameExtent);
            this.panel1.Controls.Add(this.radioButtonFrameLayer);
            this.panel1.Controls.Add(this.extentControl1);
            this.panel1.Controls.Add(this.checkBoxSelectedFrameFeatures);
            this.panel1.Controls.Add(this.buttonSelectFrameLayer);
            this.panel1.Controls.Add(this.textBoxFrameLayer);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // FindGapsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkBoxFrame);
            this.Controls.Add(this.checkBoxSelectedInputFeatures);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindGapsForm";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
