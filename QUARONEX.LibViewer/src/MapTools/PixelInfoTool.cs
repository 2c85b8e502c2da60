/*
 * Answers a left click on a 2D map, or a 3D ray hit, by listing the value of each raster band at
 * that spot in a grid window that belongs to the clicked map control. A click snaps the cursor
 * position, keeps the rasters whose projected extent contains the snapped point, and reads each
 * band's pixel under a manager lock. When a raster has value adjustments, the adjusted value is
 * shown in parentheses after the raw one. Forms are created on first use and kept in a dictionary
 * per control. While a form is open, background refreshes and raster catalog tree changes requery
 * its stored point; closing the form unhooks those events and drops the entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Helpers;
using IMapControl = QUARONEX.LibViewer.IMapControl;
using MapControl = QUARONEX.LibViewer.MapControl;

namespace QUARONEX.LibViewer.MapTools {
    public sealed class PixelInfoTool : BaseTool {
        /// <summary>
        /// Built once from the cursor resource bytes on first access and reused after that.
        /// </summary>
        Cursor mapCursor = null;
        public override Cursor MapCursor {
            get {
                if (mapCursor == null) {
                    mapCursor = new Cursor(new System.IO.MemoryStream(ResLibViewerCursors.PixelInfoCursor));
                }
                return mapCursor;
            }
        }

        /// <summary>
        /// Holds one form per map control. ShowPixelInfo adds the entry and hooks that control's
        /// events, and form_Closed unhooks them and removes it, so an entry exists exactly while
        /// the events are hooked.
        /// </summary>
        private Dictionary<IMapControl, PixelValuesForm> forms = new Dictionary<IMapControl, PixelValuesForm>();
        /// <summary>
        /// Set by each query. form_Closed clears it, with a selection refresh, only when the closed
        /// form belongs to this control.
        /// </summary>
        private IMapControl lastClickedMapControl;

        public PixelInfoTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.PixelInfo, ResLibViewerImages.PixelInfo, arrangeable, _button, _menuItem, true, requiredExtensions) {
            snapElementsHelper = new SnapElementsHelper(_main);
            // When a map control closes, its form is closed too, and the form's FormClosed handler
            // then does the cleanup.
            _main.MapControlClosedEvent += Main_MapControlClosedEvent;
        }

        /// <summary>
        /// Only closes the form; unhooking events and removing the dictionary entry happen in
        /// form_Closed.
        /// </summary>
        private void Main_MapControlClosedEvent(MapViewerManager manager, IMapControl mapControl) {
            if (forms.TryGetValue(mapControl, out var form)) {
                form.Close();
            }
        }

        private readonly SnapElementsHelper snapElementsHelper;

        protected override void ActivateInternal() {
            base.ActivateInternal();
            snapElementsHelper.AddElements();
        }

        /// <summary>
        /// Removing the snap elements alone does not clear them from the screen, so the graphics
        /// are repainted afterwards.
        /// </summary>
        protected override void DeactivateInternal() {
            base.DeactivateInternal();
            snapElementsHelper.RemoveElements();
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Any exception from snapping or querying is logged instead of escaping the mouse handler.
        /// </summary>
        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e) {
            try {
                base.OnMouseDown(mapControl, e);
                if (e.Button == MouseButtons.Left) {
                    DVector2 point = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                    SnapPosition(mapControl, point,
                        SnappingOption.Always, SnappingOption.Always,
                        SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
                        true, snapElementsHelper,
                        out DVector2 snapPos, null);

                    // The snapped position, not the raw cursor position, is what gets queried and
                    // later stored on the form.
                    loadData(mapControl, snapPos);
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Shared by the click path and both refresh handlers, which pass the point already stored
        /// on the form, so a refresh queries the same location against the current layer states.
        /// </summary>
        private void loadData(IMapControl mapControl, DVector2 snapPos) {
            List<IManagedRasterLevelsItem> rasterList = new List<IManagedRasterLevelsItem>();
            foreach (IManagedRasterLevelsItem rasterLayer in this.main.GetRasters(mapControl.LayerNodeStates)) {
                if (rasterLayer.ProjectedExtent.isPointInside(ref snapPos))
                    rasterList.Add(rasterLayer);
            }
            // When no height is found, hasHeight is false and travels inside the DPoint, so the
            // stored height can be told apart from a real value.
            bool hasHeight = this.main.TryGetPointHeight(snapPos, out double height);
            this.ShowPixelInfo(new DPoint(snapPos.X, snapPos.Y, height, this.main.SpatialReference, hasHeight), rasterList, mapControl);
        }

        /// <summary>
        /// The snapped position is worked out and then discarded; moving the mouse never queries
        /// pixels.
        /// </summary>
        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e) {
            base.OnMouseMove(mapControl, e);
            DVector2 point = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            SnapPosition(mapControl, point,
                SnappingOption.Always, SnappingOption.Always,
                SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
                true, snapElementsHelper, out DVector2 snapPos, null);
        }

        /// <summary>
        /// Each call rebuilds the grid from scratch for the given rasters. It is called by loadData
        /// and by the 3D path, which passes the viewer itself as the map control.
        /// </summary>
        public void ShowPixelInfo(DPoint point, List<IManagedRasterLevelsItem> rasters, IMapControl mapControl) {
            lastClickedMapControl = mapControl;
            main.RefreshMaps(MapRefresh.Selection);
            // Only the first query for a control creates the form and hooks its map refresh and
            // tree events; later queries reuse the form as it is.
            if (!forms.TryGetValue(mapControl, out var form)) {
                form = new PixelValuesForm(mapControl);
                if (mapControl is MapControl control)
                    control.MapRefreshedEvent += MapControl_MapRefreshedEvent;
                mapControl.TreeViewAdv.Expanded += TreeViewAdv_OnExpandedOrCollapsed;
                mapControl.TreeViewAdv.Collapsed += TreeViewAdv_OnExpandedOrCollapsed;
                form.FormClosed += form_Closed;
                forms.Add(mapControl, form);
                GuiHelpers.ShowOnTopOf(form, main.Form);
            }
            if (form.WindowState == FormWindowState.Minimized) {
                form.WindowState = FormWindowState.Normal;
            }
            // Stored so that the refresh handlers can requery this location later through
            // form.Point.Vec2.
            form.Point = point;

            mapControl.RefreshMap(MapRefresh.Graphics);

            form.DataGridView.Rows.Clear();
            // Every raster read happens inside this lock, and the finally block releases it even
            // when a read throws.
            main.EnterLock();
            try {
                foreach (var rasterLayer in rasters) {
                    var adjustments = rasterLayer.ValueAdjustments;
                    // A RasterLayer that has no adjustments but uses the FixedUserFunction stretch
                    // gets adjustments built from its stretch transfer functions, one per
                    // transfer, with 255.0 and 0.0 as arguments.
                    if (adjustments == null) {
                        RasterLayer layer = rasterLayer as RasterLayer;
                        if (layer != null && layer.StretchType == StretchType.FixedUserFunction) {
                            adjustments = ValueAdjustments.Create(layer.StretchFunctions.Transfers.Select((BandTransferFunction s) => new BandTransferFunctionValueAdjustment(s, 255.0, 0.0)).Cast<IValueAdjustment>().ToArray());
                        }
                    }
                    IEnumerable<int> bands;
                    // The setting and the Control key act as an exclusive or. With the setting on
                    // and Control up, true != false, so only used bands are shown. With Control
                    // down, all bands are shown; with the setting off, Control swaps the two.
                    if (main.OtherSettings.OnlyShowUsedBandsInPixelInfoRasterInspector != CurrentKeyState.IsControlPressed()) {
                        bands = rasterLayer.GetUsedBands().ToArray();
                    } else {
                        bands = Enumerable.Range(0, rasterLayer.RasterInfo.BandCount);
                    }
                    foreach (int band in bands) {
                        // Restarts from the clicked point for every band, so the optional
                        // BwTransform is applied once per band and never builds up across
                        // iterations.
                        DVector2 pixelMapPoint = point.Vec2;
                        var transformationMatrix = rasterLayer.BwTransform;
                        if (transformationMatrix != null) {
                            pixelMapPoint = transformationMatrix.Transform(pixelMapPoint);
                        }
                        Index2 pixel = rasterLayer.RasterInfo.MapToPixel(pixelMapPoint);
                        // Stays "NoData" when the pixel lies outside the raster or
                        // TryGetValidDouble finds no valid value there.
                        string val = "NoData";
                        if (rasterLayer.RasterInfo.IsInside(pixel)) {
                            // The shared usage and the band pixels are disposed after each band is
                            // read.
                            using (var sharedUsage = rasterLayer.GetSharedUsage()) {
                                using (IBandPixels bandPixels = sharedUsage.Resource.GetFullRaster()[band].GetPixels()) {
                                    if (bandPixels.TryGetValidDouble(pixel, out double pixelValue)) {
                                        // Float rasters are printed as float, for example "12.5
                                        // (3)": the raw value, then the adjusted value converted
                                        // to the layer's target pixel type.
                                        if (rasterLayer.RasterInfo.PixelType == RasterPixelType.PT_FLOAT) {
                                            if (adjustments != null) {
                                                val = ((float)pixelValue).ToString() + "  (" + ((float)RasterHelpers.ConvertToPixelType(rasterLayer.TargetPixelType, adjustments.AdjustValue(band, pixelValue))).ToString() + ")";
                                            } else {
                                                val = ((float)pixelValue).ToString();
                                            }
                                        } else {
                                            if (adjustments != null) {
                                                val = pixelValue.ToString() + "  (" + RasterHelpers.ConvertToPixelType(rasterLayer.TargetPixelType, adjustments.AdjustValue(band, pixelValue)) + ")";
                                            } else {
                                                val = pixelValue.ToString();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Band numbers shown are 1-based, so band index 0 appears as "Band 1 - "
                        // plus the layer name, with the pixel column and row after it.
                        form.DataGridView.Rows.Add("Band " + (band + 1).ToString() + " - " + rasterLayer.Name, val, "X: " + pixel.X.ToString() + "  Y: " + pixel.Y.ToString());
                    }
                }
            } finally {
                main.ExitLock();
            }
            // The map control gets focus last, so typing and keys go back to the map while the
            // form stays visible.
            form.Focus();
            mapControl.Focus();
        }

        private void TreeViewAdv_OnExpandedOrCollapsed(object sender, TreeViewAdvEventArgs e) {
            try {
                // Only nodes that carry a BaseRasterCatalogLayer count, and then every open form
                // is requeried, not just the form of the tree that raised the event.
                if (e.Node.Tag is BaseRasterCatalogLayer) {
                    foreach (KeyValuePair<IMapControl, PixelValuesForm> keyValuePair in forms) {
                        loadData(keyValuePair.Key, keyValuePair.Value.Point.Vec2);
                    }
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        private void MapControl_MapRefreshedEvent(MapControl sender, MapRefresh mapRefresh) {
            try {
                // Refreshes that lack the Background flag, such as graphics-only repaints, do not
                // trigger a requery.
                if ((mapRefresh & MapRefresh.Background) != 0 && forms.TryGetValue(sender, out var form)) {
                    loadData(sender, form.Point.Vec2);
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        private void form_Closed(object sender, FormClosedEventArgs e) {
            IMapControl mapControl = null;
            // Finds the control by a linear search for the closed form among the values.
            foreach (IMapControl mc in forms.Keys) {
                if (forms[mc] == sender) {
                    mapControl = mc;
                    break;
                }
            }

            if (mapControl != null) {
                // These are the same subscriptions that ShowPixelInfo made when it created the
                // form.
                if (mapControl is MapControl control)
                    control.MapRefreshedEvent -= MapControl_MapRefreshedEvent;
                mapControl.TreeViewAdv.Expanded -= TreeViewAdv_OnExpandedOrCollapsed;
                mapControl.TreeViewAdv.Collapsed -= TreeViewAdv_OnExpandedOrCollapsed;
                if (lastClickedMapControl == mapControl) {
                    lastClickedMapControl = null;
                    main.RefreshMaps(MapRefresh.Selection);
                }
                forms.Remove(mapControl);
            }
        }

        public override void OnMainButtonUp(View3D.Controls.ViewerControl viewer, in DRay ray, in Point? mousePos) {
            // The ray is intersected with the raster items; isec is the hit point, and only a
            // non-null result list leads to a query.
            var results = viewer.Session.UserInput.getRasterItemsAt(View3D.Enums.IntersectMode.Approx, ray, out var isec);
            if (results != null) {
                ShowPixelInfo(isec, results.ToList(), viewer);
            }
        }
    }
}
