/*
 * Lets the user pick a raster layer and a polygon extractor, then turns a clicked map position
 * into polygon features on the layer being edited. Picking a layer rebuilds the extractor list in
 * the combo box whenever the band count changes, and the chosen extractor's property bag is shown
 * in the property grid. Extractor settings, the chosen extractor type, the layer and the
 * resolution flag all live in the shared storedSettings object: they are written back when
 * extractors are disposed (on rebuild and on closing) and read again when the list is rebuilt.
 * StartExtractionAt needs a layer chosen through this form first, so that an extractor exists.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.Forms
{
    public partial class ExtractPolygonForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Band count of the last layer the extractor list was built for; starting at 0 means the
        /// first layer with bands always builds the list.
        /// </summary>
        private readonly MapViewerManager main;
        private readonly PropBagManager propBagManager;
        private int oldBandCount;
        private IPolygonExtractor polygonExtractor;
        private readonly StoredPolygonExtractionSettings storedSettings;

        /// <summary>
        /// Setting Checked here fires checkBox_FullResolution_CheckedChanged, which writes the same
        /// value back to storedSettings. The PropBagManager must be created after
        /// InitializeComponent, because propertyGrid1 does not exist before that call.
        /// </summary>
        public ExtractPolygonForm(MapViewerManager main, StoredPolygonExtractionSettings storedSettings)
        {
            this.main = main;
            this.storedSettings = storedSettings;
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            propBagManager = new PropBagManager(propertyGrid1);

            checkBox_FullResolution.Checked = storedSettings.UseFullRasterResolution;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The 200-pixel splitter position is scaled by the DPI factor; for example, a factor
            // of 1.5 puts it at 300.
            propertyGrid1.MoveSplitterTo((int)(GuiHelpers.DpiScaling * 200));
        }

        /// <summary>
        /// The layer is stored before it is checked, so a layer with no ProjectedLevels is first
        /// stored and then reset to null below. A null layer only clears the text box and keeps the
        /// current extractor list.
        /// </summary>
        private void setRasterLayer(RasterLayer layer)
        {
            storedSettings.RasterLayer = layer;

            if (layer != null)
            {
                if (layer.ProjectedLevels != null)
                {
                    textBox_SelectedLayer.Text = layer.NameInTOC;

                    try
                    {
                        int bandCount = storedSettings.RasterLayer.RasterLevels.FullRasterInfo.BandCount;

                        // The extractor is rebuilt only when the band count changes, so switching
                        // between layers with the same number of bands keeps the current extractor
                        // and its edited properties.
                        if (oldBandCount != bandCount)
                        {
                            oldBandCount = bandCount;
                            // Saves and disposes the old extractors before the new one is built,
                            // so its stored settings are available to LoadSettings below.
                            disposeSegmentizer();

                            IPolygonExtractor pe = new SimpleRegionGrowingPolygonExtractor(bandCount, 5d, 20d, 2d);
                            var type = pe.GetType();
                            // Stored settings are keyed by extractor type; a type with no saved
                            // entry keeps the values given to the constructor.
                            if (storedSettings.TryGetValue(type, out object item))
                            {
                                pe.LoadSettings(item);
                            }
                            comboBox_Segmentizer.Items.Add(pe);

                            // Selects the item whose type matches the last chosen extractor and
                            // falls back to index 0. Because the list was just cleared, setting
                            // SelectedIndex fires comboBox_Segmentizer_SelectedIndexChanged, which
                            // loads the property grid.
                            int index = 0;
                            for (int i = 0; i < comboBox_Segmentizer.Items.Count; i++)
                            {
                                if (comboBox_Segmentizer.Items[i].GetType() == storedSettings.ExtractorType)
                                {
                                    index = i;
                                }
                            }

                            comboBox_Segmentizer.SelectedIndex = index;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; the text box already shows the new layer name.
                        GlobalLog.LogError(ex);
                    }
                }
                else
                {
                    MessageBoxEx.Show(System.String.Format(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_, layer.Name), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);

                    storedSettings.RasterLayer = null;
                    textBox_SelectedLayer.Text = null;
                    return;
                }
            }
            else
            {
                textBox_SelectedLayer.Text = null;
            }
        }

        /// <summary>
        /// Unloads the grid first so it stops showing extractors that are about to be disposed.
        /// Each extractor's settings then overwrite any earlier entry for its type, or are added as
        /// a new entry; a null save state leaves any stored entry unchanged.
        /// </summary>
        private void disposeSegmentizer()
        {
            propBagManager.UnloadProperties();

            foreach (IPolygonExtractor pe in comboBox_Segmentizer.Items)
            {
                var saveState = pe.SaveSettings();
                if (saveState != null)
                {
                    var type = pe.GetType();
                    if (storedSettings.ContainsKey(type))
                    {
                        storedSettings[type] = saveState;
                    }
                    else
                    {
                        storedSettings.Add(type, saveState);
                    }
                }

                pe.Dispose();
            }
            comboBox_Segmentizer.Items.Clear();
        }

        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            // Saves extractor settings to storedSettings before the form goes away, so a later
            // form built on the same object can restore them.
            disposeSegmentizer();
            base.OnFormClosing(e);
        }

        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            // Only raster layers are offered, and the tree starts on the current layer.
            var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new RasterLayerClassifier(null), null);

            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, storedSettings.RasterLayer);

            if (form.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
            {
                // The "as" cast turns a selection that is not a RasterLayer into null, which
                // clears the layer.
                setRasterLayer(form.SelectedObject as RasterLayer);
            }
        }

        private void comboBox_Segmentizer_SelectedIndexChanged(object sender, EventArgs e)
        {
            polygonExtractor = comboBox_Segmentizer.SelectedItem as IPolygonExtractor;
            if (polygonExtractor != null)
            {
                // Remembering the type lets setRasterLayer reselect this extractor after a
                // rebuild.
                storedSettings.ExtractorType = polygonExtractor.GetType();
                propBagManager.LoadProperties(polygonExtractor.GetPropBag(), null);
            }
        }

        /// <summary>
        /// Holds main's lock for the whole run, and ExitLock in the finally block releases it on
        /// every return, including the early ones. Nothing happens when no raster layer is set.
        /// </summary>
        public void StartExtractionAt(MapControl mapControl, DVector2 pos)
        {
            main.EnterLock();

            try
            {
                var fLayer = main.EditedFeatureLayer;

                if (storedSettings.RasterLayer != null)
                {
                    var dt = new DebugTimer("PolygonExtraction");

                    // Level 0 is used for full resolution; otherwise the level comes from the
                    // map's current cell size.
                    int rasterLevel = 0;
                    if (storedSettings.UseFullRasterResolution == false)
                    {
                        // The "1.7" really equals "2", but the margin is needed for the aerial which need the finer dataset when not rendered in full-resolution"
                        rasterLevel = storedSettings.RasterLayer.ProjectedLevels.GetSuggestedLevel(mapControl.MapInfo.CellSize.X, 1.7, 0);
                    }

                    var raster = storedSettings.RasterLayer.RasterLevels.GetLevelRaster(rasterLevel);

                    // The clicked position is in map coordinates; the backward transform moves it
                    // into the raster's own reference system before the bounds check.
                    if (storedSettings.RasterLayer.IsReprojected)
                    {
                        pos = storedSettings.RasterLayer.BwTransform.Transform(pos);
                    }

                    if (!raster.Extent.isPointInside(ref pos))
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.The_clicked_position_is_outside_of_the_raster_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }

                    Extent extent = mapControl.MapInfo.Extent;
                    if (storedSettings.RasterLayer.IsReprojected)
                    {
                        // The visible map extent is projected the same way, so the extractor
                        // receives both the position and the extent in raster coordinates.
                        extent = extent.ProjectExtent(storedSettings.RasterLayer.BwTransform, Double.NaN);
                    }

                    // A smoothing tolerance of 0 is passed unless auto-smoothing is switched on.
                    double autoSmooth = 0;
                    if (main.FeatureEditingSettings.AutoSmooth)
                        autoSmooth = main.FeatureEditingSettings.AutoSmoothTolerance;

                    try
                    {
                        List<FeatureRow> features = null;

                        // The ProcessInfo carries progress and cancellation; a cancel during
                        // extraction returns before any feature is created.
                        using (ProcessInfo.Create(out ProcessInfo pi, this.Text, true, null, null, Microsoft.Extensions.Logging.LogLevel.Trace, null))
                        {
                            var polys = polygonExtractor.ExtractPolygons(pi, raster, extent, pos, autoSmooth, null, null, null);
                            if (pi.Canceled) return;

                            if (polys != null && polys.Count > 0)
                            {
                                // The message shows the polygon count and the time since the
                                // DebugTimer was created, so the time covers level lookup and the
                                // transforms as well as extraction.
                                main.ShowMessage(System.String.Format(ResLibViewerStrings.Extracted__0__Polygon_s__in__1__ms_, polys.Count, dt.elap()), 2_000);
                                // BeginUpdate is paired with EndUpdate in the finally block, so a
                                // failure while creating features still ends the update.
                                main.BeginUpdate();

                                try
                                {
                                    try
                                    {
                                        fLayer.ClearFeatureSelection();

                                        features = new List<FeatureRow>(polys.Count);

                                        // Results come back in raster coordinates; the forward
                                        // transform moves reprojected polygons back into map
                                        // coordinates.
                                        ICoordTransform ct = null;
                                        if (storedSettings.RasterLayer.IsReprojected)
                                        {
                                            ct = storedSettings.RasterLayer.FwTransform;
                                        }

                                        Extent rectExt = Extent.Empty;

                                        List<DLine> resultLines = null;
                                        if (fLayer.IsWorkLayer)
                                        {
                                            resultLines = new List<DLine>();
                                        }

                                        // A cancel during this loop keeps the features created so
                                        // far and stops adding more.
                                        foreach (var pPoly in polys)
                                        {
                                            DMultiPolygon newPoly;
                                            if (ct != null)
                                            {
                                                newPoly = pPoly.CreateTransformedMultiPolygon(ct, double.NaN);
                                            }
                                            else
                                            {
                                                newPoly = pPoly;
                                            }

                                            Extent ext = newPoly.Extent;

                                            rectExt.Include(ref ext);

                                            // A work layer gets a single feature built after the
                                            // loop. Every exterior and interior ring of every
                                            // polygon becomes a separate line in it; for example,
                                            // two polygons with one hole each give four lines.
                                            if (fLayer.IsWorkLayer)
                                            {
                                                // Split polygon into Lines, discarding all rings and polygon indices as this is impossible with WorkLayers
                                                foreach (var sp in newPoly.Polygons)
                                                {
                                                    resultLines.Add(new DLine(sp.ExRing));
                                                    foreach (var ir in sp.InRings)
                                                    {
                                                        resultLines.Add(new DLine(ir));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For other layers each polygon becomes its own
                                                // rendered feature; a null result from
                                                // CreateAndAttachNewFeature is skipped.
                                                FeatureRow nFeature = fLayer.CreateAndAttachNewFeature(toRender: true);
                                                if (nFeature != null)
                                                {
                                                    nFeature.Geometry = newPoly;
                                                    features.Add(nFeature);
                                                }
                                            }

                                            if (pi.Canceled)
                                                break;
                                        }

                                        if (fLayer.IsWorkLayer)
                                        {
                                            FeatureRow nFeature = fLayer.CreateAndAttachNewFeature(toRender: false);
                                            if (nFeature != null)
                                            {
                                                nFeature.Geometry = new DPolyline(resultLines, main.SpatialReference);
                                                features.Add(nFeature);
                                            }
                                        }
                                        else
                                        {
                                            // The new features replace the selection that was
                                            // cleared before the loop.
                                            fLayer.SetFeatureSelection(true, false, features);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalLog.LogError(ex);
                                    }
                                }
                                finally
                                {
                                    main.EndUpdate();
                                }
                            }
                        }

                        // features stays null when the extractor returned null or no polygons, and
                        // that is when the warning below is shown. After a failure while creating
                        // features, the list can hold only some of the polygons.
                        if (features != null)
                        {
                            // The attribute form opens for the first new feature when the editing
                            // settings ask for it or Alt is held; it never opens for work layers.
                            if (fLayer.IsWorkLayer == false && (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed()) && features.Count > 0)
                            {
                                fLayer.ShowAttributesForm(features[0]);
                            }
                        }
                        else
                        {
                            MessageBoxEx.Show(ResLibViewerStrings.Could_not_extract_Polygons_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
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
        }

        private void checkBox_FullResolution_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is read on the next StartExtractionAt call, which picks the raster level
            // from it.
            storedSettings.UseFullRasterResolution = checkBox_FullResolution.Checked;
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            // Closing runs OnFormClosing, which saves and disposes the extractors.
            this.Close();
        }
    }
}
