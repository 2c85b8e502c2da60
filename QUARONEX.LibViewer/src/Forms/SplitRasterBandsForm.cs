/*
 * Writes each band of a multiband raster layer to its own file. The layer starts as the first
 * layer with more than one band and can be replaced through a tree picker limited to such layers.
 * The output folder is browsed for or typed, and a radio button chooses the .tif or .img
 * extension. Start checks for name clashes, asks once whether to overwrite, then holds the
 * manager's lock while it writes one file per band and reports progress.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SplitRasterBandsForm : Form
    {
        /// <summary>
        /// Supplies the layers, the lock and the settings used throughout the form.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Stays null when no multiband layer exists; button_start_Click rejects that case.
        /// </summary>
        private RasterLayer rasterLayer;

        public SplitRasterBandsForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            // GetFirstLayer may return null; SetRaster then leaves the text box empty.
            SetRaster(main.GetFirstLayer((RasterLayer r) => r.BandCount > 1));
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }
        private void button_start_Click(object sender, EventArgs e)
        {
            if (rasterLayer == null || string.IsNullOrEmpty(textBox_folder.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }
            string ext = ".tif";
            if (radioButton_img.Checked)
                ext = ".img";
            // The trailing backslash lets file names be joined by plain concatenation.
            string outputFolder = FileHelpers.FolderNameWithFinalBSlash(textBox_folder.Text);
            var inRaster = rasterLayer.RasterLevels.GetFullRaster();
            bool existingFile = false;
            // Uses the same naming as the write loop with 1-based band numbers, so a 3-band layer
            // yields _band1 to _band3. The scan stops at the first clash, and a single prompt
            // covers all files.
            for (int iBand = 0; iBand < inRaster.BandCount; iBand++)
            {
                string fileName = Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(rasterLayer.Name, false)) + "_band" + (iBand + 1) + ext;
                if (File.Exists(outputFolder + fileName))
                {
                    existingFile = true;
                    break;
                }
            }
            if (existingFile && MessageBoxEx.Show(ResLibViewerStrings.Overwrite_existing_file_s, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No)
                return;
            Cursor = System.Windows.Forms.Cursors.WaitCursor;
            // ExitLock in the finally block releases the lock even when writing throws.
            this.main.EnterLock();
            try
            {
                //Initialise an instance of the ProcessInfo class to get Process Status.
                using (ProcessInfo.Create(out var pi, Text))
                {
                    using var pb = pi.Pbc?.Create(Text, ProgressStyle.ProgressBar);
                    if (!Directory.Exists(outputFolder))
                        Directory.CreateDirectory(outputFolder);
                    // Built once from the input raster and reused for every output file.
                    var outInfo = new RasterInformation(inRaster, 1);
                    for (int iBand = 0; iBand < inRaster.BandCount; iBand++)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(rasterLayer.Name, false)) + "_band" + (iBand + 1) + ext;
                        pb?.SetStatus(fileName);
                        using DataRaster outRaster = RasterCreator.CreateRaster(outputFolder + fileName, outInfo, RasterCreationOptions.Default);
                        // Copies input band iBand into the output's first band, starting at the
                        // origin.
                        outRaster[0].InsertData(pi, inRaster[iBand], true, new Index2(0, 0), false);
                        // Example: after the second band of four, progress is 2/4 = 0.5.
                        pb?.SetProgress((double)(iBand + 1) / inRaster.BandCount);
                    }
                }
                // The form closes only after all bands are written without an exception and only
                // if the setting allows it.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception ex)
            {
                // Errors are logged, and the form stays open.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ExitLock();
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
        private void button_SelectRaster_Click(object sender, EventArgs e)
        {
            // Uses the same band-count rule as the constructor, so only multiband rasters are
            // offered.
            var list = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new Helpers.WrappedLayerClassifiers.RasterLayerClassifier(rl => rl.BandCount > 1));
            var f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, list, rasterLayer);
            // On cancel, the current layer is kept.
            if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
                SetRaster(f.SelectedObject as RasterLayer);
        }
        private void SetRaster(RasterLayer rasterLayer)
        {
            this.rasterLayer = rasterLayer;
            textBox_Raster.Text = null;
            if (this.rasterLayer != null)
                textBox_Raster.Text = this.rasterLayer.NameInTOC;
        }
        private void button_BbrowseOutput_Click(object sender, EventArgs e)
        {
            string folder = BrowseHelpers.BrowseFolder(main, GuiHelpers.RasterOutputRestoreKey);
            // An empty result from the browse dialog keeps the existing folder text.
            if (!string.IsNullOrWhiteSpace(folder))
                textBox_folder.Text = folder;
        }
        private void button_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
