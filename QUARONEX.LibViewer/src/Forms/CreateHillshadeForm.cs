/*
 * Builds a shaded-relief raster from a single-band elevation raster layer and adds the result to
 * the map. The constructor binds this form's own lighting and symbology properties to the property
 * grid through a PropBag, picks a first DEM-like layer and loads light defaults. setRasterLayer
 * keeps the extent control's spatial reference and default extent in step with the chosen layer,
 * and ExtentChanged snaps edited extents to that layer's pixel grid. The Start handler checks
 * path, layer and extent, deletes existing output, then runs the hillshade creation under a
 * progress scope while the map manager is locked and drawing is suspended.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.UITypeEditors;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibViewer.Forms;

/// <summary>
/// Implements IProperties so the PropBag can report grid edits back to the form.
/// </summary>
public class CreateHillshadeForm : Form, IProperties
{
    /// <summary>
    /// Map viewer manager that supplies layers, the map spatial reference, drawing locks and
    /// settings.
    /// </summary>
    private readonly MapViewerManager main;
    private readonly PropBag propBag;
    /// <summary>
    /// Source elevation layer; while it is null, Start shows a warning and creates nothing.
    /// </summary>
    private RasterLayer? rasterLayer = null!;
    /// <summary>
    /// Set only by the extent constructor and held in the map's spatial reference, so each later
    /// layer selection can reproject it instead of using the raster's full extent.
    /// </summary>
    private DEnvelope? initialExtent = null;
    private double azimuth = 315;
    private double elevation = 45;

    private IContainer? components = null;
    private Label label1;
    private Button button_start;
    private PropertyGrid propertyGrid1;
    private Button btnShowHelp;
    private Button button_browse;
    private Label label2;
    private TextBox textBox_file;
    private Button button_SelectLayer;
    private TextBox textBox_SelectedLayer;
    private Button button_cancel;
    private ExtentControl extentControl1;

    #region Lighting Properties

    /// <summary>
    /// The grid writes these values directly, and they are read only when Start is clicked.
    /// </summary>
    [PropGridAttribute, Category("Lighting"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double Ambient { get; set; } = 0.3;

    [PropGridAttribute, Category("Lighting"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double Specular { get; set; } = 0.2;

    [PropGridAttribute, Category("Lighting"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double Shininess { get; set; } = 50.0;

    [PropGridAttribute, Category("Lighting"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ShadingContrast { get; set; } = 5.0;

    
    /// <summary>
    /// The name "gray" is special: Start then looks up no ramp and passes a null ramp.
    /// </summary>
    [PropGridAttribute, Category("Symbology")
     , TypeConverter(typeof(ColorRampStringConverter))
     , Editor(typeof(ColorRampGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ColorRamp { get; set; } = ("gray");

    /// <summary>
    /// Passed to the creator as the standard-deviation factor and overwritten from each newly
    /// selected layer.
    /// </summary>
    [PropGridAttribute, Category("Symbology"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ColorRampStretch { get; set; } = 2.0;
    
    #endregion

    public CreateHillshadeForm(MapViewerManager main)
    {
        // This must run first, because the extent control and property grid used below are created
        // here.
        InitializeComponent();
        this.FixDpiScalingIssues();
        this.main = main;

        // Registers ExtentChanged as the callback, so extents entered by the user are snapped once
        // a layer is selected.
        extentControl1.Initialize(main, spatialReference: null, defaultExtent: null, ExtentChanged);
        
        // PropertyGrid Setup
        propBag = new PropBag();
        propBag.addProperties(this, ResSettings.Category_Lighting, [new PropGridAttribute()]);
        propBag.Localize(LocalizedSettingsProperties.Localization);
        propertyGrid1.SelectedObject = propBag;

        // initialExtent is still null at this point, even when the extent constructor chained
        // here, so the default extent becomes the raster's full extent.
        setRasterLayer(main.GetFirstDemOrFirstSingleBandRaster());

        var lightDefaults = LightSettings.CreateDefaults();
        // Values go through the Azimuth and Elevation setters, so they are normalized or clamped
        // after rounding to one decimal.
        this.Azimuth   = Math.Round(lightDefaults.azimuth, 1);
        this.Elevation = Math.Round(lightDefaults.elevation, 1);
        this.Ambient   = lightDefaults.ambient;
        this.Specular  = lightDefaults.specular;
        this.Shininess = lightDefaults.shininess;
        this.ShadingContrast = lightDefaults.shadingContrast;

        HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    public CreateHillshadeForm(MapViewerManager main, Extent extent) : this(main)
    {
        // just keep a reference to de-project when the raster is selected
        this.initialExtent = new DEnvelope(extent, main.SpatialReference);       
        
        // Overrides the full-raster extent set during the chained constructor, converting the map
        // extent into the control's current spatial reference.
        this.extentControl1.SetSnappedExtentAndDefaultExtent(this.initialExtent.To<DEnvelope>(extentControl1.SpatialReference).Extent);
    }

    /// <summary>
    /// Maps the extent to a pixel index range of the current raster and back, so the result lies on
    /// pixel edges. Without a layer, the extent is returned unchanged.
    /// </summary>
    private Extent ExtentChanged(Extent extent)
    {
        if (this.rasterLayer != null)
            return this.rasterLayer.RasterInfo.getExtent(this.rasterLayer.RasterInfo.getIndexExtent(extent));
        else
            return extent;
    }

    private void setRasterLayer(RasterLayer? layer)
    {
        if (layer != null)
        {
            // Skewed or RPC rasters are rejected before assignment, so any previously selected
            // layer stays selected.
            if (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc)
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, this.Text,
                    icon: MessageBoxExIcon.Error);
                return;
            }
        }

        this.rasterLayer = layer;
        if (rasterLayer != null)
        {
            this.textBox_SelectedLayer.Text = rasterLayer.NameInTOC;
            try
            {
                // The spatial reference must be set before the default extent, because the
                // reprojection below targets it.
                extentControl1.SpatialReference= rasterLayer.SpatialReference;
                if (this.initialExtent == null)
                {
                    extentControl1.DefaultExtent = rasterLayer.RasterInfo.Extent;
                }
                else
                {
                    extentControl1.DefaultExtent = this.initialExtent.To<DEnvelope>(extentControl1.SpatialReference).Extent;
                }
                extentControl1.SetExtent(extentControl1.DefaultExtent);
                
                #region Color Ramp arrangements
                // Takes over the layer's symbology as a starting point; Refresh makes the grid
                // show the new values.
                ColorRamp = rasterLayer.ColorRamp;                  
                ColorRampStretch = rasterLayer.StandardDeviationFactor;
                propertyGrid1.Refresh();
                #endregion
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the layer stays assigned.
                GlobalLog.LogError(ex);
            }
        }
        else
        {
            this.textBox_SelectedLayer.Text = null;
        }
    }

    [PropGridAttribute, NumberEditorInfo(0, 360, 2), Category("Lighting"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double Azimuth
    {
        get => this.azimuth;
        // GeometryHelpers.NormalizeAngle is applied to the value before storing. Elevation is
        // clamped instead, e.g. 120 becomes 90 and -100 becomes -90.
        set => this.azimuth = GeometryHelpers.NormalizeAngle(value);
    }

    [PropGridAttribute, NumberEditorInfo(-90, 90, 2), Category("Lighting"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double Elevation
    {
        get => this.elevation;
        set => this.elevation = value.Clamp(-90, 90);
    }

    /// <summary>
    /// Both callbacks do nothing, because edits land directly on the properties and are read at
    /// Start.
    /// </summary>
    public void PropValueEdited(PropBag.APropSpec name)
    {
    }

    public void PropValueEditing(PropBag.APropSpec name)
    {
    }

    /// <summary>
    /// Checks run in order: path, layer, extent, output deletion, then intersection. Each failure
    /// shows a message and returns.
    /// </summary>
    private void button_start_Click(object sender, EventArgs e)
    {
        try
        {

            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text, icon: MessageBoxExIcon.Warning);
                return;
            }

            if (rasterLayer == null)
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Select_DEM_first, this.Text, icon: MessageBoxExIcon.Warning);
                return;
            }

            Extent extent;
            try
            {
                // If GetExtent returns null, .Value throws, so a missing extent is reported as
                // invalid like a malformed one.
                extent = this.extentControl1.GetExtent()!.Value;
            }
            catch
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, icon: MessageBoxExIcon.Warning);
                return;
            }

            try
            {
                // Existing output is deleted here, before the intersection check, so it is gone
                // even when that check later aborts. A failed delete aborts with a can't-overwrite
                // error.
                FileHelpers.DeleteRasterFiles(textBox_file.Text);
            }
            catch
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), this.Text, icon: MessageBoxExIcon.Error);
                return;
            }

            var src = rasterLayer.RasterLevels.GetFullRaster();
            // The extent is tested against the full-resolution raster, the same one the hillshade
            // reads.
            if (!Extent.Intersects(extent, src.Extent))
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Selected_Extent_does_not_intersect_the_DEM, this.Text, icon: MessageBoxExIcon.Warning);
                return;
            }

            ColorRamp? cr = null;
            if (ColorRamp != "gray")
            {
                cr = ColorRampManager.Default.getColorRamp(ColorRamp);
            }

            string path = textBox_file.Text;
            using (QUARONEX.LibGo.Helpers.ProcessInfo.Create(out var pi, ResLibGoStrings.Creating_Hillshade))
            {
                try
                {
                    // The finally block always releases the lock and resumes drawing, and it
                    // deletes partial output when the user cancelled.
                    main.SuspendDrawing();
                    main.EnterLock();
                    try
                    {
                        // The map-unit extent becomes a pixel range of the full raster; creation
                        // is limited to that range.
                        var indexExtent = src.getRelevantPixelRange(extent);
                        // The returned raster is disposed at once. The file is reopened as a layer
                        // below.
                        using var _ = RasterCreator.CreateHillShade(pi, src, path, cr, -1, 
                            exaggeration: this.ShadingContrast, 
                            azimuth: this.Azimuth,
                            altitude: this.Elevation,
                            V: new DVector3(0, 0, -1),
                            ambient: this.Ambient,       
                            specular: this.Specular,     
                            shininess: this.Shininess,
                            stdDevFac: this.ColorRampStretch,
                            creationOptions: RasterCreationOptions.Default,
                            indexExtent: indexExtent);
                    }
                    finally
                    {
                        main.ExitLock();
                        main.ResumeDrawing();
                        if (pi.Canceled)
                        {
                            FileHelpers.DeleteRasterFiles(path);
                        }
                    }

                    // The result layer is added only if the run was not cancelled; the form then
                    // closes if the setting asks for it.
                    if (!pi.Canceled)
                    {
                        var resultLayer = RasterLayer.CreateRasterLayer(path, main);
                        main.AddLayers(new BaseLayer[] { resultLayer });
                        if (main.OtherSettings.CloseToolWindowsOnSuccess)
                        {
                            this.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Creation errors are logged to the progress info. Validation and setup errors
                    // fall through to the outer handler and the global log.
                    pi.LogError(ex);
                }
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    private void button_browse_Click(object sender, EventArgs e)
    {
        // An empty or null result from the dialog leaves the current path unchanged.
        var path = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "Hillshade", [rasterLayer]);
        if (!string.IsNullOrEmpty(path))
            textBox_file.Text = path;
    }

    private void button_SelectLayer_Click(object sender, EventArgs e)
    {
        // Only layers accepted by the single-band raster classifier are listed, with the current
        // layer preselected.
        var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new Helpers.WrappedLayerClassifiers.SingleBandRasterClassifier());
        var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);
        if (form.ShowDialogEx() == DialogResult.OK)
        {
            // A selection that is not a RasterLayer becomes null, which clears the layer and its
            // text box.
            this.setRasterLayer(form.SelectedObject as RasterLayer);
        }
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    /// <summary>
    /// Disposes the designer component container before the base form.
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
    /// Control texts and layout come from the form's resources; code sets only styling, names and
    /// Click handlers.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(CreateHillshadeForm));
        this.label1 = new Label();
        this.button_start = new Button();
        this.propertyGrid1 = new PropertyGrid();
        this.btnShowHelp = new Button();
        this.button_browse = new Button();
        this.label2 = new Label();
        this.textBox_file = new TextBox();
        this.button_SelectLayer = new Button();
        this.textBox_SelectedLayer = new TextBox();
        this.button_cancel = new Button();
        this.extentControl1 = new ExtentControl();
        this.SuspendLayout();
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // button_start
        // 
        resources.ApplyResources(this.button_start, "button_start");
        this.button_start.Name = "button_start";
        this.button_start.UseVisualStyleBackColor = true;
        this.button_start.Click += new EventHandler(this.button_start_Click);
        // 
        // propertyGrid1
        // 
        resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
        this.propertyGrid1.Name = "propertyGrid1";
        this.propertyGrid1.PropertySort = PropertySort.Categorized;
        this.propertyGrid1.ToolbarVisible = false;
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
        // extentControl1
        // 
        this.extentControl1.BorderStyle = BorderStyle.FixedSingle;
        this.extentControl1.DefaultExtent = null;
        resources.ApplyResources(this.extentControl1, "extentControl1");
        this.extentControl1.Name = "extentControl1";
        this.extentControl1.SpatialReference = null;
        // 
        // CreateHillshadeForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Controls.Add(this.extentControl1);
        this.Controls.Add(this.propertyGrid1);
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
        this.Name = "CreateHillshadeForm";
        this.ShowIcon = false;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
