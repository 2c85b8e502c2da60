/*
 * Keeps one rectangle on the map, drawn as a red outline with a transparent fill, and replaces it
 * with each finished drag from ExtentTool. The element is added to the manager's graphic elements
 * at construction, holding the given envelope.
 */
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public class DrawRectangleTool : ExtentTool
    {
        private readonly ShapeElement ExtentElement;

        public DrawRectangleTool(MapViewerManager _main,
          ToolStripItem _button,
          ToolStripMenuItem _menuItem,
          DEnvelope envelope)
          : base(_main, _button, _menuItem)
        {
            this.ExtentElement = new ShapeElement("Extent", null,
              Symbology.GetDefaultPolygonSymbology("Extent", System.Drawing.Color.Red, System.Drawing.Color.Transparent));
            this.ExtentElement.geometry = this.Extent = envelope;
            this.main.GraphicElements.Add(this.ExtentElement);
        }

        public DEnvelope Extent { get; private set; }
        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            // The base raises ExtentChanged first, so its handlers still see the previous Extent.
            base.extentFinished(mapControl, extent);

            this.ExtentElement.geometry = this.Extent = new DEnvelope(extent, this.main.SpatialReference);
        }
    }
}
