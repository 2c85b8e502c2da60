/*
 * Pans the content of a map control layer while the right mouse button is dragged over it. Mouse
 * down picks the layer under the cursor, preferring one in the current layer selection. It records
 * the start pixel, the layer's extent and a units-per-pixel factor. Each move then offsets that
 * starting extent by the mouse travel times the factor and redraws the layer's draw phases.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class MapControlLayerPanTool : BaseTool
  {

    public MapControlLayerPanTool(MapViewerManager _main, bool arrangeable,
      ToolStripItem _button,
      ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.PanMap, ResLibViewerImages.MapControlPan, arrangeable, _button, _menuItem, false) { }

    private MapControlLayer mapControlLayer;
    private DVector2 oldPos;
    /// <summary>
    /// Units of MapControlExtent per screen pixel at the current map scale.
    /// </summary>
    private double cellSize;
    private Extent oldExtent;

    public override Cursor MapCursor
    {
      get
      {
        if (mapCursor == null)
        {
          mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.PanCursor));
        }
        return mapCursor;
      }
    }
    private Cursor mapCursor;

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
      base.OnMouseDown(mapControl, e);
      if (e.Button == MouseButtons.Right)
      {
        var layers = new LayerCollection();
        main.GraphicsGroup.GetLayers(mapControl.LayerNodeStates, mapControl.MapInfo, mapControl.MapInfo.PixelToMap(e.X, e.Y), layers);
        foreach (var layer in layers)
        {
          if (layer is MapControlLayer selected && mapControl.Main.LayerSelection.SelectedLayers.Contains(selected))
          {
            mapControlLayer = selected;
            firstMove = true;
            if (mapControlLayer.Geometry != null)
            {
              double screenWidthPixelsPerDPixel = mapControl.MapInfo.MapToDPixelX(mapControlLayer.Geometry.Extent.Max.X) - mapControl.MapInfo.MapToDPixelX(mapControlLayer.Geometry.Extent.Min.X);
              double screenWidth = mapControlLayer.MapControlExtent.Width;
              // Divides the control extent width by the geometry's width on screen in pixels: an
              // extent 1000 units wide drawn 200 pixels wide gives 5 units per pixel.
              cellSize = screenWidth / screenWidthPixelsPerDPixel;
              oldPos = new DVector2(e.X, e.Y);
              oldExtent = mapControlLayer.MapControlExtent;
              return;
            }
          }
        }
        // Falls back to the first MapControlLayer under the cursor when none of them is selected.
        foreach (var layer in layers)
        {
          if (layer is MapControlLayer selected)
          {
            mapControlLayer = selected;
            firstMove = true;
            if (mapControlLayer.Geometry != null)
            {
              double screenWidthPixelsPerDPixel = mapControl.MapInfo.MapToDPixelX(mapControlLayer.Geometry.Extent.Max.X) - mapControl.MapInfo.MapToDPixelX(mapControlLayer.Geometry.Extent.Min.X);
              double screenWidth = mapControlLayer.MapControlExtent.Width;
              cellSize = screenWidth / screenWidthPixelsPerDPixel;
              oldPos = new DVector2(e.X, e.Y);
              oldExtent = mapControlLayer.MapControlExtent;
              return;
            }
          }
        }
      }
    }
    private bool firstMove;

    public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
    {
      if (IsButtonPressed(MouseButtons.Right))
      {
        if (mapControlLayer != null)
        {
          var newExtent = oldExtent;
          // Offsets are measured from the mouse-down position and extent, not from the previous
          // move. With cellSize 5, dragging 10 pixels right shifts X by -50; Y is flipped because
          // screen Y grows downward.
          newExtent.Offset((oldPos.X - e.X) * cellSize, (e.Y - oldPos.Y) * cellSize);
          if (firstMove)
          {
            // Only the first move of a drag uses SetMapControlExtentWithUndo; later moves assign
            // the property directly.
            mapControlLayer.SetMapControlExtentWithUndo(newExtent);
          }
          else
          {
            mapControlLayer.MapControlExtent = newExtent;
          }
          main.RefreshMaps(mapControlLayer.UsedDrawPhases);
          firstMove = false;
        }
      }
    }
  }
}
