/*
 * Builds a Float32 raster file from point data that comes either from a delimited text file or
 * from a point feature layer or point cloud layer in the map. For a text file, the user picks a
 * header line from a preview. That line is split into columns, and choosing the X and Y columns
 * triggers a cell size guess from the first two data rows. btnOK_Click checks the input and
 * derives the raster geometry. That geometry comes from XYZParser.ReadFile for a file, or from
 * getRasterinformation for a layer. For very large rasters the user must confirm before the grid
 * is written, by parser.process or by fillPoints or fillCloudPoints under the manager's lock. The
 * shared parser, lineNum, columns, pointLayer and spatRef fields carry the user's choices from the
 * event handlers to that final step.
 */
namespace QUARONEX.LibViewer.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using QUARONEX.LibGo;
    using QUARONEX.LibGo.CoordinateSystems;
    using QUARONEX.LibGo.Data.Feature;
    using QUARONEX.LibGo.Data.PointCloud;
    using QUARONEX.LibGo.Data.Raster;
    using QUARONEX.LibGo.Data.Raster.Algorithms;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Raster;
    using QUARONEX.LibGo.Vector;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibGo.WinForms.Controls;
    using QUARONEX.LibGo.WinForms.Helpers;
    using QUARONEX.LibGo.WinForms.TreeViewAdv;
    using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
    using QUARONEX.LibViewer.Helpers;
    using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
    using QUARONEX.LibViewer.Layer;

    /// <summary>
    /// The event handlers keep the fields below up to date, and btnOK_Click reads them together
    /// with the current control values when the raster is generated.
    /// </summary>
    public class XYZParserForm : Form
    {
        /// <summary>
        /// One parser instance lives as long as the form. The separator and culture handlers update
        /// it at any time, and btnOK_Click sets its remaining settings just before ReadFile.
        /// </summary>
        private XYZParser parser = new XYZParser();
        /// <summary>
        /// This is set by the two spatial reference buttons or by picking a layer, and cleared when
        /// the source switches. It reaches the output either through the parser or through
        /// getRasterinformation.
        /// </summary>
        private ISpatRef spatRef;
        /// <summary>
        /// The value stays -1 until a header line is picked in lbHdr.
        /// </summary>
        private int lineNum = -1;
        /// <summary>
        /// These are the tokens of the chosen header line. Their positions are the indices used for
        /// the X, Y and value columns, and the parser receives them as column names.
        /// </summary>
        private string[] columns;
        /// <summary>
        /// This is the number of preview lines; it doubles each time the trailing item is selected.
        /// </summary>
        private int lastLine = 10;
        /// <summary>
        /// The manager supplies the processing lock, the map's spatial reference, settings and
        /// layer tree, and it receives the finished raster as a new layer.
        /// </summary>
        private MapViewerManager main;
        /// <summary>
        /// This is null until a layer is picked and again after a source switch. The layer picker
        /// admits only point feature layers and point cloud layers, so the code tests for just
        /// these two types.
        /// </summary>
        private DataLayer pointLayer;

        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private Label label_xcol;
        private CheckedListBoxEx clbZcols;
        private Label label_ycol;
        private Label label2;
        private TextBox tbNoDataStr;
        private Label label4;
        private ListBox lbHdr;
        private Label label_selectHeaderLine;
        private NumericUpDown numRatio;
        private RadioButton rbRatio;
        private RadioButton rbCellsize;
        private NumericUpDown numCellsize;
        private Button btnShowHelp;
        private ComboBox cbXcolumn;
        private ComboBox cbYcolumn;
        private Button button_mapSpatRef;
        private Button button_selSpatRef;
        private Label label_spatref;
        private TextBox textBox_SpatRef;
        private Button button_browseXYZ;
        private TextBox textBox_xyzfile;
        private Button button_BrowseOutput;
        private Label label8;
        private TextBox textBox_output;
        private RadioButton radioButton_xyzfile;
        private RadioButton radioButton_PointLayer;
        private Button button_SelectPointLayer;
        private TextBox textBox_PointLayer;
        private Panel panel1;
        private CheckBox checkBox_UseZ;
        private ComboBox comboBox_numberSeparator;
        private ComboBox comboBox_columnSeparator;
        private Label label9;
        private Label label1;

        /// <summary>
        /// InitializeComponent wires the event handlers, so the assignments that follow it already
        /// run those handlers and push their values into the parser.
        /// </summary>
        public XYZParserForm(MapViewerManager main)
        {
            this.main = main;

            this.InitializeComponent();
            this.FixDpiScalingIssues();

            // The field starts from the parser's default no-data text.
            this.tbNoDataStr.Text = this.parser.NoDataString;
            // This fires rbRatio_CheckedChanged, which enables the ratio field and disables the
            // cell size field.
            this.rbRatio.Checked = true;


            // Setting the indices fires the selection handlers, which set parser.Sep and
            // parser.Culture. In the German culture that is column separator index 1 (semicolon)
            // and the de-DE number format.
            if (CultureInfo.CurrentCulture.Name == "de-DE")
            {
                this.comboBox_columnSeparator.SelectedIndex = 1;
                this.comboBox_numberSeparator.SelectedIndex = 1;
            }
            else
            {
                this.comboBox_columnSeparator.SelectedIndex = 0;
                this.comboBox_numberSeparator.SelectedIndex = 0;
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// This shows up to lastLine lines of the input in lbHdr, followed by a trailing "click for
        /// more" item.
        /// </summary>
        public void readHdr()
        {
            // The list is cleared and the file is read again from its first line, so a call after
            // the preview is enlarged rebuilds the whole list instead of appending to it.
            this.lbHdr.Items.Clear();

            if (!string.IsNullOrEmpty(this.textBox_xyzfile.Text))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(this.textBox_xyzfile.Text);
                string sp;
                int lineCount = 0;
                while (!sr.EndOfStream)
                {
                    ++lineCount;
                    sp = sr.ReadLine();
                    this.lbHdr.Items.Add(sp);
                    if (lineCount >= this.lastLine)
                    {
                        break;
                    }
                }

                sr.Close();

                // The item is appended even when the file ends before lastLine lines. Its index
                // then equals the number of lines read, not lastLine.
                this.lbHdr.Items.Add("... " + ResLibViewerStrings.click_for_more);
            }
        }

        /// <summary>
        /// This turns the chosen line into the column lists for X, Y and value columns. Every
        /// change of line discards the previous column choice.
        /// </summary>
        private void lbHdr_SelectedIndexChanged(object sender, EventArgs e)
        {
            // lineNum is the zero-based index of the header line. readCellsize skips that many
            // lines, and the parser receives it as StartLineNum.
            this.lineNum = this.lbHdr.SelectedIndex;
            this.cbXcolumn.Items.Clear();
            this.cbYcolumn.Items.Clear();
            this.clbZcols.Items.Clear();
            // Clearing the selections sets both indices to -1, so the first readCellsize call
            // below sees no Y column yet and only resets the mode to ratio.
            this.cbXcolumn.SelectedItem = null;
            this.cbYcolumn.SelectedItem = null;
            // readHdr lists lastLine lines and then the "click for more" item, so that item sits
            // at index lastLine. Selecting it doubles the preview (10, 20, 40, ...) and leaves the
            // column lists empty.
            if (this.lineNum == this.lastLine)
            {
                this.lastLine = this.lastLine * 2;
                this.readHdr();
                return;
            }

            string sp = (string)this.lbHdr.SelectedItem;

            // Slashes become spaces before splitting. With the space separator they therefore also
            // separate columns, and with other separators they stay inside a token as spaces.
            sp = sp.Replace('/', ' ');
            // Empty entries are dropped, so consecutive separators count as one. With the
            // semicolon separator, "1;;2" yields two columns, and later data rows are split the
            // same way, which keeps the indices consistent.
            this.columns = sp.Split(this.parser.Sep, StringSplitOptions.RemoveEmptyEntries);
            this.cbXcolumn.Items.AddRange(this.columns);
            this.cbYcolumn.Items.AddRange(this.columns);

            // Only lines with at least three columns get X and Y preselected; each selection also
            // runs readCellsize.
            if (this.columns.Length > 2)
            {
                // Each assignment fires its SelectedIndexChanged handler. readCellsize therefore
                // runs twice, and only the second run has both columns set.
                this.cbXcolumn.SelectedIndex = 0;
                this.cbYcolumn.SelectedIndex = 1;
            }

            this.clbZcols.Items.Clear();
            // The value list holds the same tokens in the same order as the X and Y lists, so a
            // checked index is also a column index.
            this.clbZcols.Items.AddRange(this.columns);

            // check all but the first two, common file formats: first col = X, second = Y
            for (int i = 2; i < this.clbZcols.Items.Count; ++i)
            {
                this.clbZcols.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Only rbRatio is wired to this handler. Because both radio buttons share panel1, checking
        /// rbCellsize unchecks rbRatio and still comes through here.
        /// </summary>
        private void rbRatio_CheckedChanged(object sender, EventArgs e)
        {
            this.numRatio.Enabled = this.rbRatio.Checked;
            this.numCellsize.Enabled = !this.rbRatio.Checked;
        }

        /// <summary>
        /// Input errors are reported before the lock is taken. After that, the order is: set up the
        /// parser or the band layout, compute the raster geometry, confirm a large size, write the
        /// raster, and then add the result to the map.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // An output path is required for both sources.
            if (string.IsNullOrEmpty(this.textBox_output.Text))
            {
                MessageBoxEx.Show(
                    ResLibViewerStrings.Check_your_input_,
                    ResLibGoStrings.Error,
                    MessageBoxExButtons.OK,
                    MessageBoxExIcon.Error);
                return;
            }

            if (this.radioButton_xyzfile.Checked)
            {
                // X and Y must be different columns, and at least one value column is required.
                if (string.IsNullOrEmpty(this.textBox_xyzfile.Text) ||
                    this.cbXcolumn.SelectedIndex == -1 ||
                    this.cbYcolumn.SelectedIndex == -1 ||
                    this.cbXcolumn.SelectedIndex == this.cbYcolumn.SelectedIndex ||
                    this.clbZcols.CheckedIndices.Count == 0)
                {
                    MessageBoxEx.Show(
                        ResLibViewerStrings.Check_your_input_,
                        ResLibGoStrings.Error,
                        MessageBoxExButtons.OK,
                        MessageBoxExIcon.Error);
                    return;
                }
            }
            // A layer source needs no column choice when Z alone can fill the raster.
            if (this.radioButton_PointLayer.Checked)
            {
                if (this.clbZcols.CheckedIndices.Count == 0)
                {
                    // An empty column choice is refused only for a feature layer without Z; a
                    // point cloud passes this check.
                    if (this.pointLayer is FeatureLayer fl && !fl.ZAware)
                    {
                        MessageBoxEx.Show(
                            ResLibViewerStrings.Check_your_input_,
                            ResLibGoStrings.Error,
                            MessageBoxExButtons.OK,
                            MessageBoxExIcon.Error);
                        return;
                    }
                }
            }

            // The lock is released in finally, also when the user declines the size question and
            // the method returns early.
            this.main.EnterLock();
            try
            {
                // The ProcessInfo is titled with the form's caption. It carries progress reporting
                // and cancellation into the fill methods and is disposed when generation ends.
                using (ProcessInfo.Create(out ProcessInfo processInfo, this.Text))
                {
                    if (this.radioButton_xyzfile.Checked)
                    {
                        // All parser settings are copied from the controls at this moment, so
                        // edits made after the last handler ran are still applied.
                        this.parser.NoDataString = this.tbNoDataStr.Text;
                        this.parser.Xcol = this.cbXcolumn.SelectedIndex;
                        this.parser.Ycol = this.cbYcolumn.SelectedIndex;
                        // The checked indices are column indices, since clbZcols holds the same
                        // split header as the X and Y lists.
                        this.parser.Zcols = new int[this.clbZcols.CheckedIndices.Count];
                        for (int i = 0; i < this.parser.Zcols.Length; i++)
                        {
                            this.parser.Zcols[i] = this.clbZcols.CheckedIndices[i];
                        }

                        this.parser.columnNames = this.columns;
                        this.parser.spatRef = this.spatRef;
                        // Both the constant cell size and the ratio are passed, and this flag
                        // tells which of the two modes is selected.
                        this.parser.useConstantCellSize = this.rbCellsize.Checked;
                        this.parser.constantCellSize = (double)this.numCellsize.Value;
                        this.parser.cellSizeRatio = (double)this.numRatio.Value;
                        // The X and Y lists are filled only after a header line is chosen, so once
                        // the validation above has passed, lineNum is a real header index rather
                        // than -1 or the index of the "more" item.
                        this.parser.StartLineNum = this.lineNum;
                        // ReadFile returns the raster geometry together with the point positions
                        // and one value list for each value column, in the order of parser.Zcols.
                        RasterInformation rasterInformation = this.parser.ReadFile(this.textBox_xyzfile.Text, out List<DVector2> vecs, out List<float>[] zValues);
                        if (!this.AskUser(rasterInformation))
                        {
                            return;
                        }

                        this.parser.process(
                            processInfo,
                            vecs,
                            zValues,
                            rasterInformation,
                            this.textBox_output.Text, RasterCreationOptions.Default);
                    }
                    else
                    {
                        if (this.pointLayer is FeatureLayer fl)
                        {
                            // Columns are looked up by the names shown in clbZcols, which came
                            // from this layer's FeatureTable. Their order here sets their band
                            // order in fillPoints.
                            List<DataColumn> dcs = new List<DataColumn>();
                            foreach (string item in this.clbZcols.CheckedItems)
                            {
                                dcs.Add(fl.FeatureTable.Columns[item]);
                            }

                            // For example, two checked columns on a Z-aware layer with Use Z
                            // checked give three bands: Z in band 0 and the columns in bands 1 and
                            // 2.
                            int bc = dcs.Count;
                            // There is one band per checked column, plus a first band for Z when
                            // the layer is Z-aware and Z is wanted.
                            if (fl.ZAware && this.checkBox_UseZ.Checked)
                            {
                                bc += 1;
                            }
                            // The feature count serves as the point count in ratio mode.
                            var rasterInformation = this.getRasterinformation(fl.FeatureCount, bc);
                            if (!this.AskUser(rasterInformation))
                            {
                                return;
                            }
                            fillPoints(
                                processInfo,
                                this.textBox_output.Text,
                                rasterInformation,
                                dcs,
                                fl,
                                fl.ZAware && this.checkBox_UseZ.Checked);
                        }
                        else if (this.pointLayer is PointCloudLayer pcl)
                        {
                            // These names must match the items added for point clouds in
                            // button_SelectPointLayer_Click.
                            bool pC = this.clbZcols.CheckedItems.Contains("Classification");
                            bool pr = this.clbZcols.CheckedItems.Contains("Red");
                            bool pg = this.clbZcols.CheckedItems.Contains("Green");
                            bool pb = this.clbZcols.CheckedItems.Contains("Blue");

                            int bc = 0;
                            if (this.checkBox_UseZ.Checked)
                                bc++;
                            if (pC)
                                bc++;
                            if (pr)
                                bc++;
                            if (pg)
                                bc++;
                            if (pb)
                                bc++;

                            // In ratio mode the number of cells scales with the cloud's point
                            // count.
                            var rasterInformation = this.getRasterinformation(
                                pcl.PointCount,
                                bc);
                            if (!this.AskUser(rasterInformation))
                            {
                                return;
                            }
                            fillCloudPoints(
                                processInfo,
                                this.textBox_output.Text,
                                rasterInformation,
                                pcl,
                                this.checkBox_UseZ.Checked,
                                pC,
                                pr,
                                pg,
                                pb);
                        }
                    }
                }
                // This is reached only when generation completed; a declined size question returns
                // before this, and nothing is added.
                main.AddLayerFromFile(this.textBox_output.Text);
                // When the setting is off, the dialog stays open with its inputs for another run.
                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    this.Close();
                }
            }
            catch (OperationCanceledException)
            {               
                // Cancellation removes the output files that were already created.
                FileHelpers.DeleteRasterFiles(textBox_output.Text);
            }
            catch (Exception ex)
            {
                // Other failures are logged, and the dialog stays open.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ExitLock();
            }
        }

        /// <summary>
        /// This returns true when generation may go ahead: either the raster is small enough or the
        /// user answered Yes.
        /// </summary>
        private bool AskUser(
            RasterInformation rasterInformation)
        {
            // The cast to long keeps the product from overflowing int: 50000 × 50000 is 2.5
            // billion. Above 900 million pixels the user must confirm; below it no question is
            // asked.
            if ((long)rasterInformation.Width * rasterInformation.Height > 900000000)
                return MessageBoxEx.Show(
                    string.Format(
                        ResLibViewerStrings.CreateRasterWith0X1Pixels,
                        rasterInformation.Width,
                        rasterInformation.Height),
                    this.Text,
                    MessageBoxExButtons.YesNo,
                    MessageBoxExIcon.Question) == MessageBoxExResult.Yes;
            return true;
        }

        /// <summary>
        /// This writes one band for each chosen attribute of every cloud point.
        /// </summary>
        private static void fillCloudPoints(
            ProcessInfo processInfo,
            string filePath,
            RasterInformation rasterInfo,
            PointCloudLayer pointLayer,
            bool z,
            bool c,
            bool r,
            bool g,
            bool b
            )
        {
            // Pbc may be null. progressBar is then null, which using accepts, and the ?. calls
            // below do nothing.
            using (var progressBar = processInfo.Pbc?.Create(processInfo.ProcessTitle))
            {
                // The output raster at filePath takes its geometry, band count and no-data value
                // from rasterInfo. It is disposed, and so finished, only after every point has
                // been written.
                using (DataRaster raster = RasterCreator.CreateRaster(filePath, rasterInfo))
                {
                    // This is a Float32 scratch raster with the same geometry and band count and
                    // no-data 0. Each output band is passed to fillValue together with the same
                    // band of this raster.
                    using (DataRaster r2 = RasterCreator.CreateTmpRaster(
                        new RasterInformation(
                            raster, RasterPixelType.PT_FLOAT, 0, rasterInfo.BandCount)))
                    {
                        int ib = 0;
                        int zB = 0, cB = 0, rB = 0, gB = 0, bB = 0;

                        // Bands are numbered in the fixed order Z, Classification, Red, Green,
                        // Blue, skipping those not chosen. With Z off and only Red and Blue
                        // checked, Red is band 0 and Blue is band 1. The band count in btnOK_Click
                        // must follow the same rule.
                        if (z) { zB = ib; ib++; }
                        if (c) { cB = ib; ib++; }
                        if (r) { rB = ib; ib++; }
                        if (g) { gB = ib; ib++; }
                        // Blue is the last possible band, so the counter is not advanced after it.
                        if (b) { bB = ib; }

                        // The pixel accessors are indexed by band number, so the band numbers
                        // computed above select the target band for each attribute.
                        using (RasterPixels rds = raster.GetPixels())
                        {
                            using (RasterPixels r2ds = r2.GetPixels())
                            {
                                // Each point adds 1/PointCount of the dataset.
                                var part = 1f / pointLayer.CloudDataset.PointCount;
                                foreach (var point in pointLayer.CloudDataset.EnumeratePoints())
                                {
                                    var p = point;

                                    // Only X and Y place the point in the grid; Z is written as a
                                    // value.
                                    DVector2 vec = p.Coordinate.getVec2();
                                    if (z)
                                    {
                                        // Every attribute goes through the same fillValue call
                                        // with the point's position, its value, the output band
                                        // and the matching scratch band.
                                        XYZParser.fillValue(vec, (float)p.Coordinate.Z, rds[zB], r2ds[zB]);
                                    }
                                    if (c)
                                    {
                                        XYZParser.fillValue(vec, p.Classification, rds[cB], r2ds[cB]);
                                    }
                                    if (r)
                                    {
                                        XYZParser.fillValue(vec, p.Color.Red, rds[rB], r2ds[rB]);
                                    }
                                    if (g)
                                    {
                                        XYZParser.fillValue(vec, p.Color.Green, rds[gB], r2ds[gB]);
                                    }
                                    if (b)
                                    {
                                        XYZParser.fillValue(vec, p.Color.Blue, rds[bB], r2ds[bB]);
                                    }

                                    progressBar?.IncrementProgress(part);

                                    // This throws OperationCanceledException, which btnOK_Click
                                    // catches to delete the partly written raster.
                                    processInfo.ThrowIfCancellationRequested();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This derives the grid for layer input from the extent and the chosen mode; every band is
        /// Float32.
        /// </summary>
        private RasterInformation getRasterinformation(
            long pointCount,
            int bandCount)
        {
            // A point cloud uses its dataset envelope instead of the layer's map extent.
            Extent extent = this.pointLayer.GetMapExtent();
            if (this.pointLayer is PointCloudLayer pcl)
            {
                extent = pcl.CloudDataset.Envelope.Extent;
            }
            // The extent and both mode values are read at call time, so changes to the controls
            // before OK is pressed take effect.
            double width = extent.Width;
            double height = extent.Height;
            double constantCellsize = (double)this.numCellsize.Value;
            double cellSizeRatio = (double)this.numRatio.Value;
            int width2;
            int height2;
            DVector2 pixelSize;
            if (this.rbCellsize.Checked)
            {
                // The +1 lets both the minimum and the maximum coordinate sit on a cell centre: a
                // width of 100 with cell size 10 gives 11 columns.
                width2 = (int)Math.Ceiling(width / constantCellsize) + 1;
                height2 = (int)Math.Ceiling(height / constantCellsize) + 1;
                pixelSize.X = pixelSize.Y = constantCellsize;
            }
            else
            {
                // Ratio mode aims for about ratio × pointCount cells while keeping the extent's
                // aspect. Example: a 200 × 100 extent with 5000 points and ratio 1 gives count
                // 5000, width2 = √(2 × 5000) = 100 and height2 = 5000 / 100 = 50.
                long count = (long)(cellSizeRatio * pointCount);
                // width2 / height2 follows the extent's aspect ratio and width2 × height2 is about
                // count, which leads to width2 = √(aspect × count). The cast truncates toward
                // zero.
                width2 = (int)Math.Sqrt(width / height * count);
                // This is integer division of the long count by width2, so any remainder is
                // dropped.
                height2 = (int)(count / width2);
                // Each side is widened by one cell's share so the outermost points land on cell
                // centres. In the example, width becomes 200 + 200/99 ≈ 202.02 and height 100 +
                // 100/49 ≈ 102.04. The larger of 2.0202 and 2.0408 is taken, so cells stay square
                // and the grid covers both directions.
                width += width * 1d / (width2 - 1);
                height += height * 1d / (height2 - 1);
                pixelSize.X = pixelSize.Y = Math.Max(width / width2, height / height2);
            }
            // Shifting the origin half a cell back from the extent minimum puts the minimum
            // coordinate at the centre of the first cell. This matches the +1 and the widening
            // above.
            DVector2 topLeft = new DVector2(extent.Min.X - 0.5 * pixelSize.X, extent.Min.Y - 0.5 * pixelSize.Y);

            // This is parsed with the invariant culture, whatever number separator is chosen. Text
            // that does not parse falls back to -32768.
            if (!double.TryParse(this.tbNoDataStr.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out double noDataValue))
            {
                noDataValue = -32768.0;
            }

            // Every band uses the same no-data value and the spatial reference held in the field.
            return new RasterInformation(
                width2,
                height2,
                RasterPixelType.PT_FLOAT,
                noDataValue,
                bandCount,
                topLeft,
                pixelSize,
                this.spatRef);
        }

        /// <summary>
        /// This writes one band per value column, preceded by a Z band when useZ is set; rows
        /// without geometry are skipped.
        /// </summary>
        private static void fillPoints(
            ProcessInfo processInfo,
            string filePath,
            RasterInformation rasterInfo,
            List<DataColumn> zCols,
            FeatureLayer pointLayer,
            bool useZ)
        {
            // As in fillCloudPoints, a missing progress factory leaves progressBar null and no
            // progress is shown.
            using (var progressBar = processInfo.Pbc?.Create(processInfo.ProcessTitle))
            {
                using (DataRaster raster = RasterCreator.CreateRaster(filePath, rasterInfo))
                {
                    using (DataRaster r2 = RasterCreator.CreateTmpRaster(
                        new RasterInformation(
                            raster, RasterPixelType.PT_FLOAT, 0, rasterInfo.BandCount)))
                    {
                        // The Z pass fills band 0 before any value column is written, which
                        // matches the layout the band count in btnOK_Click assumes.
                        if (useZ)
                        {
                            using (IBandPixels rds = raster[0].GetPixels())
                            {
                                using (IBandPixels r2ds = r2[0].GetPixels())
                                {
                                    foreach (FeatureRow point in pointLayer)
                                    {
                                        if (point.Geometry != null)
                                        {
                                            // The layer picker offers only point feature layers,
                                            // so the geometry here is a DPoint.
                                            DVector2 vec = ((DPoint)point.Geometry).Vec2;
                                            // Z is narrowed to float to match the Float32 bands.
                                            float z = (float)(((DPoint)point.Geometry).Z);
                                            XYZParser.fillValue(vec, z, rds, r2ds);
                                        }
                                    }
                                }
                            }
                        }
                        // The Z pass reports no progress, and rows skipped for null geometry or a
                        // null value add nothing, so the bar can stop short of full. With no
                        // checked columns the float division gives infinity, but the loop below
                        // does not run.
                        float part = 1f / pointLayer.FeatureCount / zCols.Count;
                        for (int i = 0; i < zCols.Count; i++)
                        {
                            // With Z in use, band 0 holds Z, so column i goes to band i + 1. The
                            // band count from btnOK_Click follows the same layout.
                            int j = i;
                            if (useZ)
                                j = j + 1;
                            // Each column pass opens only its own band and walks the whole layer
                            // again. The layer is therefore traversed once per column, plus once
                            // for Z.
                            using (IBandPixels rds = raster[j].GetPixels())
                            {
                                using (IBandPixels r2ds = r2[j].GetPixels())
                                {
                                    foreach (FeatureRow point in pointLayer)
                                    {
                                        // A null attribute leaves its cell unwritten for this
                                        // band, while the other bands of the same point can still
                                        // receive values.
                                        if (point.Geometry != null && !point.IsNull(zCols[i]))
                                        {

                                            // Only numeric columns are offered in
                                            // button_SelectPointLayer_Click, so the boxed value
                                            // converts. Double values can lose precision in the
                                            // narrowing to float.
                                            float value = Convert.ToSingle(point[zCols[i]]);
                                            XYZParser.fillValue(((DPoint)point.Geometry).Vec2, value, rds, r2ds);

                                            progressBar?.IncrementProgress(part);

                                            // Cancellation is checked only after a value is
                                            // written, so a run of skipped rows is not
                                            // interrupted.
                                            processInfo.ThrowIfCancellationRequested();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The form reports Cancel to a caller that opened it as a dialog.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void button_selSpatRef_Click(object sender, EventArgs e)
        {
            // The dialog's result replaces the field, and its WKT is shown in the read-only box.
            this.spatRef = SelectSpatialReferenceForm.SelectSpatialReference(null, this.main);
            this.textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(this.spatRef);
        }

        private void button_mapSpatRef_Click(object sender, EventArgs e)
        {
            // This copies the map's current spatial reference; later changes to the map do not
            // reach this field.
            this.spatRef = this.main.SpatialReference;
            this.textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(this.spatRef);
        }

        private void button_browseXYZ_Click(object sender, EventArgs e)
        {
            string path = GuiHelpers.BrowseFile(
                "XYZ (*.*)|*.*", 
                1, 
                this.main.OtherSettings.DefaultDataDirectory, 
                "XYZFiles",
                null);
            // A cancelled browse leaves the current file and preview as they are.
            if (path != null)
            {
                this.textBox_xyzfile.Text = path;
                // lastLine is not reset, so a newly chosen file shows as many preview lines as the
                // previous file had been expanded to.
                this.readHdr();
            }
        }

        /// <summary>
        /// With a layer source the layer is passed to the save dialog; with a file source the text
        /// file's name is offered instead.
        /// </summary>
        private void button_BrowseOutput_Click(object sender, EventArgs e)
        {
            if(this.radioButton_PointLayer.Checked)
            {
                var output = BrowseHelpers.BrowseSaveRaster(
                main,
                GuiHelpers.RasterOutputRestoreKey,
                  null,
                this.pointLayer);

                if (!string.IsNullOrEmpty(output))
                {
                    this.textBox_output.Text = output;
                }
            }
            else
            {
                // The text file's name is suggested for the output.
                var output = BrowseHelpers.BrowseSaveRaster(
               this.main,
               GuiHelpers.RasterOutputRestoreKey,
               QUARONEX.LibGo.Helpers.FileHelpers.GetFileNameWithoutExtension(
                   this.textBox_xyzfile.Text));

                if (!string.IsNullOrEmpty(output))
                {
                    this.textBox_output.Text = output;
                }
            }
        }

        /// <summary>
        /// A new X column can change the first two parsed rows, so the cell size guess is made
        /// again.
        /// </summary>
        private void cbXcolumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            readCellsize();
        }

        private void cbYcolumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            readCellsize();
        }

        /// <summary>
        /// This reopens the input and reads only until two data rows have parsed. If the X values
        /// of those rows match, their Y difference becomes the cell size; if the Y values match,
        /// their X difference is used. It runs after every X or Y column change.
        /// </summary>
        private void readCellsize()
        {
            // Ratio mode is restored first, so a guess made for a previous column choice does not
            // linger.
            this.rbRatio.Checked = true;
            if (!string.IsNullOrEmpty(this.textBox_xyzfile.Text) &&
                this.cbXcolumn.SelectedIndex > -1 &&
                this.cbYcolumn.SelectedIndex > -1)
            {
                // double.MinValue marks a point as not yet read.
                DVector2 first = new DVector2(double.MinValue, double.MinValue);
                DVector2 second = new DVector2(double.MinValue, double.MinValue);
                // Each guess reads the file from its start.
                System.IO.StreamReader sr = new System.IO.StreamReader(this.textBox_xyzfile.Text);
                // This skips the lines above the header. The header line itself is read next; it
                // fails to parse as numbers and is dropped by the empty catch, as is any other
                // malformed line.
                for (int i = 0; i < this.lineNum; i++)
                {
                    sr.ReadLine();
                }

                while (!sr.EndOfStream)
                {
                    try
                    {
                        // Rows are split with the same separator and rules as the header, so the
                        // chosen column indices point at the same fields. The numbers are parsed
                        // with parser.Culture; under de-DE, "12,5" reads as 12.5.
                        string[] values = sr.ReadLine().Split(this.parser.Sep, StringSplitOptions.RemoveEmptyEntries);
                        // Lines with fewer than three values are not counted as data rows.
                        if (values.Length < 3)
                            continue;
                        DVector2 val = new DVector2
                        {
                            X = double.Parse(values[this.cbXcolumn.SelectedIndex], this.parser.Culture),
                            Y = double.Parse(values[this.cbYcolumn.SelectedIndex], this.parser.Culture)
                        };

                        // The first parsed row fills first, and the next parsed row fills second
                        // and ends the loop.
                        if (first.X == double.MinValue)
                        {
                            first = val;
                        }
                        else
                        {
                            second = val;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }

                // Cell size mode is chosen only when the first two data rows share X or share Y.
                // For example, (100, 200) and (100, 210) give a cell size of 10. Otherwise the
                // ratio mode set above stays.
                if (first.X != double.MinValue)
                {
                    // With only one data row, second keeps double.MinValue, so neither test
                    // matches and ratio mode stays. Identical rows also match neither test.
                    if (first.X == second.X && first.Y != second.Y)
                    {
                        this.numCellsize.Value = (decimal)Math.Abs(first.Y - second.Y);
                        rbCellsize.Checked = true;
                        return;
                    }
                    else if (first.Y == second.Y && first.X != second.X)
                    {
                        this.numCellsize.Value = (decimal)Math.Abs(first.X - second.X);
                        rbCellsize.Checked = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The tree offers point feature layers and point cloud layers. After a pick, the value
        /// list, Use Z, the spatial reference and the cell size guess are all rebuilt for that
        /// layer.
        /// </summary>
        private void button_SelectPointLayer_Click(object sender, EventArgs e)
        {
            var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
                this.main.LayerGroup,
                new PredicateLayerClassifier(l => (l is FeatureLayer p && p.ShapeType == GeometryType.Point)||l is PointCloudLayer));
            var frm = new SelectFromTreeForm(
                   ResLibViewerStrings.Select_Layer,
                   rootNode,
                   this.pointLayer);

            if ((GuiHelpers.ShowDialogEx(frm) == DialogResult.OK))
            {
                // Selecting a layer empties the text file path.
                this.textBox_xyzfile.Text = "";
                this.clbZcols.Items.Clear();
                // A cancelled pick skips this whole block and keeps the previous layer.
                this.pointLayer = frm.SelectedObject as DataLayer;
                this.textBox_PointLayer.Text = null;
                if (this.pointLayer is FeatureLayer fl)
                {
                    this.textBox_PointLayer.Text = fl.NameInTOC;
                    // Use Z is enabled only for Z-aware layers. Its checked state is left as it
                    // is, and btnOK_Click tests ZAware again before adding a Z band.
                    checkBox_UseZ.Enabled = fl.ZAware;
                    foreach (DataColumn c in fl.FeatureTable.Columns)
                    {
                        // Only numeric columns that are not the primary key are offered, since
                        // their values go through Convert.ToSingle.
                        if (!fl.FeatureTable.IsPrimaryKey(c.Ordinal) && c.DataType.IsNumericType())
                            this.clbZcols.Items.Add(c.ColumnName);
                    }
                    // A feature layer takes the map's spatial reference; the selection buttons
                    // stay usable only when the map has none.
                    this.spatRef = this.main.SpatialReference;
                    this.textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(this.spatRef);
                    this.button_selSpatRef.Enabled = this.button_mapSpatRef.Enabled = (this.spatRef == null);
                    // As in readCellsize, ratio mode is restored before the guess, so a guess made
                    // for a previously picked layer does not carry over.
                    this.rbRatio.Checked = true;

                    // cellsize
                    if (fl.FeatureTable.Rows.Count > 1)
                    {
                        // The cell size is guessed from the centres of the first two rows'
                        // geometries, by the same rule as readCellsize.
                        DVector2 first = ((FeatureRow)fl.FeatureTable.Rows[0]).Geometry.Extent.Center;
                        DVector2 second = ((FeatureRow)fl.FeatureTable.Rows[1]).Geometry.Extent.Center;

                        if (first.X == second.X && first.Y != second.Y)
                        {
                            this.numCellsize.Value = (decimal)Math.Abs(first.Y - second.Y);
                            this.rbCellsize.Checked = true;
                            return;
                        }
                        else if (first.Y == second.Y && first.X != second.X)
                        {
                            this.numCellsize.Value = (decimal)Math.Abs(first.X - second.X);
                            this.rbCellsize.Checked = true;
                            return;
                        }
                    }
                }
                else if (this.pointLayer is PointCloudLayer pcl)
                {
                    this.textBox_PointLayer.Text = pcl.NameInTOC;
                    // A point cloud always has Z, so the checkbox is enabled.
                    checkBox_UseZ.Enabled = true;
                    this.clbZcols.Items.Add("Classification");
                    this.clbZcols.Items.Add("Red");
                    this.clbZcols.Items.Add("Green");
                    this.clbZcols.Items.Add("Blue");
                    // A point cloud takes its own spatial reference; the buttons stay usable only
                    // when it has none.
                    this.spatRef = pcl.SpatialReference;
                    this.textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(this.spatRef);
                    this.button_selSpatRef.Enabled = this.button_mapSpatRef.Enabled = (this.spatRef == null);
                    this.rbRatio.Checked = true;

                    // cellsize
                    if (pcl.PointCount > 1)
                    {
                        // Only the first two points are enumerated.
                        var points = pcl.CloudDataset.EnumeratePoints().Take(2).ToArray();
                        DVector2 first = points[0].Coordinate.getVec2();
                        DVector2 second = points[1].Coordinate.getVec2();

                        if (first.X == second.X && first.Y != second.Y)
                        {
                            this.numCellsize.Value = (decimal)Math.Abs(first.Y - second.Y);
                            this.rbCellsize.Checked = true;
                            return;
                        }
                        else if (first.Y == second.Y && first.X != second.X)
                        {
                            this.numCellsize.Value = (decimal)Math.Abs(first.X - second.X);
                            this.rbCellsize.Checked = true;
                            return;
                        }
                    }
                }
            }
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The no-data text, value column list and output path stay enabled for both sources,
            // because getRasterinformation also reads the no-data text.
            this.button_SelectPointLayer.Enabled = this.radioButton_PointLayer.Checked;
            this.textBox_xyzfile.Enabled = this.button_browseXYZ.Enabled =
                this.comboBox_columnSeparator.Enabled = this.comboBox_numberSeparator.Enabled =
            this.label_selectHeaderLine.Enabled = this.lbHdr.Enabled =
                this.cbXcolumn.Enabled = this.label_xcol.Enabled =
                this.cbYcolumn.Enabled = this.label_ycol.Enabled = this.radioButton_xyzfile.Checked;

            // Switching the source discards the spatial reference, the input and the column lists,
            // so nothing from the other source is carried over. This handler is wired only to
            // radioButton_PointLayer, which changes state on every switch.
            this.spatRef = null;
            this.textBox_SpatRef.Text = "";
            this.textBox_xyzfile.Text = this.textBox_PointLayer.Text = "";
            this.pointLayer = null;
            this.lbHdr.Items.Clear();
            this.clbZcols.Items.Clear();
            this.cbXcolumn.Items.Clear();
            this.cbYcolumn.Items.Clear();
            button_mapSpatRef.Enabled = this.button_selSpatRef.Enabled = true;
        }

        private void comboBox_columnSeparator_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index order must match the designer entries: comma, semicolon, tab, space.
            if (this.comboBox_columnSeparator.SelectedIndex == 0)
                this.parser.Sep = new char[]{','};
            else if (this.comboBox_columnSeparator.SelectedIndex == 1)
                this.parser.Sep = new char[] { ';' };
            else if (this.comboBox_columnSeparator.SelectedIndex == 2)
                this.parser.Sep = new char[] { '\t' };
            else if (this.comboBox_columnSeparator.SelectedIndex == 3)
                this.parser.Sep = new char[] { ' ' };
            // The chosen header line is split again with the new separator so the column lists
            // follow it.
            if (this.lbHdr.SelectedIndex > -1)
                this.lbHdr_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Index 0 parses with the invariant culture, which uses a decimal point. A culture change
        /// does not repeat the cell size guess; the new culture takes effect at the next
        /// readCellsize.
        /// </summary>
        private void comboBox_numberSeparator_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBox_numberSeparator.SelectedIndex == 0)
            {
                this.parser.Culture = CultureInfo.InvariantCulture; 
            }
            else if (this.comboBox_numberSeparator.SelectedIndex == 1)
            {
                // de-DE formats decimals with a comma.
                this.parser.Culture = CultureInfo.GetCultureInfo("de-DE");
            }   
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This creates the controls, applies their localized resources and wires the handlers. The
        /// file source starts checked and Use Z starts on. numRatio allows 0.1 to 20 with default
        /// 1, and numCellsize allows 0.00001 to 100000 with default 100. The separator entries come
        /// from resources in the order that the index-based handlers rely on. Only
        /// radioButton_PointLayer and rbRatio have CheckedChanged handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(XYZParserForm));
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.label_xcol = new Label();
            this.cbXcolumn = new ComboBox();
            this.cbYcolumn = new ComboBox();
            this.label_ycol = new Label();
            this.label2 = new Label();
            this.tbNoDataStr = new TextBox();
            this.label4 = new Label();
            this.lbHdr = new ListBox();
            this.label_selectHeaderLine = new Label();
            this.numRatio = new NumericUpDown();
            this.rbRatio = new RadioButton();
            this.rbCellsize = new RadioButton();
            this.numCellsize = new NumericUpDown();
            this.btnShowHelp = new Button();
            this.button_mapSpatRef = new Button();
            this.button_selSpatRef = new Button();
            this.label_spatref = new Label();
            this.textBox_SpatRef = new TextBox();
            this.button_browseXYZ = new Button();
            this.textBox_xyzfile = new TextBox();
            this.button_BrowseOutput = new Button();
            this.label8 = new Label();
            this.textBox_output = new TextBox();
            this.clbZcols = new CheckedListBoxEx();
            this.radioButton_xyzfile = new RadioButton();
            this.radioButton_PointLayer = new RadioButton();
            this.button_SelectPointLayer = new Button();
            this.textBox_PointLayer = new TextBox();
            this.panel1 = new Panel();
            this.checkBox_UseZ = new CheckBox();
            this.comboBox_numberSeparator = new ComboBox();
            this.comboBox_columnSeparator = new ComboBox();
            this.label9 = new Label();
            this.label1 = new Label();
            ((ISupportInitialize)this.numRatio).BeginInit();
            ((ISupportInitialize)this.numCellsize).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // label_xcol
            // 
            resources.ApplyResources(this.label_xcol, "label_xcol");
            this.label_xcol.Name = "label_xcol";
            // 
            // cbXcolumn
            // 
            this.cbXcolumn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbXcolumn.FormattingEnabled = true;
            resources.ApplyResources(this.cbXcolumn, "cbXcolumn");
            this.cbXcolumn.Name = "cbXcolumn";
            this.cbXcolumn.SelectedIndexChanged += new EventHandler(this.cbXcolumn_SelectedIndexChanged);
            // 
            // cbYcolumn
            // 
            this.cbYcolumn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbYcolumn.FormattingEnabled = true;
            resources.ApplyResources(this.cbYcolumn, "cbYcolumn");
            this.cbYcolumn.Name = "cbYcolumn";
            this.cbYcolumn.SelectedIndexChanged += new EventHandler(this.cbYcolumn_SelectedIndexChanged);
            // 
            // label_ycol
            // 
            resources.ApplyResources(this.label_ycol, "label_ycol");
            this.label_ycol.Name = "label_ycol";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbNoDataStr
            // 
            resources.ApplyResources(this.tbNoDataStr, "tbNoDataStr");
            this.tbNoDataStr.Name = "tbNoDataStr";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // lbHdr
            // 
            this.lbHdr.FormattingEnabled = true;
            resources.ApplyResources(this.lbHdr, "lbHdr");
            this.lbHdr.Name = "lbHdr";
            this.lbHdr.SelectedIndexChanged += new EventHandler(this.lbHdr_SelectedIndexChanged);
            // 
            // label_selectHeaderLine
            // 
            resources.ApplyResources(this.label_selectHeaderLine, "label_selectHeaderLine");
            this.label_selectHeaderLine.Name = "label_selectHeaderLine";
            // 
            // numRatio
            // 
            this.numRatio.DecimalPlaces = 3;
            resources.ApplyResources(this.numRatio, "numRatio");
            this.numRatio.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numRatio.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numRatio.Name = "numRatio";
            this.numRatio.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // rbRatio
            // 
            resources.ApplyResources(this.rbRatio, "rbRatio");
            this.rbRatio.Name = "rbRatio";
            this.rbRatio.UseVisualStyleBackColor = true;
            this.rbRatio.CheckedChanged += new EventHandler(this.rbRatio_CheckedChanged);
            // 
            // rbCellsize
            // 
            resources.ApplyResources(this.rbCellsize, "rbCellsize");
            this.rbCellsize.Name = "rbCellsize";
            this.rbCellsize.UseVisualStyleBackColor = true;
            // 
            // numCellsize
            // 
            this.numCellsize.DecimalPlaces = 4;
            resources.ApplyResources(this.numCellsize, "numCellsize");
            this.numCellsize.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numCellsize.Minimum = new decimal(new int[] { 1, 0, 0, 327680 });
            this.numCellsize.Name = "numCellsize";
            this.numCellsize.Value = new decimal(new int[] { 100, 0, 0, 0 });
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
            // button_mapSpatRef
            // 
            resources.ApplyResources(this.button_mapSpatRef, "button_mapSpatRef");
            this.button_mapSpatRef.Name = "button_mapSpatRef";
            this.button_mapSpatRef.UseVisualStyleBackColor = true;
            this.button_mapSpatRef.Click += new EventHandler(this.button_mapSpatRef_Click);
            // 
            // button_selSpatRef
            // 
            resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
            this.button_selSpatRef.Name = "button_selSpatRef";
            this.button_selSpatRef.UseVisualStyleBackColor = true;
            this.button_selSpatRef.Click += new EventHandler(this.button_selSpatRef_Click);
            // 
            // label_spatref
            // 
            resources.ApplyResources(this.label_spatref, "label_spatref");
            this.label_spatref.Name = "label_spatref";
            // 
            // textBox_SpatRef
            // 
            this.textBox_SpatRef.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
            this.textBox_SpatRef.Name = "textBox_SpatRef";
            this.textBox_SpatRef.ReadOnly = true;
            // 
            // button_browseXYZ
            // 
            resources.ApplyResources(this.button_browseXYZ, "button_browseXYZ");
            this.button_browseXYZ.Name = "button_browseXYZ";
            this.button_browseXYZ.UseVisualStyleBackColor = true;
            this.button_browseXYZ.Click += new EventHandler(this.button_browseXYZ_Click);
            // 
            // textBox_xyzfile
            // 
            resources.ApplyResources(this.textBox_xyzfile, "textBox_xyzfile");
            this.textBox_xyzfile.Name = "textBox_xyzfile";
            // 
            // button_BrowseOutput
            // 
            resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
            this.button_BrowseOutput.Name = "button_BrowseOutput";
            this.button_BrowseOutput.UseVisualStyleBackColor = true;
            this.button_BrowseOutput.Click += new EventHandler(this.button_BrowseOutput_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBox_output
            // 
            resources.ApplyResources(this.textBox_output, "textBox_output");
            this.textBox_output.Name = "textBox_output";
            // 
            // clbZcols
            // 
            this.clbZcols.CheckOnClick = true;
            this.clbZcols.FormattingEnabled = true;
            resources.ApplyResources(this.clbZcols, "clbZcols");
            this.clbZcols.Name = "clbZcols";
            // 
            // radioButton_xyzfile
            // 
            this.radioButton_xyzfile.Checked = true;
            resources.ApplyResources(this.radioButton_xyzfile, "radioButton_xyzfile");
            this.radioButton_xyzfile.Name = "radioButton_xyzfile";
            this.radioButton_xyzfile.TabStop = true;
            this.radioButton_xyzfile.UseVisualStyleBackColor = true;
            // 
            // radioButton_PointLayer
            // 
            resources.ApplyResources(this.radioButton_PointLayer, "radioButton_PointLayer");
            this.radioButton_PointLayer.Name = "radioButton_PointLayer";
            this.radioButton_PointLayer.UseVisualStyleBackColor = true;
            this.radioButton_PointLayer.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            // 
            // button_SelectPointLayer
            // 
            resources.ApplyResources(this.button_SelectPointLayer, "button_SelectPointLayer");
            this.button_SelectPointLayer.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectPointLayer.Name = "button_SelectPointLayer";
            this.button_SelectPointLayer.UseVisualStyleBackColor = true;
            this.button_SelectPointLayer.Click += new EventHandler(this.button_SelectPointLayer_Click);
            // 
            // textBox_PointLayer
            // 
            this.textBox_PointLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_PointLayer, "textBox_PointLayer");
            this.textBox_PointLayer.Name = "textBox_PointLayer";
            this.textBox_PointLayer.ReadOnly = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.numCellsize);
            this.panel1.Controls.Add(this.rbCellsize);
            this.panel1.Controls.Add(this.rbRatio);
            this.panel1.Controls.Add(this.numRatio);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // checkBox_UseZ
            // 
            resources.ApplyResources(this.checkBox_UseZ, "checkBox_UseZ");
            this.checkBox_UseZ.Checked = true;
            this.checkBox_UseZ.CheckState = CheckState.Checked;
            this.checkBox_UseZ.Name = "checkBox_UseZ";
            this.checkBox_UseZ.UseVisualStyleBackColor = true;
            // 
            // comboBox_numberSeparator
            // 
            this.comboBox_numberSeparator.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_numberSeparator.FormattingEnabled = true;
            this.comboBox_numberSeparator.Items.AddRange(new object[] {
                resources.GetString("comboBox_numberSeparator.Items"),
                resources.GetString("comboBox_numberSeparator.Items1")});
            resources.ApplyResources(this.comboBox_numberSeparator, "comboBox_numberSeparator");
            this.comboBox_numberSeparator.Name = "comboBox_numberSeparator";
            this.comboBox_numberSeparator.SelectedIndexChanged += new EventHandler(this.comboBox_numberSeparator_SelectedIndexChanged);
            // 
            // comboBox_columnSeparator
            // 
            this.comboBox_columnSeparator.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_columnSeparator.FormattingEnabled = true;
            this.comboBox_columnSeparator.Items.AddRange(new object[] {
                resources.GetString("comboBox_columnSeparator.Items"),
                resources.GetString("comboBox_columnSeparator.Items1"),
                resources.GetString("comboBox_columnSeparator.Items2"),
                resources.GetString("comboBox_columnSeparator.Items3")});
            resources.ApplyResources(this.comboBox_columnSeparator, "comboBox_columnSeparator");
            this.comboBox_columnSeparator.Name = "comboBox_columnSeparator";
            this.comboBox_columnSeparator.SelectedIndexChanged += new EventHandler(this.comboBox_columnSeparator_SelectedIndexChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // XYZParserForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBox_numberSeparator);
            this.Controls.Add(this.comboBox_columnSeparator);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox_UseZ);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button_SelectPointLayer);
            this.Controls.Add(this.textBox_PointLayer);
            this.Controls.Add(this.radioButton_PointLayer);
            this.Controls.Add(this.radioButton_xyzfile);
            this.Controls.Add(this.button_BrowseOutput);
            this.Controls.Add(this.textBox_output);
            this.Controls.Add(this.button_browseXYZ);
            this.Controls.Add(this.textBox_xyzfile);
            this.Controls.Add(this.button_mapSpatRef);
            this.Controls.Add(this.button_selSpatRef);
            this.Controls.Add(this.textBox_SpatRef);
            this.Controls.Add(this.label_selectHeaderLine);
            this.Controls.Add(this.lbHdr);
            this.Controls.Add(this.tbNoDataStr);
            this.Controls.Add(this.clbZcols);
            this.Controls.Add(this.cbYcolumn);
            this.Controls.Add(this.cbXcolumn);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label_spatref);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label_ycol);
            this.Controls.Add(this.label_xcol);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "XYZParserForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            ((ISupportInitialize)this.numRatio).EndInit();
            ((ISupportInitialize)this.numCellsize).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
