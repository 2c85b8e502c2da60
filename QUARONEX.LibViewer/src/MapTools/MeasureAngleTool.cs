/*
 * Measures the angle at the middle vertex of a three-point polyline and shows it as a label while
 * sketching. Each sketch update recomputes the label from the bearings of both legs to geographic
 * north. Finishing keeps no result.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class MeasureAngleTool : BaseSketchTool
  {
    public MeasureAngleTool(MapViewerManager _main, bool arrangeable,
      ToolStripItem _button,
      ToolStripMenuItem _menuItem,
      SnappingOption allowVertexSnap,
      SnappingOption allowEdgeSnap,
      SnappingOption allowHelpLineSnap)
      : base(_main, ResLibViewerStrings.Measure_Angle,
      ResLibViewerImages.measure_angle,
      arrangeable, _button, _menuItem, false, GeometryType.Polyline, false, false, true,
      allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, true) { }

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
      base.OnMouseDown(mapControl, e);
      if (e.Button == MouseButtons.Right)
      {
        // Only exactly three steps finish the sketch; with any other count the right click leaves
        // it open.
        if (sketch.StepCount == 3)
        {
          FinishSketch();
        }
      }
    }

    protected override void updateShapeElement()
    {
      // Drawing stays suspended during the update and resumes in finally, so an exception cannot
      // leave it suspended.
      main.SuspendDrawing();
      try
      {

        base.updateShapeElement();
        if (this.lineElement.geometry is DLine lineString && lineString.PointCount == 3)
        {
          double AngleToNorth2 = SpatRefHelpers.GetAngleToGeographicNorth(lineString.Points[1], lineString.Points[0], lineString.SpatRef);
          // Subtracts the two bearings and folds the result into 0..180: bearings of 30° and 300°
          // differ by 270, which becomes 90 and is shown as "90.0°".
          double AngleToNorth3 = Math.Abs(SpatRefHelpers.GetAngleToGeographicNorth(lineString.Points[1], lineString.Points[2], lineString.SpatRef) - AngleToNorth2);
          if (AngleToNorth3 > 180)
          {
            AngleToNorth3 = 360 - AngleToNorth3;
          }
          labelElement.Text = AngleToNorth3.ToString("0.0") + "°";
        }
        else
        {
          labelElement.Text = "";
        }
        RefreshGraphics();
      }
      catch (Exception ex)
      {
        LibGo.Helpers.GlobalLog.LogWarning(ex);
        // Errors are logged and shown as a message rather than rethrown.
        main.ShowMessage(ex.Message, 2000);
      }
      finally
      {
        main.ResumeDrawing();
      }
    }

    protected override void GeometrySketched(DGeometry geometry) { }
  }
}
