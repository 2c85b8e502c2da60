/*
 * General sketch tool that hands each finished geometry to subscribers of GeometrySketchedEvent
 * and then redraws the map graphics. Shape type, Z and snapping options go straight to the base
 * sketch tool, which defaults help-line snapping to Shift only. Only the height-to-DEM setting can
 * be overridden here.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class GeometrySketchTool : BaseSketchTool
    {
        #region members

        private bool? overrideSetHeightsToDem;

        #endregion

        public delegate void GeometrySketchedEventHandler(object sender, DGeometry geometry);

        public event GeometrySketchedEventHandler GeometrySketchedEvent;

        public GeometrySketchTool(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem,
            bool alsoWorksIn3D, GeometryType shapeType, bool zAware = false, bool sketchZAware = false, bool useFilledPolygon = false,
            SnappingOption allowVertexSnap = SnappingOption.Always, SnappingOption allowEdgeSnap = SnappingOption.Always, SnappingOption allowHelpLineSnap = SnappingOption.OnlyWhenShiftPressed, bool? overrideShowMeasurement = null, bool? overrideSetHeightsToDem = null) :
            base(_main, null, null, false, _button, _menuItem, alsoWorksIn3D, shapeType, zAware, sketchZAware, useFilledPolygon, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, overrideShowMeasurement)
        {
            this.overrideSetHeightsToDem = overrideSetHeightsToDem;
        }


        #region properties


        /// <summary>
        /// A non-null override wins and null falls back to the base value, e.g. passing false turns
        /// it off whatever the base says.
        /// </summary>
        public override bool SetHeightsToDem
        {
            get => overrideSetHeightsToDem ?? base.SetHeightsToDem;
        }





        #endregion properties




        #region BaseSketchTool methods

        protected override void GeometrySketched(DGeometry geometry)
        {
            // Subscribers are called only if there are any; the graphics redraw happens either
            // way.
            GeometrySketchedEvent?.Invoke(this, geometry);
            main.RefreshMaps(MapRefresh.Graphics);
        }

        #endregion BaseSketchTool methods
    }
}
