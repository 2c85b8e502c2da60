/*
 * Lets the user pick a raster or feature file, a source and a target CRS and a datum mode, then
 * writes a reprojected copy and can add it to the map. Picking a file or a CRS goes through
 * SetSpatRef, which fills that side's WKT box and resets the datum controls; for raster input
 * UpdateCellsize then suggests an output cell size. On run, button_Reproject_Click parses the two
 * WKT boxes through GetTransformations, which returns a forward and a backward transform chain.
 * Rasters are resampled through the backward chain onto a snapped output grid, and features are
 * copied row by row through the forward chain. The loaded input is held in fields until another
 * file is picked or the form closes, and the viewer is locked while transforms are built or run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using ResLibGoDataStrings = QUARONEX.LibGo.Data.ResLibGoDataStrings;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog that writes a reprojected copy of a raster or feature file. It also optionally adds
    /// the result to the map.
    /// </summary>
    public class ReprojectDataForm : Form
    {
        #region private members

        /// <summary>
        /// Holds the result of OpenExistingShared; the table itself is reached through Resource. It
        /// is null until a vector file is loaded and is released by DisposeInputData.
        /// </summary>
        private SharedUsage<FeatureTable> inputFeatureClass;
        /// <summary>
        /// Loaded raster input, or null. After a browse at most one of this and inputFeatureClass
        /// is set, because DisposeInputData clears both before the new file opens.
        /// </summary>
        private DataRaster inputDataRaster;
        /// <summary>
        /// Map viewer that supplies settings, the map CRS, the opened-table cache, the lock taken
        /// around transform work, and AddLayerFromFile.
        /// </summary>
        private readonly MapViewerManager main;

        /// <summary>
        /// radioButtoDT_CheckedChanged derives every mode's form height from this value, so it must
        /// be read before any resize.
        /// </summary>
        private readonly int defaultHeight;

        /// <summary>
        /// The operation text box always starts with this prefix, and buttonSelectOperation_Click
        /// appends the picked code to it. GetTransformations passes the whole box content, prefix
        /// included, to the library.
        /// </summary>
        private const string operationPrefix = "urn:ogc:def:coordinateOperation:EPSG::";

        #endregion

        #region life time

        /// <summary>
        /// Order matters: InitializeComponent creates every control the later steps touch, and
        /// SetSpatRef writes to the densify box, the datum radio buttons and the operation box.
        /// </summary>
        public ReprojectDataForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            
            this.main = main;
            // The source side starts empty. The target side starts from the map's CRS.
            SetSpatRef(null, this.textBox_sourceWKT, this.checkBox_SourceDatumShift, this.userControl_TOWGS84_Source);
            // A null map CRS takes no branch for the target side, so only the resets at the top of
            // SetSpatRef run and the densify controls keep their designer values.
            SetSpatRef(this.main.SpatialReference, this.textBox_targetWKT, this.checkBox_TargetDatumShift, this.userControl_TOWGS84_Target);

            // The items are enum values, so button_Reproject_Click can cast SelectedItem straight
            // back to ResamplingTypes.
            this.comboBox_resampling.Items.Add(ResamplingTypes.Bilinear);
            this.comboBox_resampling.Items.Add(ResamplingTypes.NearestNeighbour);
            this.comboBox_resampling.Items.Add(ResamplingTypes.NearestNeighbor);

            // This value must be one of the items added above for the selection to take effect.
            this.comboBox_resampling.SelectedItem = ResamplingTypes.NearestNeighbour;

            // The designer height includes the via-WGS84 panel. It is captured before the call
            // below resizes the form for the initial mode.
            this.defaultHeight = this.Height;
            // Automatic is already checked in the designer, so checking it again in SetSpatRef
            // raises no CheckedChanged. The handler is therefore called directly, with null
            // arguments it never reads, to hide the manual panels and shrink the form.
            this.radioButtoDT_CheckedChanged(null, null);

            // Leaves only the URN prefix in the operation box, ready for a code to be typed or
            // picked.
            this.textBoxDirectDT.Text = operationPrefix;
            // Hooks the help button to the topic for this form's type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Releases the loaded raster or feature table when the dialog closes, whether through
        /// Cancel, after a successful run or from the window's close box.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            DisposeInputData();
        }

        /// <summary>
        /// Only the vector button is wired. Its Checked flips on every switch between raster and
        /// vector, so this runs in both directions. Paths and source WKT are cleared, but loaded
        /// input is kept.
        /// </summary>
        private void radioButton_Format_CheckedChanged(object sender, EventArgs e)
        {
            this.textBox_sourcefile.Text = "";
            this.textBox_targetfile.Text = "";
            this.textBox_sourceWKT.Text = "";
            // Cell size, resampling and anchor controls apply only to raster output, so they
            // follow the raster button.
            this.label_Cellsize.Enabled = this.textBox_Cellsize.Enabled =
                this.lblResampleType.Enabled = this.comboBox_resampling.Enabled =
                this.checkBox_DefineAchnorPoint.Enabled = 
                this.radioButton_Raster.Checked;

            if (!this.radioButton_Raster.Checked)
            {
                // Unchecking fires the anchor handler, which disables the anchor fields.
                this.checkBox_DefineAchnorPoint.Checked = false;
            }

            // Densifying acts only on vector geometry.
            this.panel_densify.Enabled = this.radioButton_Vector.Checked;

            // Recomputed here because the anchor handler fires only when Checked actually changes,
            // and a box that was already unchecked would not refresh the fields.
            this.label_APX.Enabled = this.textBox_APX.Enabled = this.label_APY.Enabled =
                this.textBox_APY.Enabled = this.radioButton_Raster.Checked && this.checkBox_DefineAchnorPoint.Checked;
        }

        /// <summary>
        /// Exceptions from browsing or loading are logged, not shown. By that point the old input
        /// may already be released and the path box may hold the new name.
        /// </summary>
        private void button_browseInput_Click(object sender, EventArgs e)
        {
            try
            {
                string fileName;
                if (this.radioButton_Raster.Checked)
                {
                    // The filter lists the supported raster extensions first and an all-files
                    // entry second.
                    fileName = GuiHelpers.BrowseFile("Raster|" +
                                                     RasterCreator.GetSupportedFileExtensions([]).GetOpenFileFilter() +
                                                     "|" + ResLibViewerStrings.All + "|*.*",
                        1, this.main.OtherSettings.DefaultDataDirectory,
                        GuiHelpers.RasterInputRestoreKey, null);
                }
                else
                {
                    // Same layout for feature files: supported vector extensions, then all files.
                    fileName = GuiHelpers.BrowseFile("FeatureClass|" +
                                                     FeatureTableLoader.GetSupportedFileExtensions([]).GetOpenFileFilter() +
                                                     "|" + ResLibViewerStrings.All + "|*.*", 1,
                        this.main.OtherSettings.DefaultDataDirectory,
                        GuiHelpers.VectorInputRestoreKey, null);
                }

                // A cancelled browse keeps the current input. Only a picked file releases it
                // before loading.
                if (fileName != null)
                {
                    this.DisposeInputData();
                    // The path is set before opening, because both open calls read it back from
                    // this box.
                    this.textBox_sourcefile.Text = fileName;
                    ISpatRef spatRef;
                    if (this.radioButton_Raster.Checked)
                    {
                        // The raster stays in the field for UpdateCellsize, GetExtent and the
                        // later run.
                        this.inputDataRaster = RasterCreator.OpenRasterFromFile(this.textBox_sourcefile.Text, false);
                        spatRef = this.inputDataRaster.SpatRef;
                    }
                    else
                    {
                        // The progress scope lasts only while the table opens; the CRS is read
                        // after it ends.
                        using (ProcessInfo.Create(out var pi, ResLibGoDataStrings.Loading_Data___))
                        {
                            // The table is opened through the viewer's cache of opened tables and
                            // kept as a shared handle.
                            this.inputFeatureClass =
                                FeatureTableLoader.CreateLoader(this.textBox_sourcefile.Text)
                                    .OpenExistingShared(pi, this.main.OpenedFeatureTablesCache);
                        }

                        // The source CRS comes from SrcSpatRef, while GetExtent pairs the vector
                        // extent with DestSpatRef.
                        spatRef = this.inputFeatureClass.Resource.SrcSpatRef;
                    }

                    this.textBox_sourceWKT.Text = SpatRefHelpers.GetSpatRefWkt(spatRef);
                    // For the source side this also sets the densify unit to degrees or metres and
                    // resets the datum mode and operation code.
                    SetSpatRef(spatRef, this.textBox_sourceWKT, this.checkBox_SourceDatumShift,
                        this.userControl_TOWGS84_Source);
                    // This is a no-op for vector input, since no raster is loaded.
                    this.UpdateCellsize();
                }
            }
            catch (Exception ex)
            {
                // Failures are written to the global log only; the dialog stays open with whatever
                // state was reached.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Releases whichever input is held and nulls it, so a later call does nothing. It is
        /// called before a new file loads and when the form closes.
        /// </summary>
        private void DisposeInputData()
        {
            if (this.inputDataRaster != null)
            {
                this.inputDataRaster.Dispose();
                this.inputDataRaster = null;
            }

            if (this.inputFeatureClass != null)
            {
                this.inputFeatureClass.Dispose();
                this.inputFeatureClass = null;
            }
        }

        /// <summary>
        /// Loads a CRS into one side of the dialog. Any change of either side resets the datum mode
        /// to automatic and clears the operation code and the reversed flag, so values picked for
        /// the previous pair are not reused.
        /// </summary>
        private void SetSpatRef(ISpatRef spatRef, TextBox textBox_WKT, CheckBox checkBoxHasDatumShift, ToWgs84Control userControlTowgs84)
        {
            // Every call first clears this side: no LOS or LAS grids, seven zero parameters and an
            // empty WKT box.
            userControlTowgs84.SetLosLas("", "");
            // Seven values is the TOWGS84 array size used throughout this form.
            userControlTowgs84.SetToWgs84Parameter(new double[7]);
            textBox_WKT.Text = "";
            textBoxDirectDT.Text = operationPrefix;
            this.checkBoxDTReversed.Checked = false;
            // Checking Automatic raises radioButtoDT_CheckedChanged only when another mode was
            // active, and that handler then hides the manual panels and shrinks the form.
            this.radioButtonAutomaticDT.Checked = true;
            if (spatRef != null)
            {
                // The control gets the CRS and GetExtent as a delegate, which it can call later to
                // read the extent of whatever input is loaded.
                userControlTowgs84.SetSourceSpatRef(spatRef, this.GetExtent);
                bool hasDatumShift;
                // The guessed copy is used only for its TOWGS84 values; the WKT written to the box
                // comes from the unmodified spatRef.
                ISpatRef toWgs84SpatRef = spatRef.CreateWithGuessedToWgs84(out bool success);
                textBox_WKT.Text = spatRef.GetSpatRefWkt();
                hasDatumShift = false;
                // When the guessed CRS has no TOWGS84, the else branch writes zeros again and the
                // shift box stays unchecked.
                if (toWgs84SpatRef.TryGetToWgs84(out var p))
                {
                    userControlTowgs84.SetToWgs84Parameter(p);
                    // The datum shift box is checked only if at least one parameter is non-zero.
                    // All zeros counts as no shift.
                    hasDatumShift = p.Any((x) => { return x != 0.0; });
                }
                else
                {
                    userControlTowgs84.SetToWgs84Parameter(new double[] { 0, 0, 0, 0, 0, 0, 0 });
                }

                // Through its CheckedChanged handler this enables or disables the matching TOWGS84
                // control, but only when the value actually changes.
                checkBoxHasDatumShift.Checked = hasDatumShift;
                // Densify settings follow the source CRS only, because densifying is done in
                // source coordinates.
                if (textBox_WKT == this.textBox_sourceWKT)
                {
                    // The densify distance is later handed unchanged to CreateDensified, so its
                    // unit has to follow the source CRS: degrees for geographic, metres otherwise.
                    if (spatRef.IsGeographic())
                    {
                        // NumericUpDown rejects a Value outside Minimum..Maximum. Minimum is
                        // therefore lowered before 0.5 is set, which matters when a projected CRS
                        // had raised it to 1.
                        this.numericUpDown_densify.Minimum = 0.00001m;
                        this.numericUpDown_densify.Value = 0.5m;
                        this.numericUpDown_densify.Increment = 0.1m;
                        this.numericUpDown_densify.DecimalPlaces = 5;
                        this.label_densifyUnit.Text = "°";
                    }
                    else
                    {
                        // 50000 is set before Minimum is raised to 1, which cannot clash because
                        // 50000 already lies above 1. Zero decimal places then show whole metres.
                        this.numericUpDown_densify.Value = 50000;
                        this.numericUpDown_densify.Increment = 10000;
                        this.numericUpDown_densify.DecimalPlaces = 0;
                        this.numericUpDown_densify.Minimum = 1;
                        this.label_densifyUnit.Text = "m";
                    }
                }
            }
            else if (textBox_WKT == this.textBox_sourceWKT)
            {
                // With no source CRS only the value, the step and the unit label reset; Minimum
                // and DecimalPlaces keep whatever the last CRS set.
                this.numericUpDown_densify.Value = 50000;
                this.numericUpDown_densify.Increment = 10000;

                this.label_densifyUnit.Text = "";
            }
        }

        /// <summary>
        /// The manual source parameters can be edited only while the box is checked, and
        /// GetTransformations reads them only in that case too.
        /// </summary>
        private void checkBox_SourceDatumShift_CheckedChanged(object sender, EventArgs e)
        {
            this.userControl_TOWGS84_Source.Enabled = this.checkBox_SourceDatumShift.Checked;
        }

        private void button_BrowseSourceSpatRef_Click(object sender, EventArgs e)
        {
            // A null result from the picker leaves the source side untouched.
            ISpatRef sref = SelectSpatialReferenceForm.SelectSpatialReference(null, this.main);

            if (sref != null)
            {
                SetSpatRef(sref, this.textBox_sourceWKT, this.checkBox_SourceDatumShift,
                    this.userControl_TOWGS84_Source);
                // The suggested cell size depends on both CRSs, so it is recomputed whenever
                // either side changes.
                this.UpdateCellsize();
            }
        }

        private void button_BrowseTargetSpatRef_Click(object sender, EventArgs e)
        {
            // Same flow for the target side; a null result changes nothing.
            ISpatRef sref = SelectSpatialReferenceForm.SelectSpatialReference(null, this.main);

            if (sref != null)
            {
                SetSpatRef(sref, this.textBox_targetWKT, this.checkBox_TargetDatumShift,
                    this.userControl_TOWGS84_Target);
                this.UpdateCellsize();
            }
        }

        /// <summary>
        /// Suggests a cell size for raster input only. It projects the input extent and divides by
        /// the column and row count, taking the smaller result so cells are square. For example, a
        /// 2000 x 1000 extent over 200 x 50 cells gives min(10, 20) = 10.
        /// </summary>
        private void UpdateCellsize()
        {
            // With vector input or no input the cell size box is left as it is.
            if (this.inputDataRaster != null)
            {
                // The viewer lock covers WKT parsing and transform creation and is released in
                // finally, even when the fallback runs.
                this.main.EnterLock();
                try
                {
                    // The WKT boxes are read rather than the raster's own CRS, so a CRS the user
                    // picked by hand overrides the file's.
                    ISpatRef sourceSpatRef =
                        SpatRefHelpers.CreateFromWkt(this.textBox_sourceWKT.Text, true);
                    ISpatRef targetSpatRef =
                        SpatRefHelpers.CreateFromWkt(this.textBox_targetWKT.Text, true);

                    // The transform is disposed when the block ends, because it is only needed to
                    // project the extent.
                    using (ICoordTransform transform = SpatRefHelpers.GetReprojectionTransform(sourceSpatRef, targetSpatRef))
                    {
                        // Without a transform the input's own cell size is kept, taking the
                        // smaller axis: cells of 10 by 20 give 10.
                        if (transform != null)
                        {
                            Extent e = GeometryHelpers.ProjectExtent(this.inputDataRaster.Extent, transform, double.NaN);
                            // The "R" format round-trips, so parsing it back in
                            // button_Reproject_Click yields the same double.
                            this.textBox_Cellsize.Text = Math.Min(e.Width / this.inputDataRaster.Width, e.Height / this.inputDataRaster.Height).ToString("R");
                        }
                        else
                        {
                            this.textBox_Cellsize.Text =
                                Math.Min(this.inputDataRaster.CellSize.X, this.inputDataRaster.CellSize.Y)
                                    .ToString("R");
                        }
                    }
                }
                catch
                {
                    // Any exception while parsing or projecting falls back to the input's smaller
                    // cell size.
                    this.textBox_Cellsize.Text = Math.Min(this.inputDataRaster.CellSize.X, this.inputDataRaster.CellSize.Y).ToString("R");
                }
                finally
                {
                    this.main.ExitLock();
                }
            }
        }

        private void checkBox_TargetDatumShift_CheckedChanged(object sender, EventArgs e)
        {
            this.userControl_TOWGS84_Target.Enabled = this.checkBox_TargetDatumShift.Checked;
        }

        private void button_browseOutput_Click(object sender, EventArgs e)
        {
            string fileName;
            // Vector output is offered only in formats the loader can create; raster output uses
            // the raster save helper.
            if (this.radioButton_Vector.Checked)
            {
                // Falls back to shp when the configured default vector format cannot be created.
                fileName = BrowseHelpers.BrowseSaveVector(
                    FeatureTableLoader.GetSupportedFileExtensions([]).GetCreateFileFilter(),
                    FeatureTableLoader.GetSupportedFileExtensions([]).CanCreate("." + this.main.OtherSettings.DefaultVectorFormat)
                        ? this.main.OtherSettings.DefaultVectorFormat
                        : "shp",
                    this.main, GuiHelpers.VectorOutputRestoreKey, "Projected",
                    Path.GetFileNameWithoutExtension(this.textBox_sourcefile.Text));
            }
            else
            {
                // Both save browsers get "Projected" and the input file's name without extension,
                // which is empty when no input is chosen.
                fileName = BrowseHelpers.BrowseSaveRaster(this.main,
                    GuiHelpers.RasterOutputRestoreKey, "Projected", Path.GetFileNameWithoutExtension(this.textBox_sourcefile.Text));
            }

            // A cancelled dialog keeps the previous output path.
            if (fileName != null)
            {
                this.textBox_targetfile.Text = fileName;
            }
        }

        /// <summary>
        /// The checks run in order: input loaded for the chosen format, output path set, cell size
        /// parsed, anchor parsed. The first one that fails shows a single warning and returns
        /// before the viewer is locked.
        /// </summary>
        private void button_Reproject_Click(object sender, EventArgs e)
        {
            // Stays -1 for vector input, which never reads it.
            double cellSize = -1.0;
            string outputFile = this.textBox_targetfile.Text;

            // Each check pairs a format with its own field, so input loaded for the other format
            // does not count.
            if ((this.radioButton_Raster.Checked && this.inputDataRaster == null) ||
                (this.radioButton_Vector.Checked && this.inputFeatureClass == null))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.Ok,
                    MessageBoxExIcon.Warning);
                return;
            }

            if (string.IsNullOrEmpty(outputFile))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.Ok,
                    MessageBoxExIcon.Warning);
                return;
            }

            // Raster output needs a parseable cell size. Parsing uses the current culture, like
            // the value written by UpdateCellsize.
            if (this.radioButton_Raster.Checked &&
                !double.TryParse(this.textBox_Cellsize.Text, out cellSize))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.Ok,
                    MessageBoxExIcon.Warning);
                return;
            }

            // Stays (0,0) unless an anchor is defined.
            DVector2 achnorPoint = new DVector2(0.0, 0.0);
            if (this.checkBox_DefineAchnorPoint.Checked)
            {
                // Both anchor values must parse; each parse writes straight into a field of
                // achnorPoint.
                if (!double.TryParse(this.textBox_APX.Text, out achnorPoint.X) ||
                    !double.TryParse(this.textBox_APY.Text, out achnorPoint.Y))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.Ok,
                        MessageBoxExIcon.Warning);
                    return;
                }
            }

            // Declared outside try so that finally can dispose whatever chain was built, even when
            // a later step throws.
            ICoordTransform fwCoordTransform = null;
            ICoordTransform bwCoordTransform = null;

            // The viewer stays locked for the whole run, message boxes included. It is released
            // only in the finally block.
            this.main.EnterLock();
            try
            {
                // The Canceled flag of this scope is checked after raster output and after each
                // feature row.
                using (ProcessInfo.Create(out ProcessInfo pi, this.Text, true))
                {
                    // The target CRS is stamped on the new raster or table.
                    this.GetTransformations(out fwCoordTransform, out bwCoordTransform, out ISpatRef sourceSpatRef,
                        out ISpatRef targetSpatRef);

                    if (this.radioButton_Raster.Checked)
                    {
                        // Origin, width and height start from the input grid and are replaced only
                        // when a forward transform exists.
                        DVector2 origin = this.inputDataRaster.Origin;
                        // Output cells are square, with the parsed size on both axes.
                        DVector2 cellSize2 = new DVector2(cellSize, cellSize);
                        int width = this.inputDataRaster.Width;
                        int height = this.inputDataRaster.Height;

                        // A skewed raster adds its own skew transform. It goes first in the
                        // forward chain and last in the backward chain, so the two chains stay
                        // inverse to each other. Note the out order: the backward transform comes
                        // first.
                        if (this.inputDataRaster.Skew != null)
                        {
                            this.inputDataRaster.GetSkewTransforms(out var bwSkewTransformTransform,
                                out var fwSkewTransformTransform);
                            if (fwCoordTransform == null)
                            {
                                fwCoordTransform = fwSkewTransformTransform;
                            }
                            else
                            {
                                fwCoordTransform = new CombinedCoordTransform(fwSkewTransformTransform,
                                    fwCoordTransform);
                            }

                            if (bwCoordTransform == null)
                            {
                                bwCoordTransform = bwSkewTransformTransform;
                            }
                            else
                            {
                                bwCoordTransform = new CombinedCoordTransform(bwCoordTransform,
                                    bwSkewTransformTransform);
                            }
                        }

                        // With no forward transform the output keeps the input's origin and cell
                        // counts but uses the parsed cell size.
                        if (fwCoordTransform != null)
                        {
                            // An empty result means no part of the input extent could be projected
                            // into the target CRS.
                            Extent baseExtent = GeometryHelpers.ProjectAtLeastPartOfExtent(this.inputDataRaster.Extent,
                                fwCoordTransform, 111, Double.NaN);
                            if (baseExtent.isEmpty)
                            {
                                throw new Exception(ResLibGoDataStrings.Could_not_reproject_coordinate_);
                            }

                            // The projected minimum is only the starting point; the origin
                            // actually used is the snapped value, so the output may begin slightly
                            // off the projected corner.
                            DVector2 oldimgminBase = baseExtent.Min;
                            // The output grid is snapped to the anchor point, which is (0,0) when
                            // no anchor is defined, so cell edges line up with it.
                            origin = RasterHelpers.GetSnappedOrigin(oldimgminBase, cellSize2, achnorPoint);

                            // The extent now runs from the snapped origin to the projected
                            // maximum.
                            baseExtent = new Extent(ref origin, ref baseExtent.Max);

                            // Rounding up makes sure the last partial cell is still covered. For
                            // example, a 1005-unit width with cell size 10 gives 101 columns.
                            width = (int)Math.Ceiling(baseExtent.Width / (cellSize));
                            height = (int)Math.Ceiling(baseExtent.Height / (cellSize));
                        }

                        // Pixel type and band count are copied from the input. The no-data value
                        // comes from GetTransformedNoDataValue, and the grid is built from the
                        // origin, cell counts and target CRS chosen above.
                        RasterInformation outputDataRasterInfo = new RasterInformation(width, height,
                            inputDataRaster.PixelType, DataRaster.GetTransformedNoDataValue(inputDataRaster),
                            inputDataRaster.BandCount, origin, cellSize2, targetSpatRef);

                        // With no backward transform the data is copied cell by cell into a grid
                        // built from the input's origin and size.
                        if (bwCoordTransform == null)
                        {
                            // Created with default options, then InsertData copies the input into
                            // it at offset (0,0).
                            DataRaster resultDataRaster =
                                RasterCreator.CreateRaster(outputFile, outputDataRasterInfo, RasterCreationOptions.Default, null, null);
                            resultDataRaster.InsertData(pi, this.inputDataRaster, null, true, new Index2(0, 0), true);
                            // Disposing closes the output before the cancel check can delete its
                            // files.
                            resultDataRaster.Dispose();
                        }
                        else
                        {
                            // Resampling takes the backward chain, which runs from target
                            // coordinates to input coordinates.
                            DataRaster resultDataRaster = RasterCreator.CreateTransformedVersion(pi, this.inputDataRaster, null,
                                bwCoordTransform, outputDataRasterInfo, ProjectionQuality.High,
                                (ResamplingTypes)this.comboBox_resampling.SelectedItem, 0.0, outputFile,
                                RasterCreationOptions.Default, true, null, null);
                            // The output is closed here too, before any cancel cleanup.
                            resultDataRaster.Dispose();
                        }

                        // On cancel the partial output files are deleted. The exception then skips
                        // the add-layer prompt, and the empty catch below swallows it.
                        if (pi.Canceled)
                        {
                            FileHelpers.DeleteRasterFiles(outputFile);
                            throw new OperationCanceledException();
                        }
                    }
                    else
                    {
                        // Zero means no densifying; the numeric box is read only while its
                        // checkbox is checked.
                        double densify = 0;
                        if (this.checkBox_densify.Checked)
                        {
                            densify = (double)this.numericUpDown_densify.Value;
                        }

                        // With zero rows the step is infinite, but the loop never runs, so it is
                        // never used.
                        double progressStep = 1.0 / this.inputFeatureClass.Resource.Rows.Count;
                        // Collects messages from table creation, attribute copying and failed
                        // reprojections. UniqueList drops duplicates, and everything is shown in
                        // one warning at the end.
                        UniqueList<string> prjErrors = new UniqueList<string>();

                        // The progress bar is optional. When pi has no progress factory the bar is
                        // null and every call on it is skipped.
                        using (IProgressBar progressBar = pi.Pbc?.Create(this.Text, ProgressStyle.Block))
                        using (FeatureTable targetFeatureTable = FeatureTableHelpers.CreateEmptyFeatureTableCopy(
                            this.inputFeatureClass.Resource, outputFile, this.inputFeatureClass.Resource.ShapeType,
                            this.inputFeatureClass.Resource.ZAware, targetSpatRef, null, null, ref prjErrors,
                            out DataColumnMapping[] mappings, false))
                        {
                            // All rows are written inside one edit scope, which closes before the
                            // table is disposed.
                            using (FeatureTableEditHelpers.Edit(targetFeatureTable, true))
                            {
                                foreach (FeatureRow f in this.inputFeatureClass.Resource.Rows)
                                {
                                    // Invalid rows are skipped and add no progress, so the bar may
                                    // stop short of full.
                                    if (f.IsValid())
                                    {
                                        try
                                        {
                                            // The copy is attached before its geometry is
                                            // transformed. If the transform fails, the row stays
                                            // in the output with its attributes but without a
                                            // transformed geometry.
                                            FeatureRow fCopy = targetFeatureTable.CreateAndAttachNewFeature();
                                            FeatureTableHelpers.CopyAttributes(f, fCopy, mappings, prjErrors);
                                            // A row without geometry keeps only its copied
                                            // attributes.
                                            if (f.Geometry != null)
                                            {
                                                DGeometry geo = f.Geometry;
                                                // Densifying happens before the transform, in source
                                                // units (degrees or metres, as set in SetSpatRef),
                                                // so the added vertices are projected too.
                                                if (densify > 0)
                                                {
                                                    geo = geo.CreateDensified(densify);
                                                }
                                                fCopy.Geometry = geo.CreateTransformed(fwCoordTransform);
                                            }
                                        }
                                        catch (CoordTransformException)
                                        {
                                            // UniqueList collapses duplicate messages. All
                                            // messages are shown together once the loop ends.
                                            prjErrors.Add(string.Format(QUARONEX.LibGo.Data.ResLibGoDataStrings.Could_not_reproject_geometry_for_feature___0___, f.GetFeatureKey()));
                                        }

                                        // Progress moves by one over the row count for each valid
                                        // row; with 200 rows each step is 0.005.
                                        progressBar?.IncrementProgress(progressStep);

                                        if (pi.Canceled)
                                        {
                                            // Breaking out lets the edit scope and the table
                                            // dispose first, so the file is closed before it is
                                            // deleted at 501.
                                            break; 
                                        }
                                    }
                                }
                            }
                        }

                        if (pi.Canceled)
                        {
                            FileHelpers.DeleteShapeFile(outputFile);
                            throw new OperationCanceledException();
                        }

                        // Reprojection errors do not stop the run. The warning is shown and the
                        // add-layer prompt still follows.
                        if (prjErrors.Count > 0)
                        {
                            MessageBoxEx.Show(string.Join(Environment.NewLine, prjErrors),
                                this.Text,
                                MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                        }
                    }
                }

                // Reached only when no exception was thrown, so cancelled and failed runs never
                // offer to add a layer.
                if (MessageBoxEx.Show(ResLibViewerStrings.Add_Layer_to_map, this.Text, MessageBoxExButtons.YesNo,
                        MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                {
                    this.main.AddLayerFromFile(outputFile);
                }

                // Closing runs OnFormClosing, which releases the input. When this setting is off,
                // the dialog stays open for another run.
                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    this.Close();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Other failures, such as a projected extent that comes out empty, are logged and
                // not shown in a message box.
                GlobalLog.LogError(ex);
            }
            finally
            {
                // Disposing here also disposes any skew transforms wrapped into the combined
                // transforms above.
                fwCoordTransform?.Dispose();
                // Both chains are disposed while the viewer is still locked; the lock is released
                // last.
                bwCoordTransform?.Dispose();
                
                this.main.ExitLock();
            }
        }

        /// <summary>
        /// Builds the forward (source to target) and backward (target to source) chains from the
        /// chosen datum mode. Each list is kept in the order its steps run, and the two lists
        /// always end up the same length, so the forward count decides both.
        /// </summary>
        private void GetTransformations(out ICoordTransform fwCoordTransform, out ICoordTransform bwCoordTransform, out ISpatRef sourceSpatRef, out ISpatRef targetSpatRef)
        {
            // Both outputs start null, so when either CRS cannot be parsed the method returns null
            // chains next to the parsed CRS values.
            fwCoordTransform = bwCoordTransform = null;
            List<ICoordTransform> fwTransforms = new List<ICoordTransform>();
            List<ICoordTransform> bwTransforms = new List<ICoordTransform>();
            // Both CRSs are parsed fresh from the text boxes, so WKT edited by hand is used as it
            // stands.
            sourceSpatRef =
                SpatRefHelpers.CreateFromWkt(this.textBox_sourceWKT.Text, true);
            targetSpatRef =
                SpatRefHelpers.CreateFromWkt(this.textBox_targetWKT.Text, true);

            // If either CRS is null, no steps are added and both transforms stay null.
            if (sourceSpatRef != null && targetSpatRef != null)
            {
                // In direct mode a projected CRS is first taken down to its geographic CRS, so the
                // operation code only ever sees geographic coordinates. Forward runs source
                // projection, then source GCS, then the operation, then target GCS, then target
                // projection. Backward runs the same steps mirrored.
                if (this.radioButtonManualDirectDT.Checked)
                {
                    // For a geographic CRS the GCS is the CRS itself, and no unprojection step is
                    // added.
                    ISpatRef sourceGcs = sourceSpatRef;
                    ISpatRef targetGcs = targetSpatRef;
                    if (!sourceSpatRef.IsGeographic())
                    {
                        sourceGcs = sourceSpatRef.GetGcs();
                        fwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(sourceSpatRef, sourceGcs));
                    }

                    if (!targetSpatRef.IsGeographic())
                    {
                        targetGcs = targetSpatRef.GetGcs();
                        // The backward chain starts by taking target coordinates down to the
                        // target GCS, the mirror of the forward chain's first step.
                        bwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(targetSpatRef, targetGcs));
                    }

                    // Example with a projected source and a geographic target: forward becomes
                    // [source to GCS, operation] and backward becomes [reversed operation, GCS to
                    // source], two steps each.
                    fwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(sourceGcs, targetGcs,
                        this.textBoxDirectDT.Text, this.checkBoxDTReversed.Checked, Extent.Empty));
                    // The backward step uses the same operation code with the reversed flag
                    // inverted, so it runs the forward operation in the opposite direction.
                    bwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(targetGcs, sourceGcs,
                        this.textBoxDirectDT.Text, !this.checkBoxDTReversed.Checked, Extent.Empty));

                    // These unprojection and reprojection steps are added after the operation
                    // step, so they come last in their chain.
                    if (!sourceSpatRef.IsGeographic())
                    {
                        bwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(sourceGcs, sourceSpatRef));
                    }

                    if (!targetSpatRef.IsGeographic())
                    {
                        fwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(targetGcs, targetSpatRef));
                    }
                }
                else if (this.radioButtonManualDTViaWgs84.Checked)
                {
                    // Example with both sides projected and both shift steps present. Forward runs
                    // source unprojection, source to WGS84, WGS84 to target, target projection.
                    // Backward runs target unprojection, target to WGS84, WGS84 to source, source
                    // projection.
                    ISpatRef sourceGcs = sourceSpatRef;
                    ISpatRef targetGcs = targetSpatRef;
                    if (!sourceSpatRef.IsGeographic())
                    {
                        sourceGcs = sourceSpatRef.GetGcs();
                        fwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(sourceSpatRef, sourceGcs));
                    }

                    if (!targetSpatRef.IsGeographic())
                    {
                        targetGcs = targetSpatRef.GetGcs();
                        bwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(targetSpatRef, targetGcs));
                    }

                    ICoordTransform fwSourceTransform = null;
                    ICoordTransform fwTargetTransform = null;
                    ICoordTransform bwSourceTransform = null;
                    ICoordTransform bwTargetTransform = null;

                    if (this.checkBox_SourceDatumShift.Checked)
                    {
                        // Parametric uses the seven TOWGS84 values from the control; otherwise the
                        // control's LOS and LAS grid files and their indices are used.
                        if (this.userControl_TOWGS84_Source.Parametric)
                        {
                            double[] toWgs = this.userControl_TOWGS84_Source.GetToWgs84Parameter();
                            // The Helmert step works through earth-centred coordinates on the
                            // source GCS ellipsoid, built from its semi-major axis and inverse
                            // flattening.
                            EcefTransformation trans = new EcefTransformation(sourceGcs.GetSemiMajor(),
                                sourceGcs.GetInvFlattening());
                            // The third argument selects the direction: false here for source to
                            // WGS84, true for the reverse step.
                            fwSourceTransform = new HelmertDatumTransform(toWgs, trans, false);
                            bwSourceTransform = new HelmertDatumTransform(toWgs, trans, true);
                        }
                        else
                        {
                            this.userControl_TOWGS84_Source.GetLOS(out string los, out int losi);
                            this.userControl_TOWGS84_Source.GetLAS(out string las, out int lasi);
                            // The grid shift is built from the full source CRS rather than
                            // sourceGcs. The trailing true marks the direction from source to
                            // WGS84.
                            fwSourceTransform = GridShiftTransformation.CreateLosLasGridShiftTransformation(
                                sourceSpatRef, SpatRefHelpers.GcsWgs84,
                                los, losi, las, lasi, true);
                            bwSourceTransform = GridShiftTransformation.CreateLosLasGridShiftTransformation(
                                SpatRefHelpers.GcsWgs84, sourceSpatRef,
                                los, losi, las, lasi, false);
                        }
                    }
                    else
                    {
                        // Without a manual shift the library transform is used. A null result is
                        // skipped below, so the chain then has no step for that side.
                        fwSourceTransform =
                            SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(sourceGcs,
                                SpatRefHelpers.GcsWgs84);
                        bwSourceTransform =
                            SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(SpatRefHelpers.GcsWgs84,
                                sourceGcs);
                    }

                    if (this.checkBox_TargetDatumShift.Checked)
                    {
                        if (this.userControl_TOWGS84_Target.Parametric)
                        {
                            // The target parameters are read from the target control and applied
                            // on the target GCS ellipsoid.
                            double[] toWgs = this.userControl_TOWGS84_Target.GetToWgs84Parameter();
                            EcefTransformation trans = new EcefTransformation(targetGcs.GetSemiMajor(),
                                targetGcs.GetInvFlattening());
                            // The target parameters describe target to WGS84, so the forward step
                            // uses the inverse Helmert, and the backward step uses the plain one.
                            // The source side at 612 uses the opposite pairing.
                            fwTargetTransform = new HelmertDatumTransform(toWgs, trans, true);
                            bwTargetTransform = new HelmertDatumTransform(toWgs, trans, false);
                        }
                        else
                        {
                            this.userControl_TOWGS84_Target.GetLOS(out string los, out int losi);
                            this.userControl_TOWGS84_Target.GetLAS(out string las, out int lasi);
                            // For grid shifts the trailing flag is false for the inverse direction
                            // (from WGS84), which here is WGS84 to target forward.
                            fwTargetTransform = GridShiftTransformation.CreateLosLasGridShiftTransformation(
                                SpatRefHelpers.GcsWgs84, targetSpatRef,
                                los, losi, las, lasi, false);
                            bwTargetTransform = GridShiftTransformation.CreateLosLasGridShiftTransformation(
                                targetSpatRef, SpatRefHelpers.GcsWgs84,
                                los, losi, las, lasi, true);
                        }
                    }
                    else
                    {
                        // Without a manual target shift the library transform is used, and a null
                        // result adds no step for that direction.
                        fwTargetTransform =
                            SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(
                                SpatRefHelpers.GcsWgs84, targetGcs);
                        bwTargetTransform =
                            SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(targetGcs,
                                SpatRefHelpers.GcsWgs84);
                    }

                    // Forward adds source to WGS84 before WGS84 to target. Backward adds target to
                    // WGS84 before WGS84 to source. Both orders must be kept for the chains to be
                    // correct.
                    if (fwSourceTransform != null)
                    {
                        fwTransforms.Add(fwSourceTransform);
                    }

                    if (bwTargetTransform != null)
                    {
                        bwTransforms.Add(bwTargetTransform);
                    }

                    if (fwTargetTransform != null)
                    {
                        fwTransforms.Add(fwTargetTransform);
                    }

                    if (bwSourceTransform != null)
                    {
                        bwTransforms.Add(bwSourceTransform);
                    }

                    if (!sourceSpatRef.IsGeographic())
                    {
                        // Projecting back to a projected source CRS comes last in the backward
                        // chain.
                        bwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(sourceGcs, sourceSpatRef));
                    }

                    if (!targetSpatRef.IsGeographic())
                    {
                        fwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(targetGcs, targetSpatRef));
                    }
                }
                else
                {
                    // Automatic mode leaves datum handling to the library's direct transform, with
                    // a single step in each direction.
                    fwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(sourceSpatRef,
                        targetSpatRef));
                    bwTransforms.Add(SpatRefHelpers.GetReprojectionTransform(targetSpatRef,
                        sourceSpatRef));
                }

                // With no steps, for example when a CRS is missing, both transforms stay null and
                // callers treat that as no reprojection.
                if (fwTransforms.Count == 1)
                {
                    // A single step is returned as it is, without a wrapper.
                    fwCoordTransform = fwTransforms[0];
                    bwCoordTransform = bwTransforms[0];
                }
                else if (fwTransforms.Count > 1)
                {
                    // The steps are combined in array order. This is why the lists above are
                    // filled in the order they run.
                    fwCoordTransform = new CombinedCoordTransform(fwTransforms.ToArray());
                    // The combined transforms hold the step objects, so disposing them in the
                    // caller also disposes each step.
                    bwCoordTransform = new CombinedCoordTransform(bwTransforms.ToArray());
                }
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close lets a caller that used ShowDialog see Cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void checkBox_DefineAchnorPoint_CheckedChanged(object sender, EventArgs e)
        {
            // Raster mode is required too, so the anchor fields stay disabled for vector input
            // even when the box is checked.
            this.label_APX.Enabled = this.textBox_APX.Enabled = this.label_APY.Enabled =
                this.textBox_APY.Enabled = this.radioButton_Raster.Checked && this.checkBox_DefineAchnorPoint.Checked;
        }

        /// <summary>
        /// Wired to all three datum-mode buttons. Automatic drops panel1's height, direct mode
        /// swaps it for panel4's, and via WGS84 uses the full designer height.
        /// </summary>
        private void radioButtoDT_CheckedChanged(object sender, EventArgs e)
        {
            // panel4 holds the operation controls; panel1 and panel2 hold the source and target
            // shift controls.
            this.panel4.Visible = this.radioButtonManualDirectDT.Checked;
            this.panel1.Visible = this.panel2.Visible = this.radioButtonManualDTViaWgs84.Checked;
            this.textBoxDirectDT.Enabled = this.radioButtonManualDirectDT.Checked;

            if (this.radioButtonAutomaticDT.Checked)
            {
                // With a designer height of 600, a panel1 of 120 and a panel4 of 60, automatic
                // gives 480, direct gives 540 and via WGS84 keeps 600.
                this.Height = this.defaultHeight - this.panel1.Height;
            }
            else if (this.radioButtonManualDirectDT.Checked)
            {
                this.Height = this.defaultHeight - this.panel1.Height + this.panel4.Height;
            }
            else
            {
                this.Height = this.defaultHeight;
            }
        }

        private void checkBox_densify_CheckedChanged(object sender, EventArgs e)
        {
            // The distance box is editable only while densifying is on, and the run reads it only
            // then.
            this.numericUpDown_densify.Enabled = this.checkBox_densify.Checked;
        }

        #endregion

        #region control creation

        /// <summary>
        /// Passed as a delegate, so it reads whatever input is loaded at call time. It returns null
        /// when nothing is loaded or the vector extent is empty.
        /// </summary>
        private DGeometry GetExtent()
        {
            if (this.radioButton_Raster.Checked)
            {
                if (this.inputDataRaster != null)
                {
                    // A raster extent is paired with the raster's own CRS.
                    return new DMultiPolygon(this.inputDataRaster.Extent, this.inputDataRaster.SpatRef);
                }
            }
            else
            {
                if (this.inputFeatureClass != null)
                {
                    // The extent is computed over all features on every call, so it reflects the
                    // table as it is at call time.
                    Extent extent = FeatureTableHelpers.ComputeExtent(this.inputFeatureClass.Resource.Features);

                    if (extent.isEmpty)
                    {
                        return null;
                    }

                    return new DMultiPolygon(extent, this.inputFeatureClass.Resource.DestSpatRef);
                }
            }

            return null;
        }

        /// <summary>
        /// The operation is looked up for the CRSs in the two WKT boxes and for the extent of the
        /// current input.
        /// </summary>
        private void buttonSelectOperation_Click(object sender, EventArgs e)
        {
            try
            {
                ISpatRef sourceSpatRef =
                    SpatRefHelpers.CreateFromWkt(this.textBox_sourceWKT.Text, true);
                ISpatRef targetSpatRef =
                    SpatRefHelpers.CreateFromWkt(this.textBox_targetWKT.Text, true);

                if (sourceSpatRef == null || targetSpatRef == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Spatial_Reference_has_to_be_set_, this.Text,
                        MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                    return;
                }

                // A null result leaves the operation code and the reversed flag unchanged.
                var co = ToWgs84Control.GetOperation(sourceSpatRef, targetSpatRef, this.GetExtent(), true, false);
                if (co != null)
                {
                    // Stores the picked operation as a full URN, together with its direction.
                    this.textBoxDirectDT.Text = operationPrefix + co.Code;
                    this.checkBoxDTReversed.Checked = co.Reversed;
                }
                
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        #endregion

        #region designer code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer container, disposed by Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Reproject;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Panel panel3;
        /// <summary>
        /// Holds the full operation URN that GetTransformations passes on in direct mode.
        /// </summary>
        private TextBox textBoxDirectDT;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.RadioButton radioButtonManualDirectDT;
        private System.Windows.Forms.RadioButton radioButtonManualDTViaWgs84;
        private System.Windows.Forms.RadioButton radioButtonAutomaticDT;
        private System.Windows.Forms.Panel panel_densify;
        private System.Windows.Forms.Label label_densifyUnit;
        private System.Windows.Forms.NumericUpDown numericUpDown_densify;
        private System.Windows.Forms.CheckBox checkBox_densify;
        /// <summary>
        /// Source shift panel; its height is taken off the form in automatic and direct modes.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox checkBox_SourceDatumShift;
        /// <summary>
        /// Source shift editor, read only in via-WGS84 mode while the source shift box is checked.
        /// </summary>
        private ToWgs84Control userControl_TOWGS84_Source;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.RadioButton radioButton_Vector;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_BrowseSourceSpatRef;
        /// <summary>
        /// Has no handler of its own; its changes arrive through the vector button's handler.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButton_Raster;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_sourceWKT;
        private System.Windows.Forms.TextBox textBox_sourcefile;
        private System.Windows.Forms.Button button_browseInput;
        private System.Windows.Forms.TextBox textBox_APY;
        private System.Windows.Forms.TextBox textBox_APX;
        private System.Windows.Forms.CheckBox checkBox_DefineAchnorPoint;
        private System.Windows.Forms.TextBox textBox_Cellsize;
        private System.Windows.Forms.Label label_Cellsize;
        /// <summary>
        /// Target shift panel, shown and hidden together with panel1.
        /// </summary>
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox checkBox_TargetDatumShift;
        /// <summary>
        /// Target shift editor, read only in via-WGS84 mode while the target shift box is checked.
        /// </summary>
        private ToWgs84Control userControl_TOWGS84_Target;
        private System.Windows.Forms.Button button_BrowseTargetSpatRef;
        private System.Windows.Forms.Button button_browseOutput;
        private System.Windows.Forms.Label lblResampleType;
        private System.Windows.Forms.ComboBox comboBox_resampling;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_targetWKT;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_targetfile;
        private System.Windows.Forms.Label label_APY;
        private System.Windows.Forms.Label label_APX;
        /// <summary>
        /// The backward step in direct mode uses the inverse of this flag.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxDTReversed;
        private System.Windows.Forms.Button buttonSelectOperation;
        /// <summary>
        /// Operation panel, shown only in direct mode; its height is added back to the form in that
        /// mode.
        /// </summary>
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label7;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReprojectDataForm));
            this.button_Reproject = new Button();
            this.btnShowHelp = new Button();
            this.button_Cancel = new Button();
            this.panel3 = new Panel();
            this.label6 = new Label();
            this.radioButtonManualDirectDT = new RadioButton();
            this.radioButtonManualDTViaWgs84 = new RadioButton();
            this.radioButtonAutomaticDT = new RadioButton();
            this.buttonSelectOperation = new Button();
            this.textBoxDirectDT = new TextBox();
            this.panel_densify = new Panel();
            this.label_densifyUnit = new Label();
            this.numericUpDown_densify = new NumericUpDown();
            this.checkBox_densify = new CheckBox();
            this.panel1 = new Panel();
            this.checkBox_SourceDatumShift = new CheckBox();
            this.userControl_TOWGS84_Source = new ToWgs84Control();
            this.label69 = new Label();
            this.radioButton_Vector = new RadioButton();
            this.label2 = new Label();
            this.button_BrowseSourceSpatRef = new Button();
            this.radioButton_Raster = new RadioButton();
            this.label1 = new Label();
            this.textBox_sourceWKT = new TextBox();
            this.textBox_sourcefile = new TextBox();
            this.button_browseInput = new Button();
            this.textBox_APY = new TextBox();
            this.textBox_APX = new TextBox();
            this.checkBox_DefineAchnorPoint = new CheckBox();
            this.textBox_Cellsize = new TextBox();
            this.label_Cellsize = new Label();
            this.panel2 = new Panel();
            this.checkBox_TargetDatumShift = new CheckBox();
            this.userControl_TOWGS84_Target = new ToWgs84Control();
            this.button_BrowseTargetSpatRef = new Button();
            this.button_browseOutput = new Button();
            this.lblResampleType = new Label();
            this.comboBox_resampling = new ComboBox();
            this.label3 = new Label();
            this.label5 = new Label();
            this.textBox_targetWKT = new TextBox();
            this.label4 = new Label();
            this.textBox_targetfile = new TextBox();
            this.label_APY = new Label();
            this.label_APX = new Label();
            this.checkBoxDTReversed = new CheckBox();
            this.panel4 = new Panel();
            this.label7 = new Label();
            this.panel3.SuspendLayout();
            this.panel_densify.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDown_densify)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Reproject
            // 
            resources.ApplyResources(this.button_Reproject, "button_Reproject");
            this.button_Reproject.Name = "button_Reproject";
            this.button_Reproject.UseVisualStyleBackColor = true;
            this.button_Reproject.Click += new EventHandler(this.button_Reproject_Click);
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
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label6);
            this.panel3.Controls.Add(this.radioButtonManualDirectDT);
            this.panel3.Controls.Add(this.radioButtonManualDTViaWgs84);
            this.panel3.Controls.Add(this.radioButtonAutomaticDT);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // radioButtonManualDirectDT
            // 
            resources.ApplyResources(this.radioButtonManualDirectDT, "radioButtonManualDirectDT");
            this.radioButtonManualDirectDT.Name = "radioButtonManualDirectDT";
            this.radioButtonManualDirectDT.UseVisualStyleBackColor = true;
            this.radioButtonManualDirectDT.CheckedChanged += this.radioButtoDT_CheckedChanged;
            // 
            // radioButtonManualDTViaWgs84
            // 
            resources.ApplyResources(this.radioButtonManualDTViaWgs84, "radioButtonManualDTViaWgs84");
            this.radioButtonManualDTViaWgs84.Name = "radioButtonManualDTViaWgs84";
            this.radioButtonManualDTViaWgs84.UseVisualStyleBackColor = true;
            this.radioButtonManualDTViaWgs84.CheckedChanged += this.radioButtoDT_CheckedChanged;
            // 
            // radioButtonAutomaticDT
            // 
            resources.ApplyResources(this.radioButtonAutomaticDT, "radioButtonAutomaticDT");
            this.radioButtonAutomaticDT.Checked = true;
            this.radioButtonAutomaticDT.Name = "radioButtonAutomaticDT";
            this.radioButtonAutomaticDT.TabStop = true;
            this.radioButtonAutomaticDT.UseVisualStyleBackColor = true;
            this.radioButtonAutomaticDT.CheckedChanged += this.radioButtoDT_CheckedChanged;
            // 
            // buttonSelectOperation
            // 
            resources.ApplyResources(this.buttonSelectOperation, "buttonSelectOperation");
            this.buttonSelectOperation.Name = "buttonSelectOperation";
            this.buttonSelectOperation.UseVisualStyleBackColor = true;
            this.buttonSelectOperation.Click += new EventHandler(this.buttonSelectOperation_Click);
            // 
            // textBoxDirectDT
            // 
            resources.ApplyResources(this.textBoxDirectDT, "textBoxDirectDT");
            this.textBoxDirectDT.Name = "textBoxDirectDT";
            // 
            // panel_densify
            // 
            this.panel_densify.Controls.Add(this.label_densifyUnit);
            this.panel_densify.Controls.Add(this.numericUpDown_densify);
            this.panel_densify.Controls.Add(this.checkBox_densify);
            resources.ApplyResources(this.panel_densify, "panel_densify");
            this.panel_densify.Name = "panel_densify";
            // 
            // label_densifyUnit
            // 
            resources.ApplyResources(this.label_densifyUnit, "label_densifyUnit");
            this.label_densifyUnit.Name = "label_densifyUnit";
            // 
            // numericUpDown_densify
            // 
            resources.ApplyResources(this.numericUpDown_densify, "numericUpDown_densify");
            this.numericUpDown_densify.Increment = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDown_densify.Maximum = new decimal(new int[] {
            276447232,
            23283,
            0,
            0});
            this.numericUpDown_densify.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            327680});
            this.numericUpDown_densify.Name = "numericUpDown_densify";
            this.numericUpDown_densify.Value = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            // 
            // checkBox_densify
            // 
            resources.ApplyResources(this.checkBox_densify, "checkBox_densify");
            this.checkBox_densify.Name = "checkBox_densify";
            this.checkBox_densify.UseVisualStyleBackColor = true;
            this.checkBox_densify.CheckedChanged += this.checkBox_densify_CheckedChanged;
            // 
            // panel1
            // 
            this.panel1.BackColor = SystemColors.ControlLight;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.checkBox_SourceDatumShift);
            this.panel1.Controls.Add(this.userControl_TOWGS84_Source);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // checkBox_SourceDatumShift
            // 
            resources.ApplyResources(this.checkBox_SourceDatumShift, "checkBox_SourceDatumShift");
            this.checkBox_SourceDatumShift.Name = "checkBox_SourceDatumShift";
            this.checkBox_SourceDatumShift.UseVisualStyleBackColor = true;
            this.checkBox_SourceDatumShift.CheckedChanged += this.checkBox_SourceDatumShift_CheckedChanged;
            // 
            // userControl_TOWGS84_Source
            // 
            resources.ApplyResources(this.userControl_TOWGS84_Source, "userControl_TOWGS84_Source");
            this.userControl_TOWGS84_Source.Name = "userControl_TOWGS84_Source";
            // 
            // label69
            // 
            resources.ApplyResources(this.label69, "label69");
            this.label69.Name = "label69";
            // 
            // radioButton_Vector
            // 
            resources.ApplyResources(this.radioButton_Vector, "radioButton_Vector");
            this.radioButton_Vector.Checked = true;
            this.radioButton_Vector.Name = "radioButton_Vector";
            this.radioButton_Vector.TabStop = true;
            this.radioButton_Vector.UseVisualStyleBackColor = true;
            this.radioButton_Vector.CheckedChanged += this.radioButton_Format_CheckedChanged;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button_BrowseSourceSpatRef
            // 
            resources.ApplyResources(this.button_BrowseSourceSpatRef, "button_BrowseSourceSpatRef");
            this.button_BrowseSourceSpatRef.Name = "button_BrowseSourceSpatRef";
            this.button_BrowseSourceSpatRef.UseVisualStyleBackColor = true;
            this.button_BrowseSourceSpatRef.Click += new EventHandler(this.button_BrowseSourceSpatRef_Click);
            // 
            // radioButton_Raster
            // 
            resources.ApplyResources(this.radioButton_Raster, "radioButton_Raster");
            this.radioButton_Raster.Name = "radioButton_Raster";
            this.radioButton_Raster.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_sourceWKT
            // 
            resources.ApplyResources(this.textBox_sourceWKT, "textBox_sourceWKT");
            this.textBox_sourceWKT.Name = "textBox_sourceWKT";
            // 
            // textBox_sourcefile
            // 
            this.textBox_sourcefile.BackColor = Color.White;
            resources.ApplyResources(this.textBox_sourcefile, "textBox_sourcefile");
            this.textBox_sourcefile.Name = "textBox_sourcefile";
            this.textBox_sourcefile.ReadOnly = true;
            // 
            // button_browseInput
            // 
            resources.ApplyResources(this.button_browseInput, "button_browseInput");
            this.button_browseInput.Name = "button_browseInput";
            this.button_browseInput.UseVisualStyleBackColor = true;
            this.button_browseInput.Click += new EventHandler(this.button_browseInput_Click);
            // 
            // textBox_APY
            // 
            resources.ApplyResources(this.textBox_APY, "textBox_APY");
            this.textBox_APY.Name = "textBox_APY";
            // 
            // textBox_APX
            // 
            resources.ApplyResources(this.textBox_APX, "textBox_APX");
            this.textBox_APX.Name = "textBox_APX";
            // 
            // checkBox_DefineAchnorPoint
            // 
            resources.ApplyResources(this.checkBox_DefineAchnorPoint, "checkBox_DefineAchnorPoint");
            this.checkBox_DefineAchnorPoint.Name = "checkBox_DefineAchnorPoint";
            this.checkBox_DefineAchnorPoint.UseVisualStyleBackColor = true;
            this.checkBox_DefineAchnorPoint.CheckedChanged += this.checkBox_DefineAchnorPoint_CheckedChanged;
            // 
            // textBox_Cellsize
            // 
            resources.ApplyResources(this.textBox_Cellsize, "textBox_Cellsize");
            this.textBox_Cellsize.Name = "textBox_Cellsize";
            // 
            // label_Cellsize
            // 
            resources.ApplyResources(this.label_Cellsize, "label_Cellsize");
            this.label_Cellsize.Name = "label_Cellsize";
            // 
            // panel2
            // 
            this.panel2.BackColor = SystemColors.ControlLight;
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.checkBox_TargetDatumShift);
            this.panel2.Controls.Add(this.userControl_TOWGS84_Target);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // checkBox_TargetDatumShift
            // 
            resources.ApplyResources(this.checkBox_TargetDatumShift, "checkBox_TargetDatumShift");
            this.checkBox_TargetDatumShift.Name = "checkBox_TargetDatumShift";
            this.checkBox_TargetDatumShift.UseVisualStyleBackColor = true;
            this.checkBox_TargetDatumShift.CheckedChanged += this.checkBox_TargetDatumShift_CheckedChanged;
            // 
            // userControl_TOWGS84_Target
            // 
            resources.ApplyResources(this.userControl_TOWGS84_Target, "userControl_TOWGS84_Target");
            this.userControl_TOWGS84_Target.Name = "userControl_TOWGS84_Target";
            // 
            // button_BrowseTargetSpatRef
            // 
            resources.ApplyResources(this.button_BrowseTargetSpatRef, "button_BrowseTargetSpatRef");
            this.button_BrowseTargetSpatRef.Name = "button_BrowseTargetSpatRef";
            this.button_BrowseTargetSpatRef.UseVisualStyleBackColor = true;
            this.button_BrowseTargetSpatRef.Click += new EventHandler(this.button_BrowseTargetSpatRef_Click);
            // 
            // button_browseOutput
            // 
            resources.ApplyResources(this.button_browseOutput, "button_browseOutput");
            this.button_browseOutput.Name = "button_browseOutput";
            this.button_browseOutput.UseVisualStyleBackColor = true;
            this.button_browseOutput.Click += new EventHandler(this.button_browseOutput_Click);
            // 
            // lblResampleType
            // 
            resources.ApplyResources(this.lblResampleType, "lblResampleType");
            this.lblResampleType.Name = "lblResampleType";
            // 
            // comboBox_resampling
            // 
            this.comboBox_resampling.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_resampling, "comboBox_resampling");
            this.comboBox_resampling.FormattingEnabled = true;
            this.comboBox_resampling.Name = "comboBox_resampling";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBox_targetWKT
            // 
            resources.ApplyResources(this.textBox_targetWKT, "textBox_targetWKT");
            this.textBox_targetWKT.Name = "textBox_targetWKT";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_targetfile
            // 
            resources.ApplyResources(this.textBox_targetfile, "textBox_targetfile");
            this.textBox_targetfile.Name = "textBox_targetfile";
            // 
            // label_APY
            // 
            resources.ApplyResources(this.label_APY, "label_APY");
            this.label_APY.Name = "label_APY";
            // 
            // label_APX
            // 
            resources.ApplyResources(this.label_APX, "label_APX");
            this.label_APX.Name = "label_APX";
            // 
            // checkBoxDTReversed
            // 
            resources.ApplyResources(this.checkBoxDTReversed, "checkBoxDTReversed");
            this.checkBoxDTReversed.Name = "checkBoxDTReversed";
            this.checkBoxDTReversed.UseVisualStyleBackColor = true;
            // 
            // panel4
            // 
            this.panel4.BackColor = SystemColors.ControlLight;
            this.panel4.BorderStyle = BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.label7);
            this.panel4.Controls.Add(this.buttonSelectOperation);
            this.panel4.Controls.Add(this.checkBoxDTReversed);
            this.panel4.Controls.Add(this.textBoxDirectDT);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // ReprojectDataForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.textBox_APY);
            this.Controls.Add(this.textBox_APX);
            this.Controls.Add(this.checkBox_DefineAchnorPoint);
            this.Controls.Add(this.textBox_Cellsize);
            this.Controls.Add(this.label_Cellsize);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.button_BrowseTargetSpatRef);
            this.Controls.Add(this.button_browseOutput);
            this.Controls.Add(this.lblResampleType);
            this.Controls.Add(this.comboBox_resampling);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBox_targetWKT);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_targetfile);
            this.Controls.Add(this.label_APY);
            this.Controls.Add(this.label_APX);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel_densify);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label69);
            this.Controls.Add(this.radioButton_Vector);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button_BrowseSourceSpatRef);
            this.Controls.Add(this.radioButton_Raster);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_sourceWKT);
            this.Controls.Add(this.textBox_sourcefile);
            this.Controls.Add(this.button_browseInput);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_Reproject);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ReprojectDataForm";
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel_densify.ResumeLayout(false);
            this.panel_densify.PerformLayout();
            ((ISupportInitialize)(this.numericUpDown_densify)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
