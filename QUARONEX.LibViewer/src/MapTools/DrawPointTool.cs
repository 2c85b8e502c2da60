/*
 * Lets the user place or clear one point on the map and reports each change. The constructor adds
 * an element with a red default point symbology to the manager's graphic elements at once, showing
 * the initial point. A left click moves the point to the clicked map position in the manager's
 * spatial reference and a right click clears it to null. Each change updates the element, raises
 * PointChanged and redraws that control's graphics.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.GraphicElements;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public class DrawPointTool : BaseTool
    {
        private readonly ShapeElement pointElement;

        public DrawPointTool(MapViewerManager _main,
          ToolStripItem _button,
          ToolStripMenuItem _menuItem, DPoint point)
          : base(_main, null, null, false, _button, _menuItem, false)
        {
            this.pointElement = new ShapeElement("Point", null, Symbology.GetDefaultPointSymbology("Point", System.Drawing.Color.Red, 15));
            this.pointElement.geometry = this.Point = point;
            this.main.GraphicElements.Add(this.pointElement);
        }

        public delegate void PointChangedEventHandler(object sender, DPoint point);
        public event PointChangedEventHandler PointChanged;
        public DPoint Point { get; private set; }
        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            DPoint p = this.Point;
            if (e.Button == MouseButtons.Left)
            {
                p = new DPoint(mapControl.MapInfo.PixelToMap(e.X, e.Y), this.main.SpatialReference);
            }
            else if (e.Button == MouseButtons.Right)
            {
                p = null;
            }

            // Other buttons, or a right click with no point set, leave p equal to Point, so no
            // event or redraw happens.
            if (p != this.Point)
            {
                this.Point = p;

                this.pointElement.geometry = this.Point;

                PointChanged?.Invoke(this, this.Point);

                mapControl.RefreshMap(MapRefresh.Graphics);
            }
        }
    }
}
