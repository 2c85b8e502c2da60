/*
 * Turns mouse clicks on a 2D map into map coordinates with MapInfo.PixelToMap and hands them to
 * subscribers through a PointChanged event. PointTool reacts only to the left button. PointTool2
 * reacts to every button and also passes the MouseEventArgs. Neither tool snaps or draws anything
 * itself, and both redraw map graphics when deactivated.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using MapControl = QUARONEX.LibViewer.MapControl;

namespace QUARONEX.LibViewer.MapTools {
    /// <summary>
    /// Reports the map coordinate of each left click through PointChanged; it does no snapping.
    /// </summary>
    public class PointTool : BaseTool {
        public delegate void PointChangedEventHandler(object sender, DVector2 point, MapControl mapControl);
        public event PointChangedEventHandler PointChanged;

        /// <summary>
        /// Holds the most recent clicked map coordinate; each left click overwrites it before the
        /// event is raised.
        /// </summary>
        private DVector2 point;

        protected override void DeactivateInternal() {
            base.DeactivateInternal();
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Without a cursor argument the cross cursor is used.
        /// </summary>
        public PointTool(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem, Cursor mapCursor = null) :
            base(_main, null, null, false, _button, _menuItem, false) {
            if (mapCursor == null) {
                MapCursor = Cursors.Cross;
            } else {
                MapCursor = mapCursor;
            }
        }

        /// <summary>
        /// Key shortcuts are disabled for this tool.
        /// </summary>
        public override bool AllowKeyShortCut => false;
        /// <summary>
        /// Get-only override, so the cursor chosen in the constructor stays fixed for the tool's
        /// lifetime.
        /// </summary>
        public override Cursor MapCursor { get; }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e) {
            base.OnMouseDown(mapControl, e);
            if (e.Button == MouseButtons.Left) {
                point = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                // A subscriber is optional; with none attached, a click only updates the stored
                // point.
                if (PointChanged != null) {
                    PointChanged(this, point, mapControl);
                }
            }
        }
    }

    /// <summary>
    /// Like PointTool, but fires for every mouse button and passes the mouse event so handlers can
    /// tell the buttons apart.
    /// </summary>
    public class PointTool2 : BaseTool {
        public delegate void PointChangedEventHandler(object sender, DVector2 point, MapControl mapControl, MouseEventArgs e);
        public event PointChangedEventHandler PointChanged;

        /// <summary>
        /// Overwritten on every mouse down, whatever the button.
        /// </summary>
        private DVector2 point;

        protected override void DeactivateInternal() {
            base.DeactivateInternal();
            main.RefreshMaps(MapRefresh.Graphics);
        }

        public PointTool2(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem, Cursor mapCursor = null) :
            base(_main, null, null, false, _button, _menuItem, false) {
            // Defaults to the cross cursor, as PointTool does.
            if (mapCursor == null) {
                MapCursor = Cursors.Cross;
            } else {
                MapCursor = mapCursor;
            }
        }

        public override bool AllowKeyShortCut => false;
        public override Cursor MapCursor { get; }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e) {
            base.OnMouseDown(mapControl, e);
            // There is no button check here, so left, right and middle clicks are all converted
            // and reported; handlers must check e.Button themselves.
            point = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            if (PointChanged != null) {
                PointChanged(this, point, mapControl, e);
            }
        }
    }
}
