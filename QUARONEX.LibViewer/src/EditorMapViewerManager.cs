/*
 * Backs the single map shown in the editor form: the constructor builds the form and full root
 * layers with both a graphics group and a layer group, and gives its settings no layer cache
 * manager. View commands, messages and undo or redo state are forwarded to the form. The mouse
 * position is shown in the manager's spatial reference using the coordinate display settings.
 * Before closing, pending edits are handled first and an unsaved project is then saved through
 * SaveProject(false).
 */
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using Microsoft.Extensions.Logging;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer;

/// <summary>
/// Manages the viewing of a MapControl in the EditorForm.
/// This Manager ignores MapControlIndices other than 0.
/// </summary>
public class EditorMapViewerManager : GuiMapViewerManager
{
    private readonly EditorMapViewerForm form;

    /// <summary>
    /// The main form.
    /// </summary>
    public override Form Form => form;

    public MapControl MapControl => form.MapControl;


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="mapViewerName">The name of the MapViewer.</param>
    /// <param name="parentManager">The parent Manager.</param>
    public EditorMapViewerManager(string mapViewerName, MapViewerManager parentManager): base(
        new MapViewerManagerSettings(parentManager.AppConfig, parentManager, null, false, true, null, false, false, false), parentManager.LockObject)
    {
        form = new EditorMapViewerForm {Text = mapViewerName};
        // create root layer group
        InitializeRootLayers(new MapLayer(this), new MainGraphicsGroup(this), new MainLayerGroup(this));
        form.Init(this);
    }

    #region viewControl
    public override LastExtentCommand LastExtentCommand => form.lastExtentCommand;
    public override NextExtentCommand NextExtentCommand => form.nextExtentCommand;
    public override ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;
    public override void ShowMessage(string msg, int timeMs = 2000)
    {
        form.ShowMessage(msg, timeMs);
    }
    public override void SetUndoButtonEnabled(bool enabled, string tooltip)
    {
        form.undoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
    }
    public override void SetRedoButtonEnabled(bool enabled, string tooltip)
    {
        form.redoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
    }
    public override bool IsSingleMapViewer => true;

    public override void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
    {
        // No coordinate update is made while the map is being panned.
        if (mapControl.IsPanning)
            return;
        // The pixel position is converted to map units and paired with the manager's
        // SpatialReference so GetCoordinateString can apply CoordinateDisplayFormat and
        // CustomSpatRef to it.
        DPoint p = new(mapControl.MapInfo.DPixelToMap(e.X, e.Y), SpatialReference);
        form.toolStripStatusLabelXY.Text = MiscViewerHelpers.GetCoordinateString(p, ViewingSettings.CoordinateDisplayFormat, ViewingSettings.CustomSpatRef);
    }

    public override void SetActiveControl(MapControl control)
    {
        form.ActiveControl = control;
    }

    #endregion

    #region Project Handling
    public override bool AskSave()
    {
        // Edits are handled first; the project is considered only if that returned true, and the
        // result of SaveProject then replaces the answer. With no project or a saved project the
        // AskSaveEdits result is returned unchanged.
        bool res = AskSaveEdits();
        if (res && !CloseWithoutAsking && Project != null && !ProjectSaved)
        {
            res = SaveProject(false);
        }
        return res;
    }

    public override string ProjectExtension => ".xme";

    public override BaseProject CreateProject(string filepath)
    {
        return new SimpleEditorProject(this, filepath);
    }
    #endregion

    #region viewer control
    public override MapControl AddNewMapViewer()
    {
        // Only the form's one map control exists, so adding another is refused.
        throw new Exception("Cannot add new MapViewer!");
    }
    public override IMapControl? GetActiveMapControl()
    {
        return MapControl;
    }
    #endregion


}
