/*
 * Lets the user filter a raster layer and write the result to a new raster file. The user picks a
 * layer, a filter type, an odd window size, an output pixel type, a no-data value and a target
 * file. getKernel turns the current settings into a FilterKernel. The start, edit and save buttons
 * all use it, so they always see the same kernel. Weights for a custom filter live in customKernel
 * between calls: they are edited through a grid dialog, loaded from .krnl files, and saved with
 * the save button. Starting a run suspends map drawing and takes the viewer lock; both are
 * released in a finally block.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using static QUARONEX.LibGo.Helpers.DataFilter;
using FilterType = QUARONEX.LibGo.Helpers.DataFilter.FilterType;

#endregion

namespace QUARONEX.LibViewer.Forms
{
    public partial class FilterRasterForm : Form
    {
        #region Member Variables

        private readonly MapViewerManager main;
        /// <summary>
        /// Layer to filter; null until a layer is chosen, and button_start_Click refuses to run
        /// while it is null.
        /// </summary>
        RasterLayer rasterLayer;
        /// <summary>
        /// Row-major custom weights, reused by getKernel only while their count equals the window
        /// size squared; otherwise they are replaced by an all-zero array of the new size.
        /// </summary>
        double[] customKernel;

        #endregion

        #region Constructors

        public FilterRasterForm(MapViewerManager main)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();

            this.main = main;
            cbFilterType.DisplayMember = "Name";
            cbFilterType.ValueMember = "Value";

            // Only the listed filter types are offered; each list item exposes Name for display
            // and Value for the enum, matching the Display/Value members set just above.
            cbFilterType.DataSource = LocalizedEnums.Default.GetEnumLocalization<FilterType>().GetSomeLocVals(
                FilterType.Minimum,
                FilterType.Maximum,
                FilterType.Box,
                FilterType.MeanExcludingCenter,
                FilterType.Median,
                FilterType.Mode,
                FilterType.StandardDeviation,
                FilterType.Pepper,
                FilterType.Salt,
                FilterType.Kuwahara,
                FilterType.MeanShift,
                FilterType.Outliers3x3,
                FilterType.Outliers5x5,
                FilterType.Custom
                );

            comboBox_PixelType.DisplayMember = "Name";
            comboBox_PixelType.ValueMember = "Value";

            // Pixel type choices are limited to the types in DataRaster.SupportedPixelTypes.
            comboBox_PixelType.DataSource = LocalizedEnums.Default.GetEnumLocalization<RasterPixelType>().GetSomeLocVals(
                DataRaster.SupportedPixelTypes);


            // Preselects the first raster layer in the viewer, which may be null if none exists.
            setRasterLayer(main.GetFirstLayer<RasterLayer>(null));

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());

        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the layer and copies its pixel type and no-data value into the output fields as
        /// defaults. A null layer only clears the name, leaving the earlier pixel type and no-data
        /// text in place.
        /// </summary>
        private void setRasterLayer(RasterLayer layer)

        {
            this.rasterLayer = layer;
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;
                comboBox_PixelType.SelectedValue = rasterLayer.RasterLevels.FullRasterInfo.PixelType;
                var nodataVal = rasterLayer.RasterLevels.FullRasterInfo.NullableNoDataValue;
                if (nodataVal != null)
                {
                    // "R" formatting writes a string that double.Parse in button_start_Click reads
                    // back to the same value.
                    textBox_NoDataValue.Text = nodataVal.Value.ToString("R");
                }
                else
                {
                    textBox_NoDataValue.Text = string.Empty;
                }
            }
            else
            {
                textBox_SelectedLayer.Text = null;
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // A cancelled dialog returns an empty name, so the previous path stays in the text
            // box.
            string file = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "Filtered", rasterLayer);
            if (!string.IsNullOrEmpty(file))
            {
                textBox_file.Text = file;
            }
        }

        /// <summary>
        /// Steps run in order: check for a layer, delete any existing output, then filter under the
        /// lock. If the delete fails, a warning is shown and the method returns before the lock is
        /// taken.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            if (rasterLayer == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Select_layer_first,
                    this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return;
            }
            try
            {
                FileHelpers.DeleteRasterFiles(textBox_file.Text);
            }
            catch
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), this.Text,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }


            main.SuspendDrawing();
            main.EnterLock();
            try
            {
                var file = textBox_file.Text;
                FilterType filterType;
                FilterKernel kernel = getKernel(out filterType);
                // Normalizing applies only to custom kernels; if it throws, the early return still
                // passes through the finally block, which releases the lock.
                if (filterType == FilterType.Custom && checkBoxNormalize.Checked)
                {
                    try
                    {
                        kernel = kernel.CreateNormalizedKernel();
                    }
                    catch
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.This_filter_can_not_be_normalized_, this.Text,
                            MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        return;
                    }
                }
                var pixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;
                double? noDataVal = null;
                if (!string.IsNullOrWhiteSpace(textBox_NoDataValue.Text))
                {
                    // Parses with the current culture; text it cannot parse throws and ends up
                    // logged by the general catch.
                    noDataVal = double.Parse(textBox_NoDataValue.Text);
                }

                var inputRaster = rasterLayer.RasterLevels.GetFullRaster();

                // main.Run passes processInfo to the filter; a cancelled run raises
                // OperationCanceledException, which is deliberately ignored.
                var filteredRaster = main.Run(Text, processInfo =>
                {
                    return RasterCreator.CreateFilteredVersion(
                        processInfo, inputRaster, null,
                        kernel, pixelType, noDataVal, file, RasterCreationOptions.Default, null);
                });
                // Only the file written to disk is needed, so the returned raster is disposed and
                // the new layer is opened from the file.
                filteredRaster.Dispose();

                var newLayer = RasterLayer.CreateRasterLayer(file, main);
                main.AddLayers(newLayer);
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    this.Close();
                }
            }
            catch (OperationCanceledException)
            {
                //ignore
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ExitLock();
                main.ResumeDrawing();
                Cursor = Cursors.Default;
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
                main.LayerGroup,
                new RasterLayerClassifier(null));

            SelectFromTreeForm cSelectFromTree = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);
            if (cSelectFromTree.ShowDialogEx() == DialogResult.OK)
            {
                setRasterLayer(cSelectFromTree.SelectedObject as RasterLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Keeps the window size odd: typing 4 sets 5. The assignment raises ValueChanged again,
        /// but the value is now odd, so it stops. The designer step of 2 from a minimum of 3
        /// already yields odd values, and 998 becomes 999, the maximum.
        /// </summary>
        private void numFilterSize_ValueChanged(object sender, EventArgs e)
        {
            if (numFilterSize.Value % 2 == 0)
            {
                numFilterSize.Value += 1;
            }
        }

        /// <summary>
        /// For Custom, the extent runs from -halfSize to halfSize2; size 5 gives 5/2 = 2 and 5-1-2
        /// = 2, so -2..2. The extra cell of an even size goes to the positive side, e.g. 4 gives
        /// -2..1. Other types come from FilterKernel.Create at the chosen size.
        /// </summary>
        private FilterKernel getKernel(out FilterType filterType)
        {
            int filterSize = (int)numFilterSize.Value;

            filterType = (FilterType)cbFilterType.SelectedValue;
            FilterKernel kernel;
            if (filterType == FilterType.Custom)
            {
                if (customKernel == null || customKernel.Length != filterSize * filterSize)
                {
                    customKernel = new double[filterSize * filterSize];
                }
                bool containsNegativeWeight = customKernel.Any(w => w < 0);
                var halfSize = filterSize / 2;
                var halfSize2 = filterSize - 1 - halfSize;
                kernel = new FilterKernel(containsNegativeWeight, true, 0, new IndexExtent(-halfSize, -halfSize, halfSize2, halfSize2), customKernel, true);
            }
            else
            {
                kernel = FilterKernel.Create(filterType, filterSize, 4, 0, -1, true);
            }
            return kernel;
        }

        /// <summary>
        /// Shows the kernel as a grid with FilterSize.X columns and FilterSize.Y rows, filled
        /// row-major: in a 3x3 kernel, row 1 column 2 is index 1*3+2 = 5. The grid is editable only
        /// for Custom.
        /// </summary>
        private void buttonEditKernel_Click(object sender, EventArgs e)
        {
            FilterType filterType;
            var kernel = getKernel(out filterType);
            var theKernel = kernel.Kernel2D;

            var dataTable = new System.Data.DataTable();
            for (int i = 0; i < kernel.FilterSize.X; i++)
            {
                var col = new System.Data.DataColumn("Column" + i, typeof(double));
                // Disallowing nulls keeps every cell filled, so row.Field<double> below always has
                // a value to read.
                col.AllowDBNull = false;
                dataTable.Columns.Add(col);
            }
            int nr = 0;
            for (int j = 0; j < kernel.FilterSize.Y; j++)
            {
                var row = dataTable.NewRow();
                for (int i = 0; i < kernel.FilterSize.X; i++)
                {
                    row[i] = theKernel[nr++];
                }
                dataTable.Rows.Add(row);
            }
            using (var myForm = new DataGridViewForm(Text, dataTable, false, filterType == FilterType.Custom, false))
            {
                myForm.ShowDialogEx(this);
                // The dialog result is not checked: for Custom, the grid values are copied back
                // into the kernel array in the same row-major order however the dialog was closed.
                if (filterType == FilterType.Custom)
                {
                    nr = 0;
                    {
                        foreach (System.Data.DataRow row in dataTable.Rows)
                        {
                            for (int i = 0; i < kernel.FilterSize.X; i++)
                            {
                                theKernel[nr++] = row.Field<double>(i);
                            }
                        }
                    }
                }
            }
        }

        private void cbFilterType_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void comboBox_PixelType_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Saves the kernel built from the current settings, whether it is custom or
            // predefined; failures are only logged.
            var fileName = GuiHelpers.BrowseSaveFile("Filter Kernel| *.krnl", ".krnl", null, "FilterKernels", null);
            if (string.IsNullOrEmpty(fileName))
                return;
            try
            {
                FilterKernel kernel = getKernel(out _);
                kernel.SaveToFile(fileName);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            // Loaded weights become customKernel and the size box follows the file's X size.
            // getKernel keeps these weights only if their count equals that size squared, so a
            // non-square or even-sized kernel, whose size the box bumps up, is replaced by zeros.
            var fileName = GuiHelpers.BrowseFile("Filter Kernel| *.krnl", 0, null, "FilterKernels");
            if (string.IsNullOrEmpty(fileName))
                return;
            try
            {
                FilterKernel kernel = FilterKernel.LoadFromFile(fileName);
                customKernel = kernel.Kernel2D;
                // A size outside 3..999 throws here and is logged, but customKernel has already
                // been replaced at that point.
                numFilterSize.Value = kernel.FilterSize.X;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        #endregion

        /// <summary>
        /// Normalize and open are enabled only for Custom; the size box is enabled only when
        /// GetFilterParameters reports a variable size for the chosen filter.
        /// </summary>
        private void cbFilterType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedKernel = ((LocVal<FilterType>)cbFilterType.SelectedItem).Value;
            checkBoxNormalize.Enabled = buttonOpen.Enabled =
                (selectedKernel == FilterType.Custom);

            FilterKernel.GetFilterParameters(selectedKernel, out var hasVariableSize);
            numFilterSize.Enabled = hasVariableSize;
        }
    }
}
