/*
 * Turns the polygons of a chosen feature layer into raster pixels, written either into a new
 * raster sized to the polygons' combined extent or into a copy of a chosen existing raster layer.
 * The featLayer and rasterLayer fields hold the user's choices from the tree dialogs;
 * setFeatureLayer also fills the numeric value-field list and proposes a cell size.
 * button_start_Click checks the inputs, creates or copies the output file while the map manager is
 * locked, and hands it to SetPixels. SetPixels burns each polygon into every band. The result can
 * then be added to the map.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class PolygonToRasterForm : Form
    {
        /// <summary>
        /// Map manager used for the layer tree, the lock during conversion, the features' spatial
        /// reference and loading the finished raster.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Source polygons; null until one is picked, and button_start_Click refuses to run without
        /// it.
        /// </summary>
        private FeatureLayer featLayer;
        /// <summary>
        /// Template raster for the existing-raster mode; it also supplies the suggested NoData
        /// value and the symbology of the added layer. It is only assigned through SetRaster, which
        /// refuses skewed or RPC rasters.
        /// </summary>
        private RasterLayer rasterLayer;

        public PolygonToRasterForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;

            // Crea Enum
            var types = LocalizedEnums.Default
                .GetEnumLocalization<RasterPixelType>()
                .GetSomeLocVals(DataRaster.SupportedPixelTypes);
            // SelectedValue therefore yields the enum value, which button_start_Click and the
            // SelectedIndexChanged handler cast to RasterPixelType.
            comboBox_PixelType.DisplayMember = "Name";
            comboBox_PixelType.ValueMember = "Value";
            comboBox_PixelType.DataSource = types;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Stores the layer and rebuilds the value-field list from its numeric columns; null clears
        /// the layer name and leaves the list empty.
        /// </summary>
        private void setFeatureLayer(FeatureLayer layer)
        {
            featLayer = layer;
            // Unbinding first makes sure the previous layer's columns never stay listed, including
            // when the new layer is null.
            comboBox_NameField.DataSource = null;
            if (layer != null)
            {
                textBox_SelectedLayer.Text = layer.NameInTOC;
                var numericColumns = new List<DataColumn>();
                foreach (DataColumn column in layer.FeatureTable.Columns)
                {
                    if (column.DataType.IsNumericType()) numericColumns.Add(column);
                }
                comboBox_NameField.DataSource = numericColumns;
                comboBox_NameField.DisplayMember = nameof(DataColumn.ColumnName);
                // Preselects the last numeric column; with no numeric columns this is -1, so
                // nothing is selected and a checked value field is later rejected.
                comboBox_NameField.SelectedIndex = numericColumns.Count - 1;
                // Proposes a cell size of about a thousandth of the longer extent side, rounded by
                // GetNiceNumber; for example a 50,000 by 20,000 extent starts from 50 before
                // rounding.
                textBox_cellsize.Text = (Math.Max(layer.GetMapExtent().Width, layer.GetMapExtent().Height) / 1000d)
                    .GetNiceNumber(2).ToString();
            }
            else
            {
                textBox_SelectedLayer.Text = null;
            }
            Refresh();
        }

        //start to convert polygons to raster
        private void button_start_Click(object sender, EventArgs e)
        {
            // These defaults stay untouched in existing-raster mode, where parsing is skipped and
            // the copy keeps its own grid.
            double cellsize = 1;
            double apx = 0;
            double apy = 0;

            // && binds tighter than ||, so each mode's check applies only in that mode; TryParse
            // uses the current culture and stops at the first failure, so later fields stay 0.
            if (featLayer == null ||
                string.IsNullOrEmpty(textBox_file.Text) ||
                radioButton_existing.Checked && rasterLayer == null ||
                radioButton_new.Checked && (
                !double.TryParse(textBox_cellsize.Text, out cellsize) ||
                !double.TryParse(textBox_APX.Text, out apx) ||
                !double.TryParse(textBox_APY.Text, out apy)
                )
                )
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            // A null column makes SetPixels burn every polygon with the value 1.
            DataColumn column = null;
            if (checkBoxValueField.Checked)
            {
                column = comboBox_NameField.SelectedItem as DataColumn;
                if (column == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }
            }

            // A NoData value is only set for new rasters; a copied raster keeps its own. A value
            // outside the pixel type's range, or unparsable text, is logged and the conversion
            // stops.
            double? noDataValue = null;
            var pixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;
            if (radioButton_new.Checked && checkBox_UseNoDataValue.Checked)
            {
                try
                {
                    noDataValue = Double.Parse(textBox_NoDataValue.Text);
                    RasterHelpers.GetPossibleMinMax(pixelType, null, out double minval, out double maxval);
                    if (noDataValue < minval || noDataValue > maxval) throw new Exception(ResLibViewerStrings.Invalid_NoData_Value_);
                }
                catch (Exception exp)
                {
                    GlobalLog.LogError(exp);
                    return;
                }
            }

            IEnumerable<FeatureRow> features;
            // Converts only the selected features when asked; an empty selection is rejected
            // instead of producing an empty raster.
            if (checkBox_selected.Checked)
            {
                features = featLayer.SelectedFeatures;
                if (!features.Any())
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }
            }
            else
            {
                features = featLayer;
            }

            string outfile = textBox_file.Text;

            // Creates new file
            Cursor = Cursors.WaitCursor;
            // Paired with ExitLock in the finally block so the map is unlocked even when creation
            // or writing throws.
            main.EnterLock();
            try
            {
                DataRaster outputRaster = null;
                using (ProcessInfo.Create(out ProcessInfo processInfo, Text,
                    null, null, null))
                using (processInfo.Pbc?.Create(Text))
                {
                    if (radioButton_new.Checked)
                    {
                        // Union of all non-null geometry extents; it stays empty when no feature
                        // has geometry, which leads to the exception below.
                        var extent = Extent.Empty;
                        foreach (var feature in features)
                        {
                            if (feature.Geometry != null)
                            {
                                var ex = feature.Geometry.Extent;
                                extent.Union(ref ex);
                            }
                        }
                        if (!extent.isEmpty)
                        {
                            var pixelSize = new DVector2(cellsize, cellsize);
                            // The origin is snapped to the grid given by the cell size and the
                            // anchor point entered in the APX and APY boxes, so the extent's min
                            // corner and the origin can differ.
                            var origin = RasterHelpers.GetSnappedOrigin(extent.Min, pixelSize, new DVector2(apx, apy));
                            // Cells are counted from the snapped origin and partial cells are rounded
                            // up. For example, an extent 1005 wide starting on the grid with cellsize
                            // 10 gives 101 columns.
                            var width = (int)Math.Ceiling((extent.Width + extent.Min.X - origin.X) / cellsize);
                            // Height is computed like width, from the snapped origin upward in Y.
                            var height = (int)Math.Ceiling((extent.Height + extent.Min.Y - origin.Y) / cellsize);
                            outputRaster = RasterCreator.CreateRaster(
                                outfile,
                                new RasterInformation(
                                    width,
                                    height,
                                    pixelType,
                                    noDataValue,
                                    1,
                                    origin,
                                    pixelSize,
                                    featLayer.FeatureTable.DestSpatRef
                                    ), RasterCreationOptions.Default);
                        }
                        else
                        {
                            // Caught by the outer handler and logged, so no file is created and
                            // the form stays open.
                            throw new Exception(ResLibViewerStrings.Invalid_Extent_entered);
                        }
                    }
                    else
                    {
                        // Copy
                        rasterLayer.RasterLevels.GetFullRaster().CreateDirectCopy(ProcessInfo.NoDialog, outfile, RasterCreationOptions.Default);
                        // The copy is reopened from disk so that SetPixels writes into the new
                        // file, not into the source layer.
                        outputRaster = RasterCreator.OpenRasterFromFile(outfile, true);
                    }

                    if (outputRaster != null)
                    {
                        // The features are assumed to be in the map's spatial reference; SetPixels
                        // reprojects them to the raster's when needed. The raster is disposed
                        // before the file is loaded as a layer.
                        SetPixels(processInfo, outputRaster, features, main.SpatialReference, column);
                        outputRaster.Dispose();
                    }
                }


                // Asked only after the progress scope has closed and the file is written.
                if (outputRaster != null && MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text,
                    MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                {
                    main.SuspendDrawing();
                    try
                    {
                        var sr = main.DataLayerSpatialReference;
                        var lay = main.LoadRasterLayer(outfile, null, null, ref sr);
                        // Take symbology from the original
                        if (rasterLayer != null)
                        {
                            // rasterLayer may still be set from an earlier selection even in
                            // new-raster mode, in which case its symbology is copied too.
                            lay.ApplySymbologyFrom(rasterLayer);
                        }

                        main.AddLayers(lay);
                    }
                    finally
                    {
                        main.ResumeDrawing();
                    }
                }

                // The form stays open unless the user's settings ask tool windows to close after a
                // successful run.
                if (main.OtherSettings.CloseToolWindowsOnSuccess) Close();
            }
            catch (Exception ex)
            {
                // Any failure in creation, writing or loading is logged and leaves the form open
                // for another try.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ExitLock();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Writes the features into every band of an open raster. Each feature gets the value 1, or
        /// its clamped valueField value. Features with a null value or a geometry that isn't a
        /// DMultiPolygon are skipped. Each polygon is reprojected when needed and cut into the
        /// pixels only if it overlaps the raster extent.
        /// </summary>
        public static void SetPixels(ProcessInfo processInfo, DataRaster outputRaster, IEnumerable<FeatureRow> features, ISpatRef featureSpatRef, DataColumn valueField)
        {
            using (processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster))
            {
                IReprojectionTransform transform = null;
                // No transform is built when both references match or cannot be transformed, so
                // geometries are then used as they are.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(featureSpatRef, outputRaster.SpatRef))
                {
                    transform = SpatRefHelpers.GetReprojectionTransform(featureSpatRef, outputRaster.SpatRef);
                }

                using (RasterPixels pixels = outputRaster.GetPixels())
                {
                    foreach (FeatureRow feature in features)
                    {
                        double fillVal = 1;
                        if (valueField != null)
                        {
                            // A null attribute skips the feature entirely rather than writing a
                            // default value.
                            if (feature.IsNull(valueField)) continue;

                            // Invariant culture keeps string attributes culture independent;
                            // clamping keeps values outside the pixel type's range inside that
                            // range.
                            fillVal = RasterHelpers.ClampToPixelType(outputRaster,
                                Convert.ToDouble(feature[valueField], System.Globalization.CultureInfo.InvariantCulture));
                        }

                        var geom = feature.Geometry as DMultiPolygon;
                        if (geom != null)
                        {
                            if (transform != null)
                            {
                                // Transform the Geometry (instead of taking the extent) - this ensures the transform
                                // of the entire geometry is done taking into account erratic transforms
                                geom = geom.CreateTransformedMultiPolygon(transform);
                            }

                            Extent geomExtent = geom.Extent;
                            // Polygons wholly outside the raster are skipped before the per-band
                            // cutting.
                            Extent extent = Extent.Intersect(in geomExtent, in outputRaster.Extent);
                            if (!extent.isEmpty)
                            {
                                for (int b = 0; b < outputRaster.BandCount; b++)
                                {
                                    pixels[b].CutWithPolygon(geom, true, fillVal);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows only polygon feature layers; on OK the pick replaces featLayer and rebuilds the
        /// field list.
        /// </summary>
        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PolygonFeatureLayerClassifier(), null);
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, featLayer);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                setFeatureLayer(form.SelectedObject as FeatureLayer);
            }
        }


        private void button_SelectRaster_Click(object sender, EventArgs e)
        {
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new RasterLayerClassifier(null), null);
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                SetRaster(form.SelectedObject as RasterLayer);
            }
        }

        /// <summary>
        /// A skewed or RPC raster is refused with a warning and the previous choice is kept; null
        /// clears the selection.
        /// </summary>
        private void SetRaster(RasterLayer rasterLayer)
        {
            if (rasterLayer != null &&
                 (rasterLayer.RasterLevels.FullRasterInfo.Skew != null || rasterLayer.UseRpc))
            {
                MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_,
                    Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            this.rasterLayer = rasterLayer;
            textBox_Raster.Text = null;
            if (this.rasterLayer != null)
            {
                textBox_Raster.Text = this.rasterLayer.NameInTOC;
            }
        }

        /// <summary>
        /// A cancelled dialog returns an empty path, which leaves the current output path
        /// unchanged.
        /// </summary>
        private void button_BbrowseOutput_Click(object sender, EventArgs e)
        {
            var outfile = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "Raster", featLayer);
            if (!string.IsNullOrEmpty(outfile))
            {
                textBox_file.Text = outfile;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Both radio buttons share this handler; it enables only the controls of the active mode,
        /// and the NoData box needs both new mode and the NoData checkbox.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            textBox_cellsize.Enabled = radioButton_new.Checked;
            button_SelectRaster.Enabled = radioButton_existing.Checked;
            comboBox_PixelType.Enabled = radioButton_new.Checked;
            textBox_APX.Enabled = textBox_APY.Enabled = radioButton_new.Checked;
            textBox_NoDataValue.Enabled = radioButton_new.Checked && checkBox_UseNoDataValue.Checked;
            checkBox_UseNoDataValue.Enabled = radioButton_new.Checked;
        }

        private void comboBox_PixelType_DropDown(object sender, EventArgs e)
        {
            sender.AdjustComboBoxDropDownWidth();
        }

        /// <summary>
        /// Offers the selected raster's NoData value when the new pixel type can hold it, otherwise
        /// the type's default. The round-trip format "R" lets Double.Parse in button_start_Click
        /// read back the exact value.
        /// </summary>
        private void comboBox_PixelType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var newPixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;
            RasterHelpers.GetPossibleMinMax(newPixelType, null, out double minval, out double maxval);
            if (rasterLayer?.RasterLevels != null && rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal &&
                rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue >= minval &&
                rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue <= maxval)
            {
                textBox_NoDataValue.Text = rasterLayer.RasterLevels.FullRasterInfo.DoubleNoDataValue.ToString("R");
            }
            else
            {
                textBox_NoDataValue.Text = RasterHelpers.GetDefaultNoDataValue(newPixelType).ToString("R");
            }
        }

        private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
        {
            textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Checked;
        }

        /// <summary>
        /// When unchecked no field is read and every polygon is burned with 1.
        /// </summary>
        private void checkBoxValueField_CheckedChanged(object sender, EventArgs e)
        {
            comboBox_NameField.Enabled = checkBoxValueField.Checked;
        }
    }
}
