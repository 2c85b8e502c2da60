/*
 * Collects a first raster, a reference (either a second raster or a constant height) and an output
 * target through picker dialogs, and keeps the choices in three layer fields that the start
 * handler reads. On start, the handler validates the inputs, prepares the target table with the
 * eight result columns, and locks the map. It then samples the first band of each raster with one
 * volume processor per output polygon. In new-file mode it writes one pixel-aligned rectangle
 * covering the intersected extent and loads the file as a layer. In existing-layer mode it samples
 * every multipolygon feature, reprojected into the first raster's reference. Edits are committed
 * only after the whole processing block finishes, and any exception is logged and leaves the form
 * open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Computes total, added and removed volume between a raster and either a second raster or a
    /// constant height. Results go into a new polygon file or onto each polygon of an existing
    /// layer.
    /// </summary>
    public class CalculateVolumeForm : Form
    {
        /// <summary>
        /// Map manager given by the caller. It supplies the layer tree, the map's spatial
        /// reference, the user settings and the lock held while processing.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Assigned only through SetRaster1, so it is either null or a raster with no skew and no
        /// RPC. It is the sampled surface and the grid ExtentChanged snaps to.
        /// </summary>
        private RasterLayer rasterLayer1;
        /// <summary>
        /// Assigned only through SetRaster2. It is read only while the second-raster option is
        /// checked, so a stale value is ignored in constant mode.
        /// </summary>
        private RasterLayer rasterLayer2;
        /// <summary>
        /// Target for existing-layer mode. The picker offers only editable multipolygon layers, and
        /// the field stays null until one is confirmed.
        /// </summary>
        private FeatureLayer existingLayer;

        private IContainer components;
        private Button button_start;
        private Button btnShowHelp;
        private Button button_SelectRaster;
        private TextBox textBox_Raster;
        private Label label2;
        private Button button_cancel;
        private Button button_selectColorRaster;
        private TextBox textBox_ColorRaster;
        private Button button_browseoutfile;
        private TextBox textBox_outfile;
        private Button button_browseShape;
        private TextBox textBox_ExistingShape;
        private RadioButton radioButton_ExistingShape;
        private RadioButton radioButton_CreateNewShape;
        private ExtentControl extentControl1;
        private GroupBox groupBox1;
        private RadioButton radioButton_ConstValue;
        private RadioButton radioButton_Raster2;
        private TextBox textBox_ConstValue;
        private Label label1;

        /// <summary>
        /// The first raster is preselected and may be null when the map has no suitable raster.
        /// </summary>
        public CalculateVolumeForm(MapViewerManager main)
        {
            // The controls must exist before extentControl1 is initialised and before SetRaster1
            // writes into the text box and the extent control.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            // ExtentChanged is handed to the extent control as a callback, and it reads
            // rasterLayer1 at call time rather than at this point.
            extentControl1.Initialize(this.main, null, null, ExtentChanged);
            // If the preselected raster is skewed or uses RPC, SetRaster1 shows its warning while
            // the form is being built and the first raster stays null.
            SetRaster1(main.GetFirstDemOrFirstSingleBandRaster());
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Snaps the chosen extent to whole pixels of the first raster by converting it to a pixel
        /// index range and back. Without a first raster the extent is returned unchanged.
        /// </summary>
        private Extent ExtentChanged(Extent extent)
        {
            if (rasterLayer1 == null) return extent;
            return rasterLayer1.RasterInfo.getExtent(
                rasterLayer1.RasterInfo.getIndexExtent(extent));
        }

        /// <summary>
        /// Every input check comes before any file is deleted, any column is added or any edit
        /// session is opened. An invalid input therefore changes nothing but shows a message.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e)
        {
            // The second raster is only required when it is the selected reference, and the
            // polygon layer only in existing-layer mode.
            if (rasterLayer1 == null || (rasterLayer2 == null && radioButton_Raster2.Checked) || (radioButton_ExistingShape.Checked && existingLayer == null))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            // Stays 0.0 when the second raster is the reference. Only the constant-mode processor
            // and the Raster2 text use it.
            double constValue = 0.0;
            // Parsed with the current culture. The Raster2 attribute writes the number back with
            // the invariant culture.
            if (radioButton_ConstValue.Checked && !double.TryParse(textBox_ConstValue.Text, out constValue))
            {
                // The form stays open with the entered text, so the user can correct it and press
                // start again.
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            try
            {
                // Stays null in new-file mode and whenever no reprojection is needed. A non-null
                // value means each feature polygon is reprojected before sampling.
                ICoordTransform reverseTransform = null;
                var raster = rasterLayer1.RasterLevels.GetFullRaster();
                // Starts as the first raster's full extent and is narrowed only in new-file mode.
                // Existing-layer mode lets each polygon choose its pixels.
                var extent = raster.Extent;
                // Filled only in new-file mode. The Value access further down runs only on that
                // path.
                IndexExtent? iextent = null;

                FeatureTable featureTable = null;
                DataRaster raster2 = null;
                if(radioButton_Raster2.Checked)
                {
                    raster2 = rasterLayer2.RasterLevels.GetFullRaster();
                }
                if (radioButton_CreateNewShape.Checked)
                {
                    // The second raster's extent is projected into the first raster's reference
                    // before intersecting, so both extents are compared in the same coordinates.
                    if (raster2 != null)
                    {
                        var extent2 = raster2.Extent;
                        if (!SpatRefHelpers.IsEqualOrCannotTransform(raster2.SpatRef, raster.SpatRef))
                        {
                            extent2 = GeometryHelpers.ProjectExtent(extent2, raster2.SpatRef, raster.SpatRef);
                        }
                        // For example, x ranges 0..100 and 50..150 intersect to 50..100, while
                        // rasters that do not overlap give an empty extent that the isEmpty check
                        // catches.
                        extent = Extent.Intersect(ref extent, ref extent2);
                    }

                    // With no extent set in the control, the result is limited only by the raster
                    // extents.
                    var otherExtent = extentControl1.GetExtent();
                    if(otherExtent.HasValue)
                    {
                        var val = otherExtent.Value;
                        extent = Extent.Intersect(ref extent, ref val);
                    }
                    // Checked before the old output file is deleted, so an empty intersection
                    // leaves any existing file untouched.
                    if(extent.isEmpty)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Selected_Extent_does_not_intersect_the_DEM, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }

                    // The same index range drives both the pixel processing and the output
                    // polygon's geometry, so the written rectangle matches exactly the pixels that
                    // were summed.
                    iextent = raster.getRelevantPixelRange(extent);
                    FileHelpers.DeleteShapeFile(textBox_outfile.Text);

                    // Two 255-character name columns followed by six double columns, which
                    // SetAttributes fills in this same naming scheme.
                    var columns = new List<DataColumn>();
                    columns.Add(DataTableHelpers.CreateColumn("Raster1", typeof(string), null, true, 255));
                    columns.Add(DataTableHelpers.CreateColumn("Raster2", typeof(string), null, true, 255));
                    columns.Add(DataTableHelpers.CreateColumn("all_m3", typeof (double), null, true));
                    columns.Add(DataTableHelpers.CreateColumn("add_m3", typeof (double), null, true));
                    columns.Add(DataTableHelpers.CreateColumn("rem_m3", typeof (double), null, true));
                    columns.Add(DataTableHelpers.CreateColumn("all_km3", typeof (double), null, true));
                    columns.Add(DataTableHelpers.CreateColumn("add_km3", typeof (double), null, true));
                    columns.Add(DataTableHelpers.CreateColumn("rem_km3", typeof (double), null, true));
                    // The loader is created from the output path text, so that path alone decides
                    // where the new table is written.
                    var loader = FeatureTableLoader.CreateLoader(textBox_outfile.Text);
                    // The new table uses the first raster's spatial reference, so the pixel-range
                    // polygon written below needs no reprojection.
                    featureTable = loader.CreateNew(GeometryType.MultiPolygon, false, columns, raster.SpatRef, null);
                    // Opened here so the processing block can attach a feature. StopEditing
                    // commits it once processing is done.
                    featureTable.StartEditing();
                }
                else
                {
                    // The tool opens its own edit session below and commits it at the end, so an
                    // edit session the user already has open is refused.
                    if (existingLayer != null && existingLayer.Editing)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Stop_EditSession_first, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }
                    // Feature geometries are taken to be in the map's spatial reference and are
                    // reprojected into the first raster's reference before sampling. The transform
                    // is disposed in the finally block below.
                    if (!SpatRefHelpers.IsEqualOrCannotTransform(main.SpatialReference, raster.SpatRef))
                    {
                        reverseTransform = SpatRefHelpers.GetReprojectionTransform(main.SpatialReference, raster.SpatRef);
                    }

                    // Only missing columns are added, so running the tool again on the same layer
                    // reuses the columns from the earlier run.
                    var columns = new List<DataColumn>();
                    // Each column is looked up by both name and type, and the same eight names and
                    // types are used as in new-file mode.
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "Raster1", typeof(string)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("Raster1", typeof(string), null, true, 255));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "Raster2", typeof(string)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("Raster2", typeof(string), null, true, 255));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "all_m3", typeof(double)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("all_m3", typeof (double), null, true));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "add_m3", typeof(double)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("add_m3", typeof (double), null, true));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "rem_m3", typeof(double)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("rem_m3", typeof (double), null, true));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "all_km3", typeof(double)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("all_km3", typeof (double), null, true));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "add_km3", typeof(double)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("add_km3", typeof (double), null, true));
                    }
                    if (DataTableHelpers.FindColumn(existingLayer.FeatureTable.Columns, "rem_km3", typeof(double)) == null)
                    {
                        columns.Add(DataTableHelpers.CreateColumn("rem_km3", typeof (double), null, true));
                    }
                    // On failure this returns before the edit session is started and before the
                    // map is locked.
                    try
                    {
                        // When every column already exists, an empty array is passed.
                        existingLayer.FeatureTable.AddColumns(columns.ToArray());
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                        return;
                    }

                    // Opened only after the columns exist and after the check for a running edit
                    // session. StopEditing closes it once every feature has been processed.
                    existingLayer.StartEditing(true);

                }

                // The lock, the update mode and the wait cursor are all released in the finally
                // block, even when processing throws.
                Cursor = Cursors.WaitCursor;
                // Entered only after all early returns above, so every path that takes the lock
                // reaches the finally block that releases it.
                main.EnterLock();
                main.BeginUpdate();
                try
                {
                    // Only the first band is read. bp2 is null in constant mode, which the using
                    // statement allows.
                    using(var bandPixels = raster[0].GetPixels())
                    using (var bp2 = raster2?[0].GetPixels())
                    {
                        // Progress is reported under the form's title. This block is disposed
                        // before the edit session is committed.
                        using (ProcessInfo.Create(out var processInfo, Text))
                        {
                            if (radioButton_CreateNewShape.Checked)
                            {
                                // Only one feature is created, and it covers the whole processed
                                // index range.
                                var feature = featureTable.CreateAndAttachNewFeature();
                                // The single output polygon is the pixel-aligned extent of the
                                // processed index range, not the raw extent the user entered.
                                feature.Geometry = new DMultiPolygon(raster.getExtent(iextent), featureTable.DestSpatRef);
                                // The attribute stores the layer's Name, while the text box shows
                                // NameInTOC.
                                feature["Raster1"] = rasterLayer1.Name;
                                ComputeVolumePixelProcessor p;
                                if (bp2 != null)
                                {
                                    p = new ComputeVolumePixelProcessor(bandPixels, bp2);
                                    feature["Raster2"] = rasterLayer2.Name;
                                }
                                else
                                {
                                    p = new ComputeVolumePixelProcessor(bandPixels, constValue);
                                    // For example, a user in a culture that types 12,5 gets the
                                    // text 12.5 stored here, whatever culture parsed it.
                                    feature["Raster2"] = constValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                }
                                // Order per feature: process the pixels, run the unit conversions,
                                // then copy the results into the attributes.
                                ProcessRasterHelpers.ProcessIndexExtent(processInfo, p, iextent.Value);
                                p.DoUnitConversions();
                                SetAttributes(feature, p);
                                // Each processor is released as soon as its results have been
                                // copied into the row.
                                p.Dispose();
                            }
                            else
                            {
                                // Features whose geometry is not a multipolygon, including null
                                // geometry, are skipped and keep their previous attribute values.
                                foreach (FeatureRow feature in existingLayer)
                                {
                                    var polygon = feature.Geometry as DMultiPolygon;
                                    if (polygon != null)
                                    {
                                        if (reverseTransform != null)
                                        {
                                            // Only the local copy used for sampling is
                                            // reprojected. The feature's stored geometry is never
                                            // reassigned.
                                            polygon = polygon.CreateTransformedMultiPolygon(reverseTransform);
                                        }
                                        feature["Raster1"] = rasterLayer1.Name;
                                        // A fresh processor per feature keeps the totals of one
                                        // polygon from carrying into the next one's attributes.
                                        ComputeVolumePixelProcessor p;
                                        if (bp2 != null)
                                        {
                                            p = new ComputeVolumePixelProcessor(bandPixels, bp2);
                                            feature["Raster2"] = rasterLayer2.Name;
                                        }
                                        else
                                        {
                                            p = new ComputeVolumePixelProcessor(bandPixels, constValue);
                                            feature["Raster2"] = constValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        // At this point the polygon is in the first raster's
                                        // reference, as the index range is in new-file mode.
                                        ProcessRasterHelpers.ProcessWithPolygon(processInfo, p, polygon, true);
                                        p.DoUnitConversions();
                                        SetAttributes(feature, p);
                                        p.Dispose();
                                    }
                                }
                            }
                        }

                        if (radioButton_CreateNewShape.Checked)
                        {
                            // The table is committed and disposed before the file is added as a
                            // layer, so the written file is the one that gets loaded.
                            featureTable.StopEditing(ProcessInfo.NoDialog, true);
                            featureTable.Dispose();
                            // Loaded from the path that was just committed, so the new layer shows
                            // the written attributes.
                            main.AddLayerFromFile(textBox_outfile.Text);
                        }
                        else
                        {
                            // Reached only when every feature was processed without an exception.
                            existingLayer.StopEditing(ProcessInfo.NoDialog, true, false);
                        }

                        // The form stays open unless the user setting asks tool windows to close
                        // after success.
                        if(main.OtherSettings.CloseToolWindowsOnSuccess)
                            Close();
                    }
                }
                finally
                {
                    // The pixel readers and the progress info were already disposed by their using
                    // blocks, which close inside the try.
                    main.ExitLock();
                    main.EndUpdate();
                    Cursor = Cursors.Default;
                    if (reverseTransform != null) reverseTransform.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. No message is shown to the user.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// The rem_ columns are filled from the processor's sub fields.
        /// </summary>
        private void SetAttributes(FeatureRow row, ComputeVolumePixelProcessor computeVolumePixelProcessor)
        {
            // Both callers run DoUnitConversions first, so the values read here are the ones that
            // step has produced.
            row["all_m3"] = computeVolumePixelProcessor.allm3;
            row["add_m3"] = computeVolumePixelProcessor.addm3;
            row["rem_m3"] = computeVolumePixelProcessor.subm3;
            row["all_km3"] = computeVolumePixelProcessor.allkm3;
            row["add_km3"] = computeVolumePixelProcessor.addkm3;
            row["rem_km3"] = computeVolumePixelProcessor.subkm3;
        }

        /// <summary>
        /// Only layers accepted by SingleBandRasterClassifier are listed, and the current first
        /// raster is passed to the dialog along with the tree.
        /// </summary>
        private void button_SelectRaster1_Click(object sender, EventArgs e)
        {
            RootWrappedObjectNode wrapper = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new SingleBandRasterClassifier(), null);
            var sform = new SelectFromTreeForm(
                ResLibViewerStrings.Select_Layer, wrapper, rasterLayer1);

            if (sform.ShowDialogEx() == DialogResult.OK)
            {
                // Any selected object that is not a RasterLayer becomes null through the cast,
                // which clears the first raster.
                SetRaster1(sform.SelectedObject as RasterLayer);
            }
        }

        /// <summary>
        /// Skewed or RPC rasters are rejected and the previous selection is kept. Null clears the
        /// selection. A valid raster resets the extent control to the raster's own reference and
        /// full extent.
        /// </summary>
        private void SetRaster1(RasterLayer rasterLayer)
        {
            if (rasterLayer != null && (rasterLayer.RasterLevels.FullRasterInfo.Skew != null || rasterLayer.UseRpc))
            {
                MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            rasterLayer1 = rasterLayer;
            // Cleared first, so a null raster leaves the text box empty.
            textBox_Raster.Text = null;
            if (rasterLayer1 != null)
            {
                textBox_Raster.Text = rasterLayer1.NameInTOC;
                // The reference is set before the extent, so the default extent is shown in the
                // raster's own coordinates.
                extentControl1.SpatialReference = rasterLayer1.SpatialReference;
                extentControl1.DefaultExtent = rasterLayer1.RasterInfo.Extent;
                extentControl1.SetExtent(extentControl1.DefaultExtent);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The same single-band picker as for the first raster, but it preselects and sets the
        /// second raster.
        /// </summary>
        private void button_Raster_Click2(object sender, EventArgs e)
        {
            RootWrappedObjectNode wrapper = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new SingleBandRasterClassifier(), null);
            var sform = new SelectFromTreeForm(
                ResLibViewerStrings.Select_Layer, wrapper, rasterLayer2);

            if (sform.ShowDialogEx() == DialogResult.OK)
            {
                SetRaster2(sform.SelectedObject as RasterLayer);
            }
        }
        /// <summary>
        /// Same rejection rule as SetRaster1, but the extent control is left as it is.
        /// </summary>
        private void SetRaster2(RasterLayer rasterLayer)
        {
            if (rasterLayer != null && (rasterLayer.RasterLevels.FullRasterInfo.Skew != null || rasterLayer.UseRpc))
            {
                MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            rasterLayer2 = rasterLayer;
            textBox_ColorRaster.Text = null;
            if (rasterLayer2 != null)
            {
                textBox_ColorRaster.Text = rasterLayer2.NameInTOC;
            }
        }

        private void button_browseoutfile_Click(object sender, EventArgs e)
        {
            // The second raster is passed only when it is the selected reference.
            var file = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Volume", rasterLayer1, radioButton_ConstValue.Checked ? null : rasterLayer2);
            // A cancelled save dialog leaves the previous output path in place.
            if (!string.IsNullOrEmpty(file))
            {
                textBox_outfile.Text = file;
            }
        }

        /// <summary>
        /// The extent only applies when a new polygon file is created.
        /// </summary>
        private void radioButton_CreateNewShape_CheckedChanged(object sender, EventArgs e)
        {
            extentControl1.Enabled = radioButton_CreateNewShape.Checked;
        }

        private void button_browseShape_Click(object sender, EventArgs e)
        {
            // Only editable multipolygon layers can be chosen, because the tool writes attributes
            // into them.
            RootWrappedObjectNode wrapper = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
                main.LayerGroup, new PredicateLayerClassifier(l => l is FeatureLayer ft2 && ft2.ShapeType == GeometryType.MultiPolygon && ft2.Editable), null);
            var sform = new SelectFromTreeForm(
                ResLibViewerStrings.Select_Layer, wrapper, existingLayer);

            if (sform.ShowDialogEx() == DialogResult.OK)
            {
                // Cancelling keeps the previous layer. Confirming with no layer selected clears
                // it.
                textBox_ExistingShape.Text = null;
                existingLayer = sform.SelectedObject as FeatureLayer;
                if (existingLayer != null)
                {
                    textBox_ExistingShape.Text = existingLayer.Name;
                }
            }
        }

        /// <summary>
        /// Releases the designer container when there is one, and always calls the base Form
        /// disposal.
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
        /// Control texts, positions and sizes come from the form's resources. The code here makes
        /// the new-file and second-raster options the checked defaults and wires the click and
        /// check-changed handlers.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CalculateVolumeForm));
            button_start = new Button();
            btnShowHelp = new Button();
            button_SelectRaster = new Button();
            textBox_Raster = new TextBox();
            label2 = new Label();
            button_cancel = new Button();
            button_selectColorRaster = new Button();
            textBox_ColorRaster = new TextBox();
            button_browseoutfile = new Button();
            textBox_outfile = new TextBox();
            button_browseShape = new Button();
            textBox_ExistingShape = new TextBox();
            radioButton_ExistingShape = new RadioButton();
            radioButton_CreateNewShape = new RadioButton();
            extentControl1 = new ExtentControl();
            groupBox1 = new GroupBox();
            radioButton_ConstValue = new RadioButton();
            radioButton_Raster2 = new RadioButton();
            textBox_ConstValue = new TextBox();
            label1 = new Label();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += button_start_Click;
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
            // button_SelectRaster
            // 
            button_SelectRaster.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectRaster, "button_SelectRaster");
            button_SelectRaster.Name = "button_SelectRaster";
            button_SelectRaster.UseVisualStyleBackColor = true;
            button_SelectRaster.Click += button_SelectRaster1_Click;
            // 
            // textBox_Raster
            // 
            textBox_Raster.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_Raster, "textBox_Raster");
            textBox_Raster.Name = "textBox_Raster";
            textBox_Raster.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // button_selectColorRaster
            // 
            button_selectColorRaster.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_selectColorRaster, "button_selectColorRaster");
            button_selectColorRaster.Name = "button_selectColorRaster";
            button_selectColorRaster.UseVisualStyleBackColor = true;
            button_selectColorRaster.Click += button_Raster_Click2;
            // 
            // textBox_ColorRaster
            // 
            textBox_ColorRaster.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_ColorRaster, "textBox_ColorRaster");
            textBox_ColorRaster.Name = "textBox_ColorRaster";
            textBox_ColorRaster.ReadOnly = true;
            // 
            // button_browseoutfile
            // 
            resources.ApplyResources(button_browseoutfile, "button_browseoutfile");
            button_browseoutfile.Name = "button_browseoutfile";
            button_browseoutfile.UseVisualStyleBackColor = true;
            button_browseoutfile.Click += button_browseoutfile_Click;
            // 
            // textBox_outfile
            // 
            resources.ApplyResources(textBox_outfile, "textBox_outfile");
            textBox_outfile.Name = "textBox_outfile";
            // 
            // button_browseShape
            // 
            button_browseShape.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_browseShape, "button_browseShape");
            button_browseShape.Name = "button_browseShape";
            button_browseShape.UseVisualStyleBackColor = true;
            button_browseShape.Click += button_browseShape_Click;
            // 
            // textBox_ExistingShape
            // 
            textBox_ExistingShape.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_ExistingShape, "textBox_ExistingShape");
            textBox_ExistingShape.Name = "textBox_ExistingShape";
            textBox_ExistingShape.ReadOnly = true;
            // 
            // radioButton_ExistingShape
            // 
            resources.ApplyResources(radioButton_ExistingShape, "radioButton_ExistingShape");
            radioButton_ExistingShape.Name = "radioButton_ExistingShape";
            radioButton_ExistingShape.UseVisualStyleBackColor = true;
            // 
            // radioButton_CreateNewShape
            // 
            radioButton_CreateNewShape.Checked = true;
            resources.ApplyResources(radioButton_CreateNewShape, "radioButton_CreateNewShape");
            radioButton_CreateNewShape.Name = "radioButton_CreateNewShape";
            radioButton_CreateNewShape.TabStop = true;
            radioButton_CreateNewShape.UseVisualStyleBackColor = true;
            radioButton_CreateNewShape.CheckedChanged += radioButton_CreateNewShape_CheckedChanged;
            // 
            // extentControl1
            // 
            extentControl1.BorderStyle = BorderStyle.FixedSingle;
            extentControl1.DefaultExtent = null;
            resources.ApplyResources(extentControl1, "extentControl1");
            extentControl1.Name = "extentControl1";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(textBox_ExistingShape);
            groupBox1.Controls.Add(textBox_outfile);
            groupBox1.Controls.Add(button_browseShape);
            groupBox1.Controls.Add(button_browseoutfile);
            groupBox1.Controls.Add(radioButton_CreateNewShape);
            groupBox1.Controls.Add(radioButton_ExistingShape);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // radioButton_ConstValue
            // 
            resources.ApplyResources(radioButton_ConstValue, "radioButton_ConstValue");
            radioButton_ConstValue.Name = "radioButton_ConstValue";
            radioButton_ConstValue.UseVisualStyleBackColor = true;
            // 
            // radioButton_Raster2
            // 
            radioButton_Raster2.Checked = true;
            resources.ApplyResources(radioButton_Raster2, "radioButton_Raster2");
            radioButton_Raster2.Name = "radioButton_Raster2";
            radioButton_Raster2.TabStop = true;
            radioButton_Raster2.UseVisualStyleBackColor = true;
            // 
            // textBox_ConstValue
            // 
            resources.ApplyResources(textBox_ConstValue, "textBox_ConstValue");
            textBox_ConstValue.Name = "textBox_ConstValue";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // CalculateVolumeForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(label1);
            Controls.Add(textBox_ConstValue);
            Controls.Add(groupBox1);
            Controls.Add(extentControl1);
            Controls.Add(button_selectColorRaster);
            Controls.Add(textBox_ColorRaster);
            Controls.Add(button_cancel);
            Controls.Add(button_SelectRaster);
            Controls.Add(textBox_Raster);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            Controls.Add(radioButton_ConstValue);
            Controls.Add(radioButton_Raster2);
            Controls.Add(label2);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CalculateVolumeForm";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
