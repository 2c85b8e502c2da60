/*
 * Lets the user set a centre and radius, either with a circle tool bound to the toolbar button or
 * by typing x, y and a distance in km. It then fetches nearby places from a web service, saves the
 * raw response as a JSON file and adds that file as a point layer. A drawn circle flows through
 * setProps into the text boxes, and then through textBox_Leave, which parses them and calls
 * drawCircle to move one shared ellipse on the map. Loading reads the same boxes and moves the
 * centre to WGS84 when a transform exists. The ellipse added in the constructor is removed in
 * OnFormClosing, before OnFormClosed detaches the tool's event.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Tool window that draws a search circle, downloads nearby place names to a JSON file and adds
    /// them as a point layer.
    /// </summary>
    public class LoadGeonamesDataForm : Form
    {
        /// <summary>
        /// Supplies the spatial reference, the graphics list, map refreshes, settings and the layer
        /// list that loading adds to.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Reports each drawn circle through CircleChanged and is disposed when the form closes.
        /// </summary>
        private readonly CircleTool circleTool;
        /// <summary>
        /// The one ellipse shown for both drawn and typed circles. Its Center is null until a
        /// circle is first set, and it is set back to null on closing.
        /// </summary>
        private readonly EllipseElement circleElement;

        private IContainer components;
        private Button button_Load;
        private Button button_browse;
        private Label label1;
        private TextBox textBox_file;
        private Button btnShowHelp;
        private Button button_cancel;
        private Panel panel_allExtent;
        private Panel panel_extent;
        private Label label10;
        private Label label2;
        private TextBox textBox_x;
        private Label label3;
        private TextBox textBox_y;
        private TextBox textBox_Dist;
        private Label label4;
        private Panel panel1;
        private ToolStripEx toolStrip1;
        private ToolStripButton toolStripButton1;
        private TextBox textBox_url;
        private Label label5;

        public LoadGeonamesDataForm(MapViewerManager main)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            circleTool = new CircleTool(main, toolStripButton1, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, this.main.ViewingSettings.DragRectangleSymbology, true);
            circleTool.CircleChanged += circleTool_CircleChanged;
            // The element starts with no centre. It is added to the map here and removed again in
            // OnFormClosing.
            this.circleElement = new EllipseElement("GeonamesPoint", null, 0, 0, main.FeatureEditingSettings.SketchLineSymbology);
            main.GraphicElements.Add(this.circleElement);
            this.toolStrip1.Renderer = new SystemToolStripRenderer();
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        private void circleTool_CircleChanged(object sender, DPoint Center, double Radius)
        {
            this.setProps(Center, Radius);
            // The circle is redrawn from the parsed text, not the raw tool values, so the drawing
            // matches the rounded numbers shown.
            this.textBox_Leave(null, null);
        }
        /// <summary>
        /// Writes a centre and radius into the text boxes. For geographic references the
        /// coordinates keep round-trip precision ("R") and the radius shows up to three decimals of
        /// km. For projected references all three values are rounded to two decimals.
        /// </summary>
        private void setProps(DPoint Center, double Radius)
        {
            if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
            {
                this.textBox_x.Text = Center.X.ToString("R");
                this.textBox_y.Text = Center.Y.ToString("R");
                // Degrees are turned into kilometres using 40023.89 km per 360°, about 111.18 km
                // per degree. For example, a radius of 0.5° shows as 55.589 km.
                this.textBox_Dist.Text = (Radius * 40023.89040673396 / 360).ToString("0.###");
            }
            else
            {
                this.textBox_x.Text = Center.X.ToString("0.##");
                this.textBox_y.Text = Center.Y.ToString("0.##");
                // Projected map units are taken as metres and shown as km. For example, 25000
                // gives "25".
                this.textBox_Dist.Text = (Radius / 1000).ToString("0.##");
            }
        }

        /// <summary>
        /// Radius is in map units (degrees or metres, already converted by the caller). Both axes
        /// get the same radius, so the ellipse is a circle, and only the graphics are refreshed.
        /// </summary>
        private void drawCircle(DPoint Center, double Radius)
        {
            this.circleElement.Center = Center;
            this.circleElement.RadiusX = this.circleElement.RadiusY = Radius;
            main.RefreshMaps(MapRefresh.Graphics);
        }
        /// <summary>
        /// Throws when a box is empty or not a number. Both callers catch this, textBox_Leave
        /// silently and button_Load_Click with a warning.
        /// </summary>
        private DVector2 GetPoint()
        {
            DVector2 v;
            // This parses with the current culture, the same culture setProps formats with, so the
            // round trip is consistent.
            v.X = double.Parse(this.textBox_x.Text);
            v.Y = double.Parse(this.textBox_y.Text);
            return v;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The tool is disposed and the circle cleared and removed before the final graphics
            // refresh, so no sketch stays on the map.
            circleTool.Dispose();
            this.circleElement.Center = null;
            this.main.GraphicElements.Remove(this.circleElement);
            main.RefreshMaps(MapRefresh.Graphics);
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Removes the subscription made in the constructor, after the tool was already
            // disposed in OnFormClosing.
            this.circleTool.CircleChanged -= this.circleTool_CircleChanged;
        }

        /// <summary>
        /// Shared Leave handler for x, y and distance. Input that can't be parsed, including an
        /// empty box, leaves the previous circle unchanged.
        /// </summary>
        private void textBox_Leave(object sender, EventArgs e)
        {
            try
            {
                double distInput = double.Parse(textBox_Dist.Text);
                if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
                {
                    // This is the inverse of setProps: km to degrees at about 111.18 km per
                    // degree. For example, 100 km gives about 0.8995°.
                    distInput = (distInput / 40023.89040673396) * 360;
                }
                else
                {
                    // For projected input, km become metres. For example, "2.5" gives 2500 map
                    // units.
                    distInput *= 1000;
                }
                // GetPoint runs after the distance is parsed, so a bad x or y also skips the
                // redraw. The centre is tagged with the map's spatial reference, which may be
                // null.
                drawCircle(new QUARONEX.LibGo.Vector.DPoint(GetPoint(), main.SpatialReference), distInput);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Checks the output path, then the coordinates and radius, and downloads inside a progress
        /// scope. It writes the file, opens it as a layer, and closes the window only if everything
        /// succeeded and the setting allows it.
        /// </summary>
        private void button_Load_Click(object sender, EventArgs e)
        {
            // An output path is required before the coordinates are checked.
            if (string.IsNullOrEmpty(this.textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }
            DVector2 center;
            double radius;
            try
            {
                center = GetPoint();
                // The radius stays in km here, unlike in textBox_Leave, because km is what the
                // request sends and what the 300 limit checks.
                radius = double.Parse(this.textBox_Dist.Text);
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }
            // The limit applies to the typed value in km, before any conversion to map units.
            if (radius > 300)
            {
                // For example, 300 passes while 300.5 is refused.
                MessageBoxEx.Show(ResLibViewerStrings.Radius_is_limited_to_maximal_300km, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                return;
            }
            string OperationName = Text;
            try
            {
                // plog carries the progress bar and the error log for this operation. Its Pbc may
                // be null, and then the using below gets null and no progress is shown.
                using (ProcessInfo.Create(out var plog, OperationName))
                {
                    try
                    {
                        var fout = textBox_file.Text;
                        using (plog.Pbc?.Create(ResLibViewerStrings.Downloading_data, ProgressStyle.Indeterminate))
                        {
                            // The gazetteer query takes lng/lat, so the centre is moved into WGS84
                            // first. Without a transform, the typed coordinates are sent as they
                            // are.
                            if(this.main.ToWgs84Transform != null)
                            {
                                center = this.main.ToWgs84Transform.Transform(center);
                            }
                            // InvariantCulture keeps a dot as the decimal separator whatever the
                            // user's locale. Parameters are appended with '&', so the URL box must
                            // already hold a query string. The radius is the typed km value.
                            var request = WebRequestHelper.CreateWebRequest(new Uri($"{textBox_url.Text}&lng={center.X.ToString(System.Globalization.CultureInfo.InvariantCulture)}&lat={center.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)}&radius={radius.ToString(System.Globalization.CultureInfo.InvariantCulture)}"), 30000);

                            // The request runs synchronously inside the click handler. A failure
                            // here throws into the inner catch and is logged.
                            var fileDialogResult = request.GetResponse();
                            if (fileDialogResult == null)
                                throw new Exception("No Response");
                            var value = fileDialogResult.GetResponseStream();
                            // StreamWriter with only a path creates the file or overwrites an
                            // existing one at fout.
                            StreamWriter outStream = new StreamWriter(fout);
                            if(value == null)
                                throw new Exception("No Response Stream");
                            // Only the base stream is written to, so the response bytes reach the
                            // file unchanged, with no text encoding applied.
                            value.CopyTo(outStream.BaseStream);
                            // Both streams are closed here, so the file is complete before it is
                            // read back as a layer below.
                            outStream.Close();
                            outStream.Dispose();
                            value.Close();
                            value.Dispose();
                        }
                        // The JSON fields "lng" and "lat" supply the point geometry. The source is
                        // declared as WGS84 and opened in the map's spatial reference.
                        SpecialColumnNames sColumnsExisting = new SpecialColumnNamesCreator(SpecialColumnNamesDefaultsType.Undefined)
                            {
                                [SpecialColumn.Point_X] = "lng",
                                [SpecialColumn.Point_Y] = "lat",
                            }
                            .Create();
                        // The new layer is named after the output file without its extension.
                        FeatureLayer fl = FeatureLayer.CreateFromTable(FeatureTableLoader.CreateLoader("JSON:"+fout, "geonames", null, sColumnsExisting, null, null, null, new Setting<GeometryType>(GeometryType.Point), new Setting<bool>(false), new Setting<ISpatRef>(SpatRefHelpers.GcsWgs84)).OpenExisting(plog, main.SpatialReference, null, null), main, Path.GetFileNameWithoutExtension(fout));
                        // The layer is added only after the file was written and opened without
                        // throwing.
                        this.main.AddLayers(new BaseLayer[] { fl });
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged through the progress log and the window stays open.
                        // The success close below is skipped.
                        plog.LogError(ex);
                        return;
                    }
                }
                // This is reached only when the inner block did not return, so only on success.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner block, such as creating the progress scope or
                // closing the form.
                GlobalLog.LogError(ex, OperationName);
            }
        }

        /// <summary>
        /// A cancelled dialog gives a null or empty path and leaves the current text unchanged. The
        /// filter limits the choice to .json files.
        /// </summary>
        private void button_browse_Click(object sender, EventArgs e)
        {
            var fout = BrowseHelpers.BrowseSaveFile("GeoNames|*.json", "json", main, GuiHelpers.VectorOutputRestoreKey, null);
            if (!string.IsNullOrEmpty(fout))
                this.textBox_file.Text = fout;
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close, so a caller that showed the form modally sees
            // Cancel.
            base.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Releases only the designer components. The circle tool and the map ellipse are handled
        /// in OnFormClosing instead.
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
        /// Designer layout in which sizes, positions and texts come from the form's resources. It
        /// also wires Click for Load, Browse and Cancel and the shared Leave handler for x, y and
        /// distance.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoadGeonamesDataForm));
            this.button_Load = new Button();
            this.button_browse = new Button();
            this.label1 = new Label();
            this.textBox_file = new TextBox();
            this.btnShowHelp = new Button();
            this.button_cancel = new Button();
            this.panel_allExtent = new Panel();
            this.panel_extent = new Panel();
            this.label10 = new Label();
            this.label2 = new Label();
            this.textBox_x = new TextBox();
            this.label3 = new Label();
            this.textBox_y = new TextBox();
            this.textBox_Dist = new TextBox();
            this.label4 = new Label();
            this.panel1 = new Panel();
            this.toolStrip1 = new ToolStripEx();
            this.toolStripButton1 = new ToolStripButton();
            this.textBox_url = new TextBox();
            this.label5 = new Label();
            this.panel_allExtent.SuspendLayout();
            this.panel_extent.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Load
            // 
            resources.ApplyResources(this.button_Load, "button_Load");
            this.button_Load.Name = "button_Load";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new EventHandler(this.button_Load_Click);
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new EventHandler(this.button_browse_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // panel_allExtent
            // 
            this.panel_allExtent.BorderStyle = BorderStyle.FixedSingle;
            this.panel_allExtent.Controls.Add(this.panel_extent);
            this.panel_allExtent.Controls.Add(this.panel1);
            resources.ApplyResources(this.panel_allExtent, "panel_allExtent");
            this.panel_allExtent.Name = "panel_allExtent";
            // 
            // panel_extent
            // 
            resources.ApplyResources(this.panel_extent, "panel_extent");
            this.panel_extent.BackColor = SystemColors.ControlLight;
            this.panel_extent.Controls.Add(this.label10);
            this.panel_extent.Controls.Add(this.label2);
            this.panel_extent.Controls.Add(this.textBox_x);
            this.panel_extent.Controls.Add(this.label3);
            this.panel_extent.Controls.Add(this.textBox_y);
            this.panel_extent.Controls.Add(this.textBox_Dist);
            this.panel_extent.Controls.Add(this.label4);
            this.panel_extent.Name = "panel_extent";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_x
            // 
            resources.ApplyResources(this.textBox_x, "textBox_x");
            this.textBox_x.Name = "textBox_x";
            this.textBox_x.Leave += new EventHandler(this.textBox_Leave);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_y
            // 
            resources.ApplyResources(this.textBox_y, "textBox_y");
            this.textBox_y.Name = "textBox_y";
            this.textBox_y.Leave += new EventHandler(this.textBox_Leave);
            // 
            // textBox_Dist
            // 
            resources.ApplyResources(this.textBox_Dist, "textBox_Dist");
            this.textBox_Dist.Name = "textBox_Dist";
            this.textBox_Dist.Leave += new EventHandler(this.textBox_Leave);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Name = "panel1";
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = Color.Transparent;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripButton1 });
            this.toolStrip1.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = ToolStripRenderMode.System;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ResLibViewerImages.select_circle;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Padding = new Padding(0, 2, 0, 2);
            // 
            // textBox_url
            // 
            resources.ApplyResources(this.textBox_url, "textBox_url");
            this.textBox_url.Name = "textBox_url";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // LoadGeonamesDataForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBox_url);
            this.Controls.Add(this.panel_allExtent);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.button_Load);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadGeonamesDataForm";
            this.ShowIcon = false;
            this.panel_allExtent.ResumeLayout(false);
            this.panel_extent.ResumeLayout(false);
            this.panel_extent.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
