/*
 * Sets up BaseSketchTool to sketch a polygon for area measurement, with the caller's snapping
 * options. GeometrySketched is empty, so a finished polygon is neither stored nor passed on.
 */
using QUARONEX.LibGo.Vector;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class MeasureAreaTool : BaseSketchTool
  {
    public MeasureAreaTool(MapViewerManager _main, bool arrangeable,
      ToolStripItem _button,
      ToolStripMenuItem _menuItem,
      SnappingOption allowVertexSnap,
      SnappingOption allowEdgeSnap,
      SnappingOption allowHelpLineSnap)
      : base(_main, ResLibViewerStrings.Measure_Area, ResLibViewerImages.area_measure,
      arrangeable, _button, _menuItem, false, GeometryType.Polygon, false, false, true,
      allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, true) { }

    protected override void GeometrySketched(DGeometry geometry) { }
  }
}
