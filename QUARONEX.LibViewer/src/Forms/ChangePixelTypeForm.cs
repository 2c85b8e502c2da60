/*
 * Converts a raster layer into a new file with another pixel type, optionally stretching its
 * values, and adds the result to the map. The constructor binds the pixel-type and stretch lists
 * and picks the first raster layer. The browse and layer buttons fill in the path and the source
 * layer, and the combo and check box handlers keep the no-data and sigma inputs in step. The start
 * handler checks the inputs and builds one calculator function per source band. It runs the
 * calculator while drawing is suspended and the manager's lock is held, then opens the written
 * file as a layer, or deletes it when the run was canceled. All handlers share the selected layer
 * held in one field.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog that writes the chosen raster layer to a new file with another pixel type and adds
    /// the result to the map.
    /// </summary>
    public class ChangePixelTypeForm : Form
    {
        /// <summary>
        /// Map manager from the caller. It supplies the layer list, the lock and drawing suspension
        /// used during a run, and the close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Source layer for the conversion. It is null when none is selected, which the start
        /// handler rejects. Only setRasterLayer assigns it.
        /// </summary>
        private RasterLayer rasterLayer;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBox_NoDataValue;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_PixelType;
        private System.Windows.Forms.CheckBox checkBox_UseNoDataValue;
        private System.Windows.Forms.ComboBox comboBox_StretchType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_stddev_factor;
        private System.Windows.Forms.CheckBox checkBox_sameStretch;
        private System.Windows.Forms.Label label_sigma;

        public ChangePixelTypeForm(MapViewerManager main)
        {
            // The controls must exist before the combo boxes below are bound.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            // Because ValueMember is "Value", the handlers can cast SelectedValue straight to
            // RasterPixelType. Only the pixel types in DataRaster.SupportedPixelTypes are listed.
            comboBox_PixelType.DisplayMember = "Name";
            comboBox_PixelType.ValueMember = "Value";
            comboBox_PixelType.DataSource = QUARONEX.LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<RasterPixelType>().GetSomeLocVals(DataRaster.SupportedPixelTypes);
            comboBox_StretchType.DisplayMember = "Name";
            comboBox_StretchType.ValueMember = "Value";
            // Unlike the pixel types, every localized stretch value is offered. The start handler
            // treats None and Custom on their own and sends any other value through
            // StretchHelpers.GetStretchMinMax.
            comboBox_StretchType.DataSource = QUARONEX.LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<StretchType>().GetLocVals();
            // The dialog starts with the first raster layer, if any.
            setRasterLayer(main.GetFirstLayer<RasterLayer>());
            // Links the help button to a topic looked up by this form's type.
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Stores the layer, then refreshes its name, the no-data check box and whether the
        /// shared-stretch option is visible. A null layer only clears the name, and the other
        /// controls keep their state.
        /// </summary>
        private void setRasterLayer(RasterLayer layer)
        {
            rasterLayer = layer;
            if (layer != null)
            {
                this.textBox_SelectedLayer.Text = layer.NameInTOC;
                try
                {
                    // Errors while reading the raster info are logged, and the layer stays
                    // selected.
                    this.checkBox_UseNoDataValue.Checked = rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal;
                    // A shared stretch only matters with more than one band.
                    this.checkBox_sameStretch.Visible = rasterLayer.BandCount > 1;
                }
                catch(Exception ex)
                {
                    ex.LogError();
                }
            }
            else
                this.textBox_SelectedLayer.Text = null;
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // Asks for an output raster path. An empty or null result leaves the current path as
            // it is.
            string file = BrowseHelpers.BrowseSaveRaster( main, GuiHelpers.RasterOutputRestoreKey, "NewPixelType", rasterLayer);
            if (!string.IsNullOrEmpty(file))
            {
                this.textBox_file.Text = file;
            }
        }


        /// <summary>
        /// Validates the input, builds one calculator function per band and writes the new raster.
        /// On success the new file is added as a layer.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            // The checks run in this order: layer, path, file deletion, sigma, no-data value, and
            // finally a check that something would change. Each failure returns before drawing is
            // suspended or the lock is taken.
            if (rasterLayer == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Select_layer_first,
                    Text, icon: MessageBoxExIcon.Error);
                return;
            }

            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified,
                    Text, icon: MessageBoxExIcon.Error);
                return;
            }

            // Deletion comes before the sigma and no-data checks, so a run that those checks
            // reject has already removed any earlier file at this path.
            try
            {
                // Existing output files are removed before any work starts. If that fails, the run
                // stops without touching the layer.
                FileHelpers.DeleteRasterFiles(textBox_file.Text);
            }
            catch
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text),
                   Text, icon: MessageBoxExIcon.Information);
                return;
            }
           
            // A local copy, so the Custom fallback below can turn sharing off without changing the
            // check box.
            bool sameStretch = checkBox_sameStretch.Checked;
            RasterPixelType newPixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;
            StretchType stretch = (StretchType)comboBox_StretchType.SelectedValue;

            // A layer without stretch functions falls back to a per-band min/max stretch.
            if (stretch == StretchType.Custom && rasterLayer.StretchFunctions == null)
            {
                stretch = StretchType.MinMax;
                sameStretch = false;
            }
                
            // Default sigma factor. The text box is parsed only for the standard deviation
            // stretch.
            double f = 2;
            // Because of short-circuiting, TryParse runs only for StandardDeviation, and every
            // other stretch keeps f at 2. TryParse reads the text in the current culture.
            if (stretch == StretchType.StandardDeviation && !double.TryParse(textBox_stddev_factor.Text, out f))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_,
                    Text, icon: MessageBoxExIcon.Error);
                return;
            }

            // Null means the output has no no-data value. It stays null while the check box is
            // off, whatever the text box holds.
            double? newNoDataVal = null;
            if (checkBox_UseNoDataValue.Checked)
            {
                try
                {
                    newNoDataVal = double.Parse(textBox_NoDataValue.Text);
                    // The no-data value must fit in the new pixel type. A parse or range failure
                    // is logged and nothing is written.
                    RasterHelpers.GetPossibleMinMax(newPixelType, null, out double possibleFrom, out double possibleTo);
                    // Example: if the new type's range is 0..255, a value of 300 or -1 is
                    // rejected, while 0 and 255 pass.
                    if (newNoDataVal < possibleFrom || newNoDataVal > possibleTo)
                        throw new Exception(ResLibViewerStrings.Invalid_NoData_Value_);
                }
                catch(Exception ex)
                {
                    ex.LogError();
                    return;
                }
            }

            // The nullable comparison treats two missing no-data values as equal. A conversion
            // that changes neither pixel type nor no-data is rejected.
            if (rasterLayer.RasterLevels.FullRasterInfo.NullableNoDataValue == newNoDataVal
                && rasterLayer.RasterLevels.FullRasterInfo.PixelType == newPixelType)
            {
                MessageBoxEx.Show(
                    ResLibViewerStrings.Same_pixel_type_as_input_selected_ + "\r\n" +
                    ResLibViewerStrings.Check_your_input_,
                    Text, icon: MessageBoxExIcon.Warning);
                return;
            }

            // Drawing and the lock are released in reverse order in the outer finally, whatever
            // happens.
            main.SuspendDrawing();
            main.EnterLock();
            try
            {
                // The path is read once, so the same string is used to write the result, to open
                // it, and to delete it after a cancel.
                string createdFilePath = textBox_file.Text;
                DataRaster createdRaster = null;
                // Starts as true and is overwritten from info.Canceled in the finally. If an
                // exception leaves the try, the code after the finally is skipped, so no layer is
                // added and no files are deleted.
                bool canceled = true;
                // The progress info is disposed after the inner try/finally, which is why
                // info.Canceled is read inside that finally.
                using(ProcessInfo.Create(out var info, Text))
                try
                {
                    // Copies the source raster info and replaces the pixel type and no-data value.
                    // The band count is kept, so the function array below has exactly one slot per
                    // source band.
                    RasterInformation newInfo = new RasterInformation(
                        other: rasterLayer.RasterLevels.FullRasterInfo,
                        PixelType: newPixelType,
                        noDataVal: newNoDataVal,
                        BandCount: rasterLayer.RasterLevels.FullRasterInfo.BandCount);

                    // The range starts inverted (from above to) and is passed by ref across the
                    // bands, so one range can cover all bands when the stretch is shared.
                    double fromValue = double.MaxValue, toValue = double.MinValue;
                    // These stay 0 for StretchType.None, whose function never reads them.
                    double outFromValue = 0, outToValue = 0;
                    if (stretch != StretchType.None)
                    {
                        // The check box is read here, while the per-band branch reads the local
                        // sameStretch. After the Custom fallback, a shared range may be gathered
                        // here and then replaced band by band.
                        if (checkBox_sameStretch.Checked)
                        {
                            foreach (IBand band in rasterLayer.RasterLevels.GetFullRaster().GetBandArray())
                            {
                                StretchHelpers.GetStretchMinMax(info, band, stretch, f, ref fromValue, ref toValue);
                            }
                        }
                        // Target range of the stretch, taken from the new pixel type and the new
                        // no-data value.
                        RasterHelpers.GetPossibleMinMax(newInfo.PixelType, newInfo.NullableNoDataValue, out outFromValue, out outToValue);
                    }

                    ActionRasterCalculatorFunctionCreator[] functions =
                        new ActionRasterCalculatorFunctionCreator[newInfo.BandCount];

                    // One input creator, built from the output info, is shared by every band
                    // function.
                    RasterCalculatorInputCreator ric = new RasterCalculatorInputCreator(newInfo);
                    int index = 0;
                    foreach (IBand band in rasterLayer.RasterLevels.GetFullRaster().GetBandArray())
                    {
                        // scale, offset, adj and noData are declared inside the loop body. Each
                        // lambda therefore captures its own band's values rather than the last
                        // band's.
                        Action<RasterCalculatorFunction> action;

                        if (stretch == StretchType.None)
                        {
                            action =
                                func =>
                                {
                                    // Values are copied unchanged, only clamped to the range of
                                    // the new pixel type.
                                    func.output[0] = func.ClampToPixelType( (double) func.input[0] );
                                };
                        }
                        else if (stretch == StretchType.Custom)
                        {
                            // Uses the layer's transfer function at the same band index, so
                            // Transfers needs at least as many entries as the raster has bands.
                            BandTransferFunctionValueAdjustment adj = new BandTransferFunctionValueAdjustment(
                                                    rasterLayer.StretchFunctions.Transfers[index], 
                                                    outToValue,
                                                    outFromValue);
                            action =
                                func =>
                                {
                                    func.output[0] = adj.AdjustValue((double)func.input[0]);
                                };
                        }
                        else
                        {
                            // These defaults are the identity mapping and stay in place for a flat
                            // band. Example: a band whose values are all 7 gives from = to = 7, so
                            // 7 maps to 7 and is then only clamped.
                            double scale = 1;
                            double offset = 0;

                            // Without a shared stretch, each band starts from an empty range again
                            // and gets its own min/max.
                            if (!sameStretch)
                            {
                                fromValue = double.MaxValue;
                                toValue = double.MinValue;
                                StretchHelpers.GetStretchMinMax(info, band, stretch, f, ref fromValue, ref toValue);
                            }

                            // A flat band (from equals to) would divide by zero, so it keeps scale
                            // 1 and offset 0 and is only clamped.
                            if (fromValue != toValue)
                            {
                                // Linear map of the input range onto the output range. Example:
                                // input 10..50 onto 0..200 gives scale 5 and offset -50, so 10
                                // maps to 0, 30 to 100 and 50 to 200.
                                scale = (outToValue - outFromValue) / (toValue - fromValue);
                                offset = outFromValue - fromValue * scale;
                            }

                            // Applies only when the source band has no no-data value but the
                            // output has one. Input values equal to the new no-data value are
                            // written as NaN instead of being scaled.
                            if (!band.Info.HasNoDataVal && newInfo.HasNoDataVal)
                            {
                                // Read once, outside the lambda. The comparison is exact, so only
                                // input values exactly equal to it become NaN.
                                double noData = newInfo.DoubleNoDataValue;
                                action =
                                    func =>
                                    {
                                        func.output[0] = ((double)func.input[0]) == noData ? double.NaN :
                                                         func.ClampToPixelType( (double)func.input[0] * scale + offset);
                                    };
                            }
                            else
                            {
                                action =
                                    func =>
                                    {
                                        func.output[0] = func.ClampToPixelType( (double)func.input[0] * scale + offset);
                                    };
                            }
                        }

                        // Each function reads only its own band and writes one output value. The
                        // index advances in band order, so functions line up with the output
                        // bands.
                        functions[index++] = new ActionRasterCalculatorFunctionCreator(
                                ric.CreateInputs(new IBand[] { band }, ResamplingTypes.NearestNeighbor), 1, action);
                    }

                    // The calculator is disposed once ComputeRaster returns. The created raster is
                    // handled separately in the finally below.
                    using (RasterCalculator rc = new RasterCalculator(ric, functions))
                    {
                        // Returns the written raster. If this throws, createdRaster stays null and
                        // the finally has nothing to discard or dispose.
                        createdRaster = rc.ComputeRaster(info, createdFilePath, RasterCreationOptions.Default);
                    }
                }
                finally
                {
                    // A canceled raster is discarded. Otherwise it is disposed so the file is
                    // complete before it is opened as a layer below.
                    canceled = info.Canceled;
                    if (createdRaster != null)
                    {
                        if (canceled)
                            createdRaster.Discard();
                        else
                            createdRaster.Dispose();
                    }
                }

                if (!canceled)
                {
                    // Opens the finished file as a new layer. This works because the raster was
                    // disposed in the finally above.
                    RasterLayer layer = RasterLayer.CreateRasterLayer(createdFilePath, main);

                    main.AddLayers(layer);

                    // Otherwise the dialog stays open with its inputs, ready for another run.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                        Close();
                }
                else
                {
                    // Removes whatever a canceled run left on disk.
                    FileHelpers.DeleteRasterFiles(createdFilePath);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Any other failure is logged with a file-creation message, including one raised
                // while opening or adding the new layer.
                GlobalLog.LogError(ex, ResLibViewerStrings.An_error_occured_creating_the_file_);
            }
            finally
            {
                // Undoes the lock and the drawing suspension in the reverse of the order they were
                // taken.
                main.ExitLock();
                main.ResumeDrawing();
                // Restores the normal cursor.
                Cursor = Cursors.Default;
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Builds a tree of the manager's layer group, filtered by the raster classifier, for
            // choosing the source.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
                        main.LayerGroup,
                        new RasterLayerClassifier());

            // The current layer is passed in, so the picker can start on it.
            SelectFromTreeForm frm =
                new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);

            if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
            {
                // A selected object that is not a RasterLayer becomes null and clears the
                // selection.
                setRasterLayer(frm.SelectedObject as RasterLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Marks the dialog as canceled before closing it.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void comboBox_PixelType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refreshes the suggested no-data text for the chosen pixel type. The null check on
            // rasterLayer lets this run before any layer is set.
            RasterPixelType pixelTp = (RasterPixelType)this.comboBox_PixelType.SelectedValue;
            // Example: a layer no-data value of -1 with a type whose range starts at 0 falls
            // outside the range, so the type's default is offered instead.
            RasterHelpers.GetPossibleMinMax(pixelTp, null, out double from, out double to);
            // Keeps the layer's own no-data value when it fits the chosen pixel type, otherwise
            // offers the type's default. "R" formatting lets the value parse back to the same
            // double.
            if(rasterLayer?.RasterLevels != null
                && rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal
                && rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue >= from
                && rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue <= to)
            {
                textBox_NoDataValue.Text = 
                    rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue.ToString("R");
            }
            else
            {
                this.textBox_NoDataValue.Text = RasterHelpers.GetDefaultNoDataValue(pixelTp).ToString("R");
            }
        }

        private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
        {
            // The text box only matters while the check box is ticked, because the start handler
            // ignores its text otherwise.
            this.textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Checked;
        }

        private void comboBox_StretchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The sigma box and its label appear only for StandardDeviation, the one stretch whose
            // factor the start handler parses.
            textBox_stddev_factor.Visible = label_sigma.Visible =
                ((StretchType)comboBox_StretchType.SelectedValue) == StretchType.StandardDeviation;
            // The shared-stretch option is hidden for stretch functions, which are applied per
            // band.
            this.checkBox_sameStretch.Visible = 
            !(((StretchType)comboBox_StretchType.SelectedValue) == StretchType.Custom);
        }

        /// <summary>
        /// Disposes the designer-created components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. Resource keys match the control names, and the event wiring
        /// here is the only link between the controls and the handlers above. checkBox_sameStretch
        /// gets no handler, and its state is read when a run starts.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePixelTypeForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.textBox_NoDataValue = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox_PixelType = new System.Windows.Forms.ComboBox();
            this.checkBox_UseNoDataValue = new System.Windows.Forms.CheckBox();
            this.comboBox_StretchType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_stddev_factor = new System.Windows.Forms.TextBox();
            this.checkBox_sameStretch = new System.Windows.Forms.CheckBox();
            this.label_sigma = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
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
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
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
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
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
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // textBox_NoDataValue
            // 
            resources.ApplyResources(this.textBox_NoDataValue, "textBox_NoDataValue");
            this.textBox_NoDataValue.Name = "textBox_NoDataValue";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBox_PixelType
            // 
            this.comboBox_PixelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PixelType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_PixelType, "comboBox_PixelType");
            this.comboBox_PixelType.Name = "comboBox_PixelType";
            this.comboBox_PixelType.SelectedIndexChanged += new System.EventHandler(this.comboBox_PixelType_SelectedIndexChanged);
            // 
            // checkBox_UseNoDataValue
            // 
            resources.ApplyResources(this.checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
            this.checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
            this.checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
            this.checkBox_UseNoDataValue.CheckedChanged += new System.EventHandler(this.checkBox_UseNoDataValue_CheckedChanged);
            // 
            // comboBox_StretchType
            // 
            this.comboBox_StretchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_StretchType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_StretchType, "comboBox_StretchType");
            this.comboBox_StretchType.Name = "comboBox_StretchType";
            this.comboBox_StretchType.SelectedIndexChanged += new System.EventHandler(this.comboBox_StretchType_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_stddev_factor
            // 
            resources.ApplyResources(this.textBox_stddev_factor, "textBox_stddev_factor");
            this.textBox_stddev_factor.Name = "textBox_stddev_factor";
            // 
            // checkBox_sameStretch
            // 
            resources.ApplyResources(this.checkBox_sameStretch, "checkBox_sameStretch");
            this.checkBox_sameStretch.Name = "checkBox_sameStretch";
            this.checkBox_sameStretch.UseVisualStyleBackColor = true;
            // 
            // label_sigma
            // 
            resources.ApplyResources(this.label_sigma, "label_sigma");
            this.label_sigma.Name = "label_sigma";
            // 
            // ChangePixelTypeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox_sameStretch);
            this.Controls.Add(this.textBox_stddev_factor);
            this.Controls.Add(this.comboBox_StretchType);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.checkBox_UseNoDataValue);
            this.Controls.Add(this.comboBox_PixelType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_NoDataValue);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_sigma);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertToNewPixelTypeForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
