/*
 * Places, drags and removes viewshed point layers on the 2D map. A click on an adjustable viewshed
 * point selects it and starts dragging, and a right click on one removes it. A click on empty
 * space creates a new point layer at eye height relative to ground. While a layer is held in
 * movingPointLayer, mouse movement moves its geometry to the snapped cursor. Activation and
 * deactivation refresh view-dependent streaming in the 3D viewer and add or remove the snap
 * elements. In the 3D viewer the tool only changes the cursor over adjustable viewshed points.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using SharpGen.Runtime.Win32;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using Color = System.Drawing.Color;

namespace QUARONEX.LibViewer.MapTools;

public partial class GraphicsViewShedTool : BaseTool
{
    /// <summary>
    /// The layer being dragged, or null when nothing is dragged; OnMouseMove moves its geometry.
    /// </summary>
    private PointLayer movingPointLayer = null!;
    /// <summary>
    /// Geometry and original geometry of the dragged layer as they were when the drag started.
    /// </summary>
    private DGeometry oldGeometry = null!;
    private DGeometry oldOrigGeometry = null!;
    private readonly SnapElementsHelper snapElementsHelper;

    public GraphicsViewShedTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.AddViewShedPoint, ResLibViewerImages.AddViewShedPoint,
            arrangeable, _button, _menuItem, true, "ViewshedVisualization", "BasicGraphicsEditTools")
    {
        Category = ResLibViewerStrings.Create_ViewShed;
        snapElementsHelper = new(_main);
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        updateUseViewDependentStreaming();
        snapElementsHelper.AddElements();
    }

    protected override void DeactivateInternal()
    {
        base.DeactivateInternal();
        updateUseViewDependentStreaming();
        snapElementsHelper.RemoveElements();
    }

    /// <summary>
    /// Called after both activation and deactivation; it does nothing when no 3D viewer is open.
    /// </summary>
    private void updateUseViewDependentStreaming()
    {
        if (main.Is3dViewerOpen)
        {
            main.View3dExtension!.Session.UpdateUseViewDependentStreaming();
            main.View3dExtension.Session.Streaming.RequestResources();
        }
    }

    public override Cursor MapCursor => Cursors.Cross;

    protected bool snap(MapControl mapControl, DVector2 pos, out DVector2 snapPos)
        => SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
            true, snapElementsHelper, out snapPos);

    /// <summary>
    /// The click position is snapped before the hit test, so a point is found under the snapped
    /// position, not the raw cursor.
    /// </summary>
    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
        DVector2 snapMousePos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
        snap(mapControl, snapMousePos, out snapMousePos);
        PointLayer pl = GetPointLayerAt(snapMousePos, mapControl);
        if (pl != null)
        {
            // A hit on a non-adjustable point ends the click, so no new layer is created over it.
            if (!pl.IsLayerAdjustable)
                return;
            
            if (e.Button == MouseButtons.Right)
            {
                main.RemoveLayers(pl);
                return;
            }
            movingPointLayer = pl;
            oldGeometry = movingPointLayer.Geometry!;
            oldOrigGeometry = movingPointLayer.OrigGeometry!;
            if (!movingPointLayer.IsSelected)
            {
                main.LayerSelection.SetSelectedLayer(movingPointLayer);
            }
        }
        else
        {
            // A new layer is also created on a right click, but dragging only starts when the left
            // button is still held at that moment.
            PointLayer? pl2 = AddNewLayer(main, snapMousePos, main.ViewingSettings.EyeHeight, true, true, true);
            if (pl2 != null && Control.MouseButtons.HasFlag(MouseButtons.Left))
            {
                movingPointLayer = pl2;
                oldGeometry = movingPointLayer.Geometry!;
                oldOrigGeometry = movingPointLayer.OrigGeometry!;
                if (!movingPointLayer.IsSelected)
                {
                    main.LayerSelection.SetSelectedLayer(movingPointLayer);
                }
            }
        }
    }

    /// <summary>
    /// The shown viewshed point layer whose point lies within the snap distance of pos, or null.
    /// </summary>
    private PointLayer? GetPointLayerAt(DVector2 pos, MapControl mapControl)
    {
        // Hit tolerance in map units is the snap distance in pixels times the cell size. Example:
        // 10 px at 0.5 units per pixel gives 5.
        double maxDist = main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;
        // With multiple cursors shown, the combined check states decide visibility; otherwise the
        // states of this map control do.
        ILayerCheckStateProvider checkStates = main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
        // The first match in AllLayers order is returned when points overlap.
        return main.AllLayers.OfType<PointLayer>().FirstOrDefault(l => l.UseForViewShed && checkStates.IsFullyChecked(l) && l.Geometry != null && l.Geometry.HitTest(pos, maxDist));
    }

    /// <summary>
    /// Returns null and adds nothing when the suggested name is null or empty.
    /// </summary>
    public static PointLayer? AddNewLayer(MapViewerManager main, DVector2 pos, double height, bool relativeHeight, bool enableViewShed, bool allowNamePrompt)
    {
        string name = ResLibViewerStrings.ViewShedPoint;
        name = main.SuggestLayerName(name, allowNamePrompt);
        if (!string.IsNullOrEmpty(name))
        {
            // Checked before the new layer is added, so it tells whether a viewshed point already
            // existed.
            bool useViewShed = main.AllLayers.Any(l => l is PointLayer { UseForViewShed: true });
            PointLayer layer = new PointLayer(main, name, new DPoint(pos, main.SpatialReference), main.GraphicsSymbology.ViewshedPointSymbology.Create())
                { IsZAware = true, UseForViewShed = true, RelativeHeights = relativeHeight, Height = height };
            main.AddLayers(layer);
            // Only the first viewshed point turns on the viewshed on every map control.
            if (enableViewShed && !useViewShed)
            {
                foreach (MapControl m in main.MapControls.OfType<MapControl>())
                {
                    m.SetViewShed(true);
                }
            }
            return layer;
        }
        return null;
    }

    public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
    {
        if (movingPointLayer != null)
        {
            // Clearing the geometry before snapping means the dragged point is not present while
            // the snap position is sought.
            movingPointLayer.Geometry = null;
        }
        DVector2 snapMousePos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
        snap(mapControl, snapMousePos, out snapMousePos);
        if (movingPointLayer != null)
        {
            main.SetMapCursor(Cursors.SizeAll);
            movingPointLayer.Geometry = new DPoint(snapMousePos, main.SpatialReference);
            // Redraws only the draw phases the dragged layer uses.
            main.RefreshMaps(movingPointLayer.UsedDrawPhases);
        }
        else
        {
            // Without a drag, the cursor shows whether a press here would grab an adjustable
            // viewshed point.
            PointLayer? pl = GetPointLayerAt(snapMousePos, mapControl);
            if (pl is { IsLayerAdjustable: true })
                main.SetMapCursor(Cursors.SizeAll);
            else main.SetMapCursor(MapCursor);
        }
    }

    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete)
        {
            e.Handled = true;
            main.LayerSelection.RemoveSelected(true);
        }
        else base.OnKeyDown(mapControl, e);
    }

    private IMovable? movedObj;

    public override bool IsMovingObject(ViewerControl viewer) => movedObj != null;

    public override void OnMouseHover(ViewerControl viewer, MouseEventArgs e)
    {
        if (movedObj == null)
        {
            // Uses an approximate intersection under the mouse to find the layer being hovered in
            // 3D.
            BaseLayer? hitLayer = viewer.Session.UserInput.getObjectAt(e.Location, IntersectMode.Approx, out DRay _, out IntersectInformation _);
            main.SetMapCursor(hitLayer is PointLayer { UseForViewShed: true, IsLayerAdjustable: true } ? Cursors.SizeAll : MapCursor);
        }
    }

    /// <summary>
    /// Ends a 3D move by clearing the moved object and restoring the tool cursor.
    /// </summary>
    public override void OnMainButtonUp(ViewerControl viewer, in DRay ray, in System.Drawing.Point? mousePos)
    {
        if (movedObj != null)
        {
            movedObj = null;
            main.SetMapCursor(MapCursor);
        }
    }


}
