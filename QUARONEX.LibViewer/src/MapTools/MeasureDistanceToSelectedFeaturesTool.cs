/*
 * Feeds snapped map positions to a DistancesForm that displays distances. Activation adds the snap
 * markers and a measure-line shape to the map, then opens or reshows the form, which is given that
 * shape; deactivation removes both again. Any mouse press, and any drag with the right button
 * held, sends a snapped position to the form. Other moves only run snapping.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class MeasureDistanceToSelectedFeaturesTool : BaseTool
  {
    private readonly SnapElementsHelper snapElementsHelper;
    private readonly ShapeElement shapeElement;
    private DistancesForm measure_Form;

    protected override void ActivateInternal()
    {
      base.ActivateInternal();
      snapElementsHelper.AddElements();
      main.GraphicElements.Add(shapeElement);
      // A missing or disposed form is replaced by a new one; a live one is only shown again.
      if (measure_Form == null || measure_Form.IsDisposed)
      {
        measure_Form = new DistancesForm(main, shapeElement, this);
        measure_Form.ShowOnTopOf(main.Form);
      }
      else
      {
        measure_Form.Show();
      }
    }

    public void OnFormClosing()
    {
      // Clearing the field before Deactivate makes a second call do nothing, and the next
      // activation builds a fresh form.
      if (measure_Form != null)
      {
        measure_Form = null;
        Deactivate();
      }
    }

    protected override void DeactivateInternal()
    {
      base.DeactivateInternal();
      snapElementsHelper.RemoveElements();
      main.GraphicElements.Remove(shapeElement);
      main.RefreshMaps(MapRefresh.Graphics);
    }

    public MeasureDistanceToSelectedFeaturesTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.Measure_Distance_to_Selected_Features, ResLibViewerImages.MeasureDistanceToSelectedFeatures,
      arrangeable, _button, _menuItem, false)
    {
      snapElementsHelper = new SnapElementsHelper(main);
      shapeElement = new ShapeElement("Measure Line", null, main.FeatureEditingSettings.SketchLineSymbology);
    }

    public override Cursor MapCursor
    {
      get { return Cursors.Cross; }
    }

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
      UpdateMeasurement(mapControl, e);
    }

    public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
    {
      if (e.Button.HasFlag(MouseButtons.Right))
      {
        UpdateMeasurement(mapControl, e);
      }
      else
      {
        // The snapped result is discarded here; only the snapping call itself runs while hovering.
        SnapPosition(mapControl, mapControl.MapInfo.PixelToMap(e.X, e.Y),
          SnappingOption.Always, SnappingOption.Always,
          SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
          true, snapElementsHelper, out DVector2 _);
      }
    }

    private void UpdateMeasurement(MapControl mapControl, MouseEventArgs e)
    {
      DVector2 mapPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
      // The first two snapping options always apply; the other two apply only while Shift is held.
      SnapPosition(mapControl, mapPos,
        SnappingOption.Always, SnappingOption.Always,
        SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
        true, snapElementsHelper, out DVector2 snapPos);
      // Relies on measure_Form created by ActivateInternal; a minimized form is restored so that
      // the new values are visible.
      if (measure_Form.WindowState == FormWindowState.Minimized)
      {
        measure_Form.WindowState = FormWindowState.Normal;
      }
      measure_Form.Fill(snapPos);
    }
  }
}
