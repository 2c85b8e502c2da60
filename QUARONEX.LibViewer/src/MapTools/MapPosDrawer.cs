/*
 * Mirrors the multi-profile viewer's mouse position on the main map as a big cross, and recenters
 * the main map when that viewer asks for it. The constructor adds the cross element to the main
 * map's graphics and subscribes to the viewer's mouse-move, center-map and form-closed events.
 * Closing the viewer's form undoes each of these. Mouse moves set or clear the cross geometry and
 * then redraw map graphics. Center requests reproject the point into the map's spatial reference
 * when the two references differ and can be transformed.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Extensions;
using QUARONEX.LibViewer.GraphicElements;

namespace QUARONEX.LibViewer.MapTools;

public class MapPosDrawer
{
    private readonly MapViewerManager main;
    private readonly MultiProfileViewerManager multiProfileViewerManager;
    private readonly ShapeElement worldCrossElement;

    public MapPosDrawer(MapViewerManager main, MultiProfileViewerManager multiProfileViewerManager)
    {
        this.main = main;
        this.multiProfileViewerManager = multiProfileViewerManager;
        // The cross starts with no geometry, so nothing is drawn until the first mouse move
        // supplies a point.
        worldCrossElement = new ShapeElement("MultiProfilePosition", null, main.ViewingSettings.BigCrossSymbology);
        this.main.GraphicElements.Add(worldCrossElement);
        this.multiProfileViewerManager.MouseMoveEvent += form_MouseMoveEvent;
        this.multiProfileViewerManager.CenterMapEvent += form_CenterMapEvent;
        this.multiProfileViewerManager.Form.FormClosed += form_Closed;
        // This runs after the handlers are attached, so any command state it recomputes already
        // sees the new CenterMapEvent listener.
        multiProfileViewerManager.UpdateMapCommands();
    }

    /// <summary>
    /// Undoes every subscription and the graphic added in the constructor, then redraws so the
    /// cross vanishes from the map.
    /// </summary>
    void form_Closed(object sender, FormClosedEventArgs e)
    {
        multiProfileViewerManager.MouseMoveEvent -= form_MouseMoveEvent;
        multiProfileViewerManager.CenterMapEvent -= form_CenterMapEvent;
        multiProfileViewerManager.Form.FormClosed -= form_Closed;
        main.GraphicElements.Remove(worldCrossElement);
        main.RefreshMaps(MapRefresh.Graphics);
    }

    void form_MouseMoveEvent(object sender, DPoint mapPosition)
    {
        // A null point, or one whose spatial reference differs from the map's and can be
        // transformed, hides the cross instead of reprojecting it, unlike the center handler
        // below.
        if (mapPosition != null && SpatRefHelpers.IsEqualOrCannotTransform(main.SpatialReference, mapPosition.SpatRef))
            worldCrossElement.geometry = mapPosition;
        else
            worldCrossElement.geometry = null;
        // Redraws even when the geometry was cleared, so a stale cross disappears.
        main.RefreshMaps(MapRefresh.Graphics);
    }

    void form_CenterMapEvent(object sender, DPoint mapPosition)
    {
        if (mapPosition != null)
        {
            var position = mapPosition.Vec2;
            if (!SpatRefHelpers.IsEqualOrCannotTransform(main.SpatialReference, mapPosition.SpatRef))
            {
                // The transform is disposed when this block ends, right after the single point is
                // converted.
                using var reprojectionTransform = SpatRefHelpers.GetReprojectionTransform(mapPosition.SpatRef, main.SpatialReference);
                position = reprojectionTransform.Transform(position);
            }
            main.CenterMapAt(position);
        }
    }
}
