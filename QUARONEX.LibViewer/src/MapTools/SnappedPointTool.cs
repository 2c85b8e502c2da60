using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Represents a tool triggered by clicking on a map control that catches a point.
    /// The point can be snapped to vertices, nodes and line segments.
    /// </summary>
    public class SnappedPointTool : BaseTool
    {
        /// <summary>
        /// Represents the method that will handle the event when a point is changed.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="point">The caught point.</param>
        /// <param name="mapControl">The map control the mouse event occurs on.</param>
        /// <param name="e">The MouseEventArgs.</param>
        /// <param name="snapped"> Is true, if the point was snapped.</param>
        public delegate void PointChangedEventHandler(object sender, DVector2 point, MapControl mapControl, 
            System.Windows.Forms.MouseEventArgs e, bool snapped);
        
        /// <summary>
        /// Holds the last caught point; it stays the raw click position when no snap target is
        /// found.
        /// </summary>
        private DVector2 point;
        private readonly SnapElementsHelper snapElementsHelper;

        /// <summary>
        /// Represents the type of the handling method for the PointChanged event.
        /// </summary>
        public event PointChangedEventHandler PointChanged;

        /// <summary>
        /// Define a CTOR
        /// </summary>
        /// <param name="_main">A MapViewerManager.</param>
        /// <param name="mapCursor">The cursor used on the map.</param>
        /// <param name="_button">A button the tool should react to.</param>
        /// <param name="_menuItem">A menuItem the tool should react to.</param>
        public SnappedPointTool(MapViewerManager _main, System.Windows.Forms.ToolStripItem _button,
            System.Windows.Forms.ToolStripMenuItem _menuItem, System.Windows.Forms.Cursor mapCursor = null)
            : base(_main, null, null, false, _button, _menuItem, false)
        {
            // A caller-supplied cursor wins; without one the tool falls back to the cross cursor.
            MapCursor = mapCursor == null ? System.Windows.Forms.Cursors.Cross : mapCursor;
            snapElementsHelper = new SnapElementsHelper(main);
        }
        
        /// <summary>
        /// Defines what happens when the tool is activated.
        /// </summary>
        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            // Snap targets are added only while the tool is active, so other tools never see them.
            snapElementsHelper.AddElements();
        }

        /// <summary>
        /// Defines what happens when the tool is deactivated.
        /// </summary>
        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            snapElementsHelper.RemoveElements();
            // The removed snap elements stay drawn until this graphics refresh runs.
            main.RefreshMaps(MapRefresh.Graphics);
        }
        
        /// <summary>
        /// Gets a value that indicates whether the tool should react on the user defined shortcut.
        /// </summary>
        public override bool AllowKeyShortCut
        {
            get { return false; }
        }

        /// <summary>
        /// The used cursor.
        /// </summary>
        public override System.Windows.Forms.Cursor MapCursor { get; }


        /// <summary>
        /// Catches the coordinates of a mouse event. If the coordinates can be snapped to some element
        /// the coordinates would be used instead of raw click coordinates
        /// </summary>
        /// <param name="mapControl">The map control.</param>
        /// <param name="e">The MouseEventArgs.</param>
        public override void OnMouseDown(MapControl mapControl, System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

            // Mouse coordinates are in pixels and are converted to map units before any snapping.
            point = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            DVector2 pointSnapped;
            // Vertices and nodes always snap, while the other two targets snap only while Shift is
            // held, matching the mouse-move call so the preview equals the outcome.
            bool snapped = SnapPosition(mapControl, point, SnappingOption.Always, SnappingOption.Always,
                SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true, 
                snapElementsHelper, out pointSnapped);

            // Subscribers get the snapped position when one was found, and the flag tells them
            // which kind they received.
            if (snapped)
                point = pointSnapped;
            
            // fire a pointChanged event
            if (PointChanged != null)
                PointChanged(this, point, mapControl, e, snapped);
        }

        /// <summary>
        /// Runs the same snapping as a click and throws the result away, so the snap feedback
        /// follows the cursor before anything is caught.
        /// </summary>
        public override void OnMouseMove(MapControl mapControl, System.Windows.Forms.MouseEventArgs e)
        {
            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            DVector2 posOut;
            SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always,
                SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true,
                snapElementsHelper, out posOut);
        }
    }
}
