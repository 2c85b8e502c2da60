/*
 * Handles drops onto map controls, adding and removing layers in the layer tree with undo records,
 * back and forward through earlier map extents, feature selection, and opening and saving projects
 * and user settings. Dropped data is checked here and then handed through a DelayedTimer to
 * DropLayerDrop or AddLayerDrop. AddLayersToParent may adopt a spatial reference from the incoming
 * layers when nothing is loaded, records undo, inserts, selects and refreshes. RemoveLayers
 * collects dependents, asks about unsaved edits and temporary rasters, and removes layers back to
 * front between BeginTreeUpdate and EndTreeUpdate. Project saving goes either in place or through
 * SaveProjectAs, and user settings go to Settings.xml and KeyShortCuts.xml.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.UndoRedo;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer;

public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons
{
    #region Drag & Drop

    /// <summary>
    /// Sets the Copy effect in two cases. The first is a node drag carrying only XML, not a
    /// DraggedNodes object. The second is a non-empty file list. Otherwise the effect is left as it
    /// came in. Exceptions from GetData are swallowed here, unlike in OnMapControlDragDrop, so a
    /// payload that cannot be read simply shows no drop.
    /// </summary>
    public virtual void OnMapControlDragEnter(DragEventArgs e)
    {
        if (this.DropSettings == null) return;

        IDataObject dataObject = e.Data;
        if (dataObject != null)
        {
            try
            {
                if (this.DropSettings.AllowDropNode)
                {
                    string xml = dataObject.GetData("DraggedNodesXml") as string;
                    // A payload that also holds a DraggedNodes object is not treated as a node
                    // drop here, even when the XML is present.
                    if (xml != null && !(dataObject.GetData("DraggedNodes") is DraggedNodes) && !string.IsNullOrEmpty(xml))
                    {
                        // dropping traditional stuff here...
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }

                // Either flag allows any file list; telling layers from projects is left to
                // AddLayerDrop.
                if (this.DropSettings.AllowDropLayer || this.DropSettings.AllowDropProject)
                {
                    string[] data = dataObject.GetData(DataFormats.FileDrop) as string[];
                    if (data != null && data.Length > 0)
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Runs the same checks as OnMapControlDragEnter, but instead of setting an effect it passes
    /// the payload to DropLayerDrop or AddLayerDrop through a DelayedTimer on the control. A null
    /// control or payload does nothing, and any exception is logged.
    /// </summary>
    public virtual void OnMapControlDragDrop(Control control, DragEventArgs e)
    {
        if (this.DropSettings == null) return;

        IDataObject dataObject = e.Data;
        if (control != null && dataObject != null)
        {
            try
            {
                if (this.DropSettings.AllowDropNode)
                {
                    string xml = dataObject.GetData("DraggedNodesXml") as string;
                    if (xml != null && !(dataObject.GetData("DraggedNodes") is DraggedNodes) && !string.IsNullOrEmpty(xml))
                    {
                        // The XML string is wrapped in an object array that serves as the
                        // delegate's argument list.
                        new DelayedTimer(control, new DropLayerDropDelegate(this.DropLayerDrop), new object[] { xml }, 20);
                        return;
                    }
                }

                if (this.DropSettings.AllowDropLayer || this.DropSettings.AllowDropProject)
                {
                    string[] fileNames = dataObject.GetData(DataFormats.FileDrop) as string[];
                    if (fileNames != null && fileNames.Length > 0)
                    {
                        // The whole file name array is passed as a single argument.
                        new DelayedTimer(control, new AddLayerDropDelegate(this.AddLayerDrop), new object[] { fileNames }, 20);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }

    #endregion Drag & Drop

    #region Layers

    /// <summary>
    /// Picks the graphics group to receive the layers. If the first selected layer is a graphics
    /// group, it is the target. Otherwise its parent is used, if that parent is a graphics group
    /// and every selected layer shares it. Failing both, GraphicsGroup is used. Example: two
    /// selected layers under the same graphics group G give G; if one sits elsewhere, GraphicsGroup
    /// receives the layers. Insertion is at index 0.
    /// </summary>
    public void AddGraphicsLayers(bool selectNewLayers, params BaseGraphicsLayer[] layers)
    {
        if (layers == null || layers.Length == 0) return;

        GraphicsGroupLayer parent = null;
        if (this.LayerSelection.SelectedLayers.Count > 0)
        {
            BaseLayer selectedLayer = this.LayerSelection.SelectedLayers.GetFirst();
            parent = selectedLayer as GraphicsGroupLayer;
            if (selectedLayer != null && parent == null)
            {
                parent = selectedLayer.ParentNode as GraphicsGroupLayer;
                // The sibling check is only needed when more than one layer is selected.
                if (parent != null && this.LayerSelection.SelectedLayers.Count > 1)
                    foreach (BaseLayer selectedLayer2 in this.LayerSelection.SelectedLayers)
                        if (selectedLayer2.ParentNode != parent)
                        {
                            parent = null;
                            break;
                        }
            }
        }

        if (parent == null) parent = this.GraphicsGroup;

        this.AddLayersToParent(parent, 0, selectNewLayers, layers);
    }

    /// <summary>
    /// Inserts layers under the parent at index idx. A null parent lets each layer find its own
    /// place. A map viewer is created first if none exists. The spatial reference block runs only
    /// when the manager has no reference or no data or graphics element layers are loaded yet. It
    /// takes the reference from the first DataLayer found among the new layers and their real sub
    /// nodes, and falls back to GraphicsElementLayer nodes.
    /// </summary>
    public void AddLayersToParent(BaseLayer parent, int idx, bool selectNewLayers, params BaseLayer[] layers)
    {
        if (layers == null || layers.Length == 0) return;

        if (this.mapControls.Count == 0) this.AddNewMapViewer();

        this.BeginTreeUpdate();
        try
        {
            // check if we need to update the map dimensions
            bool hasDataLayersLoaded = this.HasDataLayersLoaded;
            bool hasGraphicsElementLayersLoaded = this.HasGraphicsElementLayersLoaded;
            bool zoomAllToFullExtent = false;
            bool resetExtentQueue = false;

            if (this.SpatialReference == null || (!hasDataLayersLoaded && !hasGraphicsElementLayersLoaded))
            {
                // see if we need to adjust the spatial reference first (== coordinate system)
                ISpatRef spatialReference = null;
                foreach (var layer in layers)
                {
                    // try first to get a spatial reference from a real data layer
                    foreach (var realLayer in layer.NodeAndRealSubNodes)
                    {
                        if (realLayer is DataLayer && realLayer.SpatialReference != null)
                        {
                            spatialReference = realLayer.SpatialReference;
                            break;
                        }
                    }

                    if (spatialReference != null)
                        break;
                }

                if (spatialReference == null)
                {
                    // try to find a spatial reference in graphics layers now
                    foreach (var layer in layers)
                    {
                        foreach (var realLayer in layer.NodeAndRealSubNodes)
                        {
                            if (realLayer is GraphicsElementLayer && realLayer.SpatialReference != null)
                            {
                                spatialReference = realLayer.SpatialReference;
                                break;
                            }
                        }
                    }
                }

                // A differing reference is applied and also flags a reset of the extent history.
                // An equal one on an empty map only flags the full-extent zoom.
                if (!SpatRefHelpers.IsEqual(this.SpatialReference, spatialReference))
                {
                    this.SetSpatialReference(spatialReference);

                    // the new layer will be resetted to full extent if no layer was loaded
                    zoomAllToFullExtent = true;
                    resetExtentQueue = true;
                }
                else if (!hasDataLayersLoaded && !hasGraphicsElementLayersLoaded)
                {
                    // the new layer will be resetted to full extent if no layer was loaded
                    zoomAllToFullExtent = true;
                }
            }

            LayerCollection selectedLayers = null;
            if (selectNewLayers) selectedLayers = new LayerCollection();

            UndoRedoOperationGroup undoOperation = new UndoRedoOperationGroup();

            MapRefresh refresh = MapRefresh.Nothing;
            // True only when every node across the new layers is a group. In that case the groups
            // themselves are selected; otherwise only the non-group nodes are. Example: a
            // GroupLayer holding two FeatureLayers selects just the two feature layers, while an
            // empty GroupLayer alone selects itself.
            bool isGroupLayer = layers.SelectMany(l => l.NodeAndRealSubNodes).All(l => l is GroupLayer || l is GraphicsGroupLayer);

            foreach (BaseLayer newLayer in layers)
            {
                // Collects the draw phases the new layers use, so the single RefreshMaps call at
                // the end redraws only those.
                refresh |= newLayer.GetUsedDrawPhasesExRecursive();

                // Undoing an add means removing the layer, so remove operations are recorded for
                // each new layer.
                LayerRemoveOperation.AddLayerRemoveOperations(newLayer, undoOperation);

                if (selectNewLayers)
                    foreach (BaseLayer newLayer2 in newLayer.NodeAndRealSubNodes)
                    {
                        if (newLayer2 is DummyLayerNode) continue;
                        if (isGroupLayer || (!(newLayer2 is GroupLayer) && !(newLayer2 is GraphicsGroupLayer)))
                            selectedLayers.Add(newLayer2);
                    }
            }

            // add always last to first to keep the same order
            for (int i = layers.Length - 1; i >= 0; i--)
            {
                // Each layer is inserted at the same index, pushing the earlier inserts down.
                // Example: [A, B, C] at idx 0 inserts C, then B, then A, leaving A, B, C in array
                // order.
                BaseLayer newLayer = layers[i];

                // add it to the passed parent
                if (parent != null)
                    parent.SubNodes.Insert(idx, newLayer);
                else
                {
                    // add a new layer to the appropriate group
                    if (newLayer is BaseGraphicsLayer)
                        this.GraphicsGroup.SubNodes.Insert(0, newLayer);
                    else if (this.LayerGroup != null)
                    {
                        // always insert a new layer at the most top of a group with the same type
                        // add it after the last group to the top
                        UniqueList<Type> types = new UniqueList<Type>();
                        // The new layer goes before the first child whose exact runtime type is in
                        // this list. The list holds GroupLayer, RasterLayer, FeatureLayer (only
                        // for feature layers) and the layer's own type. If no child matches, j
                        // reaches Count and the layer is appended.
                        types.Add(typeof(GroupLayer));
                        types.Add(typeof(RasterLayer));
                        if (newLayer is FeatureLayer) types.Add(typeof(FeatureLayer));
                        types.Add(newLayer.GetType());

                        int j = 0;
                        for (; j < this.LayerGroup.SubNodes.Count; j++)
                        {
                            var baseLayer = this.LayerGroup.SubNodes[j];
                            if (types.Contains(baseLayer.GetType())) break;
                        }
                        // Example: LayerGroup children [some other type, RasterLayer R], new
                        // FeatureLayer: the loop stops at R (j = 1), so the layer lands just above
                        // R.
                        this.LayerGroup.SubNodes.Insert(j, newLayer);
                    }
                }
            }

            if (selectNewLayers)
                this.LayerSelection.AddToSelection(selectedLayers, false, false);

            this.UndoRedoManager.AddUndo(undoOperation);

            if (zoomAllToFullExtent) this.zoomAllToFullExtent();

            if (resetExtentQueue) this.ResetExtentQueue();

            this.RefreshMaps(refresh);
        }
        finally
        {
            // Runs in finally so a failed insert still ends the tree update begun above.
            this.EndTreeUpdate();
        }
    }

    /// <summary>
    /// Runs AddDependingLayers before adding each layer itself. UniqueList drops repeats, so a
    /// layer that is both passed in and a dependent appears once. The final removal order comes
    /// from the sort in removeLayers, not from this list.
    /// </summary>
    public void RemoveLayers(params BaseLayer[] layers)
    {
        if (layers == null || layers.Length == 0) return;

        // add first the main layer, and THEN the depending ones            
        UniqueList<BaseLayer> allLayers = new UniqueList<BaseLayer>(layers.Length);
        foreach (BaseLayer newLayer in layers)
        {
            newLayer.AddDependingLayers(allLayers);
            allLayers.Add(newLayer);
        }
        this.removeLayers(allLayers.ToArray());
    }

    /// <summary>
    /// Goes through all layers before anything is removed. Each editing FeatureLayer stops editing,
    /// with a prompt only if it has unsaved changes. Cancel aborts the whole removal, though layers
    /// earlier in the loop have already stopped editing. Temporary rasters that still ask to be
    /// saved prompt only when the DataExport extension is enabled. Answering Yes opens the export
    /// form, and the raster is removed afterwards either way.
    /// </summary>
    private void removeLayers(BaseLayer[] layers)
    {
        if (layers == null || layers.Length == 0) return;

        // ask for saving edits or temporary rasters
        bool cancelNextYesNo = false;
        foreach (var layer in layers)
        {
            if (layer is FeatureLayer featureLayer && featureLayer.Editing)
            {
                // ask for saving changes
                bool saveChanges = true;
                if (featureLayer.HasUnsavedChanges())
                {
                    var res = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Save_Edits_for_FeatureLayer___0___, featureLayer.Name), ResLibViewerStrings.Save_Edits, MessageBoxExButtons.YesNoCancel, MessageBoxExIcon.Question);
                    Application.DoEvents();
                    if (res == MessageBoxExResult.Cancel) return;
                    saveChanges = (res == MessageBoxExResult.Yes);
                }

                using (ProcessInfo.Create(out ProcessInfo processEditing, ResLibViewerStrings.Save))
                    featureLayer.StopEditing(processEditing, saveChanges);
            }

            if (!cancelNextYesNo && layer is RasterLayer tempRasterLayer && tempRasterLayer.RasterLevels.IsTempRaster && tempRasterLayer.AskSaveTempRaster && AppConfig.IsExtensionEnabled("DataExport"))
            {
                // save temporary rasters in a dedicated dialog
                MessageBoxExResult res = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Save_Temp_Raster_0, tempRasterLayer.Name), ResLibViewerStrings.Save, MessageBoxExButtons.YesNoNoAll, MessageBoxExIcon.Question);
                if (res == MessageBoxExResult.Yes)
                {
                    // save temp raster here!
                    GuiHelpers.ShowDialogEx(new ExportRasterForm(tempRasterLayer, false, null));
                }
                // NoAll suppresses the temporary raster prompt for the rest of this call.
                if (res == MessageBoxExResult.NoAll)
                    cancelNextYesNo = true;
            }
        }

        // Sort layers from top to bottom
        LayerGlobalIndex[] indexes = new LayerGlobalIndex[layers.Length];
        List<int> parents = new List<int>();

        // Each layer gets a LayerGlobalIndex computed with one shared parents list. Array.Sort
        // with two arrays then reorders layers in step with their indexes.
        for (int i = 0; i < layers.Length; i++)
            indexes[i] = LayerGlobalIndex.ComputeLayerIndex(layers[i], parents);

        Array.Sort(indexes, layers);

        // Create undo-redo operations (back to front), and this will store weak references
        UndoRedoOperationGroup undo = new UndoRedoOperationGroup();
        // Undo entries are built before removal, so they still capture each layer's current parent
        // and NodeIndex. Layers whose removal cannot be undone are skipped, and an empty group is
        // not registered.
        for (int i = layers.Length - 1; i >= 0; i--)
        {
            BaseLayer layer = layers[i];
            if (!layer.RemoveLayerCanBeUndone) continue;
            undo.Add(new LayerAddOperation(layer, layer.ParentNode, layer.NodeIndex));
        }
        if (undo.Count > 0)
            this.UndoRedoManager.AddUndo(undo);

        this.BeginTreeUpdate();
        try
        {
            // Go back to front, to keep indices still valid
            for (int i = layers.Length - 1; i >= 0; i--)
                layers[i].RemoveLayerInternal();
        }
        finally
        {
            this.EndTreeUpdate();
        }

        // Commands are updated after the tree update has ended.
        this.UpdateMapCommands();
    }

    #endregion Layers

    #region Map

    /// <summary>
    /// Zooms the given control to the extent of RootLayer, which covers the whole layer tree.
    /// </summary>
    public virtual void ZoomToFullExtent(MapControl mapControl)
    {
        this.ZoomTo(this.RootLayer, mapControl);
    }

    /// <summary>
    /// MapControlsLinked is forced to true for the first zoom so every linked map follows the first
    /// linked control, then set back to its old value. Overview controls are zoomed on their own
    /// afterwards.
    /// </summary>
    private void zoomAllToFullExtent()
    {
        this.SuspendDrawing();
        try
        {
            MapControl mapControl = this.GetFirstLinkedMapControl();

            // first the primary and all linked maps
            if (mapControl != null)
            {
                bool oldMapControlsLinked = this.MapControlsLinked;
                this.MapControlsLinked = true;
                this.ZoomToFullExtent(mapControl);
                this.MapControlsLinked = oldMapControlsLinked;
            }

            // then the overviews
            foreach (var mapControlEx in this.mapControls.OfType<MapControl>())
                if (mapControlEx.IsOverview)
                    this.ZoomToFullExtent(mapControlEx);
        }
        finally
        {
            this.ResumeDrawing();
        }
    }

    /// <summary>
    /// prevExtents and nextExtents act as back and forward lists of entries. Each entry remembers
    /// its map control, so a restored extent goes back to the control it was taken from.
    /// </summary>
    public bool HasLastExtent => this.prevExtents.Count > 0;

    /// <summary>
    /// Pops the last back entry and pushes that control's current extent onto the front of the
    /// forward list before applying the popped extent. Example: back [E1, E2] with E3 shown gives
    /// back [E1], forward [E3] and E2 shown.
    /// </summary>
    public void GotoLastExtent()
    {
        if (this.prevExtents.Count == 0) return;

        this.SuspendDrawing();
        try
        {
            MapExtentEntry last = this.prevExtents.Last.Value;
            this.prevExtents.RemoveLast();

            MapExtentEntry next = new MapExtentEntry(last.MapControl, last.MapControl.MapInfo.Extent);
            this.nextExtents.AddFirst(next);

            this.SetMapExtentInternal(last.MapControl, last.Extent);
            this.OnExtentQueueChanged();
            this.ProjectWasChanged();
        }
        finally
        {
            this.ResumeDrawing();
        }
    }

    public bool HasNextExtent => this.nextExtents.Count > 0;

    /// <summary>
    /// The mirror of GotoLastExtent: it takes the first forward entry and appends the control's
    /// current extent to the back list before applying it.
    /// </summary>
    public void GotoNextExtent()
    {
        if (this.nextExtents.Count == 0) return;

        this.SuspendDrawing();
        try
        {
            MapExtentEntry next = this.nextExtents.First.Value;
            this.nextExtents.RemoveFirst();

            MapExtentEntry prev = new MapExtentEntry(next.MapControl, next.MapControl.MapInfo.Extent);
            this.prevExtents.AddLast(prev);

            this.SetMapExtentInternal(next.MapControl, next.Extent);
            this.OnExtentQueueChanged();
            this.ProjectWasChanged();
        }
        finally
        {
            this.ResumeDrawing();
        }
    }

    public void ClearFeatureSelection()
    {
        this.RootLayer.ClearFeatureSelection();
    }

    /// <summary>
    /// When add is false, every selection under RootLayer is cleared first. Then each entry is
    /// applied to its own layer with add and removeIfSelected. All of this runs between
    /// SuspendDrawing and ResumeDrawing.
    /// </summary>
    public void SetFeatureSelections(bool add, bool removeIfSelected, params FeatureLayerSelection[] selections)
    {
        this.SuspendDrawing();
        try
        {
            int cntClear = 0;

            if (!add)
                cntClear += this.RootLayer.ClearFeatureSelection();

            foreach (FeatureLayerSelection sel in selections)
                cntClear += sel.Layer.SetFeatureSelection(add, removeIfSelected, sel.Selected);
        }
        finally
        {
            this.ResumeDrawing();
        }
    }

    #endregion Map

	#region Project

    /// <summary>
    /// A null file name from the browse dialog means the user cancelled, and nothing is loaded.
    /// </summary>
    public void OpenProject()
    {
        string filename = GuiHelpers.BrowseFile(this.ReadableProjectsFileFilter, 1, this.OtherSettings.LocalProjectsDirectory, this.ProjectExtension + "Projects", null);
        if (filename != null)
            this.LoadProject(filename);
    }

	/// <summary>
	/// Closes every viewer, then builds and loads the project. If it fails, the error is logged
	/// unless it is a cancellation, and the manager falls back to an empty state. That means a
	/// default viewer unless in single-viewer mode, and Project and WorkingUnitSettings set to
	/// null. OnProjectChanged and UpdateMapCommands run on both paths.
	/// </summary>
	public virtual void LoadProject(string filepath)
	{
	    try
		{
            this.CloseAllMapViewers();

            this.Project = CreateProject(filepath);
            this.Project.Load();

            if (!this.IsSingleMapViewer && this.MapControls.Count == 0)
            {
                this.AddNewMapViewer();

                MessageBoxEx.Show(ResLibViewerStrings.No_map_viewer_could_be_opened_from_this_project__A_default_viewer_was_opened_instead_, ResLibViewerStrings.Open_Project, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }
		}
        catch (Exception ex)
        {
            if (!(ex is OperationCanceledException)) // operation canceled is ok
                GlobalLog.LogError(ex);
            this.CloseAllMapViewers();
            if (!this.IsSingleMapViewer)
                this.AddNewMapViewer();

            this.Project = null;
            this.WorkingUnitSettings = null;
        }

        this.OnProjectChanged();
        this.UpdateMapCommands();

        // project template should not yet linked to the current project!
        if (filepath.ContainsNoCase("ProjectTemplates"))
            this.Project = null;
    }

    /// <summary>
    /// Lazily built cache behind CurrentSettingsGroup, used only when there is no ParentManager.
    /// </summary>
    private SettingsGroup? currentSettingsGroup;

    /// <summary>
    /// The settings a project may take over, each beside the user's own values; viewers opened
    /// from another manager share its group, as they share its settings.
    /// </summary>
    public SettingsGroup CurrentSettingsGroup => this.ParentManager?.CurrentSettingsGroup ?? (this.currentSettingsGroup ??= new SettingsGroup(new (BaseSettings, BaseSettings)[]
    {
        (this.OtherSettings, new OtherSettings(this.AppConfig)),
        (this.ViewingSettings, new ViewingSettings(this.AppConfig, this.SymbolLists)),
        (this.SearchSettings, new SearchSettings(this.AppConfig)),
        (this.GeocodingSettings, new GeocodingSettings()),
        (this.FeatureEditingSettings, new FeatureEditingSettings(this.AppConfig)),
        (this.GpsSettings, new GpsSettings()),
    }));

    /// <summary>
    /// Writes the user's settings (not those a project holds) to Settings.xml in the product's
    /// user folder. A failure is logged and never thrown.
    /// </summary>
    public void SaveSettings()
    {
        try
        {
            var exportSettings = new ExportImportSettings(this.AppConfig.UserFolderPath);
            XmlDocument doc = XmlHelper.CreateEmptyDoc();
            XmlNode root = XmlHelper.createNode(doc, doc, "Settings");
            this.CurrentSettingsGroup.SaveUserSettingsToNode(exportSettings, doc, root);
            doc.Save(Path.Combine(this.AppConfig.GetProductSpecificUserFolderPath(true, out _), "Settings.xml"));
            // Shares the try with Settings.xml, so a failure writing Settings.xml also skips
            // saving the shortcuts.
            this.KeyShortCutManager.SaveKeyShortCutsToFile(Path.Combine(this.AppConfig.GetProductSpecificUserFolderPath(true, out _), "KeyShortCuts.xml"));
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex, "Could not save Settings.xml");
        }
    }

    /// <summary>
    /// Reads back what SaveSettings wrote: the user's settings and the key shortcuts, which are applied to the
    /// commands already made. A missing file leaves the defaults; errors are logged.
    /// </summary>
    public void LoadSettings()
    {
        var folder = this.AppConfig.GetProductSpecificUserFolderPath(false, out _);
        // Collects errors from both the settings import and any exception, and reports them once
        // in finally.
        var errorLogger = new ImportErrorLogger();
        try
        {
            var file = Path.Combine(folder, "Settings.xml");
            if (File.Exists(file))
                this.CurrentSettingsGroup.LoadSettingsFromNode(new ExportImportSettings(this.AppConfig.UserFolderPath), XmlHelper.LoadFromFile(file).SelectSingleNode("Settings"), errorLogger, false, LoadPropFlag.None);
            var shortCuts = Path.Combine(folder, "KeyShortCuts.xml");
            if (File.Exists(shortCuts))
            {
                this.KeyShortCutManager.LoadFromFile(shortCuts);
                // Applies the shortcuts just loaded to the key handling of existing controls.
                this.SetKeyControlKeys();
            }
        }
        catch (Exception ex)
        {
            errorLogger.LogException(ex);
        }
        finally
        {
            errorLogger.GlobalLogErrorIfAny();
        }
    }

    /// <summary>
    /// Only a top-level manager clears the saved-to-project flags, because a child manager shares
    /// its parent's settings group. The active tool is deactivated before the project is dropped.
    /// Then TypedProjectSettings is cleared and listeners are notified.
    /// </summary>
    public void ResetProject(bool clearProjectWindowLayout = true)
    {
        if (this.ParentManager == null)
            this.CurrentSettingsGroup.SetAllCategoriesSavedToProject(false);

        this.ActiveTool?.Deactivate();

        this.Project = null;
        if (clearProjectWindowLayout)
        {
            this.ClearProjectWindowLayout();
        }
        this.TypedProjectSettings.Clear();
        this.OnProjectChanged();
    }

    /// <summary>
    /// Returns true only when a save was attempted. Without the AddData extension, saving needs an
    /// existing project path. The user gives a name, defaulting to the account name with dots
    /// turned into underscores, and the project is saved next to the original as an auxiliary file.
    /// Example: name user1 with Roads.cmp gives Roads.user1.cmpaux. With AddData, a normal save
    /// dialog is shown instead.
    /// </summary>
    public bool SaveProjectAs()
    {
        string filepath;
        if (!AppConfig.IsExtensionEnabled("AddData"))
        {
            if (string.IsNullOrEmpty(this.Project?.FilePath)) return false;

            string newname = GuiHelpers.GetUserString(ResLibViewerStrings.Name, Environment.UserName.Replace('.', '_'));
            if (string.IsNullOrEmpty(newname)) return false;

            // only chars
            if (newname.Contains('.') || Path.GetInvalidFileNameChars().Any(newname.Contains))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Name_conatains_invalid_characters_, ResLibViewerStrings.SaveProject, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return false;
            }

            // replace the user name without extension
            string dir = this.Project.FilePath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase) ? BaseProject.GetProjectFilePath(Project.FilePath) : Project.FilePath;
            filepath = Path.ChangeExtension(dir, "." + newname + ".cmpaux");

            // check if we need to overwrite the old project
            if (File.Exists(filepath) &&
                MessageBoxEx.Show(ResLibViewerStrings.Overwrite_existing_file_s, ResLibViewerStrings.SaveProject, MessageBoxExButtons.OKCancel, MessageBoxExIcon.Question) == MessageBoxExResult.Cancel)
                return false;
        }
        else
        {
            // Substring(1) drops the first character of ProjectExtension for the dialog's default
            // extension.
            filepath = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.Project + " (*" + this.ProjectExtension + ")|*" + this.ProjectExtension, this.ProjectExtension.Substring(1), this.OtherSettings.LocalProjectsDirectory, this.ProjectExtension + "Projects", null);
        }

        if (filepath != null)
        {
            // The prompt appears only when overwriting the same file as the current project and
            // that project records an Application. It asks for confirmation when the file came
            // from another application or a newer version.
            if (this.Project?.Application != null && string.Equals(filepath, this.Project.FilePath, StringComparison.OrdinalIgnoreCase))
            {
                // if the selected project to save is written by another application or if it's a newer version...
                if (this.Project?.Application != ApplicationInfo.Name || (this.Project?.Version != null && this.Project.Version > ApplicationInfo.Version))
                {
                    if (MessageBoxEx.Show(string.Format(string.Format(ResLibViewerStrings.Are_you_sure_you_want_to_overwrite_a_project_created_with_a_newer__0__version_with_this_older__1__version_, this.Project.Application + " " + this.Project.InfoVersion, ApplicationInfo.Name + " " + ApplicationInfo.InfoVersion), this.Project.ProjectFolder), ResLibViewerStrings.Save, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) != MessageBoxExResult.Yes)
                        return false;
                }
            }

            this.SaveProjectAs(filepath);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Project is replaced by a new object from CreateProject for the target path before saving. On
    /// failure both Project and WorkingUnitSettings are cleared, as in LoadProject.
    /// </summary>
    public void SaveProjectAs(string filepath)
    {
        this.Project = CreateProject(filepath);

        try
        {
            this.Project.Save();
            this.ProjectWasSaved();
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
            this.Project = null;
            this.WorkingUnitSettings = null;
        }
        this.OnProjectChanged();
        this.UpdateMapCommands();
    }

    public virtual string AskSaveProjectText => ResLibViewerStrings.Save_Project;

    /// <summary>
    /// Returns true when the caller should stop: either Cancel, or Yes followed by a failed save.
    /// It only asks when the layer or graphics group has children. A LayoutViewerManager never asks
    /// unless AddData is enabled.
    /// </summary>
    public bool AskSaveProject()
    {
        if (!(this is LayoutViewerManager) || AppConfig.IsExtensionEnabled("AddData"))
        {
            if ((this.LayerGroup != null && this.LayerGroup.SubNodes.Count > 0) ||
                (this.GraphicsGroup != null && this.GraphicsGroup.SubNodes.Count > 0))
            {
                MessageBoxExResult res = MessageBoxEx.Show(this.AskSaveProjectText, ResLibViewerStrings.Save, MessageBoxExButtons.YesNoCancel, MessageBoxExIcon.Question);
                if (res == MessageBoxExResult.Yes)
                {
                    if (!this.SaveProject(false))
                        return true;
                }
                else if (res == MessageBoxExResult.Cancel)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns whether the project was saved or the user accepted not saving. Before saving,
    /// temporary feature tables are removed, which can trigger the edit prompts in removeLayers.
    /// Temporary rasters are either exported or removed.
    /// </summary>
    public bool SaveProject(bool bNew, bool askSaveTempLayer = true)
    {
        bool done = false;
        try
        {
            // first ask for all temp layers -> will be removed on next project save
            if (askSaveTempLayer)
            {
                List<BaseLayer> tempLayersToRemove = new List<BaseLayer>();
                foreach (var mapLayer in this.FeatureLayers)
                    if (mapLayer.IsTempFeatureTable)
                        tempLayersToRemove.Add(mapLayer);

                this.RemoveLayers(tempLayersToRemove.ToArray());

                var tempRastersToRemove = this.RasterLayers
                    .Where(rl => rl.RasterLevels.IsTempRaster && rl.AskSaveTempRaster)
                    .ToList();

                // without DataExport all temporary rasters are just removed
                bool skipAsking = !AppConfig.IsExtensionEnabled("DataExport");
                foreach (var tempRasterLayer in tempRastersToRemove)
                {
                    MessageBoxExResult res = MessageBoxExResult.No;
                    if (!skipAsking)
                    {
                        // save temporary rasters in a dedicated dialog when DataExport is available
                        res = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Save_Temp_Raster_0, tempRasterLayer.Name), ResLibViewerStrings.Save, MessageBoxExButtons.YesNoNoAll, MessageBoxExIcon.Question);
                        Application.DoEvents();
                    }

                    if (res == MessageBoxExResult.Yes)
                    {
                        GuiHelpers.ShowDialogEx(new ExportRasterForm(tempRasterLayer, true, null));
                    }
                    else
                    {
                        // Clearing AskSaveTempRaster first keeps removeLayers from prompting a
                        // second time for the same raster.
                        tempRasterLayer.AskSaveTempRaster = false;
                        this.RemoveLayers(tempRasterLayer);

                        // stop asking for the other temporary rasters, just remove them
                        if (res == MessageBoxExResult.NoAll)
                            skipAsking = true;
                    }
                }
            }

            // The dialog route is used in four cases: a new save was requested, there is no
            // project, the project cannot be overwritten, or the file came from another
            // application or a newer version. Otherwise the project is saved in place.
            if (bNew || this.Project == null || !this.Project.CanOverwrite ||
                (this.Project?.Application != null && (this.Project?.Application != ApplicationInfo.Name || (this.Project.Version != null && this.Project.Version > ApplicationInfo.Version))))
            {
                done = this.SaveProjectAs();
            }
            else
            {
                try
                {
                    this.Project.Save();
                    this.ProjectWasSaved();
                    done = true;
                }
                catch (UnauthorizedAccessException)
                {
                    // On access denied the user may save a copy instead. Declining still counts as
                    // done, so callers proceed.
                    if (MessageBoxEx.Show(string.Format(ResLibViewerStrings.Access_to__0__denied__Do_you_want_to_save_a_copy_instead_, this.Project.ProjectFolder), ResLibViewerStrings.Save, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                    {
                        done = this.SaveProjectAs();
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
        }
        catch (UnauthorizedAccessException uaex)
        {
            GlobalLog.LogError(uaex);
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }

        // These refreshes run whether the save succeeded or failed.
        this.OnProjectChanged();
        this.UpdateMapCommands();
        this.RefreshPropertyGrid();

        return done;
    }

    /// <summary>
    /// Returns true when the user cancels. Editing layers are collected before any StopEditing
    /// call, and the GPS log layer is left out of the prompts. A Cancel in the raster loop returns
    /// true after earlier editing sessions have already been stopped.
    /// </summary>
    public bool AskSaveEdits()
    {
        bool hadDirty = false;

        List<FeatureLayer> layers = new List<FeatureLayer>();
        foreach (var mapLayer in this.FeatureLayers)
        {
            if (mapLayer.Editing)
            {
                if (this.GpsDevice == null || !ReferenceEquals(this.GpsDevice.GpsLogLayer, mapLayer))
                    layers.Add(mapLayer);
            }
        }

        foreach (FeatureLayer layer in layers)
        {
            if (layer.Editing)
            {
                // ask for saving changes
                bool saveChanges = true;
                if (layer.HasUnsavedChanges())
                {
                    var res = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Save_Edits_for_FeatureLayer___0___, layer.Name), ResLibViewerStrings.Save_Edits, MessageBoxExButtons.YesNoCancel, MessageBoxExIcon.Question);
                    if (res == MessageBoxExResult.Cancel) return true;
                    saveChanges = (res == MessageBoxExResult.Yes);
                }

                using (ProcessInfo.Create(out ProcessInfo processEditing, ResLibViewerStrings.Save))
                    layer.StopEditing(processEditing, saveChanges);
                hadDirty = true;
            }
        }
        if (hadDirty)
            this.UpdateMapCommands();

        // search layer which are temp rasters
        var rasters = this.RasterLayers.Where(rl => rl.RasterLevels.IsTempRaster && rl.AskSaveTempRaster).ToList();

        // save on export, otherwise remove
        bool skipAsking = !AppConfig.IsExtensionEnabled("DataExport");
        foreach (var tempRasterLayer in rasters)
        {
            MessageBoxExResult res = MessageBoxExResult.No;
            if (!skipAsking)
            {
                // Unlike the SaveProject prompt, this one offers Cancel.
                res = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Save_Temp_Raster_0, tempRasterLayer.Name), ResLibViewerStrings.Save, MessageBoxExButtons.YesNoNoAllCancel, MessageBoxExIcon.Question);
                Application.DoEvents();
            }

            if (res == MessageBoxExResult.Cancel)
                return true;

            if (res == MessageBoxExResult.Yes)
            {
                GuiHelpers.ShowDialogEx(new ExportRasterForm(tempRasterLayer, true, null));
            }
            else
            {
                tempRasterLayer.AskSaveTempRaster = false;
                this.RemoveLayers(tempRasterLayer);

                // stop asking for the other temporary rasters, just remove them
                if (res == MessageBoxExResult.NoAll)
                    skipAsking = true;
            }
        }

        // Maps are redrawn only when at least one editing session was stopped.
        if (hadDirty)
            this.RefreshMaps(MapRefresh.Graphics | MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Background);

        return false;
    }

    #endregion Project
}
