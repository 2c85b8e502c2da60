/*
 * Turns the drag and click gestures of BaseExtentTool into events. A finished rectangle raises
 * ExtentChanged with its extent, and a single click raises PointClicked with the map control and
 * the clicked map position. The short constructor turns off all three snapping options and the
 * measurement display, and it draws with the viewer's drag rectangle symbology.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public class ExtentTool : BaseExtentTool
    {
        public delegate void ExtentChangedEventHandler(object sender, Extent extent);
        public delegate void PointClickedEventHandler(object sender, MapControl mapControl, DVector2 position);

        public event ExtentChangedEventHandler ExtentChanged;
        public event PointClickedEventHandler PointClicked;

        public ExtentTool(MapViewerManager _main,
          ToolStripItem _button,
          ToolStripMenuItem _menuItem = null)
          : this(_main, _button, _menuItem, SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, overrideShowMeasurement: false)
        {
        }

        public ExtentTool(MapViewerManager _main,
          ToolStripItem _button,
          ToolStripMenuItem _menuItem, SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, Symbology rectangelElementSymbology,
          bool? overrideShowMeasurement = null)
          : base(_main, null, null, false, _button, _menuItem, true, 5, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, rectangelElementSymbology,
            overrideShowMeasurement, false)
        {
            this.Category = ResLibViewerStrings.Graphics;
        }

        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Subclasses that override this must call the base to keep ExtentChanged firing, as
        /// DrawRectangleTool does.
        /// </summary>
        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            this.ExtentChanged?.Invoke(this, extent);
        }

        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
            // The pixel position is converted with the clicked control's own map info, so the
            // position matches the view it was made in.
            this.PointClicked?.Invoke(this, mapControl, mapControl.MapInfo.PixelToMap(mouseX, mouseY));
        }
    }
}
