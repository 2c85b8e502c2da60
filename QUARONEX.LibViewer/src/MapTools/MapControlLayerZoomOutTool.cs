/*
 * Zooms a map control layer's content out by one step when the right mouse button is released over
 * it. The layer is picked as in the zoom-in tool: a selected MapControlLayer under the cursor
 * comes first, then the first one found; with none, nothing happens.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public class MapControlLayerZoomOutTool : BaseTool
  {

    public MapControlLayerZoomOutTool(MapViewerManager _main, bool arrangeable,
      ToolStripItem _button,
      ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.ZoomOutMapControlLayer, ResLibViewerImages.MapControlZoomOut, arrangeable, _button, _menuItem, false) { }

    private Cursor mapCursor;

    public override Cursor MapCursor
    {
      get
      {
        if (mapCursor == null)
        {
          mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.ZoomOutCursor));
        }
        return mapCursor;
      }
    }

    /// <summary>
    /// Acts on release rather than press; other buttons only reach the base handler.
    /// </summary>
    public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
    {
      base.OnMouseUp(mapControl, e);
      if (e.Button == MouseButtons.Right)
      {
        var layers = new LayerCollection();
        main.GraphicsGroup.GetLayers(mapControl.LayerNodeStates, mapControl.MapInfo, mapControl.MapInfo.PixelToMap(e.X, e.Y), layers);
        foreach (var layer in layers)
        {
          if (layer is MapControlLayer selected && mapControl.Main.LayerSelection.SelectedLayers.Contains(selected))
          {
            ZoomOut(selected);
            return;
          }
        }
        foreach (var layer in layers)
        {
          if (layer is MapControlLayer selected)
          {
            ZoomOut(selected);
            return;
          }
        }
      }
    }

    private void ZoomOut(MapControlLayer mapControlLayer)
    {
      var newExtent = mapControlLayer.MapControlExtent;
      // Applies factor 2 on both axes to the current MapControlExtent, recorded with undo, then
      // redraws all maps in full.
      newExtent.Expand(2, 2, true);
      mapControlLayer.SetMapControlExtentWithUndo(newExtent);
      main.RefreshMaps(MapRefresh.Everything);
    }
  }
}
