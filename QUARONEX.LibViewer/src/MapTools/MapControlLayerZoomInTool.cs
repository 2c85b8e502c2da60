/*
 * Zooms the content of a map control layer in, either to a dragged rectangle or by a fixed step on
 * a click. BaseExtentTool tells a drag from a click and calls extentFinished or pointFinished.
 * Each looks up the map control layers under the rectangle or point, takes the first one in the
 * current layer selection, else the first one found, and applies an undoable extent change.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.IO;
using System.Windows.Forms;

using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapTools
{
  /// <summary>
  /// Tool which is used to zoom in the selected map control layer
  /// </summary>
  public class MapControlLayerZoomInTool : BaseExtentTool
  {
    /// <summary>
    /// constructor to initialize the zoom in map control layer tool
    /// </summary>
    public MapControlLayerZoomInTool(MapViewerManager _main,
      bool arrangeable,
      ToolStripItem _button,
      ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.ZoomInMapControlLayer, ResLibViewerImages.MapControlZoomIn, arrangeable, _button, _menuItem, false,
        5, SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, false, false)
    { }

    private Cursor mapCursor;

    public override Cursor MapCursor
    {
      get
      {
        if (mapCursor == null)
        {
          mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.ZoomInCursor));
        }
        return mapCursor;
      }
    }

    /// <summary>
    /// called when the extent is finished
    /// </summary>
    protected override void extentFinished(MapControl mapControl, Extent extent)
    {
      var layers = new LayerCollection();
      main.GraphicsGroup.GetLayers(mapControl.LayerNodeStates, mapControl.MapInfo, extent, true, layers);
      foreach (var layer in layers)
      {
        if (layer is MapControlLayer selected && mapControl.Main.LayerSelection.SelectedLayers.Contains(selected))
        {
          zoomIn(selected, extent);
          return;
        }
      }
      // Reached only when no selected map control layer lies under the rectangle; if there is no
      // map control layer at all, nothing changes.
      foreach (var layer in layers)
      {
        if (layer is MapControlLayer selected)
        {
          zoomIn(selected, extent);
          return;
        }
      }
    }

    protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
    {
      var layers = new LayerCollection();
      main.GraphicsGroup.GetLayers(mapControl.LayerNodeStates, mapControl.MapInfo, mapControl.MapInfo.PixelToMap(mouseX, mouseY), layers);
      foreach (var layer in layers)
      {
        if (layer is MapControlLayer selected && mapControl.Main.LayerSelection.SelectedLayers.Contains(selected))
        {
          zoomIn(selected);
          return;
        }
      }
      foreach (var layer in layers)
      {
        if (layer is MapControlLayer selected)
        {
          zoomIn(selected);
          return;
        }
      }
    }

    private void zoomIn(MapControlLayer mapControlLayer, Extent extent)
    {
      // GetMapControlMapExtent turns the dragged map extent into the layer's own extent, which
      // becomes the new MapControlExtent; only the layer's draw phases are redrawn.
      mapControlLayer.SetMapControlExtentWithUndo(
        mapControlLayer.GetMapControlMapExtent(extent));
      main.RefreshMaps(mapControlLayer.UsedDrawPhases);
    }

    private void zoomIn(MapControlLayer mapControlLayer)
    {
      var newExtent = mapControlLayer.MapControlExtent;
      // Factor 0.5 on both axes, the reverse of the factor 2 used by MapControlLayerZoomOutTool;
      // unlike the rectangle path, this refreshes everything.
      newExtent.Expand(0.5, 0.5, true);
      mapControlLayer.SetMapControlExtentWithUndo(newExtent);
      main.RefreshMaps(MapRefresh.Everything);
    }
  }
}
