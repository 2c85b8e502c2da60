/*
 * Drives a single-map window that shows a diagram: the constructor builds the DiagramViewerForm, a
 * root layer named after the Diagram resource and an optional data layer group, then hands itself
 * to the form. Most overrides forward to the form's extent commands, status label, message area
 * and undo or redo buttons. When SetSelectedFeaturesLayer is set, each layer selection change here
 * is mirrored as a feature selection on that layer. Closing goes through AskSave, and
 * CloseWithoutAsking is raised only while the form's Close call runs.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using System.Linq;

namespace QUARONEX.LibViewer;

/// <summary>
/// Manages the viewing of a non geo spatial diagram.
/// </summary>
public class DiagramViewerManager : GuiMapViewerManager
{
    private readonly DiagramViewerForm form;
    private readonly bool showMouseCoordinate;
    private readonly bool xIsTime;
    /// <summary>
    /// Feature layer whose feature selection follows the layer selection here; while it is null,
    /// selection changes stay local to this viewer.
    /// </summary>
    public FeatureLayer? SetSelectedFeaturesLayer;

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
    public DiagramViewerManager(string mapViewerName, MapViewerManager parentManager, bool DataLayerGroup = false, bool showMouseCoordinate = false, bool xIsTime = false, string? helpTopic = null): 
        base(new MapViewerManagerSettings(parentManager.AppConfig, parentManager, parentManager.LayerCacheManager, false, false, null, true, false, false), parentManager.LockObject)
    {
        this.showMouseCoordinate = showMouseCoordinate;
        this.xIsTime= xIsTime;
        form = new DiagramViewerForm {Text = mapViewerName};
        // create root layer group
        MapLayer rootLayer = new(this);
        rootLayer.SetName(ResLibViewerStrings.Diagram);
        // The third root group is created only when DataLayerGroup is true, otherwise null is
        // passed in its place; the root layers exist before form.Init receives the manager.
        InitializeRootLayers(rootLayer, new MainGraphicsGroup(this), DataLayerGroup ? new MainLayerGroup(this) : null);
        form.Init(this, helpTopic);
    }
    protected override void layerSelectionChanged()
    {
        base.layerSelectionChanged();
        // Set Selection of other viewer too
        if (SetSelectedFeaturesLayer != null)
        {
            // create list of selection features.
            List<FeatureRow> selFeatures = new();
            foreach (BaseLayer layer in LayerSelection.Cast<BaseLayer>())
            {
                // A selected layer counts only if its Tag is a FeatureRow that is still valid and
                // belongs to the same FeatureTable as the target layer; e.g. three selected layers
                // tagged with two rows of that table and one row of another table yield two
                // features.
                if (layer.Tag is FeatureRow fr && fr.IsValid() && SetSelectedFeaturesLayer.FeatureTable == fr.FeatureTable)
                {
                    selFeatures.Add(fr);
                }
            }

            // select the features in the other viewer, or clear its selection if none are selected here
            if (selFeatures.Count > 0)
            {
                SetSelectedFeaturesLayer.SetFeatureSelection(false, false, selFeatures);
            }
            else
            {
                SetSelectedFeaturesLayer.ClearFeatureSelection();
            }
        }
    }

    #region viewControl
    public override LastExtentCommand LastExtentCommand => form.lastExtentCommand;
    public override NextExtentCommand NextExtentCommand => form.nextExtentCommand;
    public override ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;
    public override void ShowMessage(string msg, int timeMs = 2000)
    {
        form.ShowMessage(msg, timeMs);
    }
    public override bool IsSingleMapViewer => true;

    public override void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
    {
        // The status label is left untouched unless showMouseCoordinate was passed to the
        // constructor.
        if (showMouseCoordinate)
        {
            try
            {
                if (xIsTime)
                {
                    // With xIsTime the map X value is turned into a date and time by
                    // CoordinateAxisXTimeLayer.GetDateTime; .FFF shows milliseconds with trailing
                    // zeros dropped, and Y is printed with up to two decimals.
                    form.toolStripStatusLabelXY.Text = $"{CoordinateAxisXTimeLayer.GetDateTime(mapControl.MapInfo.PixelToMapX(e.X)):yyyy-MM-dd HH:mm:ss.FFF}  {mapControl.MapInfo.PixelToMapY(e.Y):0.##}";
                }
                else
                {
                    form.toolStripStatusLabelXY.Text = $"{mapControl.MapInfo.PixelToMapX(e.X):0.##}  {mapControl.MapInfo.PixelToMapY(e.Y):0.##}";
                }
            }
            catch (Exception ex)
            {
                // An exception from the conversion or formatting is logged as a warning and shown
                // briefly through ShowMessage instead of leaving the mouse handler.
                GlobalLog.LogWarning(ex);
                ShowMessage(ex.Message);
            }
        }
    }

    public override void SetActiveControl(MapControl control)
    {
        form.ActiveControl = control;
    }

    #endregion

    #region viewer control
    public override MapControl AddNewMapViewer()
    {
        // This viewer has exactly one map control, so adding another is refused with an exception.
        throw new Exception("Cannot add new MapViewer!");
    }
    public override IMapControl? GetActiveMapControl()
    {
        return form.MapControl;
    }
    #endregion

    #region Project Handling
    public override bool AskSave()
    {
        // Returns false without asking while closing is already under way, when there is no
        // project or when it is saved; otherwise the answer of AskSaveProject is returned.
        return !CloseWithoutAsking && Project != null && !ProjectSaved && AskSaveProject();
    }

    public override bool CloseMainForm()
    {
        bool res = AskSave();
        if (!res)
        {
            // While the form closes, CloseWithoutAsking makes AskSave return false at once, so the
            // user is not asked a second time; the finally block resets the flag even if Close
            // throws.
            CloseWithoutAsking = true;
            try
            {
                form.Close();
            }
            finally { CloseWithoutAsking = false; }
        }
        return res;
    }
    public override string ProjectExtension => ".xmd";

    public override BaseProject CreateProject(string filepath)
    {
        return new DiagramProject(this, filepath);
    }
    #endregion

    public override void SetUndoButtonEnabled(bool enabled, string tooltip)
    {
        // When the form has no undo or redo command these calls do nothing.
        form.undoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
    }
    public override void SetRedoButtonEnabled(bool enabled, string tooltip)
    {
        form.redoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
    }
    public void DisableAxisRatioChangeButtons()
    {
        form.DisableAxisRatioChanges();
    }


}
