/*
 * A dialog that cuts a raster layer into one new raster file per polygon of a chosen feature
 * layer. The two select handlers store the chosen layers in featLayer and rasterLayer and fill the
 * name-field list and nodata box. The start handler reads those fields, so both layers and an
 * output folder must be set before it runs. It parses the text boxes, then hands a per-feature
 * loop to main.Run, which reprojects, buffers, crops, copies and optionally masks each polygon.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class ClipRasterForm : Form
    {
        /// <summary>
        /// Supplies the layer tree for the pickers, the job runner and the close-on-success
        /// setting.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Null until a layer is picked. The start button refuses to run while it is null.
        /// </summary>
        private FeatureLayer featLayer;
        private RasterLayer rasterLayer;
        private System.ComponentModel.IContainer components;
        private Button button_start;
        private Label label1;
        private Button btnShowHelp;
        private CheckBox checkBox_selected;
        private Button button_SelectLayer;
        private TextBox textBox_SelectedLayer;
        private Button button_SelectRaster;
        private TextBox textBox_Raster;
        private Label label2;
        private ComboBox comboBox_NameField;
        private Label label3;
        private Button button_BbrowseOutput;
        private Label label4;
        private TextBox textBox_folder;
        private CheckBox checkBox_NoData;
        private TextBox textBox_Buffer;
        private Label label5;
        private Label label6;
        private RadioButton radioButton_Tif;
        private RadioButton radioButton_img;
        private Button button_cancel;
        private TextBox textBox_NoData;
        private CheckBox checkBoxSetSurroundingPixels;
        private Panel panelSurroundingPixels;
        private TextBox textBoxCustomValue;
        private RadioButton radioButtonSetToValue;
        private RadioButton radioButtonSetToNoData;

        public ClipRasterForm(MapViewerManager main)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it works on controls that must already exist.
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            // The help button is keyed to this form's type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Stores the layer and rebuilds the name-field list from its table's columns.
        /// </summary>
        void setFeatureLayer(FeatureLayer layer)
        {
            this.featLayer = layer;
            // Unbind first so the previous layer's columns never stay in the list, and a null
            // layer leaves the list empty.
            comboBox_NameField.DataSource = null;
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;

                // The column array is a snapshot taken now. Columns added to the table later do
                // not appear until a layer is chosen again.
                DataColumn[] cols = new DataColumn[layer.FeatureTable.Columns.Count];
                layer.FeatureTable.Columns.CopyTo(cols, 0);
                comboBox_NameField.DataSource = cols;
                comboBox_NameField.DisplayMember = "ColumnName";

                // A column called "Name" is preselected as the output naming field. Otherwise the
                // first column is used.
                DataColumn nameColumn = DataTableHelpers.FindColumn(cols, "Name");
                if (nameColumn != null)
                {
                    comboBox_NameField.SelectedItem = nameColumn;
                }
                else
                {
                    comboBox_NameField.SelectedIndex = 0;
                }
            }
            else
            {
                textBox_SelectedLayer.Text = null;
            }
            // Repaints the form right away so the new layer name and field list show at once.
            this.Refresh();
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only polygon feature layers are offered, since their polygons define the clip areas.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PolygonFeatureLayerClassifier());
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, featLayer);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                // The cast gives null for a selection that is not a FeatureLayer. That clears the
                // layer and empties the field list.
                setFeatureLayer(form.SelectedObject as FeatureLayer);
            }
        }

        private void button_SelectRaster_Click(object sender, EventArgs e)
        {
            // Lists the map's layers through a raster classifier, so the picker is narrowed to
            // raster layers.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new RasterLayerClassifier(null));
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                // A selection that is not a RasterLayer becomes null and clears the raster.
                SetRaster(form.SelectedObject as RasterLayer);
            }
        }

        void SetRaster(RasterLayer rasterLayer)
        {
            this.rasterLayer = rasterLayer;
            // Cleared first so a null raster leaves the box empty rather than showing the old
            // name.
            textBox_Raster.Text = null;
            if (this.rasterLayer != null)
            {
                textBox_Raster.Text = this.rasterLayer.NameInTOC;
                // Setting Checked raises checkBox_SetTo_CheckedChanged, so the nodata box is
                // enabled only when the raster has a nodata value. With no nodata value, the box
                // keeps whatever text it had before.
                checkBox_NoData.Checked = this.rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal;
                if (this.rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal)
                {
                    textBox_NoData.Text = this.rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue.ToString();
                }
            }
        }

        private void button_BbrowseOutput_Click(object sender, EventArgs e)
        {
            // Opens a folder browser, passing GuiHelpers.RasterOutputRestoreKey.
            string folder = BrowseHelpers.BrowseFolder(main, GuiHelpers.RasterOutputRestoreKey);

            // An empty or whitespace result keeps the folder already entered.
            if (!string.IsNullOrWhiteSpace(folder))
            {
                textBox_folder.Text = folder;
            }
        }

        /// <summary>
        /// Writes for each (selected) polygon the part of the raster under it, grown by the buffer,
        /// to the folder as .tif or .img named after the name field. With surrounding pixels set,
        /// pixels whose centres lie outside the buffered polygon get no data or the custom value.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            double buffer;
            double? noData = null;
            double? surroundingValue = null;
            try
            {
                // Missing layers or folder are thrown as a FormatException so they reach the same
                // warning as a bad number.
                if (featLayer == null || rasterLayer == null || string.IsNullOrWhiteSpace(textBox_folder.Text))
                    throw new FormatException();
                // An empty buffer means 0, so the polygon is used unbuffered. Numbers are parsed
                // with the current culture's format.
                buffer = string.IsNullOrWhiteSpace(textBox_Buffer.Text) ? 0 : double.Parse(textBox_Buffer.Text);
                if (checkBox_NoData.Checked)
                    noData = double.Parse(textBox_NoData.Text);
                if (checkBoxSetSurroundingPixels.Checked)
                    surroundingValue = radioButtonSetToValue.Checked ? double.Parse(textBoxCustomValue.Text) : noData ?? throw new FormatException();
            }
            catch
            {
                // Any parse or input failure ends here, before any file is written.
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            // Null when no field is selected. Every output then takes the raster layer's name.
            var nameColumn = comboBox_NameField.SelectedItem as DataColumn;
            string folder = textBox_folder.Text, extension = radioButton_img.Checked ? ".img" : ".tif", rasterName = rasterLayer.Name;
            // The list is built before the job starts. Features without geometry are dropped, and
            // features.Count sets the progress step.
            var features = (checkBox_selected.Checked ? (IEnumerable<FeatureRow>)featLayer.SelectedFeatures : featLayer).Where(f => f.Geometry != null).ToList();
            // The full-resolution raster is fetched once and shared by every feature.
            var raster = rasterLayer.RasterLevels.GetFullRaster();
            try
            {
                main.Run(Text, processInfo =>
                {
                    // Pbc may be null. The ?. calls then skip all progress reporting.
                    using var progress = processInfo.Pbc?.Create(Text);
                    foreach (var feature in features)
                    {
                        // Checked once per feature, so a cancel stops between output files, not
                        // partway through one.
                        processInfo.ThrowIfCancellationRequested();
                        var polygon = feature.Geometry.ToMultiPolygon(false);
                        // Brings the polygon into the raster's spatial reference so its extent and
                        // point tests match raster map coordinates. A null transform leaves it
                        // unchanged.
                        using (var transform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(polygon.SpatRef, raster.SpatRef))
                            if (transform != null)
                                polygon = polygon.CreateTransformed(transform).ToMultiPolygon(false);
                        // Buffering after reprojection means the distance is in the raster's map
                        // units, for example 10 adds 10 raster units around each edge.
                        if (buffer != 0)
                            polygon = polygon.ComputeBuffered(buffer).ToMultiPolygon(false);
                        // The pixel window comes from the polygon's bounding box. An empty window,
                        // such as a polygon wholly off the raster, gives no file for that feature.
                        var range = raster.getRelevantPixelRange(polygon.Extent);
                        if (range.isEmpty)
                            continue;
                        // A null cell or missing field gives a null name, and the raster layer's
                        // Name is used instead.
                        string name = nameColumn == null ? null : feature[nameColumn]?.ToString();
                        // The name is cleaned into a file name and joined with the folder and
                        // chosen extension.
                        string path = FileHelpers.getFreeFilePath(folder, FileHelpers.CleanFileName(string.IsNullOrWhiteSpace(name) ? rasterName : name, true), extension, false);
                        // The output is exactly the window's size, with the source pixel type,
                        // band count and spatial reference. Its extent is the window's map extent.
                        // Its nodata is the user's value, or none when the box is unchecked.
                        using var clipped = RasterCreator.CreateRaster(path, new RasterInformation(range.Width, range.Height, raster.PixelType, noData, raster.BandCount, raster.getExtent(range), raster.SpatRef), RasterCreationOptions.Default);
                        // Copies the source pixels in the window into the new raster, starting at
                        // its top-left pixel.
                        clipped.InsertData(processInfo, raster, null, true, new QUARONEX.LibGo.Indices.Index2(0, 0), range, false);
                        // Each pixel of the output is tested against the buffered polygon, so a
                        // 1000 by 1000 window costs a million point tests. Every band of an
                        // outside pixel gets the same value.
                        if (surroundingValue.HasValue)
                            using (var pixels = clipped.GetPixels())
                                for (int y = 0; y < clipped.Height; y++)
                                    for (int x = 0; x < clipped.Width; x++)
                                        if (!polygon.IsInside(clipped.PixelToMap(x, y), true))
                                            for (int b = 0; b < clipped.BandCount; b++)
                                                pixels[b].SetDouble(x, y, surroundingValue.Value);
                        // Each written file adds 1/Count. With 4 features, each adds 0.25.
                        progress?.IncrementProgress(1.0 / features.Count);
                    }
                    return true;
                });
                // The form stays open after a run unless the setting closes it.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Other errors are logged, and the form stays open with its inputs kept.
                GlobalLog.LogError(ex);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void checkBox_SetTo_CheckedChanged(object sender, EventArgs e)
        {
            // The nodata box can be edited only while the nodata option is ticked.
            textBox_NoData.Enabled = (checkBox_NoData.Checked);
        }

        private void checkBoxSetSurroundingPixels_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the panel also disables its radio buttons and custom value box.
            panelSurroundingPixels.Enabled = checkBoxSetSurroundingPixels.Checked;
        }

        private void radioButtonSetToValue_CheckedChanged(object sender, EventArgs e)
        {
            // The custom value box is usable only while set-to-value is chosen.
            textBoxCustomValue.Enabled = radioButtonSetToValue.Checked;
        }

        /// <summary>
        /// Disposes the designer's components before the base form cleans up its controls.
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
        /// Builds the controls, applies their localized layout from the form's resources and wires
        /// the click and checked-changed handlers. It starts with .tif and set-to-nodata chosen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClipRasterForm));
            button_start = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            btnShowHelp = new System.Windows.Forms.Button();
            checkBox_selected = new System.Windows.Forms.CheckBox();
            button_SelectLayer = new System.Windows.Forms.Button();
            textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            button_SelectRaster = new System.Windows.Forms.Button();
            textBox_Raster = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            comboBox_NameField = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            button_BbrowseOutput = new System.Windows.Forms.Button();
            label4 = new System.Windows.Forms.Label();
            textBox_folder = new System.Windows.Forms.TextBox();
            checkBox_NoData = new System.Windows.Forms.CheckBox();
            textBox_Buffer = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            radioButton_Tif = new System.Windows.Forms.RadioButton();
            radioButton_img = new System.Windows.Forms.RadioButton();
            button_cancel = new System.Windows.Forms.Button();
            textBox_NoData = new System.Windows.Forms.TextBox();
            checkBoxSetSurroundingPixels = new System.Windows.Forms.CheckBox();
            panelSurroundingPixels = new System.Windows.Forms.Panel();
            textBoxCustomValue = new System.Windows.Forms.TextBox();
            radioButtonSetToValue = new System.Windows.Forms.RadioButton();
            radioButtonSetToNoData = new System.Windows.Forms.RadioButton();
            panelSurroundingPixels.SuspendLayout();
            SuspendLayout();

            // button_start
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += new System.EventHandler(button_start_Click);

            // label1
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            // btnShowHelp
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;

            // checkBox_selected
            resources.ApplyResources(checkBox_selected, "checkBox_selected");
            checkBox_selected.Name = "checkBox_selected";
            checkBox_selected.UseVisualStyleBackColor = true;

            // button_SelectLayer
            button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
            button_SelectLayer.Name = "button_SelectLayer";
            button_SelectLayer.UseVisualStyleBackColor = true;
            button_SelectLayer.Click += new System.EventHandler(button_SelectLayer_Click);

            // textBox_SelectedLayer
            textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
            textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            textBox_SelectedLayer.ReadOnly = true;

            // button_SelectRaster
            button_SelectRaster.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectRaster, "button_SelectRaster");
            button_SelectRaster.Name = "button_SelectRaster";
            button_SelectRaster.UseVisualStyleBackColor = true;
            button_SelectRaster.Click += new System.EventHandler(button_SelectRaster_Click);

            // textBox_Raster
            textBox_Raster.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_Raster, "textBox_Raster");
            textBox_Raster.Name = "textBox_Raster";
            textBox_Raster.ReadOnly = true;

            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";

            // comboBox_NameField
            comboBox_NameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox_NameField.FormattingEnabled = true;
            resources.ApplyResources(comboBox_NameField, "comboBox_NameField");
            comboBox_NameField.Name = "comboBox_NameField";

            // label3
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";

            // button_BbrowseOutput
            resources.ApplyResources(button_BbrowseOutput, "button_BbrowseOutput");
            button_BbrowseOutput.Name = "button_BbrowseOutput";
            button_BbrowseOutput.UseVisualStyleBackColor = true;
            button_BbrowseOutput.Click += new System.EventHandler(button_BbrowseOutput_Click);

            // label4
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";

            // textBox_folder
            resources.ApplyResources(textBox_folder, "textBox_folder");
            textBox_folder.Name = "textBox_folder";

            // checkBox_NoData
            resources.ApplyResources(checkBox_NoData, "checkBox_NoData");
            checkBox_NoData.Name = "checkBox_NoData";
            checkBox_NoData.UseVisualStyleBackColor = true;
            checkBox_NoData.CheckedChanged += new System.EventHandler(checkBox_SetTo_CheckedChanged);

            // textBox_Buffer
            resources.ApplyResources(textBox_Buffer, "textBox_Buffer");
            textBox_Buffer.Name = "textBox_Buffer";

            // label5
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";

            // label6
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";

            // radioButton_Tif
            radioButton_Tif.Checked = true;
            resources.ApplyResources(radioButton_Tif, "radioButton_Tif");
            radioButton_Tif.Name = "radioButton_Tif";
            radioButton_Tif.TabStop = true;
            radioButton_Tif.UseVisualStyleBackColor = true;

            // radioButton_img
            resources.ApplyResources(radioButton_img, "radioButton_img");
            radioButton_img.Name = "radioButton_img";
            radioButton_img.TabStop = true;
            radioButton_img.UseVisualStyleBackColor = true;

            // button_cancel
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += new System.EventHandler(button_cancel_Click);

            // textBox_NoData
            resources.ApplyResources(textBox_NoData, "textBox_NoData");
            textBox_NoData.Name = "textBox_NoData";

            // checkBoxSetSurroundingPixels
            resources.ApplyResources(checkBoxSetSurroundingPixels, "checkBoxSetSurroundingPixels");
            checkBoxSetSurroundingPixels.Name = "checkBoxSetSurroundingPixels";
            checkBoxSetSurroundingPixels.UseVisualStyleBackColor = true;
            checkBoxSetSurroundingPixels.CheckedChanged += new System.EventHandler(checkBoxSetSurroundingPixels_CheckedChanged);

            // panelSurroundingPixels
            panelSurroundingPixels.Controls.Add(textBoxCustomValue);
            panelSurroundingPixels.Controls.Add(radioButtonSetToValue);
            panelSurroundingPixels.Controls.Add(radioButtonSetToNoData);
            resources.ApplyResources(panelSurroundingPixels, "panelSurroundingPixels");
            panelSurroundingPixels.Name = "panelSurroundingPixels";

            // textBoxCustomValue
            resources.ApplyResources(textBoxCustomValue, "textBoxCustomValue");
            textBoxCustomValue.Name = "textBoxCustomValue";

            // radioButtonSetToValue
            resources.ApplyResources(radioButtonSetToValue, "radioButtonSetToValue");
            radioButtonSetToValue.Name = "radioButtonSetToValue";
            radioButtonSetToValue.UseVisualStyleBackColor = true;
            radioButtonSetToValue.CheckedChanged += new System.EventHandler(radioButtonSetToValue_CheckedChanged);

            // radioButtonSetToNoData
            resources.ApplyResources(radioButtonSetToNoData, "radioButtonSetToNoData");
            radioButtonSetToNoData.Checked = true;
            radioButtonSetToNoData.Name = "radioButtonSetToNoData";
            radioButtonSetToNoData.TabStop = true;
            radioButtonSetToNoData.UseVisualStyleBackColor = true;

            // ClipRasterForm
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panelSurroundingPixels);
            Controls.Add(checkBoxSetSurroundingPixels);
            Controls.Add(textBox_NoData);
            Controls.Add(button_cancel);
            Controls.Add(radioButton_img);
            Controls.Add(radioButton_Tif);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(textBox_Buffer);
            Controls.Add(checkBox_NoData);
            Controls.Add(button_BbrowseOutput);
            Controls.Add(label4);
            Controls.Add(textBox_folder);
            Controls.Add(label3);
            Controls.Add(comboBox_NameField);
            Controls.Add(button_SelectRaster);
            Controls.Add(textBox_Raster);
            Controls.Add(label2);
            Controls.Add(textBox_SelectedLayer);
            Controls.Add(button_SelectLayer);
            Controls.Add(checkBox_selected);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            Controls.Add(label1);

            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ClipRasterForm";
            panelSurroundingPixels.ResumeLayout(false);
            panelSurroundingPixels.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
