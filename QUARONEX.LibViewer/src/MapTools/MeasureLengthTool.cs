/*
 * Sets up BaseSketchTool to sketch a polyline for length measurement, with the caller's snapping
 * options. GeometrySketched is empty, so a finished line is neither stored nor passed on.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class MeasureLengthTool : BaseSketchTool
  {
    public MeasureLengthTool(MapViewerManager _main, bool arrangeable,
      ToolStripItem _button,
      ToolStripMenuItem _menuItem,
      SnappingOption allowVertexSnap,
      SnappingOption allowEdgeSnap,
      SnappingOption allowHelpLineSnap)
      : base(_main, ResLibViewerStrings.Measure_Length, ResLibViewerImages.length_measure, arrangeable, _button, _menuItem, false,
      GeometryType.Polyline, false, false, true, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, true) { }

    protected override void GeometrySketched(DGeometry geometry) { }
  }
}
