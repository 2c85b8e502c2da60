/*
 * Turns a clicked map point into polygons by growing a region over the raster under the click,
 * then either previews them or writes them into the polygon layer being edited. A click from the
 * snapped point tool stores the seed. Extract then uses findClickedRaster to pick a raster level,
 * configures the shared extractor from the current settings, and clips the result with the exclude
 * and include masks before SetPreview or AddFeatures uses it. Tolerance, cell size and preset
 * controls feed one settings object through SettingsChanged, which re-extracts at the stored seed
 * while a preview is shown. Finish post-processes every feature of the edited layer with
 * finalizing settings that are loaded from and saved to an XML file in the user folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Holds one preview layer, one extractor, one seed-settings object and one finalizing-settings
    /// object for its lifetime. All map access goes through the manager passed to the constructor,
    /// and OnFormClosed unhooks from that manager.
    /// </summary>
    public class SeedAndGrowForm : Form
    {
        /// <summary>
        /// Map manager from the constructor; layer lookups, map refreshes, the lock around
        /// extraction and the edited feature layer all come from it.
        /// </summary>
        private MapViewerManager main;
        private SnappedPointTool pointTool;
        /// <summary>
        /// Last seed position in map coordinates. Null means no seed, and then SettingsChanged and
        /// WholeSceneToShape do not re-extract. It is cleared after features are added, when the
        /// preview is cleared and when preview mode is toggled.
        /// </summary>
        private DVector2? clickPosition;
        /// <summary>
        /// Map control the seed was clicked in; findClickedRaster reads its layer check states and,
        /// for previews, its current cell size.
        /// </summary>
        private MapControl clickedMapControl;
        /// <summary>
        /// Graphics layer that shows the preview as a DMultiPolygon; SetPreview recreates it if it
        /// is no longer in the table of contents.
        /// </summary>
        private PolygonLayer previewLayer;
        /// <summary>
        /// Include layers last chosen. They are kept so the selection dialog reopens with them and
        /// so getIncludePolygon can read their selected features.
        /// </summary>
        private BaseLayer[] includeMasks;
        /// <summary>
        /// Union of the include layers' polygons; while the selected-features option is on, feature
        /// layers are left out of it and added per use by getIncludePolygon.
        /// </summary>
        private DMultiPolygon includeMaskPolygon;
        private BaseLayer[] excludeMasks;
        /// <summary>
        /// Union of all polygons in the exclude layers; null when no exclude layer is chosen.
        /// </summary>
        private DMultiPolygon excludeMaskPolygon;
        /// <summary>
        /// Tolerance, band, filter and cleanup settings read by Extract; presets and the advanced
        /// dialog write into it, and SettingsChanged copies the main controls into it.
        /// </summary>
        private SimpleSeedAndGrowSettings simpleSeedAndGrowSettings;
        /// <summary>
        /// Region-growing extractor reused between clicks; it is disposed when the form closes or
        /// when Extract replaces it for a raster with a different band count.
        /// </summary>
        private SimpleRegionGrowingPolygonExtractor polygonExtractor;
        /// <summary>
        /// Settings used by Finish, persisted to FinalizingSettings.xml in the user folder.
        /// </summary>
        private SeedAndGrowExportSettings exportSettings;
        /// <summary>
        /// Name of the raster layer the last extraction came from; AddFeatures writes it into an
        /// Image column when the edited layer has one.
        /// </summary>
        private string lastUsedRaster;
        /// <summary>
        /// Controls that take typed input; while one of them has focus, keys are neither treated as
        /// shortcuts nor forwarded to the map.
        /// </summary>
        private List<Control> keyHandleControls;
        private IContainer components;
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx toolStrip1;
        private NumericUpDown numericUpDown_Seed;
        private NumericUpDown numericUpDown_globalGrow;
        private CheckBox checkBox_Seed;
        private ToolStripButton toolStripButton_SeedGrow;
        private ComboBox comboBox_preset;
        private Button button_SavePreset;
        private Button button_Advanced;
        private Button button_Apply;
        private CheckBox checkBox_Preview;
        private ToolTip toolTip1;
        private Button button_previewToShape;
        private CheckBox checkBox_GrowLocal;
        private NumericUpDown numericUpDown_localGrow;
        private CheckBox checkBox_GrowGlobal;
        private Label label1;
        private TextBox textBox_cellsize;
        private Button button_cellsizeUp;
        private Button button_cellsizeDown;
        private CheckBox checkBox_ViewExtent;
        private CheckBox checkBox_viewerCellsizeForPreview;
        private Button button_browseExclude;
        private TextBox textBox_Exclude;
        private Label label10;
        private CheckBox checkBox_OnlyLayerExtent;
        private Button button_browseInclude;
        private TextBox textBox_Include;
        private Label label6;
        private CheckBox checkBox_Finalize;
        private Button button_ExportSettings;
        private Button button_Finish;
        private CheckBox checkBox_AutoApply;
        private Button button_deletePreset;
        private Label label2;
        private TextBox textBoxArea;
        private Button btnShowHelp;
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx toolStripEx1;
        private ToolStripButton toolStripButton_Clear;
        private ToolStripButton toolStripButton_refresh;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private CheckBox checkBoxSelectedFeatures;
        /// <summary>
        /// False while ApplyGuiSettings copies settings into the controls, so the change events
        /// those assignments raise do not write half-updated control values back into the settings.
        /// </summary>
        private bool immediateApply = true;

        /// <summary>
        /// Order matters here: the settings object must exist before FillPresets, because selecting
        /// the first preset raises the combo box handler, which imports the preset into that object
        /// and calls ApplyGuiSettings.
        /// </summary>
        public SeedAndGrowForm(MapViewerManager main)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            this.main.MapKeyDownEvent += main_MapKeyDownEvent;
            // The three spinners have their mouse wheel swallowed, so scrolling over them does not
            // change a tolerance and trigger a re-extraction.
            numericUpDown_Seed.MouseWheel += numericUpDownSeedOnMouseWheel;
            numericUpDown_globalGrow.MouseWheel += numericUpDownSeedOnMouseWheel;
            numericUpDown_localGrow.MouseWheel += numericUpDownSeedOnMouseWheel;

            // The tool is tied to the toolbar button and activated at once, so map clicks report
            // seed points as soon as the form is open.
            pointTool = new SnappedPointTool(this.main, toolStripButton_SeedGrow, null, null);
            pointTool.PointChanged += pointTool_PointChanged;
            pointTool.Activate();

            // Built with zero for every argument; Extract rebuilds it with the raster's band count
            // and current tolerances whenever its BandCount does not match.
            polygonExtractor = new SimpleRegionGrowingPolygonExtractor(0, 0, 0, 0);

            loadPreviewLayer();

            simpleSeedAndGrowSettings = new SimpleSeedAndGrowSettings();
            FillPresets();

            exportSettings = new SeedAndGrowExportSettings();
            // Same path OnFormClosing writes to; when the file is absent the defaults of
            // SeedAndGrowExportSettings stay in effect.
            var exportSettingsFile = Path.Combine(this.main.AppConfig.UserFolderPath, "SeedAndGrowFinalizer", "FinalizingSettings.xml");

            if (File.Exists(exportSettingsFile))
            {
                ExportImportSettings info;
                // Only the element named Settings is handed to the property bag import.
                var node = (XmlHelper.LoadFromFile(exportSettingsFile, out info)).SelectSingleNode("Settings");
                var errors = new ImportErrorLogger();
                exportSettings.GetPropBag().ImportPropertiesFromXml(info, node, errors);
            }

            // Focus on any of these controls makes Form_KeyDown and Form_KeyUp leave keys alone,
            // so letters such as W or S can be typed into them.
            keyHandleControls = new List<Control>();
            keyHandleControls.Add(textBox_cellsize);
            keyHandleControls.Add(comboBox_preset);
            keyHandleControls.Add(numericUpDown_Seed);
            keyHandleControls.Add(numericUpDown_globalGrow);
            keyHandleControls.Add(numericUpDown_localGrow);

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Lets callers switch the map back to the seed tool.
        /// </summary>
        public void ActivateTool()
        {
            pointTool.Activate();
        }

        /// <summary>
        /// Creates a fresh preview layer with a blue fill at alpha 127, marks it with
        /// DisableSaveToProject and adds it to the map's graphics layers.
        /// </summary>
        private void loadPreviewLayer()
        {
            previewLayer = new PolygonLayer(main, "Preview",
                null, Symbology.GetDefaultPolygonSymbology("Seed&Grow preview", Color.FromArgb(127, Color.Blue)));
            previewLayer.DisableSaveToProject();
            main.AddGraphicsLayers(previewLayer);
        }

        /// <summary>
        /// Key presses on the map go through the same shortcuts as key presses in this form.
        /// </summary>
        private void main_MapKeyDownEvent(MapViewerManager manager, KeyEventArgs e)
        {
            ProcessKeyDown(e);
        }

        /// <summary>
        /// When an editable polygon layer has an unconfirmed preview, Yes adds the preview to the
        /// layer, No discards it and Cancel keeps the form open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.ShapeType == LibGo.Vector.GeometryType.Polygon)
            {
                if (checkBox_Preview.Checked && clickPosition != null && previewLayer.Geometry != null)
                {
                    var res = MessageBoxEx.Show(ResLibViewerStrings.There_is_an_unsaved_preview__add_to_shape_, Text, MessageBoxExButtons.YesNoCancel, MessageBoxExIcon.Question);
                    switch (res)
                    {
                        case MessageBoxExResult.Yes:
                            PreviewToShape();
                            break;
                        case MessageBoxExResult.Cancel:
                            e.Cancel = true;
                            break;
                    }
                }
            }
            if (!e.Cancel)
            {
                // Removing the preview layer and deactivating the tool happen only when the close
                // goes ahead, so a cancelled close leaves the tool working.
                main.RemoveLayers(previewLayer);
                pointTool.Deactivate();

                //save exportsettings
                if (!Directory.Exists(Path.Combine(main.AppConfig.UserFolderPath, "SeedAndGrowFinalizer")))
                {
                    Directory.CreateDirectory(Path.Combine(main.AppConfig.UserFolderPath, "SeedAndGrowFinalizer"));
                }
                var exportSettingsFile = Path.Combine(main.AppConfig.UserFolderPath, "SeedAndGrowFinalizer", "FinalizingSettings.xml");
                var root = XmlHelper.CreateEmptyDoc();
                var node = XmlHelper.createNode(root, root, "Settings");
                exportSettings.GetPropBag().ExportPropertiesToXml(new ExportImportSettings(Path.GetDirectoryName(exportSettingsFile)), root, node);
                root.Save(exportSettingsFile);
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Unhooks the tool and map-manager handlers after the base close so neither calls into the
        /// closed form, then disposes the tool and the current extractor.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            pointTool.PointChanged -= pointTool_PointChanged;
            pointTool.Dispose();
            main.MapKeyDownEvent -= main_MapKeyDownEvent;
            polygonExtractor.Dispose();
        }

        /// <summary>
        /// Each tool click becomes the new seed and is extracted at once. With preview on, the
        /// result replaces the preview; otherwise it goes straight into the edited layer. When
        /// nothing is extracted (no usable raster, empty limit, cancel or error), the preview is
        /// cleared.
        /// </summary>
        private void pointTool_PointChanged(object sender, DVector2 point, MapControl mapControl, MouseEventArgs e, bool snapped)
        {
            clickPosition = point;
            clickedMapControl = mapControl;
            var polys = Extract(checkBox_Preview.Checked, checkBox_ViewExtent.Checked);
            if (polys != null)
            {
                if (checkBox_Preview.Checked)
                {
                    SetPreview(polys);
                }
                else
                {
                    AddFeatures(polys);
                }
            }
            else
            {
                previewLayer.Geometry = null;
                main.RefreshMaps(previewLayer.UsedDrawPhases);
            }
            main.Form?.Activate();
        }

        /// <summary>
        /// Null or empty input clears the preview. Otherwise all single polygons become one
        /// DMultiPolygon, the type PreviewToShape casts the geometry back to. The maps are
        /// refreshed in both cases.
        /// </summary>
        private void SetPreview(IEnumerable<DSinglePolygon> polys)
        {
            if (polys == null || polys.Count() == 0)
            {
                previewLayer.Geometry = null;
            }
            else
            {
                // If the preview layer has left the table of contents, a new one is created and
                // added before the geometry is set.
                if (!previewLayer.IsCurrentlyInToc)
                {
                    loadPreviewLayer();
                }
                DMultiPolygon mp = new DMultiPolygon(polys.ToImmutableArray());
                previewLayer.Geometry = mp;
            }
            main.RefreshMaps(previewLayer.UsedDrawPhases);
        }

        /// <summary>
        /// Does nothing unless the edited feature layer exists, is being edited and holds polygons.
        /// Holding Alt subtracts the polygons from existing features; otherwise each single polygon
        /// becomes a new feature. Changes are batched between BeginUpdate and EndUpdate, and
        /// EndUpdate runs even if an operation throws.
        /// </summary>
        private void AddFeatures(IEnumerable<DSinglePolygon> polys)
        {
            if (main.EditedFeatureLayer == null || !main.EditedFeatureLayer.Editing || main.EditedFeatureLayer.ShapeType != LibGo.Vector.GeometryType.Polygon)
                return;
            main.BeginUpdate();
            try
            {
                // Clearing the seed and preview first means a later settings change does not
                // re-extract at a point whose result is already in the layer.
                clickPosition = null;
                previewLayer.Geometry = null;
                main.RefreshMaps(previewLayer.UsedDrawPhases);

                if (CurrentKeyState.IsAltPressed()) //subtract
                {
                    var clipPoly = new DMultiPolygon(polys.ToImmutableArray());
                    // Subtraction touches only the selected features when any are selected,
                    // otherwise every feature of the layer.
                    var selRows = main.EditedFeatureLayer.SelectedFeatures.Count > 0
                        ? main.EditedFeatureLayer.EnumerateSelectedFeaturesOrdered()
                        : main.EditedFeatureLayer;
                    var elementsToDelete = new List<FeatureRow>();
                    foreach (var f in selRows)
                    {
                        // Only features whose geometry overlaps the clip polygons are changed; if
                        // the difference leaves no polygon part, the feature is marked for
                        // deletion.
                        if (f.Geometry != null && GeometryOperator.Overlaps(f.Geometry, clipPoly, GeoOpCheckMode.FastWithExact))
                        {
                            f.Geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(f.Geometry, clipPoly));
                            if (f.Geometry == null)
                            {
                                elementsToDelete.Add(f);
                            }
                        }
                    }
                    // Deleting after the loop keeps the sequence being enumerated unchanged during
                    // the loop.
                    main.EditedFeatureLayer.DeleteFeatures(elementsToDelete.ToArray());
                }
                else
                {
                    var newFeatures = new List<FeatureRow>();
                    foreach (var poly in polys)
                    {
                        // One feature per single polygon, so a click that yields three separate
                        // regions creates three rows.
                        FeatureRow row = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
                        if (main.EditedFeatureLayer.FeatureTable.Columns.Contains("Image"))
                        {
                            row["Image"] = lastUsedRaster;
                        }
                        row.Geometry = new DMultiPolygon(poly);
                        newFeatures.Add(row);
                    }
                    // The new rows are passed to SetFeatureSelection once they all exist.
                    main.EditedFeatureLayer.SetFeatureSelection(false, false, newFeatures);
                }
            }
            finally
            {
                main.EndUpdate();
            }
        }

        /// <summary>
        /// Returns the raster level under the seed, or null. The cell size box must parse as a
        /// number, else nothing is extracted. Raster layers are tried in RasterLayers order, and
        /// the first one that is fully checked in the clicked map, contains the seed and has a
        /// usable pixel there is returned.
        /// </summary>
        private DataRaster findClickedRaster(bool preview)
        {
            double cellSize;
            if (!double.TryParse(textBox_cellsize.Text, out cellSize))
                return null;
            if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
            {
                // On a geographic map the cell size is converted from meters to degrees by
                // dividing by a radius of 6378137 to get radians and multiplying by 180/π; for
                // example, 10 becomes about 0.0000898.
                cellSize = cellSize / 6378137.0 / Math.PI * 180;
            }
            if (clickPosition != null && clickedMapControl != null)
            {
                foreach (var rasterLayer in main.RasterLayers)
                {
                    if (clickedMapControl.LayerNodeStates.IsFullyChecked(rasterLayer)) 
                    {
                        var mapExtent = rasterLayer.GetMapExtent();
                        if (mapExtent.isPointInside(clickPosition.Value))
                        {
                            // The level comes from GetSuggestedLevel for the requested cell size;
                            // in preview mode with the viewer option on, the larger of that and
                            // the level suggested for the map's current cell size is used.
                            var level = rasterLayer.ProjectedLevels.GetSuggestedLevel(cellSize);
                            if (preview && checkBox_viewerCellsizeForPreview.Checked)
                            {
                                //get mapControl-levels, if they are higher
                                level =
                                    Math.Max(level,
                                             rasterLayer.ProjectedLevels.GetSuggestedLevel(
                                                 clickedMapControl.MapInfo.CellSize.X,
                                                 rasterLayer.PyramidLevelBiasValue,
                                                 rasterLayer.MinUsedLevel));
                            }
                            var outputRaster = rasterLayer.ProjectedLevels.GetLevelRaster(level);

                            // The seed is converted to a pixel of the chosen level and checked
                            // against that raster's bounds before any value is read.
                            var inputPixel = outputRaster.MapToPixel(clickPosition.Value);
                            if (outputRaster.IsInside(inputPixel))
                            {
                                using (var bandPixels = outputRaster[0].GetPixels())
                                {
                                    // Only the first band is sampled. A value equal to NoData, or
                                    // within BackGroundTolerance of BackGroundValue, rejects this
                                    // layer and the search moves on; with background 0 and
                                    // tolerance 5, a value of 3 is rejected and 7 is accepted.
                                    var clickedValue = bandPixels.GetDouble(inputPixel.X, inputPixel.Y);
                                    if (clickedValue != outputRaster.DoubleNoDataValue &&
                                        System.Math.Abs(rasterLayer.BackGroundValue - clickedValue) > rasterLayer.BackGroundTolerance)
                                    {
                                        lastUsedRaster = rasterLayer.Name;
                                        // The layer name is recorded before the level raster is
                                        // returned.
                                        return outputRaster;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs one extraction at the stored seed and returns the cleaned single polygons, or null.
        /// It holds the map manager's lock for the whole run and releases it in finally. preview
        /// selects the viewer cell size option and, like viewExtent, limits the work to the visible
        /// extent. Any exception is logged and treated as no result, and every null path clears the
        /// area box.
        /// </summary>
        private List<DSinglePolygon> Extract(bool preview, bool viewExtent)
        {
            main.EnterLock();
            try
            {
                var raster = findClickedRaster(preview);
                if (raster == null)
                    return null;

                int[] bands = null;
                if (!string.IsNullOrWhiteSpace(simpleSeedAndGrowSettings.Bands))
                {
                    try
                    {
                        // Bands are entered 1-based and separated by semicolons, so "1; 3" becomes
                        // indices 0 and 2. A non-number, or an index outside 0 to BandCount-1 such
                        // as "0", shows the invalid-bands message and returns null; an empty
                        // setting leaves bands null.
                        bands =
                            simpleSeedAndGrowSettings.Bands.Split(';').Select(x => int.Parse(x.Trim()) - 1).ToArray();
                        if (bands.Any(b => b >= raster.BandCount || b < 0))
                            throw new Exception();
                    }
                    catch (Exception)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.InvalidBands, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        return null;
                    }
                }

                Extent limit;
                // With preview or view extent on, work is limited to the overlap of the active (or
                // first) map control's extent and the raster; otherwise to the whole raster.
                if ((preview || viewExtent) && main.GetActiveOrFirstMapControl() != null)
                {
                    limit = Extent.Intersect(in main.GetActiveOrFirstMapControl().MapInfo.Extent, in raster.Extent);
                }
                else
                {
                    limit = raster.Extent;
                }

                // getIncludePolygon throws when the selected-features option is on and no polygon
                // is found; here that ends in the catch and gives no result.
                var tmpIncludeMaskPolygon = getIncludePolygon();
                // An include mask narrows the limit to its bounding box whatever the layer-extent
                // option says.
                if (tmpIncludeMaskPolygon != null)
                {
                    var ext = tmpIncludeMaskPolygon.Extent;
                    limit = Extent.Intersect(ref ext, ref limit);
                }
                // An empty limit, for example when the view and the raster do not overlap or the
                // mask's box lies outside them, gives no result.
                if (limit.isEmpty)
                {
                    textBoxArea.Text = string.Empty;
                    return null;
                }

                // Without seed mode the click itself must lie inside the limit; the same setting
                // turns OnlyConnected on below.
                if (!simpleSeedAndGrowSettings.Seed)
                {
                    if (!limit.isPointInside(clickPosition.Value))
                        return null;
                }


                // A change in band count rebuilds the extractor with all three tolerances in its
                // constructor; otherwise the tolerances are reset on the existing one for all
                // bands.
                if (polygonExtractor.BandCount != raster.BandCount)
                {
                    polygonExtractor.Dispose();
                    polygonExtractor = new SimpleRegionGrowingPolygonExtractor(raster.BandCount,
                                                                               simpleSeedAndGrowSettings.SeedTolerance,
                                                                               simpleSeedAndGrowSettings.GlobalGrowTolerance,
                                                                               simpleSeedAndGrowSettings.LocalGrowTolerance);
                }
                else
                {
                    polygonExtractor.SetGlobalGrowToleranceForAllBands(simpleSeedAndGrowSettings.GlobalGrowTolerance);
                    polygonExtractor.SetLocalGrowToleranceForAllBands(simpleSeedAndGrowSettings.LocalGrowTolerance);
                    polygonExtractor.SetSeedToleranceForAllBands(simpleSeedAndGrowSettings.SeedTolerance);
                }
                polygonExtractor.OnlyConnected = !simpleSeedAndGrowSettings.Seed;

                // Both grow boxes checked gives GlobalAndLocalTolerance and local alone gives
                // LocalTolerance; global alone, or neither, falls back to GlobalTolerance.
                polygonExtractor.GrowToleranceMode = GrowToleranceMode.GlobalTolerance;
                if (simpleSeedAndGrowSettings.GrowGlobal && simpleSeedAndGrowSettings.GrowLocal)
                    polygonExtractor.GrowToleranceMode = GrowToleranceMode.GlobalAndLocalTolerance;
                else if (simpleSeedAndGrowSettings.GrowLocal)
                    polygonExtractor.GrowToleranceMode = GrowToleranceMode.LocalTolerance;

                polygonExtractor.WeedPolygons = simpleSeedAndGrowSettings.WeedPolygons;

                // The cleanup factors and filter settings are copied on every run, so a change
                // made in the advanced dialog applies to the next extraction.
                polygonExtractor.GeneralizeFactor = simpleSeedAndGrowSettings.GeneralizeFactor;
                polygonExtractor.BufferFactor = simpleSeedAndGrowSettings.BufferFactor;
                polygonExtractor.ShrinkFactor = simpleSeedAndGrowSettings.ShrinkFactor;
                polygonExtractor.MinPolyFactor = simpleSeedAndGrowSettings.MinPolyFactor;
                polygonExtractor.MinHoleFactor = simpleSeedAndGrowSettings.MinHoleFactor;

                polygonExtractor.FilterRaster = simpleSeedAndGrowSettings.Filter;
                polygonExtractor.FilterSize = simpleSeedAndGrowSettings.FilterSize;
                polygonExtractor.FilterType = simpleSeedAndGrowSettings.FilterType;

                polygonExtractor.RestrictGrowingToViewExtent = true;

                ProcessInfo pi;
                using (ProcessInfo.Create(out pi, "Creating polygons", true))
                {
                    // A cancel in the progress display is checked right after, and then whatever
                    // was returned is discarded.
                    var polys = polygonExtractor.ExtractPolygons(pi, raster, limit, clickPosition.Value, 0, bands);
                    if (polys == null || pi.Canceled)
                    {
                        textBoxArea.Text = string.Empty;
                        return null;
                    }

                    // The minimum area is MinPolyFactor times the square of meterToMapUnits. That
                    // factor stays 1 for a projected raster; otherwise it is 2 / (scale.X +
                    // scale.Y) from GetMeterDegreeScale at the limit's center latitude. With both
                    // scale parts at 111000 the factor is about 0.000009, and a MinPolyFactor of
                    // 100 becomes about 8.1e-9.
                    double meterToMapUnits = 1;
                    if (raster.SpatRef == null || raster.SpatRef.IsGeographic())
                    {
                        var meterDegreeScale = SpatRefHelpers.GetMeterDegreeScale(limit.Center.Y);
                        meterToMapUnits = 2 / (meterDegreeScale.X + meterDegreeScale.Y);
                    }

                    var prunedPolys = new List<DSinglePolygon>();
                    foreach (var poly in polys)
                    {
                        // Unless the layer-extent option is on, polygons that do not overlap the
                        // include mask are skipped without clipping.
                        if (!checkBox_OnlyLayerExtent.Checked && tmpIncludeMaskPolygon != null && !GeometryOperator.Overlaps(poly, tmpIncludeMaskPolygon, GeoOpCheckMode.FastWithExact))
                            continue;
                        // Each remaining polygon loses the exclude mask and, unless the
                        // layer-extent option is on, is cut to the include mask. The area test is
                        // strict, so a part exactly at the minimum is dropped.
                        var pp = ClipWithMaskAndAOI(poly, tmpIncludeMaskPolygon);

                        if (pp == null) continue;
                        prunedPolys.AddRange(pp.Polygons.Where(p => p.Area > simpleSeedAndGrowSettings.MinPolyFactor * meterToMapUnits * meterToMapUnits));
                    }
                    if (prunedPolys.Count > 0)
                    {
                        textBoxArea.Text = SpatRefHelpers.GetMetricAreaString(new DMultiPolygon(prunedPolys.ToImmutableArray()), main.FeatureEditingSettings.AreaUnit);
                        return prunedPolys;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ExitLock();
            }

            textBoxArea.Text = string.Empty;
            return null;
        }

        /// <summary>
        /// Copies the settings object into the controls. A value outside a spinner's range throws,
        /// which is logged and leaves the later controls unchanged. The finally block re-enables
        /// event handling and calls SettingsChanged(false), which only acts when auto-apply is
        /// checked.
        /// </summary>
        private void ApplyGuiSettings()
        {
            // Without this guard, the first assignment below would fire SettingsChanged and copy
            // the spinners' old values over the preset's tolerances before they were shown.
            immediateApply = false;
            try
            {
                //ignore settingschanged events
                checkBox_Seed.Checked = simpleSeedAndGrowSettings.Seed;
                numericUpDown_Seed.Value = (decimal)simpleSeedAndGrowSettings.SeedTolerance;
                checkBox_GrowGlobal.Checked = simpleSeedAndGrowSettings.GrowGlobal;
                numericUpDown_globalGrow.Value = (decimal)simpleSeedAndGrowSettings.GlobalGrowTolerance;
                checkBox_GrowLocal.Checked = simpleSeedAndGrowSettings.GrowLocal;
                numericUpDown_localGrow.Value = (decimal)simpleSeedAndGrowSettings.LocalGrowTolerance;

                // ToString and the later double.TryParse both use the current culture, so the text
                // reads back as the same number.
                textBox_cellsize.Text = simpleSeedAndGrowSettings.Cellsize.ToString();

                // Each spinner steps by the preset's step size: the seed and global spinners share
                // ToleranceUpDownStep, and the local spinner has its own.
                numericUpDown_Seed.Increment = (decimal)simpleSeedAndGrowSettings.ToleranceUpDownStep;
                numericUpDown_globalGrow.Increment = (decimal)simpleSeedAndGrowSettings.ToleranceUpDownStep;
                numericUpDown_localGrow.Increment = (decimal)simpleSeedAndGrowSettings.LocalToleranceUpDownStep;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                immediateApply = true;
                SettingsChanged(false);
            }
        }

        /// <summary>
        /// Rebuilds the preset list: program presets first, then user presets, each as a (name,
        /// path) tuple shown by its name. User presets are read only when the program preset folder
        /// exists; a missing user folder is created and is then empty. Selecting the first entry
        /// raises the selection handler, which loads that preset.
        /// </summary>
        private void FillPresets()
        {
            try
            {
                comboBox_preset.Items.Clear();
                comboBox_preset.DisplayMember = "Item1";
                comboBox_preset.ValueMember = "Item2";

                if (Directory.Exists(Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "SeedAndGrow")))
                {
                    var files = FileHelpers.GetFiles(Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "SeedAndGrow"), "*.xml");
                    foreach (string file in files)
                    {
                        comboBox_preset.Items.Add(new Tuple<string, string>(Path.GetFileNameWithoutExtension(file), file));
                    }

                    var userFolder = Path.Combine(main.AppConfig.UserFolderPath, "SeedAndGrowTypes");
                    if (!Directory.Exists(userFolder))
                    {
                        Directory.CreateDirectory(userFolder);
                    }
                    else
                    {
                        var filesUser = FileHelpers.GetFiles(userFolder, "*.xml");
                        foreach (string file in filesUser)
                        {
                            comboBox_preset.Items.Add(new Tuple<string, string>(Path.GetFileNameWithoutExtension(file), file));
                        }
                    }
                    if (comboBox_preset.Items.Count > 0)
                    {
                        comboBox_preset.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            SettingsChanged();
        }

        /// <summary>
        /// Copies the main controls into the settings and re-runs the preview at the stored seed.
        /// It acts when events are enabled and auto-apply is on, or whenever force is true, because
        /// &amp;&amp; binds before ||. An unparsable cell size keeps the previous Cellsize, and
        /// nothing is extracted without preview mode and a seed.
        /// </summary>
        private void SettingsChanged(bool force = false)
        {
            if (immediateApply && checkBox_AutoApply.Checked || force)
            {
                simpleSeedAndGrowSettings.Seed = checkBox_Seed.Checked;
                simpleSeedAndGrowSettings.SeedTolerance = (double)numericUpDown_Seed.Value;
                simpleSeedAndGrowSettings.GrowGlobal = checkBox_GrowGlobal.Checked;
                simpleSeedAndGrowSettings.GlobalGrowTolerance = (double)numericUpDown_globalGrow.Value;
                simpleSeedAndGrowSettings.GrowLocal = checkBox_GrowLocal.Checked;
                simpleSeedAndGrowSettings.LocalGrowTolerance = (double)numericUpDown_localGrow.Value;

                double size;
                if (double.TryParse(textBox_cellsize.Text, out size))
                {
                    simpleSeedAndGrowSettings.Cellsize = size;
                }
                if (checkBox_Preview.Checked && clickPosition != null)
                {
                    SetPreview(Extract(checkBox_Preview.Checked, checkBox_ViewExtent.Checked));
                }
            }
        }

        /// <summary>
        /// Preview mode enables the preview-only buttons and disables the view-extent box, since
        /// Extract limits previews to the view extent regardless of it. Switching mode either way
        /// drops the seed and clears the preview.
        /// </summary>
        private void checkBox_Preview_CheckedChanged(object sender, EventArgs e)
        {
            button_Apply.Enabled = checkBox_Preview.Checked;
            button_previewToShape.Enabled = checkBox_Preview.Checked;
            toolStripButton_refresh.Enabled = checkBox_Preview.Checked;
            checkBox_AutoApply.Enabled = checkBox_Preview.Checked;

            checkBox_ViewExtent.Enabled = !checkBox_Preview.Checked;
            checkBox_viewerCellsizeForPreview.Enabled = checkBox_Preview.Checked;
            toolStripButton_Clear.Enabled = checkBox_Preview.Checked;

            clickPosition = null;
            previewLayer.Geometry = null;
            main.RefreshMaps(previewLayer.UsedDrawPhases);
        }

        private void button_Apply_Click(object sender, EventArgs e)
        {
            WholeSceneToShape();
        }

        /// <summary>
        /// Re-extracts at the stored seed with preview and view extent off and writes the result to
        /// the layer. It therefore uses the whole raster extent (narrowed by any include mask) and
        /// the requested cell size, not what the preview showed. Needs preview mode and a seed.
        /// </summary>
        private void WholeSceneToShape()
        {
            if (checkBox_Preview.Checked && clickPosition != null)
            {
                var polys = Extract(false, false);
                if (polys != null)
                {
                    AddFeatures(polys);
                }
            }
        }

        private void button_previewToShape_Click(object sender, EventArgs e)
        {
            PreviewToShape();
        }

        /// <summary>
        /// Adds the polygons currently shown; without a preview geometry nothing happens.
        /// </summary>
        private void PreviewToShape()
        {
            if (previewLayer.Geometry != null)
            {
                AddFeatures(((DMultiPolygon)previewLayer.Geometry).Polygons);
            }
        }

        /// <summary>
        /// The advanced dialog edits the settings object directly; ApplyGuiSettings then pushes the
        /// main values back into the controls.
        /// </summary>
        private void button_Advanced_Click(object sender, EventArgs e)
        {
            var bag = simpleSeedAndGrowSettings.GetPropBag();
            GuiHelpers.ShowDialogEx(new PropertyGridForm("Seed&Grow Settings", true, bag));
            ApplyGuiSettings();
        }

        /// <summary>
        /// Saves the current settings as a user preset under a name the user enters. An existing
        /// file is overwritten only after confirmation, and only a new file gets a combo entry, so
        /// the list holds no duplicate path. An empty or cancelled name saves nothing, and errors
        /// are logged.
        /// </summary>
        private void button_SavePreset_Click(object sender, EventArgs e)
        {
            try
            {
                var userFolder = Path.Combine(main.AppConfig.UserFolderPath, "SeedAndGrowTypes");
                if (!Directory.Exists(userFolder))
                {
                    Directory.CreateDirectory(userFolder);
                }

                var name = GuiHelpers.GetUserString("Name", "newType", false);

                if (!String.IsNullOrEmpty(name))
                {
                    name = Path.Combine(userFolder, name + ".xml");
                    bool exist = false;
                    if (File.Exists(name))
                    {
                        if (
                          MessageBoxEx.Show(ResLibViewerStrings.Overwrite_existing_file_s, "Save", MessageBoxExButtons.OKCancel,
                                            MessageBoxExIcon.Question) == MessageBoxExResult.Cancel)
                            return;
                        exist = true;
                    }

                    var root = XmlHelper.CreateEmptyDoc();
                    var node = XmlHelper.createNode(root, root, "Settings");
                    simpleSeedAndGrowSettings.GetPropBag().ExportPropertiesToXml(new ExportImportSettings(Path.GetDirectoryName(name)), root, node);
                    root.Save(name);
                    if (!exist)
                    {
                        comboBox_preset.Items.Add(new Tuple<string, string>(Path.GetFileNameWithoutExtension(name), name));
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            SettingsChanged();
        }

        private void toolStripButton_Clear_Click(object sender, EventArgs e)
        {
            clickPosition = null;
            previewLayer.Geometry = null;
            main.RefreshMaps(previewLayer.UsedDrawPhases);
        }

        /// <summary>
        /// KeyPreview is on, so keys reach this handler before the focused control. Unless a typing
        /// control has focus, shortcuts are tried first and unhandled keys go to the active or
        /// first map control. A handled key has its key press suppressed so it does not also type
        /// into the focused control.
        /// </summary>
        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (!keyHandleControls.Contains(this.ActiveControl)) //if user is changing number etc, do nothing
            {
                ProcessKeyDown(e);
                //if no key is handled, call map handling of keydown events
                if (!e.Handled)
                    main.OnMapKeyDown(main.GetActiveOrFirstMapControl(), e);
                if (e.Handled)
                    e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Key-up goes to the map under the same focus rule as key-down.
        /// </summary>
        private void Form_KeyUp(object sender, KeyEventArgs e)
        {
            if (!keyHandleControls.Contains(this.ActiveControl)) //if user is changing number etc, do nothing
            {
                main.OnMapKeyUp(main.GetActiveOrFirstMapControl(), e);
            }
        }

        /// <summary>
        /// Shortcuts: W/S raise and lower the seed tolerance, E/D the global grow tolerance, R/F
        /// the local grow tolerance; Q applies the whole scene and A adds the preview. A step by
        /// the spinner's Increment is skipped if it would leave Minimum..Maximum, since
        /// NumericUpDown rejects out-of-range values. A skipped step still marks the key handled,
        /// and an applied one goes through ValueChanged to SettingsChanged.
        /// </summary>
        private void ProcessKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.W)
            {
                if (numericUpDown_Seed.Value + numericUpDown_Seed.Increment <= numericUpDown_Seed.Maximum)
                    numericUpDown_Seed.Value += numericUpDown_Seed.Increment;
                e.Handled = true;
            }
            if (e.KeyCode == Keys.S)
            {
                if (numericUpDown_Seed.Value - numericUpDown_Seed.Increment >= numericUpDown_Seed.Minimum)
                    numericUpDown_Seed.Value -= numericUpDown_Seed.Increment;
                e.Handled = true;
            }
            if (e.KeyCode == Keys.E)
            {
                if (numericUpDown_globalGrow.Value + numericUpDown_globalGrow.Increment <= numericUpDown_globalGrow.Maximum)
                    numericUpDown_globalGrow.Value += numericUpDown_globalGrow.Increment;
                e.Handled = true;
            }
            if (e.KeyCode == Keys.D)
            {
                if (numericUpDown_globalGrow.Value - numericUpDown_globalGrow.Increment >= numericUpDown_globalGrow.Minimum)
                    numericUpDown_globalGrow.Value -= numericUpDown_globalGrow.Increment;
                e.Handled = true;
            }
            if (e.KeyCode == Keys.R)
            {
                if (numericUpDown_localGrow.Value + numericUpDown_localGrow.Increment <= numericUpDown_localGrow.Maximum)
                    numericUpDown_localGrow.Value += numericUpDown_localGrow.Increment;
                e.Handled = true;
            }
            if (e.KeyCode == Keys.F)
            {
                if (numericUpDown_localGrow.Value - numericUpDown_localGrow.Increment >= numericUpDown_localGrow.Minimum)
                    numericUpDown_localGrow.Value -= numericUpDown_localGrow.Increment;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Q)
            {
                WholeSceneToShape();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.A)
            {
                PreviewToShape();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Imports the chosen preset file's Settings element into the settings object and refreshes
        /// the controls from it; a missing or unreadable file is logged.
        /// </summary>
        private void comboBox_preset_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ExportImportSettings info;
                var node = (XmlHelper.LoadFromFile(((Tuple<string, string>)comboBox_preset.SelectedItem).Item2, out info)).SelectSingleNode("Settings");
                var errors = new ImportErrorLogger();
                simpleSeedAndGrowSettings.GetPropBag().ImportPropertiesFromXml(info, node, errors);
                ApplyGuiSettings(); //set gui items by settings
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Doubles the cell size, for example from 2.5 to 5; unparsable text leaves it as it is.
        /// </summary>
        private void button_cellsizeUp_Click(object sender, EventArgs e)
        {
            double size;
            if (double.TryParse(textBox_cellsize.Text, out size))
            {
                textBox_cellsize.Text = (size * 2).ToString();
                SettingsChanged();
            }
        }

        /// <summary>
        /// Halves the cell size, for example from 5 to 2.5; unparsable text leaves it as it is.
        /// </summary>
        private void button_cellsizeDown_Click(object sender, EventArgs e)
        {
            double size;
            if (double.TryParse(textBox_cellsize.Text, out size))
            {
                textBox_cellsize.Text = (size * 0.5).ToString();
                SettingsChanged();
            }
        }

        /// <summary>
        /// Forces SettingsChanged even with auto-apply off, so the preview can be recomputed on
        /// demand.
        /// </summary>
        private void toolStripButton_refresh_Click(object sender, EventArgs e)
        {
            SettingsChanged(true);
        }

        /// <summary>
        /// Enter in the cell size box applies the typed value; other keys only edit the text.
        /// </summary>
        private void textBox_cellsize_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                SettingsChanged();
            }
        }

        /// <summary>
        /// Offers polygon graphics, rectangle layers and polygon feature layers, with the current
        /// include masks preselected.
        /// </summary>
        private void button_browseInclude_Click(object sender, EventArgs e)
        {
            var wrapped =
                BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer,
                                                                new PredicateLayerClassifier(
                                                                    l =>
                                                                    l is PolygonLayer || l is RectangleLayer ||
                                                                    (l is FeatureLayer &&
                                                                     (l as FeatureLayer).ShapeType ==
                                                                     LibGo.Vector.GeometryType.Polygon)));

            var f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrapped, SelectFromTreeMode.SelectStructuralOrLeaf, selectedObjects: includeMasks);
            if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
            {
                setIncludeMask(f.SelectedObjects);
            }
        }

        /// <summary>
        /// Rebuilds the include mask from the chosen layers: it resets the stored layers, the union
        /// and the name list, then collects polygons and names layer by layer. A null argument
        /// leaves the mask empty.
        /// </summary>
        private void setIncludeMask(object[] layers)
        {
            textBox_Include.Text = "";
            includeMasks = null;
            includeMaskPolygon = null;
            var list = new List<BaseLayer>();
            var plist = new List<DSinglePolygon>();
            if (layers != null)
            {
                foreach (var l in layers.Cast<BaseLayer>())
                {
                    // Graphics layers add their multipolygon parts, or, for any other geometry, a
                    // polygon built from that geometry's extent.
                    if (l is GraphicsElementLayer)
                    {
                        DMultiPolygon mp = (l as GraphicsElementLayer).Geometry as DMultiPolygon;
                        if (mp != null)
                        {
                            plist.AddRange(mp.Polygons);
                        }
                        else if ((l as GraphicsElementLayer).Geometry != null)
                        {
                            DMultiPolygon p =
                                new DMultiPolygon((l as GraphicsElementLayer).Geometry.Extent, (l as GraphicsElementLayer).Geometry.SpatRef);
                            plist.AddRange(p.Polygons);
                        }
                    }
                    else if (l is FeatureLayer)
                    {
                        // With the selected-features option on, feature layers add nothing here;
                        // getIncludePolygon adds their selected features each time the mask is
                        // used, so later selection changes count.
                        if (!checkBoxSelectedFeatures.Checked)
                            foreach (FeatureRow row in (l as FeatureLayer))
                            {
                                if (row.Geometry is DMultiPolygon)
                                    plist.AddRange((row.Geometry as DMultiPolygon).Polygons);
                            }
                    }
                    list.Add(l);
                    textBox_Include.Text += l.NameInTOC + "; ";
                }
                // The union is computed only when some polygon was collected, while layers are
                // kept even if they added none.
                if (plist.Count > 0)
                {
                    includeMaskPolygon = GeometryOperator.ComputeUnionCascaded(plist, GeoOpCheckMode.Fast);
                }

                if (list.Count > 0)
                {
                    includeMasks = list.ToArray();
                }

            }
        }

        /// <summary>
        /// Returns the include polygon for one use. With the selected-features option off, it is
        /// the stored union. With it on, the stored union is joined by each selected polygon
        /// feature of the include feature layers, and if that yields no polygon, including when no
        /// include layer is chosen, an exception with the no-features message is thrown.
        /// </summary>
        private DMultiPolygon getIncludePolygon()
        {
            if (!checkBoxSelectedFeatures.Checked)
                return includeMaskPolygon;
            List<DSinglePolygon> allPolys = new List<DSinglePolygon>();
            if (includeMaskPolygon != null)
                allPolys.AddRange(includeMaskPolygon.Polygons);
            if (includeMasks != null)
            {
                foreach (BaseLayer l in includeMasks)
                {
                    if (l is FeatureLayer)
                    {
                        foreach (FeatureRow row in (l as FeatureLayer).SelectedFeatures)
                        {
                            var p = row.Geometry as DMultiPolygon;
                            if (p != null)
                            {
                                allPolys.AddRange(p.Polygons);
                            }
                        }
                    }
                }
            }

            if (allPolys.Count == 0)
            {
                throw new Exception(ResLibViewerStrings.No_features_selected_);
            }
            return GeometryOperator.ComputeUnionCascaded(allPolys, GeoOpCheckMode.Fast);
        }

        /// <summary>
        /// Offers the same polygon-bearing layer types as the include browser, with the current
        /// exclude masks preselected.
        /// </summary>
        private void button_browseExclude_Click(object sender, EventArgs e)
        {
            var wrapped =
                BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer,
                                                                new PredicateLayerClassifier(
                                                                    l =>
                                                                    l is PolygonLayer || l is RectangleLayer ||
                                                                    (l is FeatureLayer &&
                                                                     (l as FeatureLayer).ShapeType ==
                                                                     LibGo.Vector.GeometryType.Polygon)));

            var f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrapped, SelectFromTreeMode.SelectStructuralOrLeaf, selectedObjects: excludeMasks);
            if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
            {
                setExcludeMask(f.SelectedObjects);
            }
        }

        /// <summary>
        /// Collects polygons like setIncludeMask, except feature layers always add all their
        /// polygon features; the union and layer list are set whenever at least one layer was
        /// chosen.
        /// </summary>
        private void setExcludeMask(object[] layers)
        {
            textBox_Exclude.Text = "";
            excludeMasks = null;
            excludeMaskPolygon = null;
            var list = new List<BaseLayer>();
            var plist = new List<DSinglePolygon>();
            if (layers != null)
            {
                foreach (var l in layers.Cast<BaseLayer>())
                {
                    if (l is GraphicsElementLayer)
                    {
                        DMultiPolygon mp = (l as GraphicsElementLayer).Geometry as DMultiPolygon;
                        if (mp != null)
                        {
                            plist.AddRange(mp.Polygons);
                        }
                        else if ((l as GraphicsElementLayer).Geometry != null)
                        {
                            DMultiPolygon p =
                                new DMultiPolygon((l as GraphicsElementLayer).Geometry.Extent, (l as GraphicsElementLayer).Geometry.SpatRef);
                            plist.AddRange(p.Polygons);
                        }
                    }
                    else if (l is FeatureLayer)
                    {
                        foreach (FeatureRow row in (l as FeatureLayer))
                        {
                            if (row.Geometry is DMultiPolygon)
                                plist.AddRange((row.Geometry as DMultiPolygon).Polygons);
                        }
                    }
                    list.Add(l);
                    textBox_Exclude.Text += l.NameInTOC + "; ";
                }
                if (list.Count > 0)
                {
                    excludeMaskPolygon = GeometryOperator.ComputeUnionCascaded(plist, GeoOpCheckMode.Fast);
                    excludeMasks = list.ToArray();
                }
            }
        }

        /// <summary>
        /// Removes the exclude mask first, then intersects with the include polygon unless the
        /// layer-extent option is on. Each step goes through GetPolygonComponents, and a null
        /// result skips further clipping and is returned.
        /// </summary>
        private DMultiPolygon ClipWithMaskAndAOI(DMultiPolygon multiPolygon, DMultiPolygon tmpIncludeMaskPolygon)
        {
            if (multiPolygon == null) return null;
            var poly = multiPolygon;
            if (excludeMaskPolygon != null)
            {
                poly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(poly, excludeMaskPolygon));
            }
            if (poly != null && tmpIncludeMaskPolygon != null && !checkBox_OnlyLayerExtent.Checked)
            {
                poly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(poly, tmpIncludeMaskPolygon));
            }
            return poly;
        }


        /// <summary>
        /// Asks before finalizing while an editable polygon layer has an unconfirmed preview; No
        /// aborts, and the preview stays in place either way.
        /// </summary>
        private void button_Finish_Click(object sender, EventArgs e)
        {
            if (main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.ShapeType == LibGo.Vector.GeometryType.Polygon)
            {
                if (checkBox_Preview.Checked && clickPosition != null && previewLayer.Geometry != null)
                {
                    if (
                        MessageBoxEx.Show(ResLibViewerStrings.There_is_an_unsaved_preview__finalize_anyway_, button_Finish.Text, MessageBoxExButtons.YesNo,
                                      MessageBoxExIcon.Question) == MessageBoxExResult.No)
                        return;
                }
            }

            Finish();
        }

        /// <summary>
        /// Uses the same edited-layer checks as AddFeatures and runs FinalizeLayer under a marquee
        /// progress display between BeginUpdate and EndUpdate. Any exception is logged and ends the
        /// run; one raised by getIncludePolygon happens before any row is changed.
        /// </summary>
        private void Finish()
        {
            if (main.EditedFeatureLayer == null || !main.EditedFeatureLayer.Editing || main.EditedFeatureLayer.ShapeType != LibGo.Vector.GeometryType.Polygon)
                return;
            main.BeginUpdate();
            try
            {
                ProcessInfo pi;
                using (ProcessInfo.Create(out pi, this.Text))
                {
                    using (pi.Pbc?.Create(button_Finish.Text, ProgressStyle.Marquess))
                    {
                        FinalizeLayer(main.EditedFeatureLayer);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.EndUpdate();
            }
        }

        /// <summary>
        /// Post-processes every feature of the layer and deletes those left without geometry. With
        /// finalize checked, geometry is generalized, shrunk and buffered, generalized again, then
        /// stripped of small polygons and holes. The exclude and include masks are applied whether
        /// or not finalize is checked, and the include mask is skipped when the layer-extent option
        /// is on.
        /// </summary>
        private void FinalizeLayer(FeatureLayer layer)
        {
            DMultiPolygon tmpIncludeMaskPolygon = null;
            if (!checkBox_OnlyLayerExtent.Checked)
            {
                tmpIncludeMaskPolygon = getIncludePolygon();
            }

            // Lengths scale by meterToMapUnits and areas by its square, using the map's reference
            // and the layer extent's center latitude; on a non-geographic map all factors are used
            // as they are. With meterToMapUnits at 0.000009, a GeneralizeFactor of 2 becomes
            // 0.000018.
            double meterToMapUnits = 1;
            if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
            {
                var meterDegreeScale = SpatRefHelpers.GetMeterDegreeScale(layer.GetMapExtent().Center.Y);
                meterToMapUnits = 2 / (meterDegreeScale.X + meterDegreeScale.Y);
            }
            double mapUnitsMinPoly = exportSettings.MinPolyFactor * meterToMapUnits * meterToMapUnits;
            double mapUnitsMinHole = exportSettings.MinHoleFactor * meterToMapUnits * meterToMapUnits;
            double mapUnitsGeneralize = exportSettings.GeneralizeFactor * meterToMapUnits;
            double mapUnitsShrink = exportSettings.ShrinkFactor * meterToMapUnits;
            double mapUnitsBuffer = exportSettings.BufferFactor * meterToMapUnits;

            var badRows = new List<FeatureRow>();
            foreach (FeatureRow row in layer)
            {
                // A geometry that is not a DMultiPolygon becomes null here, so that feature is
                // deleted at the end.
                var poly = row.Geometry as DMultiPolygon;
                if (checkBox_Finalize.Checked)
                {
                    // A zero generalize factor skips both Douglas-Peucker passes, and zero shrink
                    // and buffer skip the middle step.
                    if (poly != null && mapUnitsGeneralize != 0)
                    {
                        poly = poly.CreateGeneralizedMultiPolygon(mapUnitsGeneralize, new
                            DouglasPeuckerLineSimplifier());
                    }
                    if (poly != null)
                    {
                        if (mapUnitsShrink != 0 || mapUnitsBuffer != 0)
                        {
                            poly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeShrinkedAndBuffered(poly, mapUnitsShrink, mapUnitsBuffer, 8));
                        }
                    }
                    if (poly != null && mapUnitsGeneralize != 0)
                    {
                        poly = poly.CreateGeneralizedMultiPolygon(mapUnitsGeneralize, new
                            DouglasPeuckerLineSimplifier());
                    }
                    if (poly != null)
                    {
                        var list = new List<DSinglePolygon>();
                        foreach (DSinglePolygon singlePolygon in poly.Polygons)
                        {
                            // A polygon is kept when its exterior ring area reaches the minimum,
                            // and only holes whose absolute area reaches the hole minimum stay, so
                            // a hole's ring orientation does not matter. If no polygon is kept,
                            // the geometry becomes null.
                            if (singlePolygon.ExRing.Area >= mapUnitsMinPoly)
                            {
                                var inRings = new List<DRing>();
                                foreach (var inRing in singlePolygon.InRings)
                                {
                                    if (Math.Abs(inRing.Area) >= mapUnitsMinHole)
                                    {
                                        inRings.Add(inRing);
                                    }
                                }
                                list.Add(new DSinglePolygon(singlePolygon.ExRing, inRings.ToImmutableArray()));
                            }
                        }
                        if (list.Count > 0)
                        {
                            poly = new DMultiPolygon(list.ToImmutableArray());
                        }
                        else
                        {
                            poly = null;
                        }
                    }
                }
                if (poly != null && excludeMaskPolygon != null)
                {
                    poly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(poly, excludeMaskPolygon));
                }
                if (poly != null && tmpIncludeMaskPolygon != null)
                {
                    poly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(poly, tmpIncludeMaskPolygon));
                }
                if (poly != null)
                {
                    row.Geometry = poly;
                }
                else
                {
                    badRows.Add(row);
                }
            }
            // Deletion waits until the loop has finished, so the layer is not changed while it is
            // being enumerated.
            layer.DeleteFeatures(badRows.ToArray());
        }

        /// <summary>
        /// Edits the finalizing settings in place; OnFormClosing writes them to disk.
        /// </summary>
        private void button_ExportSettings_Click(object sender, EventArgs e)
        {
            var bag = exportSettings.GetPropBag();
            GuiHelpers.ShowDialogEx(new PropertyGridForm(ResLibViewerStrings.SeedAndGrowForm_button_ExportSettings_Click_Finalizing_Settings, true, bag));
        }

        /// <summary>
        /// Marking the wheel event handled keeps the spinner's value unchanged, so scrolling over
        /// it neither alters a tolerance nor re-extracts.
        /// </summary>
        private void numericUpDownSeedOnMouseWheel(object sender, MouseEventArgs mouseEventArgs)
        {
            ((HandledMouseEventArgs)mouseEventArgs).Handled = true;
        }

        /// <summary>
        /// Lists only presets whose path is outside the program folder, keyed by display name; a
        /// repeated name makes Dictionary.Add throw, which is logged. The chosen files are deleted
        /// and the list is rebuilt, which also reselects the first preset.
        /// </summary>
        private void button_deletePreset_Click(object sender, EventArgs e)
        {
            try
            {
                var fileDic = new Dictionary<string, string>();

                foreach (Tuple<string, string> item in comboBox_preset.Items)
                {
                    // A case-insensitive prefix test against the program folder separates built-in
                    // presets from user presets.
                    if (!item.Item2.StartsWith(MiscHelpers.ProgramFolder, StringComparison.InvariantCultureIgnoreCase))
                    {
                        fileDic.Add(item.Item1, item.Item2);
                    }
                }


                var f = new MultiSelectFromTreeForm(ResLibViewerStrings.Delete, null, fileDic.Keys.ToList(), null);
                if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
                {
                    foreach (var s in f.SelectedObjects.Cast<string>())
                    {
                        FileHelpers.DeleteFile(fileDic[s]);
                    }
                    FillPresets();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the include union from the same layers, so feature layers are put in or left
        /// out of it to match the new option state.
        /// </summary>
        private void checkBoxSelectedFeatures_CheckedChanged(object sender, EventArgs e)
        {
            setIncludeMask(includeMasks);
        }

        /// <summary>
        /// Disposes the designer component container along with the form.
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
        /// Designer layout. Until a preset is applied, seed, global grow and local grow start at
        /// 10, 20 and 6, with increments 5, 5 and 2 and a maximum of 10000000 each. Preview, global
        /// grow, view extent, auto-apply and finalize start checked, and KeyPreview lets
        /// Form_KeyDown see keys before the focused control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeedAndGrowForm));
            this.numericUpDown_Seed = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_globalGrow = new System.Windows.Forms.NumericUpDown();
            this.checkBox_Seed = new System.Windows.Forms.CheckBox();
            this.comboBox_preset = new System.Windows.Forms.ComboBox();
            this.button_Apply = new System.Windows.Forms.Button();
            this.checkBox_Preview = new System.Windows.Forms.CheckBox();
            this.checkBox_GrowLocal = new System.Windows.Forms.CheckBox();
            this.numericUpDown_localGrow = new System.Windows.Forms.NumericUpDown();
            this.checkBox_GrowGlobal = new System.Windows.Forms.CheckBox();
            this.button_previewToShape = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.checkBox_OnlyLayerExtent = new System.Windows.Forms.CheckBox();
            this.checkBox_Finalize = new System.Windows.Forms.CheckBox();
            this.button_deletePreset = new System.Windows.Forms.Button();
            this.button_ExportSettings = new System.Windows.Forms.Button();
            this.button_SavePreset = new System.Windows.Forms.Button();
            this.button_Advanced = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_cellsize = new System.Windows.Forms.TextBox();
            this.checkBox_ViewExtent = new System.Windows.Forms.CheckBox();
            this.checkBox_viewerCellsizeForPreview = new System.Windows.Forms.CheckBox();
            this.textBox_Exclude = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBox_Include = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.button_Finish = new System.Windows.Forms.Button();
            this.checkBox_AutoApply = new System.Windows.Forms.CheckBox();
            this.button_browseExclude = new System.Windows.Forms.Button();
            this.button_browseInclude = new System.Windows.Forms.Button();
            this.button_cellsizeDown = new System.Windows.Forms.Button();
            this.button_cellsizeUp = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxArea = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.toolStripEx1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton_Clear = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_refresh = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton_SeedGrow = new System.Windows.Forms.ToolStripButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxSelectedFeatures = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Seed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_globalGrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_localGrow)).BeginInit();
            this.toolStripEx1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // numericUpDown_Seed
            // 
            this.numericUpDown_Seed.DecimalPlaces = 2;
            this.numericUpDown_Seed.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            resources.ApplyResources(this.numericUpDown_Seed, "numericUpDown_Seed");
            this.numericUpDown_Seed.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.numericUpDown_Seed.Name = "numericUpDown_Seed";
            this.numericUpDown_Seed.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericUpDown_Seed.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // numericUpDown_globalGrow
            // 
            this.numericUpDown_globalGrow.DecimalPlaces = 2;
            this.numericUpDown_globalGrow.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            resources.ApplyResources(this.numericUpDown_globalGrow, "numericUpDown_globalGrow");
            this.numericUpDown_globalGrow.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.numericUpDown_globalGrow.Name = "numericUpDown_globalGrow";
            this.numericUpDown_globalGrow.Value = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDown_globalGrow.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // checkBox_Seed
            // 
            resources.ApplyResources(this.checkBox_Seed, "checkBox_Seed");
            this.checkBox_Seed.Name = "checkBox_Seed";
            this.checkBox_Seed.UseVisualStyleBackColor = true;
            this.checkBox_Seed.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // comboBox_preset
            // 
            this.comboBox_preset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_preset.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_preset, "comboBox_preset");
            this.comboBox_preset.Name = "comboBox_preset";
            this.comboBox_preset.SelectedIndexChanged += new System.EventHandler(this.comboBox_preset_SelectedIndexChanged);
            // 
            // button_Apply
            // 
            resources.ApplyResources(this.button_Apply, "button_Apply");
            this.button_Apply.Name = "button_Apply";
            this.button_Apply.UseVisualStyleBackColor = true;
            this.button_Apply.Click += new System.EventHandler(this.button_Apply_Click);
            // 
            // checkBox_Preview
            // 
            this.checkBox_Preview.Checked = true;
            this.checkBox_Preview.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_Preview, "checkBox_Preview");
            this.checkBox_Preview.Name = "checkBox_Preview";
            this.checkBox_Preview.UseVisualStyleBackColor = true;
            this.checkBox_Preview.CheckedChanged += new System.EventHandler(this.checkBox_Preview_CheckedChanged);
            // 
            // checkBox_GrowLocal
            // 
            resources.ApplyResources(this.checkBox_GrowLocal, "checkBox_GrowLocal");
            this.checkBox_GrowLocal.Name = "checkBox_GrowLocal";
            this.checkBox_GrowLocal.UseVisualStyleBackColor = true;
            this.checkBox_GrowLocal.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // numericUpDown_localGrow
            // 
            this.numericUpDown_localGrow.DecimalPlaces = 2;
            this.numericUpDown_localGrow.Increment = new decimal(new int[] { 2, 0, 0, 0 });
            resources.ApplyResources(this.numericUpDown_localGrow, "numericUpDown_localGrow");
            this.numericUpDown_localGrow.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.numericUpDown_localGrow.Name = "numericUpDown_localGrow";
            this.numericUpDown_localGrow.Value = new decimal(new int[] { 6, 0, 0, 0 });
            this.numericUpDown_localGrow.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // checkBox_GrowGlobal
            // 
            this.checkBox_GrowGlobal.Checked = true;
            this.checkBox_GrowGlobal.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_GrowGlobal, "checkBox_GrowGlobal");
            this.checkBox_GrowGlobal.Name = "checkBox_GrowGlobal";
            this.checkBox_GrowGlobal.UseVisualStyleBackColor = true;
            this.checkBox_GrowGlobal.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // button_previewToShape
            // 
            resources.ApplyResources(this.button_previewToShape, "button_previewToShape");
            this.button_previewToShape.Name = "button_previewToShape";
            this.button_previewToShape.UseVisualStyleBackColor = true;
            this.button_previewToShape.Click += new System.EventHandler(this.button_previewToShape_Click);
            // 
            // checkBox_OnlyLayerExtent
            // 
            resources.ApplyResources(this.checkBox_OnlyLayerExtent, "checkBox_OnlyLayerExtent");
            this.checkBox_OnlyLayerExtent.Name = "checkBox_OnlyLayerExtent";
            this.toolTip1.SetToolTip(this.checkBox_OnlyLayerExtent, resources.GetString("checkBox_OnlyLayerExtent.ToolTip"));
            this.checkBox_OnlyLayerExtent.UseVisualStyleBackColor = true;
            // 
            // checkBox_Finalize
            // 
            resources.ApplyResources(this.checkBox_Finalize, "checkBox_Finalize");
            this.checkBox_Finalize.Checked = true;
            this.checkBox_Finalize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Finalize.Name = "checkBox_Finalize";
            this.toolTip1.SetToolTip(this.checkBox_Finalize, resources.GetString("checkBox_Finalize.ToolTip"));
            this.checkBox_Finalize.UseVisualStyleBackColor = true;
            // 
            // button_deletePreset
            // 
            this.button_deletePreset.BackgroundImage = ResLibViewerImages.Minus;
            resources.ApplyResources(this.button_deletePreset, "button_deletePreset");
            this.button_deletePreset.Name = "button_deletePreset";
            this.toolTip1.SetToolTip(this.button_deletePreset, resources.GetString("button_deletePreset.ToolTip"));
            this.button_deletePreset.UseVisualStyleBackColor = true;
            this.button_deletePreset.Click += new System.EventHandler(this.button_deletePreset_Click);
            // 
            // button_ExportSettings
            // 
            this.button_ExportSettings.BackgroundImage = ResLibViewerImages.exportsettings;
            resources.ApplyResources(this.button_ExportSettings, "button_ExportSettings");
            this.button_ExportSettings.Name = "button_ExportSettings";
            this.toolTip1.SetToolTip(this.button_ExportSettings, resources.GetString("button_ExportSettings.ToolTip"));
            this.button_ExportSettings.UseVisualStyleBackColor = true;
            this.button_ExportSettings.Click += new System.EventHandler(this.button_ExportSettings_Click);
            // 
            // button_SavePreset
            // 
            this.button_SavePreset.BackgroundImage = ResLibViewerImages.Save;
            resources.ApplyResources(this.button_SavePreset, "button_SavePreset");
            this.button_SavePreset.Name = "button_SavePreset";
            this.toolTip1.SetToolTip(this.button_SavePreset, resources.GetString("button_SavePreset.ToolTip"));
            this.button_SavePreset.UseVisualStyleBackColor = true;
            this.button_SavePreset.Click += new System.EventHandler(this.button_SavePreset_Click);
            // 
            // button_Advanced
            // 
            this.button_Advanced.BackgroundImage = ResLibViewerImages.settings;
            resources.ApplyResources(this.button_Advanced, "button_Advanced");
            this.button_Advanced.Name = "button_Advanced";
            this.toolTip1.SetToolTip(this.button_Advanced, resources.GetString("button_Advanced.ToolTip"));
            this.button_Advanced.UseVisualStyleBackColor = true;
            this.button_Advanced.Click += new System.EventHandler(this.button_Advanced_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_cellsize
            // 
            resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
            this.textBox_cellsize.Name = "textBox_cellsize";
            this.textBox_cellsize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_cellsize_KeyPress);
            // 
            // checkBox_ViewExtent
            // 
            this.checkBox_ViewExtent.Checked = true;
            this.checkBox_ViewExtent.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_ViewExtent, "checkBox_ViewExtent");
            this.checkBox_ViewExtent.Name = "checkBox_ViewExtent";
            this.checkBox_ViewExtent.UseVisualStyleBackColor = true;
            // 
            // checkBox_viewerCellsizeForPreview
            // 
            resources.ApplyResources(this.checkBox_viewerCellsizeForPreview, "checkBox_viewerCellsizeForPreview");
            this.checkBox_viewerCellsizeForPreview.Name = "checkBox_viewerCellsizeForPreview";
            this.checkBox_viewerCellsizeForPreview.UseVisualStyleBackColor = true;
            // 
            // textBox_Exclude
            // 
            this.textBox_Exclude.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_Exclude, "textBox_Exclude");
            this.textBox_Exclude.Name = "textBox_Exclude";
            this.textBox_Exclude.ReadOnly = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // textBox_Include
            // 
            this.textBox_Include.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_Include, "textBox_Include");
            this.textBox_Include.Name = "textBox_Include";
            this.textBox_Include.ReadOnly = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // button_Finish
            // 
            resources.ApplyResources(this.button_Finish, "button_Finish");
            this.button_Finish.Name = "button_Finish";
            this.button_Finish.UseVisualStyleBackColor = true;
            this.button_Finish.Click += new System.EventHandler(this.button_Finish_Click);
            // 
            // checkBox_AutoApply
            // 
            this.checkBox_AutoApply.Checked = true;
            this.checkBox_AutoApply.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_AutoApply, "checkBox_AutoApply");
            this.checkBox_AutoApply.Name = "checkBox_AutoApply";
            this.checkBox_AutoApply.UseVisualStyleBackColor = true;
            // 
            // button_browseExclude
            // 
            this.button_browseExclude.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_browseExclude, "button_browseExclude");
            this.button_browseExclude.Name = "button_browseExclude";
            this.button_browseExclude.UseVisualStyleBackColor = true;
            this.button_browseExclude.Click += new System.EventHandler(this.button_browseExclude_Click);
            // 
            // button_browseInclude
            // 
            this.button_browseInclude.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_browseInclude, "button_browseInclude");
            this.button_browseInclude.Name = "button_browseInclude";
            this.button_browseInclude.UseVisualStyleBackColor = true;
            this.button_browseInclude.Click += new System.EventHandler(this.button_browseInclude_Click);
            // 
            // button_cellsizeDown
            // 
            this.button_cellsizeDown.Image = ResLibViewerImages.smallDown;
            resources.ApplyResources(this.button_cellsizeDown, "button_cellsizeDown");
            this.button_cellsizeDown.Name = "button_cellsizeDown";
            this.button_cellsizeDown.UseVisualStyleBackColor = true;
            this.button_cellsizeDown.Click += new System.EventHandler(this.button_cellsizeDown_Click);
            // 
            // button_cellsizeUp
            // 
            this.button_cellsizeUp.Image = ResLibViewerImages.smallUp;
            resources.ApplyResources(this.button_cellsizeUp, "button_cellsizeUp");
            this.button_cellsizeUp.Name = "button_cellsizeUp";
            this.button_cellsizeUp.UseVisualStyleBackColor = true;
            this.button_cellsizeUp.Click += new System.EventHandler(this.button_cellsizeUp_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxArea
            // 
            resources.ApplyResources(this.textBoxArea, "textBoxArea");
            this.textBoxArea.Name = "textBoxArea";
            this.textBoxArea.ReadOnly = true;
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
            // toolStripEx1
            // 
            resources.ApplyResources(this.toolStripEx1, "toolStripEx1");
            this.toolStripEx1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripEx1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Clear,
            this.toolStripButton_refresh});
            this.toolStripEx1.Name = "toolStripEx1";
            // 
            // toolStripButton_Clear
            // 
            this.toolStripButton_Clear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Clear.Image = ResLibViewerImages.selected_delete;
            resources.ApplyResources(this.toolStripButton_Clear, "toolStripButton_Clear");
            this.toolStripButton_Clear.Name = "toolStripButton_Clear";
            this.toolStripButton_Clear.Click += new System.EventHandler(this.toolStripButton_Clear_Click);
            // 
            // toolStripButton_refresh
            // 
            this.toolStripButton_refresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_refresh.Image = ResLibViewerImages.refresh;
            resources.ApplyResources(this.toolStripButton_refresh, "toolStripButton_refresh");
            this.toolStripButton_refresh.Name = "toolStripButton_refresh";
            this.toolStripButton_refresh.Click += new System.EventHandler(this.toolStripButton_refresh_Click);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_SeedGrow});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton_SeedGrow
            // 
            this.toolStripButton_SeedGrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_SeedGrow.Image = ResLibViewerImages.Extract_Polygon;
            resources.ApplyResources(this.toolStripButton_SeedGrow, "toolStripButton_SeedGrow");
            this.toolStripButton_SeedGrow.Name = "toolStripButton_SeedGrow";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_deletePreset);
            this.groupBox1.Controls.Add(this.checkBox_AutoApply);
            this.groupBox1.Controls.Add(this.button_cellsizeDown);
            this.groupBox1.Controls.Add(this.button_cellsizeUp);
            this.groupBox1.Controls.Add(this.textBox_cellsize);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.checkBox_GrowLocal);
            this.groupBox1.Controls.Add(this.numericUpDown_localGrow);
            this.groupBox1.Controls.Add(this.checkBox_GrowGlobal);
            this.groupBox1.Controls.Add(this.button_SavePreset);
            this.groupBox1.Controls.Add(this.numericUpDown_Seed);
            this.groupBox1.Controls.Add(this.button_Advanced);
            this.groupBox1.Controls.Add(this.numericUpDown_globalGrow);
            this.groupBox1.Controls.Add(this.checkBox_Seed);
            this.groupBox1.Controls.Add(this.comboBox_preset);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxSelectedFeatures);
            this.groupBox2.Controls.Add(this.button_browseExclude);
            this.groupBox2.Controls.Add(this.textBox_Exclude);
            this.groupBox2.Controls.Add(this.checkBox_OnlyLayerExtent);
            this.groupBox2.Controls.Add(this.button_browseInclude);
            this.groupBox2.Controls.Add(this.textBox_Include);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label6);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // checkBoxSelectedFeatures
            // 
            resources.ApplyResources(this.checkBoxSelectedFeatures, "checkBoxSelectedFeatures");
            this.checkBoxSelectedFeatures.Name = "checkBoxSelectedFeatures";
            this.checkBoxSelectedFeatures.UseVisualStyleBackColor = true;
            this.checkBoxSelectedFeatures.CheckedChanged += new System.EventHandler(this.checkBoxSelectedFeatures_CheckedChanged);
            // 
            // SeedAndGrowForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.toolStripEx1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.textBoxArea);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.checkBox_Finalize);
            this.Controls.Add(this.button_ExportSettings);
            this.Controls.Add(this.button_Finish);
            this.Controls.Add(this.checkBox_viewerCellsizeForPreview);
            this.Controls.Add(this.checkBox_Preview);
            this.Controls.Add(this.checkBox_ViewExtent);
            this.Controls.Add(this.button_Apply);
            this.Controls.Add(this.button_previewToShape);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "SeedAndGrowForm";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Seed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_globalGrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_localGrow)).EndInit();
            this.toolStripEx1.ResumeLayout(false);
            this.toolStripEx1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
