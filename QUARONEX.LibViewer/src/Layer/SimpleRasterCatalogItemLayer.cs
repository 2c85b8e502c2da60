/*
 * Represents one raster item inside a catalog layer as a tree node of its own, with a context menu
 * for zooming, cut-line selection, display edits, calibration, removal and copying out. Which menu
 * entries appear depends on whether the raster has a clip polygon, whether the owning catalog is a
 * SimpleRasterCatalogLayer, and which app extensions are enabled. Handlers that change display
 * settings suspend drawing, record undo entries before assigning new values, then call
 * ItemsChanged and refresh maps only when the item is active. Renaming and the property bag both
 * pass through to the underlying SimpleRasterCatalogItem, so the node and the item stay in step.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using Svg.DataTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Layer
{
    public class SimpleRasterCatalogItemLayer : BaseRasterCatalogItemLayer
    {
        /// <summary>
        /// The constructor hands the base a SimpleRasterCatalogItem, and this cast relies on that
        /// type.
        /// </summary>
        public SimpleRasterCatalogItem SimpleRasterCatalogItem => (SimpleRasterCatalogItem)RasterCatalogItem;

        public SimpleRasterCatalogItemLayer(MapViewerManager main, SimpleRasterCatalogItem rasterCatalogItem, LayerAdjustable layerAdjustable)
            : base(main, rasterCatalogItem)
        {
            // Stored here so that IsLayerAdjustable can gate drag-drop and label editing below.
            LayerAdjustable = layerAdjustable;
        }

        /// <summary>
        /// Drag-drop and renaming are both allowed or refused by the same IsLayerAdjustable check.
        /// </summary>
        public override bool IsNodeDragDropAllowed { get { return IsLayerAdjustable; } }

        //not for node within SimpleRasterCatalogLayers (only parent, if it is allowed)
        public override bool IsNodeDragDropAllowedOnlyWithinParent { get { return true; } }

        public override bool IsNodeLabelEditAllowed { get { return IsLayerAdjustable; } }

        public override bool SetName(string newName)
        {
            // The item's name is only updated when the base accepted the rename, so a rejected
            // name leaves both unchanged.
            bool res = base.SetName(newName);
            // Copies this.Name, the value the base stored, rather than the raw argument.
            if (res) SimpleRasterCatalogItem.Name = this.Name;
            return res;
        }

        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            LargeIconContextMenuStrip cm = new LargeIconContextMenuStrip();
            // ZoomTo receives mapControl even when it is null; only the Focus call is guarded.
            cm.Items.Add(ResLibViewerStrings.Zoom_To_Layer, ResLibViewerImages.zoom_layer, (s, e) =>
            {
                Main.ZoomTo(this, mapControl);
                if (mapControl != null) mapControl.Focus();
            });

            // Cut-line entries make sense only when the raster is clipped by a polygon.
            if (RasterCatalogItem.RasterItem.ClipPolygon != null)
            {
                cm.Items.Add(ResLibViewerStrings.Zoom_to_Cut_Line, ResLibViewerImages.zoom_region, (s, e) => OnZoomToCutLine(mapControl));

                if (RasterCatalogItem.CatalogLayer is SimpleRasterCatalogLayer srcl)
                {
                    // Selecting the cut feature needs the catalog's cut-line layer; if there is
                    // none, the entry is not offered at all.
                    FeatureLayer cutLineLayer = srcl.GetCutLineLayer();
                    if (cutLineLayer != null)
                    {
                        cm.Items.Add(ResLibViewerStrings.Select_Cut_Line_Feature, ResLibViewerImages.SelectFeature, (s, e) =>
                           cutLineLayer.SetFeatureSelection(false, false, srcl.GetCutFeature(cutLineLayer, this.RasterCatalogItem)));
                    }
                }
            }

            // Adding the raster as a layer and removing it from the catalog are both gated by the
            // AddData extension.
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                cm.Items.Add(new ToolStripSeparator());
                cm.Items.Add(ResLibViewerStrings.Add_raster_as_separate_layer, ResLibViewerImages.plus, (s, e) => OnAddAsLayer(mapControl));
                cm.Items.Add(ResLibViewerStrings.Remove_raster_from_catalog, ResLibViewerImages.Minus, OnRemove);
            }

            // Bulk display edits additionally require a SimpleRasterCatalogLayer, whose sibling
            // items they target.
            if (Main.AppConfig.IsExtensionEnabled("AddData") && RasterCatalogItem.CatalogLayer is SimpleRasterCatalogLayer)
            {
                cm.Items.Add(new ToolStripSeparator());
                cm.Items.Add(ResLibViewerStrings.Apply_Properties_to, null, OnApplySymbologyTo);
                cm.Items.Add(new ToolStripSeparator());
                cm.Items.Add(ResLibViewerStrings.SetStandardDeviationStretch, null, OnSetStandardDeviationStretch);
            }

            // Calibration needs both extensions to be enabled.
            if (Main.AppConfig.IsExtensionEnabled("MosaicLayerRadiometricCalibration") && Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                cm.Items.Add(new ToolStripSeparator());
                cm.Items.Add(ResLibViewerStrings.Radiometric_Calibration, null, OnRadiometricCalibration);
            }

            cm.Items.Add(new ToolStripSeparator());
            cm.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnShowProperties);
            return cm;
        }

        private void OnApplySymbologyTo(object sender, EventArgs e)
        {
            // Offers only other SimpleRasterCatalogItemLayer nodes under the same parent node, so
            // this layer can never be its own target.
            RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(RasterCatalogItem.CatalogLayer, new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l != this && l is SimpleRasterCatalogItemLayer srl && srl.ParentNode == this.ParentNode), null);
            SelectFromTreeForm ff = new SelectFromTreeForm(ResLibViewerStrings.Select_target_Layers, root, SelectFromTreeMode.OnSelect);
            // A cancelled dialog or an empty selection leaves every target untouched.
            if (ff.ShowDialogEx() == System.Windows.Forms.DialogResult.OK && ff.SelectedObjects.Length > 0)
            {
                // Drawing is suspended and one undo operation opened, so all targets are changed
                // and undone together; the finally block closes both even if an assignment throws.
                Main.SuspendDrawing();
                Main.UndoRedoManager.StartOperation();
                try
                {
                    foreach (SimpleRasterCatalogItemLayer r in ff.SelectedObjects.Cast<SimpleRasterCatalogItemLayer>())
                    {
                        // Undo entries are created before the assignments below so that they
                        // capture each target's old values.
                        Main.UndoRedoManager.AddUndo(r.SimpleRasterCatalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.StretchFunctions)));
                        Main.UndoRedoManager.AddUndo(r.SimpleRasterCatalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.ValueOffset)));
                        Main.UndoRedoManager.AddUndo(r.SimpleRasterCatalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.ValueScaleFactor)));
                        Main.UndoRedoManager.AddUndo(r.SimpleRasterCatalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.CustomValueTransfer)));

                        r.SimpleRasterCatalogItem.StretchFunctions = this.SimpleRasterCatalogItem.StretchFunctions;
                        r.SimpleRasterCatalogItem.ValueOffset = this.SimpleRasterCatalogItem.ValueOffset;
                        r.SimpleRasterCatalogItem.ValueScaleFactor = this.SimpleRasterCatalogItem.ValueScaleFactor;
                        r.SimpleRasterCatalogItem.CustomValueTransfer = this.SimpleRasterCatalogItem.CustomValueTransfer;

                        // Runs after all four properties are set, so the adjustments are derived
                        // from the complete new combination.
                        r.SimpleRasterCatalogItem.SetValueAdjustments();
                        r.SimpleRasterCatalogItem.UpdatePropertyVisibility();

                        // Inactive items are not drawn, so their catalog needs no ItemsChanged
                        // call or redraw.
                        if (r.RasterCatalogItem.IsActive)
                        {
                            r.RasterCatalogItem.CatalogLayer.ItemsChanged();
                            r.RasterCatalogItem.CatalogLayer.RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | RasterCatalogItem.CatalogLayer.UsedDrawPhasesEx);
                        }
                    }
                }
                finally
                {
                    Main.UndoRedoManager.StopOperation();
                    Main.ResumeDrawing();
                }
            }
        }

        private void OnSetStandardDeviationStretch(object sender, EventArgs e)
        {
            // The single-layer menu entry reuses the batch routine with a one-element list.
            SetStandardDeviationStretch(new[] { this });
        }

        private void OnZoomToCutLine(IMapControl mapControl)
        {
            // The clip polygon is checked again because it may have been removed after the menu
            // was built; without a map control nothing happens.
            if (mapControl != null && RasterCatalogItem.RasterItem.ClipPolygon != null)
            {
                Main.ZoomTo(RasterCatalogItem.RasterItem.ClipPolygon.Extent, mapControl);
                mapControl.Focus();
            }
        }

        /// <summary>
        /// Static so it can apply one factor to several layers; the manager is taken from the first
        /// layer, and a null or empty list returns before any dialog.
        /// </summary>
        public static void SetStandardDeviationStretch(IEnumerable<SimpleRasterCatalogItemLayer> layers)
        {
            if (layers == null || !layers.Any()) return;
            MapViewerManager Main = layers.First().Main;

            // Default factor is 2.0; zero or a negative value is rejected below with a message and
            // nothing is changed.
            GetNumberForm ff = new GetNumberForm(ResLibGoStrings.Factor, 2.0, null);
            if (ff.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
            {
                if (ff.number <= 0)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, ResLibGoStrings.Factor);
                }
                else
                {
                    double factor = ff.number;
                    Main.SuspendDrawing();
                    Main.UndoRedoManager.StartOperation();
                    try
                    {
                        using (ProcessInfo.Create(out ProcessInfo pi, ResLibGoStrings.Computing_Band_Statistics))
                        {
                            foreach (SimpleRasterCatalogItemLayer r in layers)
                            {
                                Main.UndoRedoManager.AddUndo(r.SimpleRasterCatalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.CustomValueTransfer)));
                                Main.UndoRedoManager.AddUndo(r.SimpleRasterCatalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.StretchFunctions)));

                                // Enables the custom transfer so that the stretch computed below
                                // takes effect.
                                r.SimpleRasterCatalogItem.CustomValueTransfer = true;

                                // One transfer function per band; a band whose statistics come
                                // back null keeps a null entry in this array.
                                BandTransferFunction[] bandFunctions = new BandTransferFunction[r.SimpleRasterCatalogItem.RasterInfo.BandCount];

                                for (int b = 0; b < bandFunctions.Length; ++b)
                                {
                                    var stats = r.SimpleRasterCatalogItem.RasterItem.TryGetBandStats(pi, b, true, false, default(GetStatsMode), false);
                                    if (stats != null)
                                    {
                                        DVector2[] values = new DVector2[2];
                                        // Example: mean 100, stdDev 20, factor 2, min 70, max 200
                                        // gives low = max(60, 70) = 70 and high = min(140, 200) =
                                        // 140, so band values 70 map to 0 and 140 map to 1,
                                        // clamped to the real data range.
                                        values[0] = new DVector2(Math.Max(stats.mean - factor * stats.stdDev, stats.min), 0);
                                        values[1] = new DVector2(Math.Min(stats.mean + factor * stats.stdDev, stats.max), 1);
                                        bandFunctions[b] = new BandTransferFunction(values);
                                    }
                                    // Cancellation is checked after each band and after each
                                    // layer; layers finished earlier keep their new stretch, and
                                    // the undo operation still closes in finally.
                                    pi.ThrowIfCancellationRequested();
                                }

                                r.SimpleRasterCatalogItem.StretchFunctions = new RasterTransferFunctions(bandFunctions);
                                r.SimpleRasterCatalogItem.SetValueAdjustments();
                                r.SimpleRasterCatalogItem.UpdatePropertyVisibility();

                                if (r.RasterCatalogItem.IsActive)
                                {
                                    r.RasterCatalogItem.CatalogLayer.ItemsChanged();
                                    r.RasterCatalogItem.CatalogLayer.RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | r.RasterCatalogItem.CatalogLayer.UsedDrawPhasesEx);
                                }
                                pi.ThrowIfCancellationRequested();
                            }
                        }
                    }
                    catch (OperationCanceledException) { }
                    catch (Exception ex)
                    {
                        // Errors are logged rather than rethrown, so the menu action never crashes
                        // the viewer.
                        GlobalLog.LogError(ex);
                    }
                    finally
                    {
                        Main.UndoRedoManager.StopOperation();
                        Main.ResumeDrawing();
                    }
                }
            }
        }

        private void OnRadiometricCalibration(object sender, EventArgs e)
        {
            try
            {
                // The catalog's item nodes are rebuilt before the selection tree is built from
                // them.
                RasterCatalogItem.CatalogLayer.ReCreateItemNodes();
                // Only other simple catalog items whose projected extents intersect this one are
                // offered as the reference.
                RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(RasterCatalogItem.CatalogLayer,
                    new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(IsOverlappingLayer), null);
                SelectFromTreeForm ff = new SelectFromTreeForm(ResLibViewerStrings.Select_Reference_Layer, root);
                // Proceeds only when the chosen node is a SimpleRasterCatalogItemLayer, which is
                // used as the reference.
                if (ff.ShowDialogEx() == System.Windows.Forms.DialogResult.OK && ff.SelectedObject is SimpleRasterCatalogItemLayer r)
                {
                    // The user picks one value of RadiometricCalibrationType as the calibration
                    // method.
                    SelectObjectForm ff2 = new SelectObjectForm(ResLibViewerStrings.Radiometric_Calibration, ResLibViewerStrings.type, Enum.GetValues<RadiometricCalibrationType>());
                    if (ff2.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
                    {
                        bool calibrationFailed;
                        // Undo entries are collected in a local group and added to the manager
                        // only on success, so a failed calibration leaves no undo entry.
                        var undoRedoGroup = new QUARONEX.LibGo.UndoRedo.UndoRedoOperationGroup();
                        using (ProcessInfo.Create(out ProcessInfo pi, ResLibViewerStrings.Radiometric_Calibration))
                        {
                            // This layer's item is calibrated against the reference item r; a
                            // false result is reported as no samples in the overlap.
                            calibrationFailed = !SimpleRasterCatalogItem.Calibrate(pi, r.SimpleRasterCatalogItem, SimpleRasterCatalogItem.TryRadiometicCalibrationWithClip, (RadiometricCalibrationType)ff2.SelectedObject, undoRedoGroup);
                        }

                        if (calibrationFailed)
                        {
                            MessageBoxEx.Show(ResLibViewerStrings.No_samples_found_in_overlap_, ResLibViewerStrings.Radiometric_Calibration);
                            return;
                        }

                        Main.UndoRedoManager.AddUndo(undoRedoGroup);

                        SimpleRasterCatalogItem.UpdatePropertyVisibility();

                        // The redraw is limited to an active item, the same rule the other edit
                        // handlers follow.
                        if (this.RasterCatalogItem.IsActive)
                        {
                            this.RasterCatalogItem.CatalogLayer.ItemsChanged();
                            this.RasterCatalogItem.CatalogLayer.RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | this.RasterCatalogItem.CatalogLayer.UsedDrawPhasesEx);
                        }
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void OnRemove(object sender, EventArgs e)
        {
            // Answering No returns before anything is touched.
            if (MessageBoxEx.Show(ResLibViewerStrings.Remove_raster_from_catalog + "?", ResLibViewerStrings.Remove_raster_from_catalog,
                MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No) return;

            Main.SuspendDrawing();
            try
            {
                ((SimpleRasterCatalogLayer)RasterCatalogItem.CatalogLayer).RemoveItems(new[] { (SimpleRasterCatalogItem)RasterCatalogItem });
                // The catalog layer is refreshed after removal so the raster disappears from maps.
                RasterCatalogItem.CatalogLayer.RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | RasterCatalogItem.CatalogLayer.UsedDrawPhasesEx);
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown; drawing resumes in finally either way.
                GlobalLog.LogError(ex);
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }

        private void OnAddAsLayer(IMapControl mapControl)
        {
            // The local usage is disposed when the method returns, so the new layer must hold the
            // separate share obtained from OfferShare.
            using var level0RasterUsage = RasterCatalogItem.RasterItem.GetRasterUsage();

            // Create a shared copy for the new layer
            var layer = RasterLayer.CreateRasterLayer(level0RasterUsage.OfferShare(), Main, Name);
            // Symbology is taken from the whole catalog layer, not from this item's own stretch
            // settings.
            layer.ApplySymbologyFrom(RasterCatalogItem.CatalogLayer);

            // The new layer is inserted under the catalog's parent at the catalog's own node
            // index.
            Main.AddLayersToParent(RasterCatalogItem.CatalogLayer.ParentNode, RasterCatalogItem.CatalogLayer.NodeIndex, true, new BaseLayer[] { layer });

            // Without a map control, null is passed instead of a tree view.
            BaseLayer.ScrollTOCToLayers(mapControl == null ? null : mapControl.TreeViewAdv, new BaseLayer[] { layer });
        }

        public void OnShowProperties(object sender, EventArgs args)
        {
            Main.ShowLayerProperties(this);
        }

        public override bool SupportsPropBag => true;

        /// <summary>
        /// Returns the item's bag, so edits in the properties dialog change the catalog item
        /// directly.
        /// </summary>
        public override PropBag GetPropBag()
        {
            return SimpleRasterCatalogItem.PropBag;
        }

        /// <summary>
        /// Used as the reference-layer filter for calibration; this layer and any node that is not
        /// a SimpleRasterCatalogItemLayer always return false.
        /// </summary>
        private bool IsOverlappingLayer(INode l)
        {
            if (l != this && l is SimpleRasterCatalogItemLayer srl)
            {
                Extent layerExtent = srl.RasterCatalogItem.ProjectedExtent;
                Extent ownExtent = RasterCatalogItem.ProjectedExtent;
                // Both extents are projected, so they are compared in the same coordinate system.
                return Extent.Intersects(ref layerExtent, ref ownExtent);
            }
            return false;
        }
    }
}
