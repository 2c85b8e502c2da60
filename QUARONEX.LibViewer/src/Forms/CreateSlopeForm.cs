/*
 * Collects a single-band raster layer, an output path, an extent and a unit choice, then writes a
 * slope raster and adds it to the map as a classified layer. The constructor picks a default layer
 * through setRasterLayer, which also sets the extent control's spatial reference and default
 * extent; ExtentChanged snaps every extent edit to that layer's pixel grid. button_start_Click
 * checks the inputs in order, runs the percent or degree slope creation under the manager's
 * drawing suspension and lock, and then derives class breaks for the new layer.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace QUARONEX.LibViewer.Forms
{
    public partial class CreateSlopeForm : Form
    {
        /// <summary>
        /// initialExtent is only set by the extent constructor; while it is null, each selected
        /// layer's full extent becomes the default.
        /// </summary>
        private readonly MapViewerManager main;
        private RasterLayer rasterLayer;
        private DEnvelope? initialExtent;

        public CreateSlopeForm(MapViewerManager main)
        {
            this.InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;

            extentControl1.Initialize(this.main, null, null, ExtentChanged);
            // Runs before initialExtent is assigned, so when the second constructor is used the
            // default first comes from the raster and is then replaced there.
            setRasterLayer(main.GetFirstDemOrFirstSingleBandRaster());

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, GetType());
        }

        public CreateSlopeForm(MapViewerManager main, Extent extent) : this(main)
        {
            // Kept with its spatial reference so later layer changes can reproject it into the new
            // layer's reference.
            this.initialExtent = new DEnvelope(extent, main.SpatialReference);
            this.extentControl1.SetSnappedExtentAndDefaultExtent(this.initialExtent.To(this.extentControl1.SpatialReference).Extent);
        }

        /// <summary>
        /// Snaps an edited extent to the raster grid by converting it to pixel indices and back;
        /// with no layer the extent passes through unchanged.
        /// </summary>
        private Extent ExtentChanged(Extent extent)
        {
            if (this.rasterLayer == null)
                return extent;

            return this.rasterLayer.RasterInfo.getExtent(this.rasterLayer.RasterInfo.getIndexExtent(extent));
        }

        private void setRasterLayer(RasterLayer layer)
        {
            // Skewed or RPC rasters are refused before assignment, so the previously selected
            // layer stays in place.
            if (layer != null && (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc))
            {
                MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            this.rasterLayer = layer;

            if (this.rasterLayer != null)
            {
                this.textBox_SelectedLayer.Text = this.rasterLayer.NameInTOC;

                // A failure while setting up the extent control is only logged; the layer itself
                // stays selected.
                try
                {
                    this.extentControl1.SpatialReference = this.rasterLayer.SpatialReference;

                    if (this.initialExtent == null)
                        this.extentControl1.DefaultExtent = this.rasterLayer.RasterInfo.Extent;
                    else
                        this.extentControl1.DefaultExtent = this.initialExtent.To(this.extentControl1.SpatialReference).Extent;

                    this.extentControl1.SetExtent(this.extentControl1.DefaultExtent);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
            else
            {
                // Passing null clears the selection, which makes button_start_Click ask for a DEM.
                this.textBox_SelectedLayer.Text = null;
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // The suggested name follows the unit chosen at the moment of browsing, Slope_Percent
            // or Slope_Degree; a cancelled dialog leaves the previous path.
            string filename = BrowseHelpers.BrowseSaveRaster(this.main, GuiHelpers.RasterOutputRestoreKey, "Slope_" + (this.radioButtonPercent.Checked ? "Percent" : "Degree"), new BaseLayer[] { this.rasterLayer });
            if (!string.IsNullOrEmpty(filename))
            {
                this.textBox_file.Text = filename;
            }
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(this.textBox_file.Text))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }

                if (this.rasterLayer == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Select_DEM_first, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }

                Extent extent;

                try
                {
                    // Value throws when the control holds no valid extent, and the catch turns
                    // that into the invalid-extent message.
                    extent = this.extentControl1.GetExtent().Value;
                }
                catch
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }

                try
                {
                    // Removes any existing raster files at the output path; if that fails the run
                    // stops with the cannot-overwrite message.
                    FileHelpers.DeleteRasterFiles(this.textBox_file.Text);
                }
                catch
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, this.textBox_file.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }

                DataRaster input = this.rasterLayer.RasterLevels.GetFullRaster();

                if (!Extent.Intersects(in extent, in input.Extent))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Selected_Extent_does_not_intersect_the_DEM, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }

                string filename = this.textBox_file.Text;

                using (ProcessInfo.Create(out var processInfo, this.Text))
                {
                    // Drawing is suspended and the lock entered for the whole creation; the
                    // finally block releases both even if creation throws.
                    this.main.SuspendDrawing();
                    this.main.EnterLock();
                    try
                    {
                        if (this.radioButtonPercent.Checked)
                        {
                            // Percent slope is written as float pixels, degree slope below as
                            // unsigned bytes; the returned raster objects are disposed at once
                            // because the file is reopened as a layer afterwards.
                            RasterCreator.CreateSlopePerc(processInfo, input, filename, extent, RasterPixelType.PT_FLOAT, RasterCreationOptions.Default).Dispose();
                        }
                        else
                        {
                            RasterCreator.CreateSlopeDegree(processInfo, input, filename, extent, RasterPixelType.PT_UCHAR, RasterCreationOptions.Default).Dispose();
                        }
                    }
                    finally
                    {
                        this.main.ExitLock();
                        this.main.ResumeDrawing();
                    }
                }

                var outputLayer = RasterLayer.CreateRasterLayer(filename, this.main);

                outputLayer.RendererType = RendererType.Classified;

                if (this.radioButtonPercent.Checked)
                {
                    outputLayer.ClassBreakColors = this.main.SlopeClassBreakColors;
                }
                else
                {
                    // The shared slope breaks are in percent, so each is converted to degrees as
                    // atan(percent / 100) and rounded; for example 100 gives atan(1) = 45 degrees
                    // and 5 gives about 2.86, rounded to 3.
                    var classBreaks = this.main.SlopeClassBreakColors.GetClassBreaks();

                    double[] degrees = new double[classBreaks.Count];
                    ARGB[] argbs = new ARGB[classBreaks.Count];

                    for (int i = 0; i < classBreaks.Count; i++)
                    {
                        degrees[i] = Math.Round(GeometryHelpers.RadianToDegree(Math.Atan(classBreaks[i].ClassBreak / 100d)));
                        // Rounding can make neighbours equal, such as 1% and 2% both becoming 1
                        // degree; the later one is bumped to 2 so the breaks stay strictly
                        // increasing.
                        if (i > 0 && degrees[i] <= degrees[i - 1])
                        {
                            degrees[i] = degrees[i - 1] + 1;
                        }

                        argbs[i] = classBreaks[i].Color;
                    }

                    // The degree classification spans 0 to 90 and keeps the colours, colour ramp
                    // and continuous setting of the percent breaks.
                    outputLayer.ClassBreakColors = new ClassBreakColors(0, 90, this.main.SlopeClassBreakColors.ColorRamp, degrees, argbs, null, false, this.main.SlopeClassBreakColors.Continuous);
                }

                outputLayer.UpdatePropertyVisibility();

                this.main.AddLayers(new BaseLayer[] { outputLayer });

                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();

            }
            catch (Exception ex)
            {
                // Any other failure in the run, including layer creation, is logged and the form
                // stays open.
                GlobalLog.LogError(ex);
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The tree only offers layers accepted by SingleBandRasterClassifier, and the current
            // layer is passed along to the selection form.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new SingleBandRasterClassifier());

            var f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);

            if (f.ShowDialogEx() == DialogResult.OK)
            {
                // A selection that is not a RasterLayer arrives as null and clears the current
                // layer.
                setRasterLayer(f.SelectedObject as RasterLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
