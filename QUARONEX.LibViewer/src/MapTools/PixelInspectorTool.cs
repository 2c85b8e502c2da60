/*
 * Opens a per-map-control inspector window for the rasters under a snapped left click in 2D, or
 * under a ray hit in 3D. The click converts the pixel to map coordinates, snaps it, keeps the
 * rasters whose projected extent contains the point, adds the terrain height when one exists, and
 * passes all of it to PixelInspectorForm.ShowPixels. Forms are created on first use, kept in a
 * dictionary keyed by control, and removed when they close. Unlike PixelInfoTool, no map refresh
 * or tree events are hooked, so a form keeps showing its last query until the next click.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Helpers;
using IMapControl = QUARONEX.LibViewer.IMapControl;
using MapControl = QUARONEX.LibViewer.MapControl;

namespace QUARONEX.LibViewer.MapTools {
    public sealed class PixelInspectorTool : BaseTool {
        Cursor mapCursor = null;
        public override Cursor MapCursor {
            get {
                if (mapCursor == null) {
                    mapCursor = new Cursor(new System.IO.MemoryStream(ResLibViewerCursors.PixelInspectorCursor));
                }
                return mapCursor;
            }
        }
        /// <summary>
        /// Each control has one form. An entry is added on the first query and removed by
        /// form_Closed.
        /// </summary>
        private Dictionary<IMapControl, PixelInspectorForm> forms = new Dictionary<IMapControl, PixelInspectorForm>();
        private IMapControl lastClickedMapControl;

        public PixelInspectorTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.PixelInspector, ResLibViewerImages.PixelInspect, arrangeable,
                _button, _menuItem, true, "RasterInfo") {
            snapElementsHelper = new SnapElementsHelper(_main);
            // Closing a map control closes its inspector form, and form_Closed then removes the
            // entry.
            _main.MapControlClosedEvent += Main_MapControlClosedEvent;
        }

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

        protected override void DeactivateInternal() {
            base.DeactivateInternal();
            snapElementsHelper.RemoveElements();
            // Repaints so the removed snap elements leave the screen.
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e) {
            base.OnMouseDown(mapControl, e);
            if (e.Button == MouseButtons.Left) {
                DVector2 point = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                // Later steps use the snapped position rather than the raw cursor position.
                SnapPosition(mapControl, point,
                    SnappingOption.Always, SnappingOption.Always,
                    SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
                    true, snapElementsHelper,
                    out DVector2 snapPos, null);

                // A raster is kept only if its projected extent contains the snapped point; an
                // empty list is still passed on to the form.
                List<IManagedRasterLevelsItem> rasterList = new List<IManagedRasterLevelsItem>();
                foreach (IManagedRasterLevelsItem rasterLayer in this.main.GetRasters(mapControl.LayerNodeStates)) {
                    if (rasterLayer.ProjectedExtent.isPointInside(ref snapPos))
                        rasterList.Add(rasterLayer);
                }
                // hasHeight records whether the height value is real.
                bool hasHeight = this.main.TryGetPointHeight(snapPos, out double height);
                this.ShowPixelInspector(new DPoint(snapPos.X, snapPos.Y, height, this.main.SpatialReference, hasHeight), rasterList, mapControl);
            }
        }

        /// <summary>
        /// The snap is computed and discarded; moving the mouse never inspects pixels.
        /// </summary>
        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e) {
            base.OnMouseMove(mapControl, e);
            DVector2 point = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            SnapPosition(mapControl, point,
                SnappingOption.Always, SnappingOption.Always,
                SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
                true, snapElementsHelper, out DVector2 snapPos, null);
        }

        public void ShowPixelInspector(DPoint point, List<IManagedRasterLevelsItem> rasterlayer, IMapControl mapControl) {
            lastClickedMapControl = mapControl;
            main.RefreshMaps(MapRefresh.Selection);
            // Only the first query for a control creates and shows the form.
            if (!forms.TryGetValue(mapControl, out var form)) {
                form = new PixelInspectorForm(mapControl);
                form.FormClosed += form_Closed;
                forms.Add(mapControl, form);
                GuiHelpers.ShowOnTopOf(form, this.main.Form);
            }
            if (form.WindowState == FormWindowState.Minimized) {
                form.WindowState = FormWindowState.Normal;
            }
            // The form's contents are replaced on every query; this tool keeps no other state
            // about the result.
            form.ShowPixels(point, rasterlayer);
            form.Focus();
            mapControl.Focus();
        }

        /// <summary>
        /// Looks the control up by searching for the closed form and clears lastClickedMapControl
        /// only when it matches.
        /// </summary>
        private void form_Closed(object sender, FormClosedEventArgs e) {
            IMapControl mapControl = null;
            foreach (IMapControl mc in forms.Keys) {
                if (forms[mc] == sender) {
                    mapControl = mc;
                    break;
                }
            }

            if (mapControl != null) {
                if (lastClickedMapControl == mapControl) {
                    lastClickedMapControl = null;
                    main.RefreshMaps(MapRefresh.Selection);
                }
                forms.Remove(mapControl);
            }
        }

        public override void OnMainButtonUp(View3D.Controls.ViewerControl viewer, in DRay ray, in Point? mousePos) {

            // Only a non-null raster list from the ray intersection leads to a query.
            var results = viewer.Session.UserInput.getRasterItemsAt(View3D.Enums.IntersectMode.Approx, ray, out var isec);
            if (results != null) {
                ShowPixelInspector(isec, results.ToList(), viewer);
            }
        }
    }
}
