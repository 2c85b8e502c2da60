using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Rendering.Printing;
using QUARONEX.LibViewer.Settings;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer;

/// <summary>
/// A dummy map viewer manager that layouts the map.
/// </summary>
public class DummyPrintMapViewerManager : MapViewerManager
{
    private readonly MapControl mapControl;

    public DummyPrintMapViewerManager(MapViewerManager parentManager, string? printProject)
        : base(new MapViewerManagerSettings(parentManager.AppConfig, parentManager, parentManager.LayerCacheManager, false, false, null, true, false, true), parentManager.LockObject)
    {
        // The layout has no main data layer group, so null is passed.
        InitializeRootLayers(new LayoutLayer(this), new MainGraphicsGroup(this), null);

        mapControl = new MapControl();
        mapControl.Init(this, null, null, null, null, "LayoutViewer", 0);
        AddMapControl(mapControl);

        // do not update, only if there are layers in the project
        if (!string.IsNullOrEmpty(printProject))
        {
            // The loaded project is reset after the selected feature attributes are applied, so
            // that this applying does not count as an unsaved change.
            LoadProject(printProject!);
            // apply the current attributes of the selected feature to the map text layer 
            MapPrintHelpers.ApplySelectedFeatureAttributes(this);
            ResetProject(true);
        }
        // The view is zoomed to full extent even without a project, and the extent queue is
        // cleared so that no back step leads to the initial extent.
        ZoomToFullExtent(mapControl);
        ResetExtentQueue();
    }
    public override IAskToCreatePyramid GetAskToCreatePyramid(bool multiRasters)
    {
        // always create Pyramids using the default settings
        return new AlwaysCreatePyramid(PyramidOptions.Default, true);
    }

    public override IMapControl GetActiveMapControl()
    {
        return mapControl;
    }
    public override bool CloseMainForm()
    {
        CloseAllMapViewers();
        return false;
    }

    public override string ProjectExtension => ".xmt";

    public override BaseProject CreateProject(string filepath)
    {
        return new PrintProject(this, filepath);
    }

}
