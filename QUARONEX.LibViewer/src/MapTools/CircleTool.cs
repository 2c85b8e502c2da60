/*
 * Ellipse tool without a keyboard shortcut that reports each finished shape through CircleChanged,
 * passing its centre and its X radius.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.GraphicElements;

namespace QUARONEX.LibViewer.MapTools
{
    public class CircleTool : BaseEllipseTool
    {

        /// <summary>
        /// Signature for CircleChanged: the sender, the circle centre and its radius.
        /// </summary>
        public delegate void CircleChangedEventHandler(object sender, DPoint Center, double Radius);

        public event CircleChangedEventHandler CircleChanged;

        public CircleTool(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem, SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, Symbology ellipseElementSymbology, bool? overrideShowMeasurement) : base(_main, null, null, false, _button, _menuItem, true, 5, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, ellipseElementSymbology, true, overrideShowMeasurement)
        {
			
        }

        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Only RadiusX is passed on as the radius, and RadiusY is dropped; without subscribers
        /// nothing happens.
        /// </summary>
        protected override void ellipseFinished(MapControl mapControl, DPoint Center, double RadiusX, double RadiusY)
        {
            CircleChanged?.Invoke(this, Center, RadiusX);
        }
    }
}
