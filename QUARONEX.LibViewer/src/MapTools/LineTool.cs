/*
 * Lets the user sketch a polyline on the map and passes the finished vertices to LineChanged
 * subscribers. BaseSketchTool collects the points and calls GeometrySketched with the finished
 * geometry. Keyboard shortcuts and tracing are switched off for this tool.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class LineTool : BaseSketchTool
  {
    public event LineChangedEventHandler LineChanged;

    public LineTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button,
      ToolStripMenuItem _menuItem, bool alsoWorksIn3D, SnappingOption allowVertexSnap,
      SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, bool? overrideShowMeasurement,
      params string[] requiredExtensions)
      : base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, GeometryType.Polyline, false, false, false,
      allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, overrideShowMeasurement, requiredExtensions) { }

    public override bool AllowKeyShortCut => false;

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
      base.OnMouseDown(mapControl, e);
      if (e.Button == MouseButtons.Right)
      {
        // A right click finishes the line once the sketch has at least two steps; fewer steps
        // leave it open.
        if (sketch.StepCount >= 2)
        {
          FinishSketch();
        }
      }
    }

    protected override void GeometrySketched(DGeometry geometry)
    {
      // If there are no subscribers, or the geometry is not a DPolyline, a finished sketch is
      // dropped without notice.
      if (LineChanged != null && geometry is DPolyline polyline)
      {
        // ToArray gives each raise a new array, so handlers get their own copy rather than the
        // AllPoints sequence itself.
        LineChanged(this, polyline.AllPoints.ToArray());
      }
    }

    protected override bool isTracingAllowed => false;

    public delegate void LineChangedEventHandler(object sender, DVector2[] points);
  }
}
