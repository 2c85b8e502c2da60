/*
 * A map tool that turns a left click on a profile map control into a recenter request. The click's
 * pixel X becomes a map X, and the tool hands it to the MultiProfileViewerManager, which centers
 * the linked map at that profile position. The tool is available, visible and enabled only when
 * main is such a manager and something listens for its center-map event.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibViewer.MapTools;

public class MultiProfileCenterMapAtTool : BaseTool
{
    public MultiProfileCenterMapAtTool(MapViewerManager _main, bool arrangeable,
        ToolStripItem _button, ToolStripMenuItem _menuItem,
        Cursor? mapCursor = null)
        : base(_main, ResLibViewerStrings.CenterMap, ResLibViewerImages.zoom_region, arrangeable, _button, _menuItem, false)
    {
        if (mapCursor == null)
        {
            MapCursor = Cursors.Cross; // do not use Cursors.Handcursor, because of different behavior
        }
        else
        {
            MapCursor = mapCursor;
        }
    }

    public override Cursor MapCursor { get; }

    protected override void DeactivateInternal()
    {
        base.DeactivateInternal();
        main.RefreshMaps(MapRefresh.Graphics);
    }

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
        base.OnMouseDown(mapControl, e);

        if (e.Button == MouseButtons.Left)
        {
            if (main is MultiProfileViewerManager multiProfileViewerManager)
            {
                // Only the horizontal pixel coordinate is converted; the vertical click position
                // is ignored.
                var mapX = mapControl.MapInfo.PixelToMapX(e.X);
                multiProfileViewerManager.CenterMapAtProfilePosition(mapX);
            }
        }
    }

    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);
        // These three flags replace the base results, and licensed keeps the base value. A plain
        // MapViewerManager, or a profile manager with no center-map listener, disables the tool.
        available = visible = enabled = main is MultiProfileViewerManager mpvm && mpvm.HasCenterMapEventListener;
    }
}
