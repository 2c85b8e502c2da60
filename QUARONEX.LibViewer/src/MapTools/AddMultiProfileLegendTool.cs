/*
 * A point sketch tool in the graphics category that reuses the legend text and image; it discards
 * the sketched point, so everything it does comes from BaseSketchTool.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibViewer.MapTools
{
    public class AddMultiProfileLegendTool : BaseSketchTool
    {
        /// <summary>
        /// Sketches a single point, snapping always for the first two options and only with shift
        /// for the third.
        /// </summary>
        public AddMultiProfileLegendTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.AddLegend, ResLibViewerImages.legend_add, arrangeable, _button, _menuItem, false, GeometryType.Point, false, false, false,
                 SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// The sketched point is not used: the tool adds no behaviour of its own.
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
        }
    }
}
