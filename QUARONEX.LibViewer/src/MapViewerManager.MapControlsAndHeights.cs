/*
 * Routes file drops and dragged tree-node XML into project, layout or layer loading. It also
 * decides whether closing a map control or the application may proceed, and tears the whole
 * project down when the last map control closes. Panning is mirrored across linked non-overview
 * map controls. Heights are read from the DEM layers, which are tried in DemLayers order with the
 * first valid bilinear sample winning. A DEM mosaic is built and cached per spatial reference.
 * Undo/redo and the docked layer properties form are wrapped here too, with tree and drawing
 * updates bracketed by BeginTreeUpdate/EndTreeUpdate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer;
/// <summary>
///     Core class for map behaviors that are not linked to a specific MapControl
/// </summary>
public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons, ICanUndoRedo, IDisposable
{

    #region AddLayerDrop

    /// <summary>
    ///     Load the layer(s) from fileDropData
    /// </summary>
    private void AddLayerDrop(string[] fileDropData)
    {
        // With no DropSettings the drop is ignored entirely, before any logger is created.
        if (DropSettings == null)
        {
            return;
        }

        // Errors from any branch of the drop are collected in this logger and reported once in the
        // finally block, so a failing drop never throws to the caller.
        ImportErrorLogger dropLogger = new ImportErrorLogger();
        try
        {
            // Both project branches require exactly one file, so a multi-file drop always goes to
            // the layer branch. Extensions are matched case-insensitively against the end of the
            // path.
            if (fileDropData != null && fileDropData.Length > 0)
            {
                //Projects?
                if (DropSettings.AllowDropProject && fileDropData.Length == 1 &&
                    ReadableProjectExtensions.Any(p => fileDropData[0].EndsWith(p.Item1, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // AskSave returns true to cancel, so the project is loaded only when the user
                    // did not cancel. A LoadProject failure goes to GlobalLog directly, not to the
                    // drop logger.
                    if (!AskSave())
                    {
                        try
                        {
                            LoadProject(fileDropData[0]);
                        }
                        catch (Exception e)
                        {
                            GlobalLog.LogError(e);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(LayoutProjectExtension)
                    && DropSettings.AllowDropProject
                    && fileDropData.Length == 1
                    && fileDropData[0].EndsWith(LayoutProjectExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Layout files need the Printing extension; without it only a warning is shown
                    // and nothing is loaded.
                    if (AppConfig.IsExtensionEnabled("Printing"))
                    {
                        CreateLayoutViewer(fileDropData[0], true);
                    }
                    else
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Required_Extension + ": " + ResLibViewerStrings.Map_Layout, ResLibViewerStrings.Required_Extension, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    }
                }
                else //Layers?
                {
                    // Any single file that matched no project extension lands here too, including
                    // a project file when AllowDropProject is false. If AllowDropLayer is false,
                    // the drop does nothing.
                    if (DropSettings.AllowDropLayer)
                    {
                        AddLayersFromFile(LoadLayerMode.All, fileDropData);
                    }
                }
            }
        }
        catch (Exception e1)
        {
            dropLogger.LogException(e1);
        }
        finally
        {
            dropLogger.GlobalLogErrorIfAny();
        }
    }

    #endregion

    #region DropLayerDrop

    /// <summary>
    ///     Load the layer(s) from draggedNodesXml
    /// </summary>
    private void DropLayerDrop(string draggedNodesXml)
    {
        ImportErrorLogger dropLogger = new ImportErrorLogger();
        try
        {
            // Imported layers are reprojected to the data layer spatial reference, and no default
            // spatial reference is assumed for layers that lack one.
            LayerExportImportSettings settings = new LayerExportImportSettings(this, Path.GetTempPath(), false, true, true)
            {
                DefaultSpatRef = null,
                TargetSpatRef = DataLayerSpatialReference,
                Version = ApplicationInfo.Version
            };
            XmlDocument doc = XmlHelper.CreateEmptyDoc();
            // Malformed XML throws here and is reported through dropLogger.
            doc.InnerXml = draggedNodesXml;
            // The XML must have a NodeTags root; without it nothing is imported or added. Each
            // child node is imported with its sublayers into the shared dropLayers list.
            XmlNode nodeTagsNode = doc.SelectSingleNode("NodeTags");
            List<BaseLayer> dropLayers = new List<BaseLayer>();
            if (nodeTagsNode != null)
            {
                foreach (XmlNode xNode in nodeTagsNode.ChildNodes)
                {
                    BaseProject.ImportLayersAndSubLayers(settings, xNode, dropLayers, null, null, null, dropLogger);
                }
                // All imported layers are added in one AddLayers call after the loop, rather than
                // one call per node.
                AddLayers(dropLayers.ToArray());
            }
        }
        catch (Exception e1)
        {
            dropLogger.LogException(e1);
        }
        finally
        {
            dropLogger.GlobalLogErrorIfAny();
        }
    }

    #endregion

    #region OnMapClosing

    /// <summary>
    /// With CloseWithoutAsking set, closing is never cancelled here. Without the AddData extension,
    /// it is always cancelled. A control that cannot be closed gets a warning and stays open. The
    /// save prompt appears only when the closing control is the last registered one; closing one of
    /// several, or an unregistered control, proceeds without a prompt.
    /// </summary>
    public void OnMapClosing(IMapControl mapControl, CancelEventArgs e)
    {
        if (CloseWithoutAsking == false)
        {
            if (!AppConfig.IsExtensionEnabled("AddData")) //don't allow to close
            {
                e.Cancel = true;
            }
            else
            {
                if (!mapControl.CanBeClosed)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Cannot_close_MapViewer_because_it_is_being_used, ResLibViewerStrings.Close, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    e.Cancel = true;
                }
                else
                {
                    if (mapControls.Contains(mapControl))
                    {
                        if (mapControls.Count == 1)
                        {
                            e.Cancel = AskSave();
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region AskSave

    /// <summary>
    /// Returns true when closing must be cancelled. Pending edits are asked about first, and
    /// AskSaveEdits runs even with CloseWithoutAsking. The unsaved-project prompt runs only if that
    /// did not cancel. The layout manager's main form may still cancel after that. GPS is stopped
    /// only when nothing cancelled.
    /// </summary>
    public virtual bool AskSave()
    {
        bool cancel = AskSaveEdits();
        if (CloseWithoutAsking == false && cancel == false)
        {
            if (ProjectSaved == false)
            {
                cancel = AskSaveProject();
            }
        }
        MapViewerManager layoutManager = GetLayoutManager();
        if (!cancel && layoutManager != null)
        {
            cancel = layoutManager.CloseMainForm();
        }

        if (!cancel && GpsDevice != null && GpsDevice.IsActive)
        {
            GpsDevice.StopGps();
        }
        return cancel;
    }

    #endregion

    #region OnClosing

    public void OnClosing(CancelEventArgs e)
    {
        // A close that another handler already cancelled is left cancelled without prompting the
        // user.
        if (!e.Cancel)
        {
            e.Cancel = AskSave();
        }
    }

    #endregion

    #region BeginTreeUpdate

    public void BeginTreeUpdate()
    {
        // The finally block makes the tree views' BeginUpdate run even if SuspendDrawing throws.
        // Every call must be paired with EndTreeUpdate.
        try
        {
            SuspendDrawing();
        }
        finally
        {
            foreach (IMapControl mapControl in MapControls)
            {
                // A map control may have no tree view, hence the null-conditional call.
                mapControl.TreeViewAdv?.BeginUpdate();
            }
        }
    }

    #endregion

    #region EndTreeUpdate

    public void EndTreeUpdate()
    {
        // Tree views end their update first, and drawing resumes in the finally block even if a
        // tree view throws, reversing the order of BeginTreeUpdate.
        try
        {
            foreach (IMapControl mapControl in MapControls)
            {
                mapControl.TreeViewAdv?.EndUpdate();
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }
    #endregion

    #region RecentProjects

    public List<string> GetRecentProjects(bool onlyExisting)
    {
        List<string> recentProjects = new List<string>();
        // A missing list file yields an empty list.
        if (File.Exists(RecentProjectsListFile))
        {
            try
            {
                XmlDocument doc = XmlHelper.LoadFromFile(RecentProjectsListFile, out ExportImportSettings settings);
                // Paths are returned in file order. With onlyExisting, entries whose file no
                // longer exists are dropped.
                foreach (XmlNode node in doc.SelectNodes("Recent/Project"))
                {
                    string file = null;
                    if (XmlHelper.TryGetValueFromXml(settings, node, ref file, null))
                    {
                        if (!onlyExisting || File.Exists(file))
                        {
                            recentProjects.Add(file);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Any read or parse error is logged only as a warning, and the entries collected
                // before the error are still returned.
                GlobalLog.LogWarning(e1);
            }
        }
        return recentProjects;
    }

    #endregion

    #region OpenRecentProject

    public virtual bool OpenRecentProject(bool hideNotShowAgain, int tab)
    {
        bool opened = false;
        // The dialog offers the local and central project directories, plus a ProjectTemplates
        // folder under both the user folder and the program folder.
        OpenProjectForm dlg = new OpenProjectForm(ResLibViewerStrings.Open_Project, this, OtherSettings.LocalProjectsDirectory, OtherSettings.CentralProjectsDirectory,
            new List<string> {
                Path.Combine(AppConfig.UserFolderPath, "ProjectTemplates"),
                Path.Combine(MiscHelpers.ProgramFolder, "ProjectTemplates")
            },
            !hideNotShowAgain, AppConfig.StartSplashPath, tab, true, null);
        if (GuiHelpers.ShowDialogEx(dlg) == DialogResult.OK && dlg.SelectedObject != null) //Means select
        {
            // For a missing file the user is warned and the dialog is shown again. The result of
            // that new dialog is returned as is, and the new call handles its own DoNotShowAgain.
            if (!File.Exists(dlg.SelectedObject))
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Project_file_0_can_not_be_found, dlg.SelectedObject), ResLibViewerStrings.Open_Project, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return OpenRecentProject(hideNotShowAgain, tab);
            }

            // Loading happens only if AskSave did not cancel. A load failure is logged and leaves
            // opened false.
            if (!AskSave())
            {
                try
                {
                    LoadProject(dlg.SelectedObject);
                    opened = true;
                }
                catch (Exception e)
                {
                    GlobalLog.LogError(e);
                }
            }
        }
        // The do-not-show-again choice is stored even when the dialog was cancelled.
        if (dlg.DoNotShowAgain)
        {
            OtherSettings.ShowRecentProjects = false;
        }
        return opened;
    }

    #endregion

    #region MapControlClosed

    /// <summary>
    ///     when the map control is closed.  This is when the form was closed,
    ///     the windows is no longer visible with recreate flag set
    /// </summary>
    public virtual void OnMapClosed(IMapControl mapControl)
    {
        // Unregistered controls skip all teardown, but map commands are still updated at the end.
        if (mapControls.Contains(mapControl))
        {
            MapControlClosedEvent?.Invoke(this, mapControl);
            // In single-viewer mode the control is kept for reuse and only its layer node states
            // are cleared; otherwise it unloads itself.
            if (IsSingleMapViewer)
            {
                mapControl.LayerNodeStates.ClearStates();
            }
            else
            {
                mapControl.UnLoadInternal();
            }

            // The count is checked before the control is removed, so a value of 1 means the
            // closing control is the last one and the whole project is reset.
            if (mapControls.Count == 1) //Means Last MapControl Remains
            {
                // Tree updates and drawing stay suspended while every layer is removed, and
                // EndTreeUpdate runs in the finally block even if a removal throws.
                BeginTreeUpdate();
                try
                {
                    // All layers and their sublayers from both groups are collected first, so
                    // removing them cannot disturb the SubNodes enumeration. Removal then walks
                    // the list from its end.
                    List<BaseLayer> layersToRemove = new List<BaseLayer>();
                    if (GraphicsGroup != null)
                    {
                        foreach (BaseLayer layer in GraphicsGroup.SubNodes)
                        {
                            layersToRemove.AddRange(layer.NodeAndSubNodes);
                        }                       
                    }
                    if (LayerGroup != null)
                    {
                        foreach (BaseLayer layer in LayerGroup.SubNodes)
                        {
                            layersToRemove.AddRange(layer.NodeAndSubNodes);
                        }
                    }
                    for (int i = layersToRemove.Count - 1; i > -1; i--) //backwards
                    {
                        layersToRemove[i].RemoveLayerInternal();
                    }
                }
                finally
                {
                    EndTreeUpdate();
                }

                // Open property and symbology forms are closed so they stop showing layers of the
                // discarded project.
                if (form_selectedLayerProperties != null)
                {
                    form_selectedLayerProperties.Close();
                }
                if (form_graphicsSymbology != null)
                {
                    form_graphicsSymbology.Close();
                }

                // Window layouts, undo history, project state, working units, 3D state and the
                // spatial reference are all cleared, so a new project starts with no leftovers.
                SavedWindowLayouts.Clear();
                UndoRedoManager.ClearUndoRedos();
                ResetProject(true);
                WorkingUnitSettings = null;
                View3dExtension?.ResetLayerStates();
                View3dExtension?.ResetProperties();
                RootLayer.ResetProject();
                SetSpatialReferenceInternal(null, false);
                OnProjectChanged();

                // Listeners of the all-closed event see the project already reset.
                AllMapControlsClosedEvent?.Invoke(this);
            }
            // Extent history entries of the closed control are dropped from both the back and
            // forward lists on every close, not only the last one.
            if (mapControl is MapControl extMapControl)
            {
                removeMapExtentsForMapControl(extMapControl, prevExtents);
                removeMapExtentsForMapControl(extMapControl, nextExtents);
            }
            OnExtentQueueChanged();

            if (!IsSingleMapViewer)
            {
                // In single-viewer mode the control stays in the list for reuse.
                mapControls.Remove(mapControl);
                if (mapControls.Count == 1)
                {
                    //disable the main mode dockable form close so we can stay open during closing of the child map viewer
                    if (mapControls.First().FindForm() is DockableWindow dockableWindow)
                    {
                        dockableWindow.HideOnClose = false;
                    }
                }
            }
            // The project-changed notification is raised for every registered close, even after
            // the last-control path already raised it once.
            OnProjectChanged();
            ProjectWasChanged();
        }
        UpdateMapCommands();
    }

    #endregion

    #region OnMapExtentChanged

    /// <summary>
    /// Overview controls redraw their graphics so they can show the new extent. The control that
    /// raised the change is skipped, and with a null argument every overview redraws.
    /// </summary>
    public void OnMapExtentChanged(MapControl? changedMapControl)
    {
        //update overview controls
        foreach (MapControl mapControl in mapControls.OfType<MapControl>())
        {
            if (mapControl.IsOverview && mapControl != changedMapControl)
            {
                mapControl.RefreshMap(MapRefresh.Graphics);
            }
        }
    }

    private static void removeMapExtentsForMapControl(MapControl mapControl, LinkedList<MapExtentEntry> list)
    {
        // The next node is read before Remove because removing a node detaches it from the list.
        // This keeps the single forward pass valid.
        for (LinkedListNode<MapExtentEntry> current = list.First; current != null;)
        {
            LinkedListNode<MapExtentEntry> next = current.Next;
            if (current.Value.MapControl == mapControl)
            {
                list.Remove(current);
            }
            current = next;
        }
    }
    #endregion

    #region MapPanning

    /// <summary>
    /// When maps are linked and the panning control is not an overview, every non-overview control
    /// pans together. Otherwise only the given control pans. StopPanning and SetPanShift follow the
    /// same rule.
    /// </summary>
    public void StartPanning(MapControl mapControl)
    {
        if (MapControlsLinked && !mapControl.IsOverview)
        {
            foreach (MapControl mc in mapControls.OfType<MapControl>())
            {
                if (!mc.IsOverview)
                {
                    mc.StartPanning();
                }
            }
        }
        else
        {
            mapControl.StartPanning();
        }
    }

    public void StopPanning(MapControl mapControl)
    {
        if (MapControlsLinked && !mapControl.IsOverview)
        {
            foreach (MapControl mc in mapControls.OfType<MapControl>())
            {
                if (!mc.IsOverview)
                {
                    mc.StopPanning();
                }
            }
        }
        else
        {
            mapControl.StopPanning();
        }
        RefreshMaps(MapRefresh.Nothing);
    }

    public void SetPanShift(MapControl mapControl, int shiftX, int shiftY)
    {
        if (MapControlsLinked && !mapControl.IsOverview)
        {
            foreach (MapControl mc in mapControls.OfType<MapControl>())
            {
                if (!mc.IsOverview)
                {
                    // The pixel shift is scaled by the cell-size ratio so that every linked map
                    // moves the same map distance. Example: 10 px on a control with cell size 2
                    // gives 10*2/4 = 5 px on a control with cell size 4. The int cast truncates
                    // toward zero, so 7*2/4 = 3.5 becomes 3. The panning control itself gets ratio
                    // 1.
                    mc.SetPanShift(
                        (int)(shiftX * mapControl.MapInfo.CellSize.X / mc.MapInfo.CellSize.X),
                        (int)(shiftY * mapControl.MapInfo.CellSize.Y / mc.MapInfo.CellSize.Y));
                }
            }
        }
        else
        {
            mapControl.SetPanShift(shiftX, shiftY);
        }
    }

    #endregion

    #region GetActiveOrFirstMapControl

    /// <summary>
    /// Returns the active map control, if any, otherwise the first map control.   Null only it mapcontrol count is zero.
    /// </summary>
    public MapControl? GetActiveOrFirstMapControl()
    {
        // mapControls may hold IMapControl entries that are not MapControl, so null is also
        // returned when none of them is a MapControl.
        if (mapControls.Count == 0)
        {
            return null;
        }

        MapControl? mapControl = GetActiveMapControl() as MapControl;
        if (mapControl!=null)
        {
            return mapControl;
        }

        return mapControls.OfType<MapControl>().FirstOrDefault();
    }

    /// <summary>
    /// Returns the active linked map control, if any, otherwise the non-overview map control.  Null if there are none.
    /// </summary>
    public MapControl? GetActiveOrFirstLinkedMapControl()
    {
        if (mapControls.Count == 0)
        {
            return null;
        }

        // The active control is returned even when it is an overview. Otherwise the first
        // non-overview control is returned, and as a last resort the first MapControl, which may
        // be an overview.
        MapControl? mapControl = GetActiveMapControl() as MapControl;
        if (mapControl != null)
        {
            return mapControl;
        }

        foreach (MapControl mc in mapControls.OfType<MapControl>())
        {
            if (!mc.IsOverview)
            {
                return mc;
            }
        }

        return mapControls.OfType<MapControl>().FirstOrDefault();
    }

    public MapControl? GetFirstLinkedMapControl()
    {
        if (mapControls.Count == 0)
        {
            return null;
        }

        // Unlike the two methods above, this one never returns an overview control: an active
        // overview is passed over, and null is returned if all controls are overviews.
        MapControl? mapControl = GetActiveMapControl() as MapControl;
        if (mapControl != null && !mapControl.IsOverview)
        {
            return mapControl;
        }

        foreach (MapControl mc in mapControls.OfType<MapControl>())
        {
            if (!mc.IsOverview)
            {
                return mc;
            }
        }

        return null;
    }

    #endregion

    #region GetHeight

    /// <summary>
    /// Gets the approximate height for a point in the display.
    /// </summary>
    public bool TryGetApproxPointHeight(DVector2 point, DrawMapInfo drawMapInfo, out double height)
    {
        // The height stays 0 whenever false is returned. The lock is held for the whole DEM scan
        // and released in the finally block.
        height = 0;
        EnterLock();
        try
        {
            foreach (RasterLayer demLayer in DemLayers)
            {
                // The point is taken in map coordinates and sampled on the DEM's projected
                // pyramid, at the level suggested for the display's minimum cell size. The result
                // is approximate, not full-resolution.
                int level = demLayer.ProjectedLevels.GetSuggestedLevel(drawMapInfo.MinCellSize, 1.7);
                DataRaster demRaster = demLayer.ProjectedLevels.GetLevelRaster(level);
                DVector2 dPixel = demRaster.MapToDPixel(point);
                using (IBandPixels bandPixels = demRaster[0].GetPixels())
                {
                    double val = bandPixels.GetBilinear(dPixel.X, dPixel.Y);
                    // A sample equal to the band's NoData value means no height there, so the next
                    // DEM in DemLayers order is tried.
                    if (val != demRaster[0].Info.DoubleNoDataValue)
                    {
                        height = val;
                        return true;
                    }
                }
            }
            return false;
        }
        catch
        {
            // Any exception during sampling is swallowed and reported as no height.
            return false;
        }
        finally
        {
            ExitLock();
        }
    }

    /// <summary>
    /// Gets the height for a point in the DEM's that have heights.
    /// </summary>
    public bool TryGetPointHeight(DVector2 point, out double height)
    {
        height = 0;
        EnterLock();
        try
        {
            foreach (RasterLayer demLayer in DemLayers)
            {
                // Each DEM is sampled at full resolution in its own coordinates, so the point is
                // first back-transformed when the layer has a BwTransform.
                DVector2 p = point;
                if (demLayer.BwTransform != null)
                {
                    p = demLayer.BwTransform.Transform(p);
                }
                DataRaster demRaster = demLayer.RasterLevels.GetFullRaster();
                p = demRaster.MapToDPixel(p);
                using (IBandPixels bandPixels = demRaster[0].GetPixels())
                {
                    double val = bandPixels.GetBilinear(p.X, p.Y);
                    if (val != demRaster[0].Info.DoubleNoDataValue)
                    {
                        height = val;
                        return true;
                    }
                }
            }
            return false;
        }
        catch
        {
            return false;
        }
        finally
        {
            ExitLock();
        }
    }

    /// <summary>
    /// Gets the height for a point in the DEM's that have heights.
    /// </summary>
    public double GetPointHeight(DVector2 point, double defaultHeight)
    {
        return TryGetPointHeight(point, out double height) ? height : defaultHeight;
    }

    /// <summary>
    /// The height profile of line (in spatRef) over the DEM layers: the line is sampled at 512
    /// even steps plus its vertices, distances are measured along the line in its units. Null
    /// when no DEM gives a height there.
    /// </summary>
    public ProfileLine? GetProfileLine(DLine line, ISpatRef spatRef)
    {
        const int sampleCount = 512;
        // Example: segments of length 25 and 75 (total 100) give ceil(512*25/100)=128 and
        // ceil(512*75/100)=384 steps. That is 127 and 383 interior samples plus 3 vertices, so 513
        // points. A zero-length line or segment adds no interior samples, only its vertices.
        double length = line.Length;
        var distances = new List<double>();
        var points = new List<DVector2>();
        var vertexX = new double[line.Points.Length];
        var vertexIndex = new int[line.Points.Length];
        double distance = 0;
        for (int i = 0; i < line.Points.Length; i++)
        {
            if (i > 0)
            {
                DVector2 from = line.Points[i - 1], to = line.Points[i];
                double segmentLength = (to - from).Length();
                int steps = length > 0 ? (int)Math.Ceiling(sampleCount * segmentLength / length) : 0;
                for (int s = 1; s < steps; s++)
                {
                    distances.Add(distance + segmentLength * s / steps);
                    points.Add(from + (to - from) * ((double)s / steps));
                }
                distance += segmentLength;
            }
            // vertexX keeps each vertex's distance along the line, and vertexIndex its position in
            // points, so vertex heights can be looked up after sampling.
            vertexX[i] = distance;
            vertexIndex[i] = points.Count;
            distances.Add(distance);
            points.Add(line.Points[i]);
        }
        // Points are reprojected into the project spatial reference only when a transform is
        // needed and possible, with NaN passed as the fallback value.
        var mapPoints = points.ToImmutableArray();
        if (!SpatRefHelpers.IsEqualOrCannotTransform(spatRef, this.SpatialReference))
        {
            using var transform = SpatRefHelpers.GetReprojectionTransform(spatRef, this.SpatialReference);
            mapPoints = QUARONEX.LibGo.Vector.Helpers.GeometryHelpers.TransformPoints(mapPoints, transform, double.NaN);
        }
        // NaN as the default marks points with no DEM height. heights stays index-aligned with
        // distances, so such points can be dropped below without shifting distances.
        ImmutableArray<double> heights = GetPointHeights(mapPoints, double.NaN);
        var profilePoints = new List<DVector2>(heights.Length);
        for (int i = 0; i < heights.Length; i++)
        {
            if (!double.IsNaN(heights[i]))
            {
                profilePoints.Add(new DVector2(distances[i], heights[i]));
            }
        }
        var vertexY = new double[vertexX.Length];
        for (int i = 0; i < vertexY.Length; i++)
        {
            // A vertex with no DEM height gets NaN here, while it is still left out of
            // profilePoints.
            vertexY[i] = heights[vertexIndex[i]];
        }
        // Fewer than two valid samples cannot form a profile line, so null is returned.
        if (profilePoints.Count < 2)
        {
            return null;
        }
        return new ProfileLine(new DLine(profilePoints.ToImmutableArray(), null), vertexX, vertexY);
    }

    /// <summary>
    /// Gets the height for a point in the DEM's that have heights.
    /// </summary>
    public ImmutableArray<double> GetPointHeights(ImmutableArray<DVector2> points, double defaultHeight)
    {
        EnterLock();
        try
        {
            int nrPoints = points.Length;
            var builder = new ImmutableArrayFixedSizeBuilder<double>(nrPoints);
            // DemLayers is copied once so the DEM list stays fixed for the whole loop. An empty
            // points array yields an empty result.
            List<RasterLayer> demLayers = new List<RasterLayer>(DemLayers);
            if (demLayers.Count == 0)
            {
                for (int i = 0; i < nrPoints; i++)
                {
                    builder[i] = defaultHeight;
                }
            }
            else
            {
                // Pixel accessors are opened once per DEM rather than once per point, and the
                // Disposer releases all of them when the block ends.
                using (Disposer disposer = new Disposer())
                {
                    List<IBandPixels> demPixels = new List<IBandPixels>(demLayers.Count);
                    List<ICoordTransform?> transforms = new List<ICoordTransform?>(demLayers.Count);
                    foreach (RasterLayer layer in demLayers)
                    {
                        demPixels.Add(disposer.Register(layer.RasterLevels.GetFullRaster()[0].GetPixels()));
                        transforms.Add(layer.BwTransform);
                    }

                    int demCount = demPixels.Count;

                    for (int i = 0; i < nrPoints; i++)
                    {
                        double h = defaultHeight;
                        // For each point the DEMs are tried in DemLayers order, and the first
                        // non-NoData sample wins; otherwise defaultHeight is kept. Unlike
                        // TryGetPointHeight, exceptions propagate, with the lock still released in
                        // finally.
                        for (int j = 0; j < demCount; j++)
                        {
                            DVector2 p = points[i];
                            if (transforms[j] != null)
                            {
                                p = transforms[j]!.Transform(p);
                            }
                            p = demPixels[j].Info.MapToDPixel(p);
                            double height = demPixels[j].GetBilinear(p.X, p.Y);
                            if (height != demPixels[j].Info.DoubleNoDataValue)
                            {
                                h = height;
                                break;
                            }
                        }
                        builder[i] = h;
                    }
                }
            }

            return builder.MoveToImmutable();
        }
        finally
        {
            ExitLock();
        }
    }

    #endregion

    #region GetDemMosaic

    public SharedUsageOffer<ManagedRasterLevels> GetDemMosaic(ISpatRef? targetSpatRef = null)
    {
        // The project spatial reference result is cached in demMosaicUsage and others in
        // demMosaicUsages. Each return is a new share offer of the cached usage.
        targetSpatRef ??= SpatialReference;
        bool isProjectSpatRef = targetSpatRef == SpatialReference;
        if (isProjectSpatRef && demMosaicUsage != null)
        {
            return demMosaicUsage?.OfferShare();
        }
        // A null stored for a non-project reference is found here, so later calls for it return
        // null from the cache.
        if (!isProjectSpatRef && demMosaicUsages.TryGetValue(targetSpatRef, out SharedUsage<ManagedRasterLevels>? curMosaicUsage))
        {
            return curMosaicUsage?.OfferShare() ?? null;
        }

        // Matching with IsEqual, not with ==, lets an equal but distinct spatial reference use the
        // projected levels, while its result is still cached in the dictionary.
        bool useProjectedLayers = SpatRefHelpers.IsEqual(targetSpatRef, SpatialReference);

        SharedUsage<ManagedRasterLevels>? newMosaicUsage = null;
        // The mosaic is built from DemLayers in reverse order.
        List<RasterLayer> allDemLayers = DemLayers.Reverse().ToList();
        if (allDemLayers.Count > 0)
        {
            if (allDemLayers.Count == 1)
            {
                RasterLayer dem = allDemLayers[0];
                if (useProjectedLayers)
                {
                    newMosaicUsage = dem.GetProjectedLevelsUsageOffer().Take();
                }
                else
                {
                    // A single DEM is reprojected to the target with nearest-neighbour resampling.
                    // When no projected levels result, the original raster levels are used.
                    var pLevels = ManagedRasterLevels.CreateProjectedLevelsIfNeededAndPossible(dem.GetRasterLevelsUsageOffer(), 0,
                            targetSpatRef, false, null, true, false, true, null, ResamplingTypes.NearestNeighbour, true,
                            null, out _, out _);
                    if (pLevels != null)
                    {
                        newMosaicUsage = SharedRasterLevelsPool.Default.MakeShared(pLevels);
                    }
                    else
                    {
                        newMosaicUsage = dem.GetRasterLevelsUsageOffer().Take();
                    }
                }
            }
            else if (allDemLayers.Count > 1)
            {
                // Several DEMs are combined through a virtual mosaic. It uses a catalog cache
                // sized at two entries per DEM, float.MinValue as NoData, and nearest-neighbour
                // on-the-fly resampling.
                using (SharedUsage<RasterCatalogCache> cachePool = new SharedResourcePool<RasterCatalogCache>().MakeShared(
                           new RasterCatalogCache(2 * allDemLayers.Count)))
                {
                    cachePool.Resource.CatalogNoDataValue = float.MinValue;
                    cachePool.Resource.OnTheFlyResampleType = ResamplingTypes.NearestNeighbour;
                    cachePool.Resource.UseDynamicLevelOffset = true;
                    List<VirtualRasterItem> virtualItems = new List<VirtualRasterItem>(allDemLayers.Count);
                    foreach (RasterLayer dem in allDemLayers)
                    {
                        VirtualRasterItem item = new VirtualRasterItem(cachePool.Resource, dem.Name, dem.DataSource, null, null, 0, 0);
                        item.SetRasterLevels(useProjectedLayers ? dem.GetProjectedLevelsUsageOffer() : dem.GetRasterLevelsUsageOffer());
                        virtualItems.Add(item);
                    }

                    // The mosaic is described as one float band in the target spatial reference,
                    // and the items that cover it come back in catalogRectangles.
                    RasterInformation mosaicInfo = RasterCreator.GetMosaicInformation(virtualItems, 1,
                        RasterPixelType.PT_FLOAT, cachePool.Resource.CatalogNoDataValue, targetSpatRef,
                        out List<VirtualRasterItem> catalogRectangles, true);

                    // The mosaic reader receives its own share offer of the cache, while this
                    // method's usage of it is released at the end of the using block.
                    ManagedRasterLevels mosaicLevels = ManagedRasterLevels.Create(MosaicRasterReader.CreateMosaicRasterReader(
                        "DEMMosaic", mosaicInfo, cachePool.OfferShare(),
                        catalogRectangles, null), catalogRectangles.Count > 0,
                        cachePool.Resource.OnTheFlyResampleType, null);

                    newMosaicUsage = SharedRasterLevelsPool.Default.MakeShared(mosaicLevels);
                }
            }
        }

        // With no DEM layers newMosaicUsage is null. For the project reference that null leaves
        // the cache empty, so the mosaic is rebuilt on the next call.
        if (isProjectSpatRef)
        {
            demMosaicUsage = newMosaicUsage;
        }
        else
        {
            demMosaicUsages.Add(targetSpatRef, newMosaicUsage);
        }

        return newMosaicUsage?.OfferShare() ?? null;
    }
    #endregion

    #region Confirming DEM Layer After Add or Read

    /// <summary>
    /// Make sure the correct layers are labeled as DEM layers and show confirm Dialog if they are not classified as such
    /// </summary>
    /// <returns>true if dialog is shown</returns>
    public bool ConfirmDemLayerSet()
    {
        // The DEM classification settings are opened only when no DEM is classified yet, at least
        // one single-band raster is loaded and AddData is enabled.
        if (!HasDemLayersLoaded && HasSingleBandRasterLayersLoaded && AppConfig.IsExtensionEnabled("AddData"))
        {
            GuiHelpers.ShowDialogEx(new SettingsForm(this, SettingsForm.TabPage.DemClassification));
            return true;
        }
        return false;
    }

    #endregion

    #region RefreshTreeViews

    public void RefreshTreeViews()
    {
        foreach (IMapControl mapControl in MapControls)
        {
            mapControl.TreeViewAdv?.UpdateView();
        }
    }

    #endregion

    #region UndoRedo

    /// <summary>
    /// Does the undo operation
    /// </summary>
    public void UndoOperation()
    {
        // Tree updates, property bag changes and change events are suspended in nesting order and
        // resumed in reverse by nested finally blocks, so each resume runs even if an inner step
        // throws.
        BeginTreeUpdate();
        try
        {
            SuspendPropBagChanges();
            try
            {
                ChangeEventSuspender.Suspend();
                try
                {
                    // Undo failures are logged, not rethrown. Edit sketches are refreshed only
                    // when an undo actually happened, so they show the restored geometry.
                    if (UndoRedoManager.Undo())
                    {
                        (ActiveTool as FeatureEditTool)?.RefreshSketch();
                        (ActiveTool as GraphicsEditTool)?.RefreshSketch();
                    }
                }
                catch (Exception e1)
                {
                    GlobalLog.LogError(e1);
                }
                finally
                {
                    ChangeEventSuspender.Resume();
                }
            }
            finally
            {
                ResumePropBagChanges();
            }
        }
        finally
        {
            EndTreeUpdate();
        }
    }

    /// <summary>
    /// Does the redo operation
    /// </summary>
    public void RedoOperation()
    {
        BeginTreeUpdate();
        try
        {
            SuspendPropBagChanges();
            try
            {
                ChangeEventSuspender.Suspend();
                try
                {
                    // Same nesting and error handling as UndoOperation, with only one kind of
                    // sketch refreshed.
                    if (UndoRedoManager.Redo())
                    {
                        if (ActiveTool is FeatureEditTool editTool)
                        {
                            editTool.RefreshSketch();
                        }
                        else if (ActiveTool is GraphicsEditTool graphicsTool)
                        {
                            graphicsTool.RefreshSketch();
                        }
                    }
                }
                catch (Exception e1)
                {
                    GlobalLog.LogError(e1);
                }
                finally
                {
                    ChangeEventSuspender.Resume();
                }
            }
            finally
            {
                ResumePropBagChanges();
            }
        }
        finally
        {
            EndTreeUpdate();
        }
    }

    #endregion

    #region ItemSelectionChanged
    /// <summary>
    /// Gets invoked whenever the selection is changed
    /// </summary>
    internal void LayerSelectionChanged()
    {
        // While drawing is suspended only a flag is recorded, and the properties form and
        // selection event are not updated at that point.
        if (DrawingEnabled)
        {
            layerSelectionChanged();
        }
        else
        {
            selectionChangedWhileSuspended = true;
        }
    }

    protected virtual void layerSelectionChanged()
    {
        // Properties are reloaded before the event fires, so listeners see an up-to-date
        // properties form.
        LoadLayerProperties();
        LayerSelectionChangedEvent?.Invoke(this, LayerSelection);
    }
    #endregion

    #region DockablePropertyGrid

    /// <summary>
    /// Creates the 'form_identify' if it doesn't exists
    /// </summary>
    [MemberNotNull(nameof(identifyForm))]
    public DockableIdentifyForm GetOrCreateIdentifyForm()
    {
        // The form is created lazily, and its FormClosed handler clears the field so the next call
        // builds a fresh form instead of reusing a closed one.
        if (identifyForm == null)
        {
            identifyForm = new DockableIdentifyForm(this);
            identifyForm.FormClosed += (sender, args) =>
            {
                identifyForm = null;
            };
        }
        return identifyForm;
    }

    /// <summary>
    /// Creates the form_selectedLayerProperties if it doesn't exists
    /// </summary>
    [MemberNotNull(nameof(form_selectedLayerProperties))]
    public LayerPropertiesForm GetOrCreateLayerPropertiesForm()
    {
        // Same lazy pattern as the identify form. Closing clears the field, which also happens
        // when OnMapClosed closes the form.
        if (form_selectedLayerProperties == null)
        {
            form_selectedLayerProperties = new LayerPropertiesForm(this);
            form_selectedLayerProperties.FormClosed += (sender, args) =>
            {
                form_selectedLayerProperties = null;
            };
        }
        return form_selectedLayerProperties;
    }

    public void ShowLayerPropertiesForSelected()
    {
        try
        {
            // Any failure to create or dock the form is logged rather than thrown.
            GetOrCreateLayerPropertiesForm().Show(DockPanel, Form);
        }
        catch (Exception e)
        {
            GlobalLog.LogError(e);
        }
    }

    /// <summary>
    /// Loads the properties of the selected layer reflected on the 'form_displayproperties'
    /// </summary>
    public void LoadLayerProperties()
    {
        // A hidden or never-created form is not reloaded. RefreshPropertyGrid uses the same guard.
        if (form_selectedLayerProperties != null)
        {
            if (form_selectedLayerProperties.DockState != DockState.Hidden)
            {
                form_selectedLayerProperties.LoadProperties();
            }
        }
    }

    /// <summary>
    /// Combines all the available Prop Bags of multiselected components 
    /// </summary>
    /// <param name="propBagsArray"> if count=0 then this propName can be set </param>
    /// <param name="title"></param>
    /// <param name="rememberScrollPosition"></param>
    public void GetLayerProperties(out string title, out IRememberScrollPosition? rememberScrollPosition, out PropBag[]? propBagsArray)
    {
        // Without a selection both out values stay null and only a title is set.
        rememberScrollPosition = null;
        propBagsArray = null;
        if (LayerSelection.SelectedLayers.Count == 0)
        {
            title = ResLibViewerStrings.Properties_No_Layers_Selected;
            return;
        }
        // Only distinct bags are kept. Example: layers A and B sharing one bag give the title "A"
        // and a single bag.
        UniqueList<PropBag?> propBagsList = new UniqueList<PropBag?>(LayerSelection.Count);
        StringWriter titleWriter = new StringWriter();
        foreach (BaseLayer layer in LayerSelection.SelectedLayers)
        {
            if (layer.SupportsPropBag)
            {
                PropBag? bag = layer.GetPropBag();
                //if the bagList contains a PropertyGroup, or only basic, add
                if (bag != null && !propBagsList.Contains(bag))
                {
                    if (propBagsList.Count > 0)
                    {
                        titleWriter.Write(@", ");
                    }
                    titleWriter.Write(layer.ToString());
                    if (propBagsList.Count == 0)
                    {
                        // The first layer that contributes a bag supplies the scroll position to
                        // remember.
                        rememberScrollPosition = layer;
                    }
                    propBagsList.Add(bag);
                    if (!layer.IsLayerAdjustable)
                    {
                        // For a layer that cannot be adjusted, every spec of its bag is marked
                        // user read-only. This changes the bag object returned by GetPropBag
                        // itself.
                        foreach (PropBag.APropSpec propSpec in bag.PropSpecs)
                        {
                            propSpec.IsUserReadOnly = true;
                        }
                    }
                }
            }
        }
        // StringWriter keeps its text after Dispose, so ToString below still returns the joined
        // title.
        titleWriter.Dispose();
        if (propBagsList.Count == 0)
        {
            // If no selected layer supports a property bag, the title reports that nothing can be
            // combined and the array stays null.
            title = ResLibViewerStrings.Properties_Layers_have_no_combineable_Properties;
            return;
        }

        title = titleWriter.ToString();
        propBagsArray = propBagsList.ToArray();
    }

    private void RefreshPropertyGrid()
    {
        if (form_selectedLayerProperties != null)
        {
            if (form_selectedLayerProperties.DockState != DockState.Hidden)
            {
                form_selectedLayerProperties.RefreshPropertyGrid();
            }
        }
    }
    #endregion

}
