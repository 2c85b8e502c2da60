/*
 * Collects point-to-raster interpolation settings in a dialog and passes them to
 * InterpolateRasterApp, which writes a raster file from the point features of one layer. Choosing
 * a layer goes through setFeatureLayer, which stores it in featLayer and resets the cell size,
 * extent, height column and height source. The extent and cell-size inputs feed computeRasterSize,
 * which shows the grid dimensions. button_start_Click checks the inputs in turn and runs the app
 * inside a progress scope while the viewer's drawing is suspended and its lock is held. It offers
 * to add the output as a layer only after the run's resources are disposed.
 */
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Numerics;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog that interpolates the point features of one layer into a raster file. The height
    /// comes from Z values or a numeric column, and the result can optionally be added to the map.
    /// </summary>
    public class InterpolateRasterForm : Form
    {
        /// <summary>
        /// The viewer supplies the layer tree, spatial reference, user settings, drawing suspension
        /// and locking used throughout the form.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Null until a non-empty layer is picked. button_start_Click refuses to run while it is
        /// null.
        /// </summary>
        private FeatureLayer featLayer;

        public InterpolateRasterForm(MapViewerManager main)
        {
            this.main = main;
            InitializeComponent();
            this.FixDpiScalingIssues();
            // Binds the extent control to the viewer before any layer exists. setFeatureLayer
            // later supplies the layer's own extent.
            extentControl1.Initialize(this.main, null, null);
            // The items carry Name and Value members. SelectedValue is later cast straight to
            // InterpolationMethod, so the data source must stay this enum list.
            var interpolationMethods = LocalizedEnums.Default.GetEnumLocalization<InterpolationMethod>().GetLocVals();
            comboBoxMethod.DisplayMember = "Name";
            comboBoxMethod.ValueMember = "Value";
            // The members are set before the data source. Binding selects the first item and
            // raises SelectedIndexChanged, and SelectedValue is then already the enum value that
            // comboBoxMethod_SelectedIndexChanged casts.
            comboBoxMethod.DataSource = interpolationMethods;
            // The help button is keyed by this form's runtime type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Fills the read-only size preview from the extent and cell size. A bad extent, an
        /// unparsable cell size or any other failure blanks the preview instead of throwing.
        /// </summary>
        private void computeRasterSize()
        {
            try
            {
                // Value throws when the control holds no valid extent. The catch below turns that
                // into a blank preview.
                var extent = extentControl1.GetExtent().Value;
                double cellSize = double.Parse(this.textBox_cellsize.Text);
                // Adding 0.99 rounds up unless the fraction is below 0.01. For example, 1000 / 30
                // = 33.33 gives 34, but 1000 / 10 = 100 stays 100. Max keeps at least one cell
                // when the extent is tiny.
                int rows = Math.Max(1, (int)((extent.Width) / cellSize + 0.99));
                int cols = Math.Max(1, (int)((extent.Height) / cellSize + 0.99));
                // The first number comes from the width and the second from the height. For
                // example, a 1000 by 500 extent at cell size 10 shows 100x50.
                this.txtRasterSize.Text = rows.ToString() + "x" + cols.ToString();
            }
            catch
            {
                // A null Text displays as an empty box.
                this.txtRasterSize.Text = null;
            }
        }


        private void button_browse_Click(object sender, EventArgs e)
        {
            // featLayer may still be null if no layer has been chosen yet.
            var fileName = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "InterpolatedRaster", featLayer);
            // An empty or null result leaves the path already in the box unchanged.
            if (!string.IsNullOrEmpty(fileName))
            {
                this.textBox_file.Text = fileName;
            }
        }

        /// <summary>
        /// Checks return at the first failure, each with its own message. The old raster is removed
        /// after the point-count checks but before the extent, cell size and parameter checks.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            //Check parmeters
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            if (featLayer == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            // Interpolation needs at least three points, counted from whichever set will actually
            // be used.
            if (checkBox_selected.Checked)
            {
                // The count comes from the layer's current selection, so it can change between
                // runs without reselecting the layer.
                if (featLayer.SelectedFeaturesCount < 3)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Not_enough_features_selected_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }
            else
            {
                if (featLayer.FeatureCount < 3)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Not_enough_features_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }
            try
            {
                // Any old raster at the target path is removed before running. If it cannot be
                // removed, the file is likely in use, so the run stops.
                FileHelpers.DeleteRasterFiles(textBox_file.Text);
            }
            catch
            {
                // The attempted path is shown in the message so the user can see which file is
                // blocked.
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            QUARONEX.LibGo.Vector.Extent extent;
            try
            {
                // This uses the same Value pattern as the preview. A missing extent throws and is
                // reported here instead of blanking a box.
                extent = extentControl1.GetExtent().Value;
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            double cellSize;
            try
            {
                cellSize = double.Parse(textBox_cellsize.Text);
                // Zero and negative sizes go through the same catch as a parse failure, so every
                // bad cell size gives one message.
                if (cellSize <= 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Cellsize_entered, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            // A layer without Z has no other height source, so a column is required even if the Z
            // option is somehow checked.
            if (!featLayer.ZAware || this.radioButtonAttribute.Checked)
            {
                // SelectedIndex stays at -1 when setFeatureLayer found no numeric column, so such
                // a layer cannot run in attribute mode.
                if (comboBoxField.SelectedIndex == -1)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }
            }
            int minQuadrantPointCount;
            double exponent;
            try
            {
                // Both values are parsed even when the method is not IDW and their boxes are
                // hidden, so an empty hidden box still stops the run here.
                minQuadrantPointCount = int.Parse(textBoxMinQuadrantPoints.Text);
                exponent = double.Parse(textBoxExponent.Text);
                if (cellSize <= 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            // Perform interpolation
            String filename = textBox_file.Text;

            // Drawing and the lock are released in the finally block, so cancellation or an error
            // cannot leave the viewer frozen.
            main.SuspendDrawing();
            // The lock is taken after drawing is suspended. The finally block releases them in
            // reverse order.
            main.EnterLock();
            // Cancelling the progress dialog ends in OperationCanceledException, which is
            // swallowed silently. Any other exception is only logged.
            try
            {
                // pi is the progress scope the app reports to and the place where warnings are
                // logged. It is disposed before the add-layer prompt.
                using (ProcessInfo.Create(out var pi, Text, true))
                {
                    // The app and the shared points are disposed when their using blocks end, so
                    // neither outlives the run.
                    using (var app = new InterpolateRasterApp())
                    {
                        // Create usage offer and wrap the points in it
                        var usageOffer = featLayer.GetSharedUsageOffer();
                        // The cast gives both branches a common type. Without it, the conditional
                        // expression would not compile.
                        using (var sharedPoints = new EventualFeatures(usageOffer, !checkBox_selected.Checked ? featLayer : featLayer.SelectedFeatures))
                        {
                            app.OutputRasterPath = filename;
                            app.Points = sharedPoints;
                            app.CellSize = cellSize;
                            app.Extent = new QUARONEX.LibGo.Helpers.AppExtent(extent, main.SpatialReference);
                            app.InterpolationMethod = (InterpolationMethod)comboBoxMethod.SelectedValue;
                            app.IDWExponent = exponent;
                            
                            // Only the attribute option sets HeightColumn, and with the Z option
                            // it stays unset. setFeatureLayer forces this option on layers without
                            // Z, so those layers reach this branch.
                            if (radioButtonAttribute.Checked)
                            {
                                // The combo items are plain column-name strings, so Text is the
                                // column name itself.
                                app.HeightColumn = comboBoxField.Text;
                                // A null value in the height column only triggers a warning; the
                                // run still continues.
                                if (sharedPoints.Features.Any(f => f.IsNull(app.HeightColumn)))
                                    pi.LogWarning(ResLibViewerStrings.Some_features_have_invalid_geometries_or_values_);
                            }

                            if ((InterpolationMethod)comboBoxMethod.SelectedValue == InterpolationMethod.IDW)
                            {
                                // The quadrant minimum is passed only for IDW, while the exponent
                                // is always set.
                                app.MinQuadrantPointCount = minQuadrantPointCount;
                            }

                            using var dataRaster = app.Run(pi).Raster; // Dispose at end of using to release file locks
                        }
                    }
                }

                // This prompt runs only after every using block above has closed. The output file
                // is therefore free for the new layer to open.
                MessageBoxExResult dialogResult = MessageBoxEx.Show(ResLibViewerStrings.Add_Layer_to_map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question);

                // CreateRasterLayer opens the written file by its path, which is why the run's
                // file locks must already be released.
                if (dialogResult == MessageBoxExResult.Yes)
                {
                    var layer = RasterLayer.CreateRasterLayer(filename, main);
                    main.AddLayers(layer);
                }

                // The dialog closes on success only when the user setting asks for it.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // The error goes only to the log. The dialog stays open with its inputs, so the
                // user can adjust them and retry.
                GlobalLog.LogError(ex);
            }
            finally
            {
                // ExitLock runs before ResumeDrawing, the reverse of how they were taken, whether
                // the run succeeded, was cancelled or failed.
                main.ExitLock();
                main.ResumeDrawing();
            }
        }

        /// <summary>
        /// This fires on every keystroke in the cell-size box. Partial input such as "1." or an
        /// empty box just blanks the preview until it parses.
        /// </summary>
        private void rasterSize_Changed(object sender, System.EventArgs e)
        {
            computeRasterSize();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close gives a modal caller a Cancel result.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // The selectable tree is built from the viewer's layer group, and
            // PointFeatureLayerClassifier decides which layers appear in it.
            var mapViewerLayers = BaseNodeWrapper<BaseLayer>
                .getWrappedLayersRoot(main.LayerGroup, new PointFeatureLayerClassifier());
            var selForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, mapViewerLayers, featLayer);
            if (selForm.ShowDialogEx() == DialogResult.OK)
            {
                // The cast yields null when the chosen object is not a FeatureLayer.
                setFeatureLayer(selForm.SelectedObject as FeatureLayer);
            }
        }

        /// <summary>
        /// Makes the layer the input and resets the cell size, extent, height column and height
        /// source to match it.
        /// </summary>
        private void setFeatureLayer(FeatureLayer layer)
        {
            // Empty layers are rejected and the previous choice is kept. This also keeps
            // FeatureCount nonzero for the division below.
            if (layer.FeatureCount == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return;
            }
            // The layer is stored before the controls are refilled, because the column loop below
            // reads featLayer rather than the parameter.
            this.featLayer = layer;
            this.textBox_SelectedLayer.Text = layer.NameInTOC;

            //Set output cell size
            var extent = layer.FullExtent;
            // Aims for about 100 cells per feature. For example, a 1000 x 1000 extent with 100
            // features gives sqrt(1,000,000 / 10,000) = 10 before rounding.
            var cellSize = MiscHelpers.GetNiceNumber(Math.Sqrt((extent.Width * extent.Height) / (100 * layer.FeatureCount)), 2);

            // Setting Text raises TextChanged when the value differs. That recomputes the preview
            // through rasterSize_Changed, which can run before the new extent is applied on the
            // next line.
            this.textBox_cellsize.Text = cellSize.ToString();
            extentControl1.SetSnappedExtentAndDefaultExtent(extent);
            // The selection is cleared before the items, so no stale index survives the refill.
            comboBoxField.SelectedIndex = -1;
            comboBoxField.Items.Clear();
            // Only numeric columns are offered, since the height must be a number. A layer without
            // any numeric column leaves the combo empty.
            foreach (DataColumn dc in featLayer.FeatureTable.Columns)
            {
                if (dc.DataType.IsNumericType())
                {
                    comboBoxField.Items.Add(dc.ColumnName);
                }
            }
            if (comboBoxField.Items.Count > 0)
            {
                // The last numeric column becomes the default height field.
                comboBoxField.SelectedIndex = comboBoxField.Items.Count - 1;
            }
            // The Z option can be chosen only on Z-aware layers. Other layers are forced to the
            // attribute option.
            if (featLayer.ZAware)
            {
                radioButtonZCoordinate.Enabled = true;
                // On Z-aware layers, Z is the default height source. The user can still switch to
                // a column.
                radioButtonZCoordinate.Checked = true;
            }
            else
            {
                radioButtonAttribute.Checked = true;
                radioButtonZCoordinate.Enabled = false;
            }
        }

        private void extentControl1_ExtentChanged(object sender, QUARONEX.LibGo.Vector.Extent? extent)
        {
            computeRasterSize();
        }

        /// <summary>
        /// This also runs when the data source is bound in the constructor, so the IDW inputs are
        /// shown or hidden correctly from the start.
        /// </summary>
        private void comboBoxMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The exponent and quadrant inputs apply only to IDW, so they are hidden for the other
            // methods.
            labelQuadrantPoints.Visible = textBoxMinQuadrantPoints.Visible = labelExponent.Visible = textBoxExponent.Visible =
                       (InterpolationMethod)comboBoxMethod.SelectedValue == InterpolationMethod.IDW;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs after components are disposed, whether or not disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies localized text and layout from the form's resources, and
        /// wires the handlers. Cell-size TextChanged and ExtentChanged refresh the preview, the
        /// method combo toggles the IDW inputs, and each button goes to its click handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterpolateRasterForm));
            this.button_start = new System.Windows.Forms.Button();
            this.lblCellSize = new System.Windows.Forms.Label();
            this.textBox_cellsize = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.txtRasterSize = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.panel_custcellsize = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelExponent = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.radioButtonAttribute = new System.Windows.Forms.RadioButton();
            this.comboBoxField = new System.Windows.Forms.ComboBox();
            this.radioButtonZCoordinate = new System.Windows.Forms.RadioButton();
            this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
            this.comboBoxMethod = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxExponent = new System.Windows.Forms.TextBox();
            this.textBoxMinQuadrantPoints = new System.Windows.Forms.TextBox();
            this.labelQuadrantPoints = new System.Windows.Forms.Label();
            this.panel_custcellsize.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // lblCellSize
            // 
            resources.ApplyResources(this.lblCellSize, "lblCellSize");
            this.lblCellSize.Name = "lblCellSize";
            // 
            // textBox_cellsize
            // 
            resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
            this.textBox_cellsize.Name = "textBox_cellsize";
            this.textBox_cellsize.TextChanged += new System.EventHandler(this.rasterSize_Changed);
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
            // txtRasterSize
            // 
            resources.ApplyResources(this.txtRasterSize, "txtRasterSize");
            this.txtRasterSize.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.txtRasterSize.Name = "txtRasterSize";
            this.txtRasterSize.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // panel_custcellsize
            // 
            resources.ApplyResources(this.panel_custcellsize, "panel_custcellsize");
            this.panel_custcellsize.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_custcellsize.Controls.Add(this.label4);
            this.panel_custcellsize.Controls.Add(this.textBox_cellsize);
            this.panel_custcellsize.Controls.Add(this.lblCellSize);
            this.panel_custcellsize.Name = "panel_custcellsize";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBox_SelectedLayer
            // 
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_SelectLayer
            // 
            this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelExponent
            // 
            resources.ApplyResources(this.labelExponent, "labelExponent");
            this.labelExponent.Name = "labelExponent";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // radioButtonAttribute
            // 
            resources.ApplyResources(this.radioButtonAttribute, "radioButtonAttribute");
            this.radioButtonAttribute.Checked = true;
            this.radioButtonAttribute.Name = "radioButtonAttribute";
            this.radioButtonAttribute.TabStop = true;
            this.radioButtonAttribute.UseVisualStyleBackColor = true;
            // 
            // comboBoxField
            // 
            this.comboBoxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxField.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxField, "comboBoxField");
            this.comboBoxField.Name = "comboBoxField";
            // 
            // radioButtonZCoordinate
            // 
            resources.ApplyResources(this.radioButtonZCoordinate, "radioButtonZCoordinate");
            this.radioButtonZCoordinate.Name = "radioButtonZCoordinate";
            this.radioButtonZCoordinate.UseVisualStyleBackColor = true;
            // 
            // extentControl1
            // 
            this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            this.extentControl1.ExtentChanged += new QUARONEX.LibViewer.Controls.ExtentControl.ExtentChangedEventHandler(this.extentControl1_ExtentChanged);
            // 
            // comboBoxMethod
            // 
            this.comboBoxMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMethod.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMethod, "comboBoxMethod");
            this.comboBoxMethod.Name = "comboBoxMethod";
            this.comboBoxMethod.SelectedIndexChanged += new System.EventHandler(this.comboBoxMethod_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxExponent
            // 
            resources.ApplyResources(this.textBoxExponent, "textBoxExponent");
            this.textBoxExponent.Name = "textBoxExponent";
            // 
            // textBoxMinQuadrantPoints
            // 
            resources.ApplyResources(this.textBoxMinQuadrantPoints, "textBoxMinQuadrantPoints");
            this.textBoxMinQuadrantPoints.Name = "textBoxMinQuadrantPoints";
            // 
            // labelQuadrantPoints
            // 
            resources.ApplyResources(this.labelQuadrantPoints, "labelQuadrantPoints");
            this.labelQuadrantPoints.Name = "labelQuadrantPoints";
            // 
            // InterpolateRasterForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxMinQuadrantPoints);
            this.Controls.Add(this.labelQuadrantPoints);
            this.Controls.Add(this.textBoxExponent);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.comboBoxMethod);
            this.Controls.Add(this.extentControl1);
            this.Controls.Add(this.radioButtonZCoordinate);
            this.Controls.Add(this.comboBoxField);
            this.Controls.Add(this.radioButtonAttribute);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.labelExponent);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtRasterSize);
            this.Controls.Add(this.panel_custcellsize);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.checkBox_selected);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InterpolateRasterForm";
            this.panel_custcellsize.ResumeLayout(false);
            this.panel_custcellsize.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label lblCellSize;
        /// <summary>
        /// This box holds both typed input and the value setFeatureLayer computes. Either way, the
        /// value is read back with double.Parse.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_cellsize;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        /// <summary>
        /// A read-only preview written only by computeRasterSize.
        /// </summary>
        private System.Windows.Forms.TextBox txtRasterSize;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Panel panel_custcellsize;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_SelectLayer;
        /// <summary>
        /// Decides both which count is checked against the minimum of three and which feature set
        /// is wrapped for the run.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelExponent;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Starts checked, so the column is the height source until a Z-aware layer is picked.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonAttribute;
        private System.Windows.Forms.ComboBox comboBoxField;
        private System.Windows.Forms.RadioButton radioButtonZCoordinate;
        private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
        private System.Windows.Forms.ComboBox comboBoxMethod;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxExponent;
        /// <summary>
        /// Shown only for IDW, but parsed on every run regardless.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxMinQuadrantPoints;
        private System.Windows.Forms.Label labelQuadrantPoints;
    }
}
