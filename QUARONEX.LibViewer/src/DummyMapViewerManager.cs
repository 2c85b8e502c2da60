/*
 * Runs map viewers without any window: map controls are created and tracked in memory, the active
 * control is only a field, and pyramid creation never asks the user. At most one
 * DummyPrintMapViewerManager is held as layout viewer; creating a new one or closing all viewers
 * closes the previous one first. CloseAllMapViewers raises CloseWithoutAsking for its whole run
 * and clears the active control when that control is closed.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace QUARONEX.LibViewer;

/// <summary>
/// A map viewer manager that has no main form. The first map control can be obtained using GetActiveMapControl().
/// </summary>
public class DummyMapViewerManager : MapViewerManager
{
    private MapControl? activeMapControl;
    private DummyPrintMapViewerManager? layoutViewerManager;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mapViewerManagerSettings">The MapViewerManagerSettings of this MapViewerManager.</param>
    public DummyMapViewerManager(MapViewerManagerSettings mapViewerManagerSettings)
        : base(mapViewerManagerSettings, new object())
    {
        InitializeRootLayers(new MapLayer(this), new MainGraphicsGroup(this), new MainLayerGroup(this));
    }

    public override void CloseAllMapViewers()
    {
        CloseWithoutAsking = true;
        try
        {
            if (layoutViewerManager != null)
            {
                layoutViewerManager.CloseMainForm();
                layoutViewerManager = null;
            }
            // A copy of the control list is iterated so OnMapClosed can change MapControls without
            // breaking the loop.
            foreach (var viewer in MapControls.OfType<MapControl>().ToArray())
            {
                if (viewer == activeMapControl)
                {
                    activeMapControl = null;
                }
                OnMapClosed(viewer);
            }

        }
        finally { CloseWithoutAsking = false; }
    }
    public override IAskToCreatePyramid GetAskToCreatePyramid(bool multiRasters)
    {
        // always create Pyramids using the default settings
        return new AlwaysCreatePyramid(PyramidOptions.Default, true);
    }
    public override IMapControl? GetActiveMapControl()
    {
        return activeMapControl;
    }
    public override void SetActiveControl(MapControl control)
    {
        activeMapControl = control;
    }

    public override bool IsSingleMapViewer => false;
    public override MapControl AddNewMapViewer()
    {
        // The new index is one above the highest MapControlIndex present, e.g. controls with
        // indices 1 and 3 give 4; with no controls the result is 1.
        int index = 0;
        foreach (var mcont in MapControls.OfType<MapControl>())
        {
            if (index < mcont.MapControlIndex)
            {
                index = mcont.MapControlIndex;
            }
        }
        index++;
        MapControl mapControl = new();
        mapControl.Init(this, null, null, null, null, "MapViewer " + index, index);
        AddMapControl(mapControl);
        return mapControl;
    }

    public override MapControl CreateEmptyMapViewer(int mapIndex)
    {
        MapControl mapControl = new();
        // Takes mapIndex as given and registers through AddMapControlInternal rather than
        // AddMapControl.
        mapControl.Init(this, null, null, null, null, "MapViewer " + mapIndex, mapIndex);
        AddMapControlInternal(mapControl);
        return mapControl;
    }
    public override bool CloseMainForm()
    {
        CloseAllMapViewers();
        // Always reports false once every viewer has been closed.
        return false;
    }

    public override MapViewerManager CreateLayoutViewer(string? printProject, bool showForm = true)
    {
        if (layoutViewerManager != null)
        {
            layoutViewerManager.CloseMainForm();
            layoutViewerManager = null;
        }
        layoutViewerManager = new DummyPrintMapViewerManager(this, printProject);
        return layoutViewerManager;
    }
}
