/*
 * Writes a copy of a raster layer to a new file with a chosen no-data value, then adds that file
 * to the map as a new layer. The constructor preselects the first raster layer and fills the value
 * box from it, and the layer picker and browse button change the source layer and the output path.
 * The start handler checks the layer, path and value, then copies the full raster while the map is
 * locked and not drawing, and removes the output again if the run is canceled.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SetNoDataValueForm : Form
    {
        private readonly MapViewerManager main;
        /// <summary>
        /// Null until a layer is chosen; the start handler refuses to run while it is null.
        /// </summary>
        private RasterLayer? rasterLayer;

        public SetNoDataValueForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            setRasterLayer(main.GetFirstLayer<RasterLayer>());
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Passing null clears the layer name but leaves the value box as it was; if reading the
        /// raster info fails, the error is logged and the value box also keeps its old text.
        /// </summary>
        private void setRasterLayer(RasterLayer? layer)
        {
            rasterLayer = layer;
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;
                try
                {
                    if (rasterLayer!.RasterLevels.FullRasterInfo.HasNoDataVal)
                    {
                        // The "R" format round-trips, so an untouched value parses back to the
                        // same double and the unchanged check in the start handler sees it as
                        // equal.
                        textBox_NoDataValue.Text = rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue.ToString("R");
                    }
                    else
                    {
                        // With no stored no-data value, the box shows a default for the pixel
                        // type; starting without editing it will therefore add that value.
                        textBox_NoDataValue.Text = RasterHelpers.GetDefaultNoDataValue(rasterLayer.RasterLevels.FullRasterInfo.PixelType).ToString("R");
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
            else
                textBox_SelectedLayer.Text = null;
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // A null or empty result, such as a canceled dialog, keeps the previous path.
            string? path = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "NoDataValueSet", rasterLayer);
            if (!string.IsNullOrEmpty(path))
                textBox_file.Text = path;
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            if (rasterLayer == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Select_layer_first, Text, icon: MessageBoxExIcon.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, icon: MessageBoxExIcon.Exclamation);
                return;
            }
            // An empty box stays null, which creates the output without any no-data value.
            double? newNoDataValue = null;
            if (!string.IsNullOrEmpty(textBox_NoDataValue.Text))
            {
                try
                {
                    // A parse failure or out-of-range value is only logged and the run stops; for
                    // example, if the pixel type's possible range were 0 to 255, entering 300
                    // would be rejected.
                    newNoDataValue = double.Parse(textBox_NoDataValue.Text);
                    RasterHelpers.GetPossibleMinMax(rasterLayer.RasterLevels.FullRasterInfo.PixelType, null, out double min, out double max);
                    if ((newNoDataValue ?? 0d) < min || (newNoDataValue ?? 0d) > max)
                        throw new Exception(ResLibViewerStrings.Invalid_NoData_Value_);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                    return;
                }
            }
            // Null equals null here, so removing a value from a raster that has none also counts
            // as nothing to do.
            if (rasterLayer!.RasterLevels.FullRasterInfo.NullableNoDataValue == newNoDataValue)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Nothing_to_do_, Text, icon: MessageBoxExIcon.Exclamation);
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
                return;
            }
            try
            {
                // Any existing output at the target path is removed once the input is valid. If
                // that fails, the run stops before anything is written.
                FileHelpers.DeleteRasterFiles(textBox_file.Text);
            }
            catch
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text),
                                Text, icon: MessageBoxExIcon.Information);
                return;
            }
            // Drawing is suspended and the map locked for the whole copy; the finally block
            // releases them in reverse order on every path.
            using (ProcessInfo.Create(out ProcessInfo info, Text))
            {
                main.SuspendDrawing();
                main.EnterLock();
                try
                {
                    string dstPath = textBox_file.Text;
                    // The new raster keeps the source's info, pixel type and band count, so only
                    // the no-data value differs.
                    DataRaster dataRaster = RasterCreator.CreateRaster(dstPath,
                        new RasterInformation(rasterLayer.RasterLevels.FullRasterInfo,
                        rasterLayer.RasterLevels.FullRasterInfo.PixelType,
                        newNoDataValue,
                        rasterLayer.RasterLevels.FullRasterInfo.BandCount),
                        creationOptions: RasterCreationOptions.Default);
                    try
                    {
                        // Copies the whole source raster into the new file at origin (0, 0); the
                        // fourth argument is true only when no no-data value was chosen.
                        dataRaster.InsertData(info, rasterLayer.RasterLevels.GetFullRaster(), null, !newNoDataValue.HasValue, new QUARONEX.LibGo.Indices.Index2(0, 0), false);
                    }
                    finally
                    {
                        // A canceled run discards the raster rather than disposing it, and its
                        // files are deleted further down.
                        if (info.Canceled)
                            dataRaster.Discard();
                        else
                            dataRaster.Dispose();
                    }
                    if (!info.Canceled)
                    {
                        var layer = RasterLayer.CreateRasterLayer(dstPath, main);
                        main.AddLayers(layer);
                        if (main.OtherSettings.CloseToolWindowsOnSuccess)
                            Close();
                    }
                    else
                        FileHelpers.DeleteRasterFiles(dstPath);
                    // This return still runs the finally block, so the lock and drawing are always
                    // restored.
                    return;
                }
                catch (Exception ex)
                {
                    // Errors are reported through the progress info and the form stays open for
                    // another attempt.
                    info.LogError(ex, ResLibViewerStrings.An_error_occured_creating_the_file_);
                }
                finally
                {
                    main.ExitLock();
                    main.ResumeDrawing();
                    Cursor = Cursors.Default;
                }
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The tree offers only raster layers, with the current layer preselected.
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
                new Helpers.WrappedLayerClassifiers.RasterLayerClassifier(null));
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer,
                root, rasterLayer);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                // A selection that is not a raster layer becomes null and clears the chosen layer.
                setRasterLayer(form.SelectedObject as RasterLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
