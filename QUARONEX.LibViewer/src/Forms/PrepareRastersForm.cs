/*
 * Searches a folder tree for raster files and, for each file, can write a rendering-settings
 * sidecar (.sym or .prop) next to it, then create or rebuild pyramids and compute band statistics
 * and histograms. The Load handler checks the input, holds the viewer lock, builds the pyramid
 * options from the controls and passes each file to the nested PrepareWorker. The worker skips
 * files outside the optional extent and collects per-file errors in a shared buffer, which the
 * handler shows once the loop ends. The CheckedChanged handlers enable or disable the dependent
 * controls, and symLayer is set only through the layer picker.
 */
using System;
using System.Windows.Forms;
using System.Text;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Prepare rasters with statistics, pyramids and rendering properties.
    /// </summary>
    public partial class PrepareRastersForm : Form
    {
        /// <summary>
        /// Supplies the spatial reference, the layer tree, the lock taken during processing and the
        /// settings that decide whether the form closes afterwards.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Stays null until a layer is picked; Load refuses to start while rendering options come
        /// from a layer and this is still null.
        /// </summary>
        private RasterLayer symLayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrepareRastersForm" /> class.
        /// </summary>
        /// <param name="main">The main.</param>
        public PrepareRastersForm(MapViewerManager main)
        {
            // Controls must exist before the DPI fix and the default values below touch them.
            InitializeComponent();
            QUARONEX.LibGo.WinForms.GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;

            // The extent control works in the viewer's spatial reference, and Load wraps the
            // extent it returns with that same reference.
            this.extentControl1.Initialize(this.main, main.SpatialReference);

            // Semicolon-separated patterns, passed as the filter to FileHelpers.GetFiles in Load.
            this.textBox_filter.Text = "*.img;*.tif;*.tiff;*.dt2;*.dt1;*.dt0;*.ecw;*.sid;*.jp2";

            // The list is bound before SelectedItem is set so the default value can be matched
            // against the bound items.
            this.cmbResampleType.DataSource = RasterReadingWriting.NormalPyramidResampleTypes;
            this.cmbResampleType.SelectedItem = RasterReadingWriting.DefaultPyramidResampleType;
            this.checkBox_Compress.Checked = RasterReadingWriting.CompressPyramids;
            this.checkBox_skipFirstLevel.Checked = RasterReadingWriting.SkipFirstPyramidLevel;
            // Default text only; Load parses it into minPyrSize for AlwaysCreatePyramid, and the
            // user may clear it.
            this.textBoxMinPyrSize.Text = 3602.ToString();

            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Handles the Click event of the button_Load control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_Load_Click(object sender, EventArgs e)
        {
            // Folder and filter are always required; a layer is required only when rendering
            // options come from a layer, and a template path only when they come from a file.
            if (string.IsNullOrEmpty(textBox_folder.Text) || string.IsNullOrEmpty(textBox_filter.Text) ||
                (checkBoxRenderingOptions.Checked && radioButtonFromLayer.Checked && symLayer == null) ||
                (checkBoxRenderingOptions.Checked && radioButtonFromFile.Checked && string.IsNullOrEmpty(textBoxPropFile.Text)))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // Every exit after this point, including the early returns inside try, passes through
            // finally and releases the lock.
            this.main.EnterLock();

            try
            {
                // Blank text leaves minPyrSize at 0, while text that is not an integer aborts: ""
                // gives 0, "abc" shows the warning.
                int minPyrSize = 0;
                if (!string.IsNullOrWhiteSpace(textBoxMinPyrSize.Text) && !int.TryParse(textBoxMinPyrSize.Text, out minPyrSize))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                // With no extent, filterExtent stays null and the worker processes every file
                // found.
                var extent = extentControl1.GetExtent();
                DEnvelope filterExtent = null;
                if (extent.HasValue)
                {
                    filterExtent = new DEnvelope(extent.Value, main.SpatialReference);
                }

                // Searches subfolders too; an empty result ends the run before any sidecar or
                // pyramid work.
                string[] files = FileHelpers.GetFiles(textBox_folder.Text, textBox_filter.Text, null, System.IO.SearchOption.AllDirectories);
                if (files.Length == 0)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }

                // With this value workerWaiter is null, so each file is handled by
                // worker.RunWorkItem on this thread, in the order GetFiles returned.
                bool useThreading = false;
                // Compression is passed as "AUTO" or as an empty string, and the skip-first-level
                // box chooses the level-determination strategy.
                var createPyramidOptions = new AlwaysCreatePyramid(
                    new PyramidOptions((PyramidResampleType)cmbResampleType.SelectedItem,
                    checkBox_Compress.Checked ? "AUTO" : "",
                    IDeterminePyramidLevels.Get(checkBox_skipFirstLevel.Checked),
                    checkBox_RRD.Checked,
                    checkBoxPreferInternalPyramids.Checked),
                    true, minPyrSize);
                PrepareWorker worker;
                ProcessInfo processInfo;
                // The worker is declared outside the using block so its errors can still be read
                // after processInfo is disposed.
                using (ProcessInfo.Create(out processInfo, Text, true))
                {
                    worker = new PrepareWorker(processInfo, filterExtent, checkBox_Pyramids.Checked, checkBox_Stats.Checked, checkBox_Hist.Checked, checkBox_recompute.Checked, createPyramidOptions);
                    var workerWaiter = (useThreading ? new ThreadSafeItemWorkerWaiter<string>(worker, ApplicationInfo.WorkerThreadCount) : null);

                    using (IProgressBar pbcHolder = processInfo.Pbc != null ? processInfo.Pbc.Create(ResLibGoStrings.Computing_Band_Statistics) : null)
                    {
                        // Progress is set before n is incremented, so the first file reports 0;
                        // with 4 files the reported values are 0, 0.25, 0.5 and 0.75.
                        double n = 0;
                        foreach (string file in files)
                        {
                            if (pbcHolder != null)
                            {
                                pbcHolder.SetStatus(System.IO.Path.GetFileName(file));
                                pbcHolder.SetProgress((n++ / files.Length));
                            }

                            // Cancellation leaves the loop; files already processed keep their
                            // results, and the errors collected so far are still shown.
                            if (processInfo.Canceled)
                            {
                                break;
                            }

                            // Sidecars share the raster's base name: for C:\d\a.tif these are
                            // C:\d\a.sym and C:\d\a.prop.
                            string symbPath = System.IO.Path.ChangeExtension(file, ".sym");
                            string propsPath = System.IO.Path.ChangeExtension(file, ".prop");
                            // An existing .sym or .prop is kept unless recompute is checked; only
                            // files with neither sidecar get new rendering settings.
                            if (checkBoxRenderingOptions.Checked && (checkBox_recompute.Checked || (!System.IO.File.Exists(symbPath) && !System.IO.File.Exists(propsPath))))
                            {
                                if (radioButtonFromLayer.Checked)
                                {
                                    // The other sidecar kind is deleted first, so at most one
                                    // sidecar remains; an exception here is not caught per file
                                    // and ends the whole run in the outer catch.
                                    if (radioButtonSymbology.Checked)
                                    {
                                        System.IO.File.Delete(propsPath);
                                        symLayer.ExportSymbology(symbPath);
                                    }
                                    else
                                    {
                                        System.IO.File.Delete(symbPath);
                                        symLayer.ExportProperties(propsPath);
                                    }
                                }
                                else if (radioButtonFromFile.Checked)
                                {
                                    // The template's extension decides which kind is being
                                    // written, so the opposite kind is removed.
                                    if (System.IO.Path.GetExtension(textBoxPropFile.Text).Equals(".sym", StringComparison.OrdinalIgnoreCase))
                                    {
                                        System.IO.File.Delete(propsPath);
                                    }
                                    else
                                    {
                                        System.IO.File.Delete(symbPath);
                                    }
                                    // The copy takes the template's extension; with template
                                    // x.prop and file a.tif the target is a.prop. The copy is
                                    // skipped when the template is itself that target, since
                                    // copying a file onto itself fails.
                                    string rendPath = System.IO.Path.ChangeExtension(file, System.IO.Path.GetExtension(textBoxPropFile.Text));
                                    if (!string.Equals(textBoxPropFile.Text, rendPath, StringComparison.OrdinalIgnoreCase))
                                    {
                                        System.IO.File.Copy(textBoxPropFile.Text, rendPath, true);
                                    }
                                }
                            }

                            // Each file reaches the worker whether or not a sidecar was written.
                            if (workerWaiter != null)
                            {
                                workerWaiter.RunWorkItem(file);
                            }
                            else
                            {
                                worker.RunWorkItem(file);
                            }
                        }

                        if (workerWaiter != null)
                        {
                            workerWaiter.WaitForAllToFinish();
                        }
                    }
                }

                // The worker records one line per failed file, so all failures appear in a single
                // message after the loop.
                string errors = worker.GetErrors();
                if (!string.IsNullOrEmpty(errors))
                {
                    MessageBoxEx.Show(errors, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }

                // The form stays open unless the setting asks for it to close, and it closes even
                // when some files reported errors.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    this.Close();
            }
            catch (Exception ex)
            {
                // Failures outside the worker, such as the search or sidecar writing, are only
                // logged, and no message box is shown.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ExitLock();
            }
        }

        /// <summary>
        /// Handles the Click event of the button_browse control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_browse_Click(object sender, EventArgs e)
        {
            // An empty or cancelled selection leaves the current folder text unchanged.
            string folder = BrowseHelpers.BrowseFolder(main, QUARONEX.LibGo.WinForms.GuiHelpers.RasterInputRestoreKey, false);
            if (!string.IsNullOrWhiteSpace(folder))
            {
                this.textBox_folder.Text = folder;
            }
        }

        /// <summary>
        /// Handles the Click event of the button_cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Gives the dialog a Cancel result, distinct from the Load path, which never sets
            // DialogResult.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Item worker that builds pyramids and statistics for raster files.
        /// </summary>
        private class PrepareWorker : IItemWorker<string>
        {
            /// <summary>
            /// Gets all errors as string.
            /// </summary>
            /// <returns></returns>
            public string GetErrors()
            {
                // Locks the same builder that RunWorkItem appends to, so reading stays consistent
                // even if items run on several threads.
                lock (errorWriter)
                {
                    return errorWriter.ToString();
                }
            }

            /// <summary>
            /// Holds one line per failed file in the form "path  message".
            /// </summary>
            private readonly StringBuilder errorWriter = new StringBuilder();
            private readonly ProcessInfo processInfo;
            private readonly DEnvelope filterExtent;
            private readonly bool createPyramids;
            private readonly bool computeStats;
            private readonly bool computeHist;
            private readonly bool recompute;
            private readonly IAskToCreatePyramid createPyramidOptions;

            /// <summary>
            /// Initializes a new instance of the <see cref="PrepareWorker" /> class.
            /// </summary>
            /// <param name="processInfo">The process information.</param>
            /// <param name="filterExtent">The filter extent.</param>
            /// <param name="createPyramids">if set to <c>true</c> for creating pyramids.</param>
            /// <param name="computeStats">if set to <c>true</c> [compute stats].</param>
            /// <param name="computeHist">if set to <c>true</c> [compute hist].</param>
            /// <param name="recompute">if set to <c>true</c> [recompute].</param>
            /// <param name="createPyramidOptions">The create pyramid options.</param>
            public PrepareWorker(
                ProcessInfo processInfo,
                DEnvelope filterExtent,
                bool createPyramids,
                bool computeStats,
                bool computeHist,
                bool recompute,
                IAskToCreatePyramid createPyramidOptions)
            {
                this.processInfo = processInfo;
                this.filterExtent = filterExtent;
                this.createPyramids = createPyramids;
                this.computeStats = computeStats;
                this.computeHist = computeHist;
                this.recompute = recompute;
                this.createPyramidOptions = createPyramidOptions;
            }

            /// <summary>
            /// Runs the work item.
            /// </summary>
            /// <param name="file">The file.</param>
            public void RunWorkItem(string file)
            {
                // Order per file: extent filter, optional pyramid deletion, pyramid creation,
                // optional clearing of cached stats, then stats. Any exception that reaches the
                // outer catch is recorded and ends only this file.
                try
                {
                    Extent fileExtent;
                    // Opened read-only and without pyramid creation, only to read the extent and
                    // spatial reference.
                    using (var dsr = RasterCreator.OpenRasterReader(file, false, NeverCreatePyramid.Instance))
                    {
                        fileExtent = dsr.Info.Extent;
                        // The file extent is reprojected into the filter's reference only when the
                        // two differ and a transform exists; otherwise the native extent is
                        // compared as it is.
                        if (filterExtent != null && !SpatRefHelpers.IsEqualOrCannotTransform(dsr.Info.SpatRef, filterExtent.SpatRef))
                        {
                            using (var t = SpatRefHelpers.GetReprojectionTransform(dsr.Info.SpatRef, filterExtent.SpatRef))
                            {
                                fileExtent = GeometryHelpers.ProjectExtent(dsr.Info.Extent, t);
                            }
                        }
                    }
                    if (filterExtent != null)
                    {
                        Extent filterBounds = filterExtent.Extent;
                        // Files outside the extent return silently and are not counted as errors.
                        if (!Extent.Intersects(ref fileExtent, ref filterBounds))
                        {
                            return;
                        }
                    }

                    if (createPyramids)
                    {
                        // With recompute, existing pyramids are removed first so the open below
                        // builds them again.
                        if (recompute)
                        {
                            bool isSpecialDeletable = false;
                            IRasterReaderWriter di = null;
                            try
                            {
                                // Tries a writable open first; if that throws, a read-only reader
                                // is used, and a failed DeletePyramid on it is logged only as a
                                // warning.
                                di = RasterCreator.OpenRasterReader(file, true, NeverCreatePyramid.Instance);
                            }
                            catch
                            {
                                di = RasterCreator.OpenRasterReader(file, false, NeverCreatePyramid.Instance);
                            }

                            using (di)
                            {
                                if (createPyramids)
                                {
                                    try
                                    {
                                        di.DeletePyramid();
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalLog.LogWarning(ex, "Could not delete pyramids for '" + file + "'.");
                                    }
                                }
                                // Read before the reader is disposed; when true, the pyramid files
                                // that FileHelpers finds for this raster are also deleted from
                                // disk.
                                isSpecialDeletable = di.IsRealRawFile;
                            }

                            if (isSpecialDeletable)
                            {
                                try
                                {
                                    foreach (var pyrFile in FileHelpers.GetRasterPyramidFiles(file))
                                        FileHelpers.DeleteFile(pyrFile);
                                }
                                catch (Exception ex)
                                {
                                    GlobalLog.LogWarning(ex, "Could not delete pyramids for '" + file + "'.");
                                }
                            }
                        }

                        // Opening with createPyramidOptions is what builds the pyramids; the empty
                        // block exists only to dispose the reader afterwards.
                        using (var di = RasterCreator.OpenRasterReader(file, false, createPyramidOptions))
                        {
                        }
                    }

                    if (computeStats || computeHist)
                    {
                        // With recompute, cached stats are first cleared through a writable open,
                        // and any failure of that attempt is ignored; the read-only open then
                        // clears them again and computes every band.
                        if (recompute)
                        {
                            try
                            {
                                using (var raster = RasterCreator.OpenRasterFromFile(file, true, NeverCreatePyramid.Instance))
                                {
                                    try
                                    {
                                        raster.ClearCachedStats();
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalLog.LogWarning(ex, "Could not remove stats for '" + file + "'.");
                                    }
                                }
                            }
                            catch { }
                            using (var raster = RasterCreator.OpenRasterFromFile(file, false, NeverCreatePyramid.Instance))
                            {
                                raster.ClearCachedStats();
                                for (int i = 0; i < raster.BandCount; i++)
                                {
                                    // The histogram is computed only when requested, and
                                    // statistics are computed here even if only the histogram box
                                    // was checked.
                                    raster[i].ComputeStats(processInfo, computeHist, GetStatsMode.OnlyIfCanComputeDirectly);
                                }
                            }
                        }
                        else
                        {
                            using (var raster = RasterCreator.OpenRasterFromFile(file, false, NeverCreatePyramid.Instance))
                            {
                                for (int i = 0; i < raster.BandCount; i++)
                                {
                                    // Without recompute, TryGetStats receives both flags, so each
                                    // band computes only what was requested.
                                    raster[i].TryGetStats(processInfo, computeStats, computeHist, GetStatsMode.OnlyIfCanComputeDirectly);
                                }
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // The lock guards against concurrent workers appending to the builder at the
                    // same time.
                    lock (errorWriter)
                    {
                        errorWriter.AppendLine(file + "  " + x.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the button_SelectSymLayer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_SelectSymLayer_Click(object sender, EventArgs e)
        {
            // The tree offers only raster layers from the viewer's layer group.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new Helpers.WrappedLayerClassifiers.RasterLayerClassifier(null), null);

            // The current symLayer is passed so the picker opens with it preselected.
            var selectFromTreeForm = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, symLayer);
            if (QUARONEX.LibGo.WinForms.GuiHelpers.ShowDialogEx(selectFromTreeForm) == DialogResult.OK)
            {
                // The as cast gives null when the selection is not a RasterLayer, and setSymLayer
                // then clears the text box.
                setSymLayer(selectFromTreeForm.SelectedObject as RasterLayer);
            }
        }

        /// <summary>
        /// Sets the sym layer.
        /// </summary>
        /// <param name="rasterLayer">The raster layer.</param>
        private void setSymLayer(RasterLayer rasterLayer)
        {
            // The text box always mirrors symLayer, so an empty text box means Load will reject
            // the layer option.
            this.symLayer = rasterLayer;
            if (this.symLayer != null)
            {
                this.textBox_SelectedSymLayer.Text = symLayer.Name;
            }
            else
            {
                this.textBox_SelectedSymLayer.Text = "";
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the checkBox_Pyramids control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void checkBox_Pyramids_CheckedChanged(object sender, EventArgs e)
        {
            // All pyramid-specific options follow the pyramid checkbox, so they stay disabled when
            // no pyramids are built.
            cmbResampleType.Enabled = checkBox_Compress.Enabled = checkBox_skipFirstLevel.Enabled = checkBox_RRD.Enabled = checkBoxPreferInternalPyramids.Enabled = checkBox_Pyramids.Checked;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the checkBoxRenderingOptions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void checkBoxRenderingOptions_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the panel disables both source choices and their inputs; Load still checks
            // the radio buttons only when this box is checked.
            panelProperties.Enabled = checkBoxRenderingOptions.Checked;
        }

        private void checkBox_RRD_CheckedChanged(object sender, EventArgs e)
        {
            // RRD and compression exclude each other: checking RRD clears and disables
            // compression, and unchecking RRD re-enables it without restoring its earlier state.
            if (checkBox_RRD.Checked && checkBox_Compress.Checked)
            {
                checkBox_Compress.Checked = false;
            }
            checkBox_Compress.Enabled = !checkBox_RRD.Checked;
        }

        /// <summary>
        /// Only this radio button has a handler, but both share panelProperties, so its
        /// CheckedChanged fires on every switch between the two and updates both groups.
        /// </summary>
        private void radioButtonFromLayer_CheckedChanged(object sender, EventArgs e)
        {
            panel1.Enabled = button_SelectSymLayer.Enabled = textBox_SelectedSymLayer.Enabled = radioButtonFromLayer.Checked;
            textBoxPropFile.Enabled = buttonBrowsePropFile.Enabled = radioButtonFromFile.Checked;
        }

        private void buttonBrowsePropFile_Click(object sender, EventArgs e)
        {
            // The filter allows only .prop and .sym files, the two extensions that Load
            // distinguishes when copying the template.
            string file = QUARONEX.LibGo.WinForms.GuiHelpers.BrowseFile(ResLibViewerStrings.Properties + "|*.prop;*.sym", 0, main.OtherSettings.DefaultDataDirectory, "LayerSymbologies", null);
            if (!string.IsNullOrEmpty(file))
            {
                this.textBoxPropFile.Text = file;
            }
        }
    }
}
