/*
 * Reclassifies the pixels of a single-band raster layer into a new raster file and adds that file
 * as a layer. Pixels are mapped either through class breaks or through a table of unique values.
 * Choosing a layer resets the mode combo, which rebuilds the grid: setClasses fills it with
 * equal-interval or quantile breaks, and unique-value mode lists each distinct pixel value mapped
 * to itself. The list bound to the grid is the state the handlers share. button_start_Click checks
 * it against the chosen output pixel type and hands it to a worker run through main.Run, which
 * writes the output band block by block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Drawing.Raster;

namespace QUARONEX.LibViewer.Forms;

/// <summary>
/// The grid's DataSource holds a List&lt;ClassBreakValue&gt; when cbType.SelectedIndex is 0 and a
/// List&lt;UniqueValue&gt; when it is 1, and the start handler casts it by that index. Changing the
/// index without rebuilding the grid would make those casts throw.
/// </summary>
public class ReclassifyPixelsForm : Form
{
    /// <summary>
    /// Used to find the first layer, build the layer tree, run the job, take the lock, suspend
    /// drawing and add the result layer.
    /// </summary>
    private readonly MapViewerManager main;

    /// <summary>
    /// The input layer, or null when none is chosen. It is assigned only in setRasterLayer, and
    /// every handler that reads the raster checks it for null first.
    /// </summary>
    private RasterLayer rasterLayer;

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
    /// <summary>
    /// Rebuilt from scratch on each mode, class-count or quantile change, so grid edits the user
    /// made earlier are lost.
    /// </summary>
    private DoubleBufferedDataGridView dataGridView1;
    private Label label6;
    private Label label5;
    /// <summary>
    /// Limited to 1 through 999 by the designer, starting at 5.
    /// </summary>
    private NumericUpDown numClassNum;
    /// <summary>
    /// Index 0 selects class breaks and index 1 selects unique values, going by how
    /// cbType_SelectedIndexChanged and button_start_Click branch on it.
    /// </summary>
    private ComboBox cbType;
    private ComboBox comboBox_PixelType;
    private Label label3;
    private CheckBox checkBox_UseNoDataValue;
    private TextBox textBox_NoDataValue;
    private Label label4;
    private CheckBox checkBoxQuantile;

    /// <summary>
    /// InitializeComponent must run first because setRasterLayer writes to the controls it creates.
    /// The pixel-type DataSource must also be set before setRasterLayer, which selects the input's
    /// pixel type through SelectedValue.
    /// </summary>
    public ReclassifyPixelsForm(MapViewerManager main)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        this.main = main;
        // Value is what button_start_Click casts back to RasterPixelType.
        comboBox_PixelType.DisplayMember = "Name";
        comboBox_PixelType.ValueMember = "Value";
        // Only pixel types in DataRaster.SupportedPixelTypes are offered.
        comboBox_PixelType.DataSource = LocalizedEnums.Default.GetEnumLocalization<RasterPixelType>().GetSomeLocVals(DataRaster.SupportedPixelTypes);
        // The dialog starts with the first single-band raster layer. If there is none, rasterLayer
        // stays null and start is refused.
        setRasterLayer(main.GetFirstLayer<RasterLayer>(r => r.BandCount == 1));
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    /// <summary>
    /// Besides storing the layer, this resets the mode to class breaks, copies the input's no-data
    /// setting and defaults the output pixel type to the input's. On null only the layer text is
    /// cleared, and the grid and other controls keep their old contents.
    /// </summary>
    private void setRasterLayer(RasterLayer layer)
    {
        rasterLayer = layer;
        if (layer != null)
        {
            textBox_SelectedLayer.Text = layer.NameInTOC;
            // Going through -1 raises SelectedIndexChanged even when index 0 was already selected,
            // so the grid is rebuilt for the newly chosen layer.
            cbType.SelectedIndex = -1;
            cbType.SelectedIndex = 0;
            // Setting Checked raises CheckedChanged, which enables or disables the no-data text
            // box to match.
            checkBox_UseNoDataValue.Checked = rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal;
            if (rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal)
            {
                // "R" formats the double so that parsing it back in button_start_Click gives the
                // same value.
                textBox_NoDataValue.Text = rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue.ToString("R");
            }
            else
            {
                textBox_NoDataValue.Text = "";
            }
            // Setting SelectedValue only takes effect for a value present in the DataSource list.
            comboBox_PixelType.SelectedValue = layer.RasterLevels.FullRasterInfo.PixelType;
        }
        else
        {
            textBox_SelectedLayer.Text = null;
        }
    }

    /// <summary>
    /// An empty result, for example a canceled save dialog, keeps the path already in the text box.
    /// </summary>
    private void button_browse_Click(object sender, EventArgs e)
    {
        string newName = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "Reclassified", rasterLayer);
        if (!string.IsNullOrEmpty(newName))
        {
            textBox_file.Text = newName;
        }
    }

    /// <summary>
    /// Checks run in a fixed order: layer, path, removal of old output files, ascending breaks,
    /// no-data value, then new values against the pixel-type range. A rejection after the removal
    /// step therefore comes after the old output files were already deleted. Every rejection
    /// returns before the lock is taken.
    /// </summary>
    private void button_start_Click(object sender, EventArgs e)
    {
        if (rasterLayer == null)
        {
            MessageBoxEx.Show(global::QUARONEX.LibViewer.ResLibViewerStrings.Select_layer_first, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
            return;
        }
        if (string.IsNullOrEmpty(textBox_file.Text))
        {
            MessageBoxEx.Show(global::QUARONEX.LibViewer.ResLibViewerStrings.No_file_path_specified, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
            return;
        }
        try
        {
            // Existing output files are removed up front. If that throws, the run stops with a
            // can't-overwrite message.
            FileHelpers.DeleteRasterFiles(textBox_file.Text);
        }
        catch
        {
            MessageBoxEx.Show(string.Format(global::QUARONEX.LibViewer.ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            return;
        }

        // Both are filled by GetPossibleMinMax below, before any range check reads them.
        double maxPossible;
        double minPossible;
        if (cbType.SelectedIndex == 0)
        {
            // For example, breaks 10, 20, 20 fail on the third row, and breaks 10, 5 fail on the
            // second.
            var list = (List<ClassBreakValue>)dataGridView1.DataSource;
            double last = list[0].ClassBreak;
            for (int i = 1; i < list.Count; i++)
            {
                // Breaks must be strictly ascending for the binary search in the worker to pick
                // the right class, so equal or descending breaks are rejected.
                if (list[i].ClassBreak <= last)
                {
                    MessageBoxEx.Show(global::QUARONEX.LibViewer.ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    return;
                }
                last = list[i].ClassBreak;
            }
        }

        // The output pixel type, which decides the allowed range and is passed to the raster
        // creator.
        RasterPixelType newPixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;

        // Stays null when the checkbox is off, so the output raster is created without a no-data
        // value.
        double? newNoDataValue = null;
        // The range of the chosen output pixel type bounds both the no-data value and every new
        // value below.
        RasterHelpers.GetPossibleMinMax(newPixelType, null, out minPossible, out maxPossible);
        if (checkBox_UseNoDataValue.Checked)
        {
            try
            {
                // A parse failure or an out-of-range value is logged and aborts the run.
                newNoDataValue = double.Parse(textBox_NoDataValue.Text);
                // These lifted comparisons are false for NaN, so text that parses to NaN passes
                // this check.
                if (newNoDataValue < minPossible || newNoDataValue > maxPossible)
                {
                    throw new Exception(ResLibViewerStrings.Invalid_NoData_Value_);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other checks, this failure is only logged and shows no message box.
                GlobalLog.LogError(ex);
                return;
            }
        }

        if (cbType.SelectedIndex == 0)
        {//check that the new values fit into the type
            foreach (ClassBreakValue cbv in (List<ClassBreakValue>)dataGridView1.DataSource)
            {
                if (cbv.Used)
                {
                    // Only Used rows are range-checked, because unused rows write the input value
                    // rather than NewValue.
                    if (cbv.NewValue > maxPossible || cbv.NewValue < minPossible)
                    {
                        MessageBoxEx.Show(string.Format(global::QUARONEX.LibViewer.ResLibViewerStrings.Value__0__does_not_fit_into_this_pixel_type_, cbv.NewValue), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                        return;
                    }
                }
            }
        }
        else
        {
            // Every row is checked here, because the worker writes NewValue for every matched
            // pixel.
            foreach (UniqueValue uval in (List<UniqueValue>)dataGridView1.DataSource)
            {
                if (uval.NewValue > maxPossible || uval.NewValue < minPossible)
                {
                    MessageBoxEx.Show(string.Format(global::QUARONEX.LibViewer.ResLibViewerStrings.Value__0__does_not_fit_into_this_pixel_type_, uval.NewValue), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    return;
                }
            }
        }


        // Paired with ExitLock and ResumeDrawing in the finally below.
        main.SuspendDrawing();
        main.EnterLock();
        try
        {
            // The lambda passed to Run reads these locals instead of the controls.
            string filename = textBox_file.Text;
            RasterInformation rasterInfo = rasterLayer.RasterLevels.FullRasterInfo;
            // Band 0 is the only band read. The layer-selection paths offer single-band layers.
            IBand inputBand = rasterLayer.RasterLevels.GetFullRaster()[0];
            List<ClassBreakValue> classBreakValues = null;
            List<UniqueValue> uniqueValues = null;
            if (cbType.SelectedIndex == 0)
            {
                classBreakValues = (List<ClassBreakValue>)dataGridView1.DataSource;
            }
            else
            {
                uniqueValues = (List<UniqueValue>)dataGridView1.DataSource;
            }
            // The lambda's bool is what Run returns here: true adds the new layer, false means the
            // run was canceled and cleaned up.
            if (main.Run(Text, processInfo =>
            {
                using var progressBar = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Block);

                // The output is created from the input's raster information, with the chosen pixel
                // type and no-data value replacing the input's.
                DataRaster outputRaster = RasterCreator.CreateRaster(filename,
                    new RasterInformation(rasterInfo, newPixelType, newNoDataValue, rasterInfo.BandCount), RasterCreationOptions.Default);
                try
                {
                    IBand outputBand = outputRaster[0];
                    // This is the input's no-data value. Matching pixels are skipped, so the
                    // output pixel keeps whatever the created raster holds.
                    double noDataValue = rasterInfo.DoubleNoDataValue;
                    if (classBreakValues != null)
                    {
                        //use binary search
                        BlockIndexExtentParts blockParts = outputRaster.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.Split : SplitBlockMode.NoSplit);
                        // Each block adds an equal share of progress. For example, 8 parts add
                        // 0.125 each.
                        float progressStep = 1.0f / blockParts.GetPartCount();

                        blockParts.RunForBlocks(processInfo, block =>
                        {
                            // Each block call opens its own input reader and output block writer
                            // and disposes them before returning. The lists and lookup it reads
                            // are not modified while blocks run.
                            using (IBandPixels info = inputBand.GetPixels())
                            {
                                using (IBlockPixels co = outputBand.GetBlockPixels(block.Item1))
                                {
                                    // Start and End are both inclusive, which is why the loops use
                                    // <=.
                                    for (int r = block.Item2.Start.Y; r <= block.Item2.End.Y; r++)
                                    {
                                        for (int c = block.Item2.Start.X; c <= block.Item2.End.X; c++)
                                        {
                                            double val = info.GetDouble(c, r);
                                            // val == noDataValue is false when both are NaN, so a
                                            // NaN no-data value needs the separate IsNaN test.
                                            if (val == noDataValue || double.IsNaN(val) && double.IsNaN(noDataValue)) continue;
                                            // Binary search for the first class whose ClassBreak
                                            // is at or above val, so each break is the inclusive
                                            // upper bound of its class. Breaks 10, 20, 30 send 15
                                            // to index 1 and 20 to index 1. Values below 10 go to
                                            // index 0, and values above 30 fall into the last
                                            // class because the search stops at Count - 1.
                                            int min = 0;
                                            int max = classBreakValues.Count - 1;
                                            int mid = (min + max) / 2;
                                            // min and max close in until they meet, and mid then
                                            // equals both. With breaks 10, 20, 30 and val 25 the
                                            // search starts with min 0, max 2 and mid 1. Since 25
                                            // is above 20, min becomes 2 and mid becomes 2, and
                                            // the loop ends on index 2.
                                            while (min < max)
                                            {
                                                if (val <= classBreakValues[mid].ClassBreak) max = mid;
                                                else min = mid + 1;
                                                mid = (min + max) / 2;
                                            }
                                            // Used comes from the grid's checkbox column.
                                            if (classBreakValues[mid].Used)
                                            {
                                                co.SetDouble(c, r, classBreakValues[mid].NewValue);
                                            }
                                            else
                                            {
                                                // Rows that are not Used copy the input value
                                                // unchanged.
                                                co.SetDouble(c, r, val);
                                            }
                                        }
                                    }
                                }
                            }
                            progressBar?.IncrementProgress(progressStep);
                        });
                    }
                    else
                    {
                        // Dictionary.Add throws on a duplicate OldValue. The rows come from sorted
                        // unique keys, one per value.
                        Dictionary<double, double> lookup = new Dictionary<double, double>(uniqueValues.Count);
                        foreach (var v in uniqueValues)
                        {
                            // OldValue keys are compared exactly, so a pixel must equal a listed
                            // value bit for bit to be found.
                            lookup.Add(v.OldValue, v.NewValue);
                        }
                        BlockIndexExtentParts blockParts = outputRaster.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.Split : SplitBlockMode.NoSplit);
                        float progressStep = 1.0f / blockParts.GetPartCount();
                        blockParts.RunForBlocks(processInfo, block =>
                        {
                            using (IBandPixels info = inputBand.GetPixels())
                            {
                                using (IBlockPixels col = outputBand.GetBlockPixels(block.Item1))
                                {
                                    for (int r = block.Item2.Start.Y; r <= block.Item2.End.Y; r++)
                                    {
                                        for (int c = block.Item2.Start.X; c <= block.Item2.End.X; c++)
                                        {
                                            double val = info.GetDouble(c, r);
                                            if (val == noDataValue || double.IsNaN(val) && double.IsNaN(noDataValue)) continue;
                                            // An indexer miss throws KeyNotFoundException, which
                                            // propagates out of the block and out of Run to the
                                            // outer catch.
                                            col.SetDouble(c, r, lookup[val]); //should be in the dictionary: if not we have a bug somewhere else
                                        }
                                    }
                                }
                            }
                            progressBar?.IncrementProgress(progressStep);
                        });
                    }
                }
                finally
                {
                    // A canceled run discards the output instead of finalizing it. Its files are
                    // then deleted below, and false keeps the layer from being added.
                    if (processInfo.Canceled)
                    {
                        outputRaster.Discard();
                    }
                    else
                    {
                        // Dispose runs on both success and exceptions from the block loop. Only a
                        // canceled run takes the Discard branch.
                        outputRaster.Dispose();
                    }
                }
                if (processInfo.Canceled)
                {
                    // Runs after the raster object was discarded above.
                    // FileHelpers.DeleteRasterFiles removes the partial output from disk.
                    FileHelpers.DeleteRasterFiles(filename);
                    return false;
                }
                return true;
            }))
            {
                // The new layer is added only when Run returned true, meaning the run was not
                // canceled.
                RasterLayer rl = RasterLayer.CreateRasterLayer(filename, main);
                // The new layer is shown with the Direct renderer instead of its default.
                // UpdatePropertyVisibility runs after the change so the layer's properties match
                // the new renderer type.
                rl.RendererType = QUARONEX.LibGo.Drawing.Raster.Helpers.RendererType.Direct;
                rl.UpdatePropertyVisibility();
                main.AddLayers(rl);

                // The dialog stays open unless the user setting asks to close tool windows on
                // success.
                if (main.OtherSettings.CloseToolWindowsOnSuccess) Close();
            }
        }
        catch (Exception ex)
        {
            // Exceptions from the run or from creating the layer end up here, logged with the
            // file-creation message, and the dialog stays open.
            GlobalLog.LogError(ex, global::QUARONEX.LibViewer.ResLibViewerStrings.An_error_occured_creating_the_file_);
        }
        finally
        {
            // The lock and suspended drawing are always released, including after errors.
            main.ExitLock();
            main.ResumeDrawing();
            // Only the cursor reset runs here. No line in this file sets a different cursor.
            Cursor = Cursors.Default;
        }
    }

    private void button_SelectLayer_Click(object sender, EventArgs e)
    {
        // The tree is built from main's layer group, with a SingleBandRasterClassifier passed to
        // the wrapper.
        RootWrappedObjectNode rootentry = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new SingleBandRasterClassifier(), null);
        SelectFromTreeForm selector = new SelectFromTreeForm(global::QUARONEX.LibViewer.ResLibViewerStrings.Select_Layer, rootentry, rasterLayer);
        if (selector.ShowDialogEx() == DialogResult.OK)
        {
            // The as cast turns any non-raster selection into null, which clears the layer text
            // but leaves the grid unchanged.
            setRasterLayer(selector.SelectedObject as RasterLayer);
        }
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        // Closes the dialog without reading any input.
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void cbType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The ProcessInfo scope carries progress and error logging for the grid rebuild. Errors
        // are logged rather than shown as a message box.
        using (ProcessInfo.Create(out ProcessInfo processInfo, Text))
        {
            try
            {
                // The class count and the quantile option apply only to class-break mode (index
                // 0).
                checkBoxQuantile.Enabled = numClassNum.Enabled = cbType.SelectedIndex == 0;
                if (rasterLayer != null && cbType.SelectedIndex == 0)
                {
                    setClasses(processInfo);
                }
                else if (rasterLayer != null && cbType.SelectedIndex == 1)
                {
                    var colors = new UniqueValueColors();
                    try
                    {
                        // The finally below builds the grid even when this call throws. The grid
                        // then lists whatever values colors holds, and the exception still reaches
                        // the catch and is logged.
                        rasterLayer.ComputeUniqueValues(processInfo, colors, out _, false, out _);
                    }
                    finally
                    {
                        // EnumerateSortedKeys gives ascending values, so the rows appear in value
                        // order.
                        List<UniqueValue> list = new List<UniqueValue>(colors.ColorCount);
                        foreach (double item in colors.EnumerateSortedKeys())
                        {
                            // Each unique value starts out mapped to itself, so rows the user
                            // leaves alone keep their value.
                            list.Add(new UniqueValue(item, item));
                        }

                        // DataSource is cleared before the columns so the old list is never bound
                        // to the new column set. AutoGenerateColumns is turned off before binding,
                        // so only the columns added here are shown.
                        dataGridView1.DataSource = null;
                        dataGridView1.Columns.Clear();

                        DataGridViewColumn column2 = new DataGridViewTextBoxColumn
                        {
                            Name = global::QUARONEX.LibViewer.ResLibViewerStrings.OldValue,
                            DataPropertyName = "OldValue",
                            AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                        };
                        dataGridView1.Columns.Add(column2);

                        DataGridViewColumn column4 = new DataGridViewTextBoxColumn
                        {
                            Name = global::QUARONEX.LibViewer.ResLibViewerStrings.NewValue,
                            DataPropertyName = "NewValue",
                            AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                        };
                        dataGridView1.Columns.Add(column4);
                        dataGridView1.AutoGenerateColumns = false;

                        dataGridView1.DataSource = list;
                    }
                }
            }
            catch (Exception ex)
            {
                processInfo.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Fills the class-break grid from quantiles or equal intervals. It does nothing when no layer
    /// is chosen.
    /// </summary>
    private void setClasses(ProcessInfo processInfo)
    {
        if (rasterLayer != null)
        {
            // numClassNum is limited to 1 through 999.
            int classes = (int)numClassNum.Value;
            List<ClassBreakValue> list = new List<ClassBreakValue>(classes);
            try
            {
                if (checkBoxQuantile.Checked)
                {
                    // The number of rows follows the length of the returned array, not directly
                    // the requested class count.
                    double[] quantiles = rasterLayer.GetQuantiles(processInfo, classes);
                    for (int i = 0; i < quantiles.Length; i++)
                    {
                        // Quantile classes get new values 1, 2, 3 and so on in break order.
                        list.Add(new ClassBreakValue(quantiles[i], i + 1));
                    }
                }
                else
                {
                    // The min and max come from TryGetStats on band 0 of the full raster. The
                    // breaks below are built from them.
                    BandStats stats = rasterLayer.RasterLevels.GetFullRaster()[0].TryGetStats(processInfo, true, false, GetStatsMode.StretchComparison);
                    // Equal-interval breaks. With min 0, max 100 and 5 classes the step is 20,
                    // giving breaks 20, 40, 60, 80, 100 with new values 1 to 5.
                    double step = (stats.max - stats.min) / classes;
                    if (RasterInformation.IsIntegerPixelType(rasterLayer.RasterLevels.FullRasterInfo.PixelType))
                    {
                        // Integer pixel types get a whole-number step of at least 1. Math.Round
                        // rounds midpoints to even, so 2.5 becomes 2. With min 0, max 3 and 5
                        // classes the step of 0.6 becomes 1.
                        step = Math.Round(step);
                        if (step < 1) step = 1;
                    }
                    for (int i = 1; i < classes; i++)
                    {
                        // A break that reaches max is dropped, keeping the breaks strictly
                        // ascending. In the 0..3 example only 1 and 2 are kept, so fewer classes
                        // than requested can come out. When min equals max only the final break
                        // remains.
                        if (stats.min + i * step < stats.max)
                        {
                            list.Add(new ClassBreakValue(stats.min + i * step, i));
                        }
                    }
                    // The last break is always max, numbered one past the kept breaks, so the new
                    // values stay consecutive.
                    list.Add(new ClassBreakValue(stats.max, list.Count + 1));
                }
            }
            finally
            {
                // The finally rebinds the grid even if statistics or quantiles fail, leaving a
                // shorter or empty list. An empty list makes list[0] in button_start_Click throw.
                dataGridView1.DataSource = null;
                dataGridView1.Columns.Clear();

                DataGridViewColumn columns = new DataGridViewCheckBoxColumn
                {
                    Name = global::QUARONEX.LibViewer.ResLibViewerStrings.Used,
                    DataPropertyName = "Used",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                };
                dataGridView1.Columns.Add(columns);

                DataGridViewColumn column1 = new DataGridViewTextBoxColumn
                {
                    Name = global::QUARONEX.LibViewer.ResLibViewerStrings.ClassBreak,
                    DataPropertyName = "ClassBreak",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                };
                dataGridView1.Columns.Add(column1);

                DataGridViewColumn column3 = new DataGridViewTextBoxColumn
                {
                    Name = global::QUARONEX.LibViewer.ResLibViewerStrings.NewValue,
                    DataPropertyName = "NewValue",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                };
                dataGridView1.Columns.Add(column3);
                dataGridView1.AutoGenerateColumns = false;

                dataGridView1.DataSource = list;
            }
        }
    }

    /// <summary>
    /// Reacts only in class-break mode. In unique-value mode the control is disabled anyway.
    /// </summary>
    private void numClassNum_ValueChanged(object sender, EventArgs e)
    {
        using (ProcessInfo.Create(out ProcessInfo processInfo, Text))
        {
            try
            {
                if (cbType.SelectedIndex == 0) setClasses(processInfo);
            }
            catch (Exception ex)
            {
                processInfo.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Kept in step with the checkbox so that the no-data text is only editable while it is used.
    /// </summary>
    private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
    {
        textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Checked;
    }

    /// <summary>
    /// The checkbox is disabled outside class-break mode, so a user toggle happens only there.
    /// setClasses checks for a null layer itself.
    /// </summary>
    private void checkBoxQuantile_CheckedChanged(object sender, EventArgs e)
    {
        using (ProcessInfo.Create(out ProcessInfo processInfo, Text))
        {
            try
            {
                setClasses(processInfo);
            }
            catch (Exception ex)
            {
                processInfo.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Disposes components only when disposing and when the field is not null. base.Dispose
    /// releases the controls.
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
    /// Designer layout code. numClassNum.Value is set before its ValueChanged handler is attached,
    /// so that initial value builds no grid. cbType gets no selection here, so its first
    /// SelectedIndexChanged comes from setRasterLayer.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ReclassifyPixelsForm));
        button_start = new Button();
        label1 = new Label();
        btnShowHelp = new Button();
        button_browse = new Button();
        label2 = new Label();
        textBox_file = new TextBox();
        button_SelectLayer = new Button();
        textBox_SelectedLayer = new TextBox();
        button_cancel = new Button();
        dataGridView1 = new DoubleBufferedDataGridView();
        label6 = new Label();
        label5 = new Label();
        numClassNum = new NumericUpDown();
        cbType = new ComboBox();
        comboBox_PixelType = new ComboBox();
        label3 = new Label();
        checkBox_UseNoDataValue = new CheckBox();
        textBox_NoDataValue = new TextBox();
        label4 = new Label();
        checkBoxQuantile = new CheckBox();
        ((ISupportInitialize)dataGridView1).BeginInit();
        ((ISupportInitialize)numClassNum).BeginInit();
        SuspendLayout();
        // 
        // button_start
        // 
        resources.ApplyResources(button_start, "button_start");
        button_start.Name = "button_start";
        button_start.UseVisualStyleBackColor = true;
        button_start.Click += button_start_Click;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // btnShowHelp
        // 
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        // 
        // button_browse
        // 
        resources.ApplyResources(button_browse, "button_browse");
        button_browse.Name = "button_browse";
        button_browse.UseVisualStyleBackColor = true;
        button_browse.Click += button_browse_Click;
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // textBox_file
        // 
        resources.ApplyResources(textBox_file, "textBox_file");
        textBox_file.Name = "textBox_file";
        // 
        // button_SelectLayer
        // 
        resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
        button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
        button_SelectLayer.Name = "button_SelectLayer";
        button_SelectLayer.UseVisualStyleBackColor = true;
        button_SelectLayer.Click += button_SelectLayer_Click;
        // 
        // textBox_SelectedLayer
        // 
        resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
        textBox_SelectedLayer.BackColor = Color.FromArgb(235, 240, 245);
        textBox_SelectedLayer.Name = "textBox_SelectedLayer";
        textBox_SelectedLayer.ReadOnly = true;
        // 
        // button_cancel
        // 
        resources.ApplyResources(button_cancel, "button_cancel");
        button_cancel.Name = "button_cancel";
        button_cancel.UseVisualStyleBackColor = true;
        button_cancel.Click += button_cancel_Click;
        // 
        // dataGridView1
        // 
        dataGridView1.AllowUserToAddRows = false;
        dataGridView1.AllowUserToDeleteRows = false;
        dataGridView1.AllowUserToResizeRows = false;
        dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        resources.ApplyResources(dataGridView1, "dataGridView1");
        dataGridView1.Name = "dataGridView1";
        // 
        // label6
        // 
        resources.ApplyResources(label6, "label6");
        label6.Name = "label6";
        // 
        // label5
        // 
        resources.ApplyResources(label5, "label5");
        label5.Name = "label5";
        // 
        // numClassNum
        // 
        resources.ApplyResources(numClassNum, "numClassNum");
        numClassNum.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
        numClassNum.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        numClassNum.Name = "numClassNum";
        numClassNum.Value = new decimal(new int[] { 5, 0, 0, 0 });
        numClassNum.ValueChanged += numClassNum_ValueChanged;
        // 
        // cbType
        // 
        cbType.DropDownStyle = ComboBoxStyle.DropDownList;
        cbType.FormattingEnabled = true;
        cbType.Items.AddRange(new object[] { resources.GetString("cbType.Items"), resources.GetString("cbType.Items1") });
        resources.ApplyResources(cbType, "cbType");
        cbType.Name = "cbType";
        cbType.SelectedIndexChanged += cbType_SelectedIndexChanged;
        // 
        // comboBox_PixelType
        // 
        comboBox_PixelType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBox_PixelType.FormattingEnabled = true;
        resources.ApplyResources(comboBox_PixelType, "comboBox_PixelType");
        comboBox_PixelType.Name = "comboBox_PixelType";
        // 
        // label3
        // 
        resources.ApplyResources(label3, "label3");
        label3.Name = "label3";
        // 
        // checkBox_UseNoDataValue
        // 
        resources.ApplyResources(checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
        checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
        checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
        checkBox_UseNoDataValue.CheckedChanged += checkBox_UseNoDataValue_CheckedChanged;
        // 
        // textBox_NoDataValue
        // 
        resources.ApplyResources(textBox_NoDataValue, "textBox_NoDataValue");
        textBox_NoDataValue.Name = "textBox_NoDataValue";
        // 
        // label4
        // 
        resources.ApplyResources(label4, "label4");
        label4.Name = "label4";
        // 
        // checkBoxQuantile
        // 
        resources.ApplyResources(checkBoxQuantile, "checkBoxQuantile");
        checkBoxQuantile.Name = "checkBoxQuantile";
        checkBoxQuantile.UseVisualStyleBackColor = true;
        checkBoxQuantile.CheckedChanged += checkBoxQuantile_CheckedChanged;
        // 
        // ReclassifyPixelsForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(checkBoxQuantile);
        Controls.Add(checkBox_UseNoDataValue);
        Controls.Add(textBox_NoDataValue);
        Controls.Add(label4);
        Controls.Add(comboBox_PixelType);
        Controls.Add(label3);
        Controls.Add(dataGridView1);
        Controls.Add(label6);
        Controls.Add(label5);
        Controls.Add(numClassNum);
        Controls.Add(cbType);
        Controls.Add(button_cancel);
        Controls.Add(button_SelectLayer);
        Controls.Add(textBox_SelectedLayer);
        Controls.Add(button_browse);
        Controls.Add(label2);
        Controls.Add(textBox_file);
        Controls.Add(btnShowHelp);
        Controls.Add(button_start);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ReclassifyPixelsForm";
        ((ISupportInitialize)dataGridView1).EndInit();
        ((ISupportInitialize)numClassNum).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// One row of the class-break grid. ClassBreak is the inclusive upper bound of the class, and
    /// Used defaults to true.
    /// </summary>
    private class ClassBreakValue
    {
        /// <summary>
        /// Used is not a parameter and starts true through its initializer.
        /// </summary>
        public ClassBreakValue(double classBreak, double newValue)
        {
            ClassBreak = classBreak;
            NewValue = newValue;
        }

        /// <summary>
        /// Bound to the grid's checkbox column, so unchecking a row makes its pixels keep their
        /// input values.
        /// </summary>
        public bool Used { get; set; } = true;
        public double ClassBreak { get; set; }
        public double NewValue { get; set; }
    }

    /// <summary>
    /// One row of the unique-value grid. OldValue has no setter, so only NewValue is editable
    /// through the binding.
    /// </summary>
    private class UniqueValue
    {
        public UniqueValue(double oldValue, double newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Read only, and used as the dictionary key in the unique-value worker.
        /// </summary>
        public double OldValue { get; }
        public double NewValue { get; set; }
    }
}
