/*
 * Sets up the map viewer manager and routes its shared state: the constructor wires the change
 * suspender, undo/redo manager, GPS and layer selection, and InitializeRootLayers builds the layer
 * tree and subscribes to its model events. Commands registered through AddMapCommand live in
 * MapCommands, are looked up by type and have their status refreshed by UpdateMapCommands, which
 * is deferred through mapCommandsNeedToBeUpdated while drawing is disabled. Map controls added
 * later copy check states, expansion and extent from an existing control, and linking controls
 * records their old extents in prevExtents. Most multi-step changes run between SuspendDrawing and
 * ResumeDrawing, with the resume in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;
using WeifenLuo.WinFormsUI.Docking;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using ArrangeableToolStrip = QUARONEX.LibViewer.Helpers.ArrangeableCommands.ArrangeableToolStrip;

namespace QUARONEX.LibViewer
{
    public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons, ICanUndoRedo, IDisposable
    {
        public OrderedUniqueLinkedList<BaseElement> GraphicElements { get; } = new OrderedUniqueLinkedList<BaseElement>();

        /// <summary>
        /// Every control passed to AddMapControlInternal is appended here; the count decides
        /// whether dockable map windows hide or close.
        /// </summary>
        private readonly List<IMapControl> mapControls = new List<IMapControl>();

        private bool ToggleDrawFeatureLayers = true; 
        private bool drawFeatureLabels = true; 
        private bool ToggleUseDefinitionQueriesState = true;

        /// <summary>
        /// Searched in registration order by GetMatchingCommand, so when several commands fit a
        /// type the first available one wins.
        /// </summary>
        readonly OrderedUniqueLinkedList<BaseCommand> MapCommands = new OrderedUniqueLinkedList<BaseCommand>();
        /// <summary>
        /// Keyed by GetTypeString; Dictionary.Add throws on a duplicate key, which AddMapCommand
        /// catches and logs, so the first command registered under a key stays.
        /// </summary>
        public readonly Dictionary<string, BaseCommand> ArrangeableCommands = new Dictionary<string, BaseCommand>();
        public readonly SeparatorVisibilityManager SepVisManager = new SeparatorVisibilityManager();

        public FeatureLayer EditedFeatureLayer { get; private set; }

        /// <summary>
        /// SetMapControlsLinked appends each control's extent from before syncing; ResetExtentQueue
        /// clears this list and nextExtents together.
        /// </summary>
        private readonly LinkedList<MapExtentEntry> prevExtents = new LinkedList<MapExtentEntry>();
        private readonly LinkedList<MapExtentEntry> nextExtents = new LinkedList<MapExtentEntry>();

        private readonly UniqueList<BaseElement> highLightElements = new UniqueList<BaseElement>();

        /// <summary>
        /// True as soon as one feature layer reports Editing; false when there are no feature
        /// layers at all.
        /// </summary>
        public bool IsCurrentlyFeatureEditing
        {
            get
            {
                foreach (FeatureLayer featureLayer in FeatureLayers)
                    if (featureLayer.Editing)
                        return true;
                return false;
            }
        }

        public readonly List<SavedWindowLayout> SavedWindowLayouts = new List<SavedWindowLayout>();
        public readonly Dictionary<Type, object> TypedProjectSettings = new Dictionary<Type, object>();
        private readonly UniqueList<ILayerWithSubLayers> subLayersNeedToBeRecreatedFor = new UniqueList<ILayerWithSubLayers>();
        private readonly Dictionary<ISpatRef, SharedUsage<ManagedRasterLevels>> demMosaicUsages = new Dictionary<ISpatRef, SharedUsage<ManagedRasterLevels>>();

        /// <summary>
        /// A new GUID per manager instance with its dashes removed, giving 32 hex characters.
        /// </summary>
        private readonly string uniqueTempFolderName = Guid.NewGuid().ToString().Replace("-", "");

        #region lowPrioLock
        private object lowPrioLockObject = new object();
        private readonly Stopwatch highPrioSw = Stopwatch.StartNew();
        private bool allowLowPrioLock = true;
        #endregion lowPrioLock

        /// <summary>
        /// Handlers are subscribed right after each helper is created, so changes processed by the
        /// suspender and undo/redo entry changes reach this manager from the start; an undo/redo
        /// change marks the project unsaved.
        /// </summary>
        public MapViewerManager(MapViewerManagerSettings mapViewerManagerSettings, object lockObject) 
            : base(mapViewerManagerSettings, null)
        {
            this.LockObject = lockObject;

            // The assignment goes through the type name, so it sets a static hook, and each newly
            // built manager assigns it again.
            ModelPointSymbol3D.EstimateModelSizeFunc = DrawableModel.ModelInstanceLoader.Instance.EstimateModelSize;

            combinedLayerCheckStates = new CombinedLayerCheckStateProvider(this);

            GpsDevice = new GPS.GpsDevice(this);

            LayerSelection = new LayerSelection(this);
            ChangeEventSuspender = new ChangeEventSuspender();
            ChangeEventSuspender.ChangesProcessedEvent += ChangeEventSuspender_ChangesProcessedEvent;

            UndoRedoManager = new UndoRedoManager(this);
            UndoRedoManager.UndoRedoEntriesChanged += undoRedoManager_UndoRedoEntriesChanged;

            RenderingCore = new RenderingCore();

            // Spatial reference and precision start unknown.
            SpatialReference = null;
            CoordinatePrecision = CoordinatePrecision.DefaultUnknownPrecision;
            
            MultiCursor = new MouseCursorElement("MouseCursor", null, ViewingSettings.MultiCursorSymbology);
        }

        /// <summary>
        /// Selection changes raise FeatureSelectionChangedEvent; editing start/stop, or any
        /// complete reload, leads to UpdateMapCommands. Example: one change with SelectionChanged
        /// and another with EditingStarted raise both events, refresh the tree views when the count
        /// column is enabled, then update commands.
        /// </summary>
        protected virtual void ChangeEventSuspender_ChangesProcessedEvent(CollectableChanges[] changes)
        {
            bool foundImportantChange = false;
            bool foundMapCommandChange = false;


            // HasFlag requires the selection flag itself, while the editing check below accepts
            // either of two flags through HasAnyOf.
            FeatureLayer[] changeSelectionLayers = changes.OfType<FeatureLayerChanges>()
                .Where(c => c.HasFlag(FeatureLayerChangeFlags.SelectionChanged)).Select(c => c.FeatureLayer).ToArray();
            if (changeSelectionLayers.Length > 0)
            {
                foundImportantChange = true;
                FeatureSelectionChangedEvent?.Invoke(this, changeSelectionLayers);
            }

            FeatureLayer[] changeEditingLayers = changes.OfType<FeatureLayerChanges>()
                .Where(c => c.HasAnyOf(FeatureLayerChangeFlags.EditingStarted | FeatureLayerChangeFlags.EditingStopped)).Select(c => c.FeatureLayer).ToArray();
            if (changeEditingLayers.Length > 0)
            {
                foundMapCommandChange = true;
                FeatureLayerEditingChangedEvent?.Invoke(this, changeEditingLayers);
            }

            // A complete reload counts as a command-relevant change only when no editing start or
            // stop was found.
            if (!foundMapCommandChange)
                foundMapCommandChange = changes.OfType<FeatureLayerChanges>().Any(c => c.IsCompleteReload);

            if (foundImportantChange && OtherSettings.SelectedFeaturesCountColumn != ViewerSettingEnum.Disabled) // count displayed in treeView -> refresh treeview
            {
                RefreshTreeViews();
            }

            if (foundMapCommandChange)
            {
                UpdateMapCommands();
            }
        }

        /// <summary>
        /// Fallback layout: replaces the arrangeable tree with a fresh hidden root, wraps every
        /// tool strip panel, and puts one strip named "Toolbar" into the first panel only, holding
        /// a button for each licensed arrangeable command.
        /// </summary>
        private void loadAllCommandsIntoFirstPanel()
        {
            GlobalLog.LogWarning("Had to load all commands into the first panel.");

            bool firstTime = true;
            SetArrangeableCommands(new HiddenArrangeableRootNode(), false);
            foreach (ToolStripPanel toolStripPanel in GetToolStripPanels())
            {
                ArrangeableToolStripPanel aToolStripPanel = new ArrangeableToolStripPanel(toolStripPanel, this);
                ArrangeableCommandsNode.SubNodes.Add(aToolStripPanel);

                if (firstTime)
                {
                    ArrangeableToolStrip toolStrip = new ArrangeableToolStrip("Toolbar", this);
                    aToolStripPanel.SubNodes.Add(toolStrip);
                    foreach (BaseCommand command in ArrangeableCommands.Values)
                        if (command.IsLicensed)
                            toolStrip.SubNodes.Add(new ArrangeableButton(command));
                    firstTime = false;
                }
            }
            
        }

        /// <summary>
        /// Handlers on the previous hidden root are removed first so they are not left attached to
        /// the old tree, then the hierarchy hidden root &gt; root &gt; graphics group &gt; layer
        /// group is built and the new root's events are subscribed.
        /// </summary>
        public void InitializeRootLayers(RootLayer rootLayer, MainGraphicsGroup mainGraphicsGroup, MainLayerGroup mainLayerGroup)
        {
            removeTreeModelEvents();

            RootLayer = rootLayer;
            // A null group is neither added nor assigned, so the matching property keeps its
            // earlier value.
            if (mainGraphicsGroup != null)
            {
                GraphicsGroup = mainGraphicsGroup;
                RootLayer.SubNodes.Add(GraphicsGroup);
            }

            if (mainLayerGroup != null)
            {
                LayerGroup = mainLayerGroup;
                RootLayer.SubNodes.Add(LayerGroup);
            }

            HiddenRootLayer = new HiddenRootLayer(this);
            HiddenRootLayer.SubNodes.Add(RootLayer);

            TreeModelEvents treeModelEvents = HiddenRootLayer.GetTreeModelEvents();
            treeModelEvents.StructureChanged += treeModelEvents_StructureChanged;
            treeModelEvents.NodesChanged += treeModelEvents_NodesChanged;
            treeModelEvents.NodesInserted += treeModelEvents_NodesInserted;
            treeModelEvents.NodesRemoved += treeModelEvents_NodesRemoved;
        }

        /// <summary>
        /// HiddenRootLayer is still null on the first initialization, so the null-conditional call
        /// skips unsubscribing then.
        /// </summary>
        private void removeTreeModelEvents()
        {
            TreeModelEvents treeModelEvents = HiddenRootLayer?.GetTreeModelEvents();
            if (treeModelEvents != null)
            {
                treeModelEvents.StructureChanged -= treeModelEvents_StructureChanged;
                treeModelEvents.NodesChanged -= treeModelEvents_NodesChanged;
                treeModelEvents.NodesInserted -= treeModelEvents_NodesInserted;
                treeModelEvents.NodesRemoved -= treeModelEvents_NodesRemoved;
            }
        }

        private void treeModelEvents_NodesRemoved(object sender, TreeChildrenEventArgs e)
        {
            OnTreeChanged();
        }

        /// <summary>
        /// When a child arrives in a mutually exclusive group with more than one child and is
        /// checked or indeterminate in a control, every other sibling with a check state in that
        /// control is unchecked. Example: group holds B checked, C is inserted checked, so B
        /// becomes unchecked.
        /// </summary>
        private void treeModelEvents_NodesInserted(object sender, TreeChildrenEventArgs e)
        {
            if (e.Node is BaseLayer insertedLayer && insertedLayer.IsMutualExclusiveGroup
                                                                && insertedLayer.SubNodes.Count > 1)
            {
                // Drawing stays suspended across all SetChecked calls so the maps are not redrawn
                // per change; the finally block resumes it even if a call throws.
                SuspendDrawing();
                try
                {
                    foreach (IMapControl mapControl in MapControls)
                    {
                        if (mapControl.LayerNodeStates.HasCheckState(e.Child)
                            && mapControl.LayerNodeStates.GetCheckState(e.Child) != CheckState.Unchecked)
                            foreach (BaseLayer baseLayer in insertedLayer.SubNodes)
                                if (baseLayer != e.Child && mapControl.LayerNodeStates.HasCheckState(baseLayer))
                                    mapControl.SetChecked(baseLayer, false);
                    }
                }
                finally
                {
                    ResumeDrawing();
                }
            }
            // Runs for every insertion, mutually exclusive or not.
            OnTreeChanged();
        }

        /// <summary>
        /// For each map control separately, the first checked or indeterminate child in SubNodes
        /// order is kept and every later one is unchecked. Example: children X, Y, Z with Y and Z
        /// checked keep Y and uncheck Z. When none is checked, nothing is checked here.
        /// </summary>
        public void ConfirmMutualExclusive(BaseLayer layer)
        {
            if (layer.IsMutualExclusiveGroup && layer.SubNodes.Count > 0)
            {
                SuspendDrawing();
                try
                {
                    foreach (IMapControl mapControl in MapControls)
                    {
                        bool foundChecked = false;
                        foreach (BaseLayer baseLayer in layer.SubNodes)
                        {
                            if (mapControl.LayerNodeStates.HasCheckState(baseLayer) && mapControl.LayerNodeStates.GetCheckState(baseLayer) != CheckState.Unchecked)
                            {
                                if (foundChecked)
                                    mapControl.SetChecked(baseLayer, false);
                                else 
                                    foundChecked = true;
                            }
                        }
                    }
                }
                finally
                {
                    ResumeDrawing();
                }
            }
        }

        private void treeModelEvents_StructureChanged(object sender, TreeNodeEventArgs e)
        {
            OnTreeChanged();
        }

        private void treeModelEvents_NodesChanged(object sender, TreeChildrenEventArgs e)
        {
            OnNodesChanged();
        }

        

        public void OnExtentQueueChanged()
        {
            ExtentQueueChangedEvent?.Invoke(this);
        }

        /// <summary>
        /// Listeners and the 3D view are notified before the GUI, properties form, extension states
        /// and layer properties are refreshed; re-setting the edited layer raises its event and
        /// updates commands, and the maps are redrawn last with the requested scope.
        /// </summary>
        public void OnSettingsChanged(MapRefresh mapRefresh = MapRefresh.Everything)
        {
            SuspendDrawing();
            try
            {
                SettingsChangedEvent?.Invoke(this);
                View3dExtension?.OnMainSettingsChanged();

                UpdateGui();

                RefreshSelectedLayersPropertiesForm();
                RootLayer.ExtensionStatesChanged();
                LoadLayerProperties();
                SetEditedFeatureLayer(EditedFeatureLayer);
                RefreshMaps(mapRefresh);
            }
            finally
            {
                ResumeDrawing();
            }
        }

        public void HideLayerPropertiesForm()
        {
            // A form that is not docked is closed; a docked one is only hidden so it keeps its
            // place in the dock panel.
            if (form_selectedLayerProperties != null)
            {
                if (form_selectedLayerProperties.DockPanel == null)
                    form_selectedLayerProperties.Close();
                else
                    form_selectedLayerProperties.Hide();
            }
        }

        public virtual void OnProjectChanged()
        {
          
        }

        /// <summary>
        /// Does nothing when no command matches or the match is not a BaseTool.
        /// </summary>
        public void ActivateMatchingTool(Type toolType)
        {
            BaseCommand baseCommand = GetMatchingCommand(toolType);
            (baseCommand as BaseTool)?.Activate();
        }

        public void ActivateMatchingTool<T>() where T : BaseTool
        {
            BaseTool tool = GetMatchingCommand<T>();
            tool?.Activate();
        }

        /// <summary>
        /// The match passed IsInstanceOfType for T, so the cast through object succeeds; null is
        /// returned when nothing matches.
        /// </summary>
        public T GetMatchingCommand<T>() where T : BaseCommand
        {
            Type typeSearched = typeof(T);
            BaseCommand baseCommand = GetMatchingCommand(typeSearched);
            if (baseCommand != null)
                return (T)(object)baseCommand;
            return null;
        }

        /// <summary>
        /// Returns the first available command whose type is toolType or derived from it; a null
        /// type, or no available match, gives null.
        /// </summary>
        private BaseCommand GetMatchingCommand(Type toolType)
        {
            if (toolType != null)
            {
                foreach (BaseCommand baseTool in MapCommands)
                {
                    if (baseTool.IsAvailable && toolType.IsInstanceOfType(baseTool))
                        return baseTool;
                }
            }
            return null;
        }

        /// <summary>
        /// Root layer, commands and GUI are refreshed outside the try, so their exceptions
        /// propagate; failures while updating setting visibility or the 3D form are only logged.
        /// </summary>
        public void ExtensionStatesChanged()
        {
            RootLayer.ExtensionStatesChanged();
            UpdateMapCommands();
            UpdateGui();
            try
            {
                ViewingSettings?.UpdatePropBagVisibility();
                OtherSettings?.UpdatePropBagVisibility();
                FeatureEditingSettings?.UpdatePropBagVisibility();
                GpsSettings?.UpdatePropBagVisibility();
                View3dExtension?.Session?.View3DForm.OnMainStatesChanged();
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception);
            }
        }

        /// <summary>
        /// The command is always added to MapCommands; only arrangeable ones are also keyed by type
        /// string, and its stored shortcut keys are applied last.
        /// </summary>
        public void AddMapCommand(BaseCommand mapCommand)
        {
            MapCommands.Add(mapCommand);
            if (mapCommand != null && mapCommand is BaseCommand command && command.IsArrangeable)
            {
                try
                {
                    ArrangeableCommands.Add(command.GetTypeString(), command);
                }
                catch (Exception e)
                {
                    GlobalLog.LogError(e, "Command is already in arrangeable list");
                }
            }

            KeyShortCutManager.SetKeys(mapCommand);
        }

        public bool RemoveMapCommand(BaseCommand mapCommand)
        {
            return MapCommands.Remove(mapCommand);
        }

        /// <summary>
        /// With drawing enabled, refreshes the status of each command and special key control, then
        /// separators, deactivates the active tool if it is now disabled and raises
        /// StatusUpdatedEvent; otherwise it only records in mapCommandsNeedToBeUpdated that an
        /// update is pending.
        /// </summary>
        public void UpdateMapCommands()
        {
            if (DrawingEnabled)
            {
                foreach (BaseCommand command in MapCommands)
                {
                    command.UpdateStatus();
                }

                foreach (IKeyControl keyControl in SpecialKeyControls)
                {
                    keyControl.UpdateStatus();
                }

                SepVisManager.UpdateSeparatorVisibilities();
                if (ActiveTool != null && !ActiveTool.IsEnabled)
                    ActiveTool.Deactivate();

                StatusUpdatedEvent?.Invoke(this);
                return;
            }
            mapCommandsNeedToBeUpdated = true;
        }


        /// <summary>
        /// Set by ProjectWasSaved and cleared by ProjectWasChanged, which undo/redo changes,
        /// control linking, extent resets and added map controls call.
        /// </summary>
        public bool ProjectSaved { get; private set; }

        public void ProjectWasSaved()
        {
            ProjectSaved = true;
            UpdateProjectWindowLayout();
        }

        public void ProjectWasChanged()
        {
            ProjectSaved = false;
        }

        /// <summary>
        /// Builds the settings tree from licensed commands that allow shortcuts, then from licensed
        /// special key controls.
        /// </summary>
        public RootShortCutNode GetShortCutSettings()
        {
            RootShortCutNode rootShortCutNode = new RootShortCutNode();
            ShortCutSettingsCreator creator = new ShortCutSettingsCreator(rootShortCutNode, ResLibViewerStrings.Common);
            
            foreach (BaseCommand command in MapCommands)
                if (command.IsLicensed && command.AllowKeyShortCut)
                    creator.AddKeyControl(command);
         
            CreateShortCutSettings(creator, SpecialKeyControls);
            return rootShortCutNode;
        }

        private void CreateShortCutSettings(ShortCutSettingsCreator creator, KeyControlsList list)
        {
            foreach (IKeyControl keyControl in list)
            {
                if (keyControl.IsLicensed)
                    creator.AddKeyControl(keyControl);
            }
           
        }

        /// <summary>
        /// Controls are synced when linking is switched on from off, or whenever linking with a
        /// type other than Extent, even if already linked. The reference is the first linked
        /// control; each other non-overview control saves its extent to prevExtents and then either
        /// takes the whole reference extent or keeps its size and is centered on the reference
        /// center.
        /// </summary>
        public void SetMapControlsLinked(bool linked, LinkType linkType)
        {
                if (linked && !MapControlsLinked || linked && linkType != LinkType.Extent) // save prevExtents
                {
                    MapControl activeMapControl = GetFirstLinkedMapControl();
                    if (activeMapControl != null)
                    {
                        SuspendDrawing();
                        try
                        {
                            foreach (MapControl mapControl in mapControls.OfType<MapControl>())
                            {
                                if (!mapControl.IsOverview && mapControl != activeMapControl)
                                {
                                    prevExtents.AddLast(new MapExtentEntry(mapControl, mapControl.MapInfo.Extent));
                                    // For a link type other than Extent or Center the old extent
                                    // is still saved but the control is not moved.
                                    if (linkType == LinkType.Extent)
                                        mapControl.SetMapExtent(activeMapControl.MapInfo);
                                    else if (linkType == LinkType.Center)
                                    {
                                        var extent = mapControl.MapInfo.Extent;
                                        extent.CenterAt(activeMapControl.MapInfo.Extent.Center.X, activeMapControl.MapInfo.Extent.Center.Y);
                                        mapControl.SetMapExtent(extent);
                                    }
                                    ProjectWasChanged();
                                }
                            }
                            OnExtentQueueChanged();
                        }
                        finally
                        {
                            ResumeDrawing();
                        }
                    }

                }

                // Assigned after syncing, so during the loop MapControlsLinked still holds the
                // earlier state; switching linking off only updates these two values.
                LinkType = linkType;
                MapControlsLinked = linked;
        }

        /// <summary>
        /// Only stores the tool and raises the event; it does not call Activate or Deactivate.
        /// </summary>
        public void SetActiveToolInternal(BaseTool tool)
        {
            ActiveTool = tool;
            ActiveToolChangedEvent?.Invoke(this);
        }

        /// <summary>
        /// The event fires before UpdateMapCommands, so listeners see the new layer before command
        /// states are recomputed.
        /// </summary>
        public void SetEditedFeatureLayer(FeatureLayer layer)
        {
            EditedFeatureLayer = layer;
            EditedFeatureLayerChangedEvent?.Invoke(this);
            UpdateMapCommands();
        }

        /// <summary>
        /// The active tool is captured first because UpdateMapCommands deactivates it if it became
        /// disabled; if it is still enabled afterwards it is activated again.
        /// </summary>
        public void SetEditedFeatureLayerKeepTool(FeatureLayer layer)
        {
            var activeTool = ActiveTool;
            SetEditedFeatureLayer(layer);
            if (activeTool is { IsEnabled: true })
                activeTool.Activate();
        }

        /// <summary>
        /// With two or more controls every dockable map window hides on close instead of closing;
        /// with a single control it closes. The new control's cursor follows the active tool, or
        /// the default cursor when there is none.
        /// </summary>
        public virtual void AddMapControlInternal(IMapControl mapControl)
        {
            mapControls.Add(mapControl);
            bool hideOnClose = mapControls.Count > 1;
            foreach (IMapControl control in mapControls)
            {
                if (control.FindForm() is DockableWindow dockableWindow)
                    dockableWindow.HideOnClose = hideOnClose;
            }

            if (ActiveTool != null)
                mapControl.Cursor = ActiveTool.MapCursor;
            else
                mapControl.Cursor = Cursors.Default;
        }

        public void AddMapControl(IMapControl mapControl)
        {
           

            SuspendDrawing();
            try
            {
                // Taken before the new control is added so the new control can't be chosen as its
                // own source.
                MapControl activeMapControl = GetActiveOrFirstMapControl();
                AddMapControlInternal(mapControl);

                if (mapControl is MapControl otherMapControl)
                {
                    if (activeMapControl != null)
                    {
                        // Tree updates are batched while check and expansion states are copied,
                        // and EndUpdate runs in finally.
                        otherMapControl.TreeViewAdv?.BeginUpdate();
                        try
                        {
                            copyLayerStates(RootLayer, otherMapControl, activeMapControl);
                        }
                        finally
                        {
                            otherMapControl.TreeViewAdv?.EndUpdate();
                        }
                        otherMapControl.SetMapExtent(activeMapControl.MapInfo);
                    }
                    else
                    {
                        // With no existing control to copy from, the new control zooms to the full
                        // extent instead.
                        ZoomToFullExtent(otherMapControl);
                    }
                }
                
                ProjectWasChanged();
            }
            finally
            {
                ResumeDrawing();
            }
            
        }

        /// <summary>
        /// Recursively copies from otherMapControl to mapControl: the check state where the layer
        /// uses a checkbox, and for non-leaf layers the expansion state when both controls have a
        /// tree and both nodes are found.
        /// </summary>
        private void copyLayerStates(BaseLayer layer, MapControl mapControl, MapControl otherMapControl)
        {
            if (layer.UseCheckBox)
            {
                mapControl.LayerNodeStates.SetChecked(layer, otherMapControl.IsChecked(layer));
            }

            if (!layer.IsLeaf)
            {
                if (otherMapControl.TreeViewAdv != null && mapControl.TreeViewAdv != null)
                {
                    TreeNodeAdv treeNodeAdv1 = otherMapControl.TreeViewAdv.FindNodeByTag(layer);
                    TreeNodeAdv treeNodeAdv2 = mapControl.TreeViewAdv.FindNodeByTag(layer);
                    if (treeNodeAdv1 != null && treeNodeAdv2 != null)
                    {
                        treeNodeAdv2.IsExpanded = treeNodeAdv1.IsExpanded;
                    }
                }

                foreach (BaseLayer layer1 in layer.SubNodes)
                {
                    copyLayerStates(layer1, mapControl, otherMapControl);
                }
            }
        }

        /// <summary>
        /// Persists only shortcuts differing from defaults for commands that allow them and for
        /// special key controls, then refreshes command status.
        /// </summary>
        public void OnShortCutsChanged()
        {
            foreach (BaseCommand command in MapCommands)
            {
                if (command.AllowKeyShortCut)
                    StoreKeyControls(command);
            }
            StoreKeyControls(SpecialKeyControls);
            UpdateMapCommands();
        }

        private void StoreKeyControls(KeyControlsList list)
        {
            foreach (IKeyControl keyControl in list)
            {
                StoreKeyControls(keyControl);
            }
        }

        /// <summary>
        /// Overrides are stored, and a control back at its defaults has its entry removed, so the
        /// manager holds only changed keys. Example: Key1 changed and Key2 default still stores
        /// both keys.
        /// </summary>
        private void StoreKeyControls(IKeyControl keyControl)
        {
            var key1 = keyControl.Key1;
            var key2 = keyControl.Key2;
            var defaultKey1 = keyControl.DefaultKey1;
            var defaultKey2 = keyControl.DefaultKey2;
            if (key1 != defaultKey1 || key2 != defaultKey2)
            {        
                string type = keyControl.GetTypeString();
                KeyShortCutManager.SetKeyShortCut(type, key1, key2);
            }
            else
            {
                string type = keyControl.GetTypeString();
                KeyShortCutManager.RemoveKeyShortCut(type);
            }
        }

        /// <summary>
        /// Pushes the stored keys from KeyShortCutManager into each command allowing shortcuts and
        /// into every special key control.
        /// </summary>
        public void SetKeyControlKeys()
        {
            foreach (BaseCommand command in MapCommands)
            {
                if (command.AllowKeyShortCut)
                    KeyShortCutManager.SetKeys(command);
            }
            SetKeyControlKeys(SpecialKeyControls);
        }

        private void SetKeyControlKeys(KeyControlsList list)
        {
            foreach (IKeyControl keyControl in list)
            {
                KeyShortCutManager.SetKeys(keyControl);
            }
        }


        private void undoRedoManager_UndoRedoEntriesChanged(UndoRedoManager manager)
        {
            ProjectWasChanged();
        }


        /// <summary>
        /// A layout root uses the main color of its fill brush; any other root uses the viewing
        /// setting's background color.
        /// </summary>
        public Color GetRenderingBackGroundColor()
        {
            if (RootLayer is LayoutLayer layoutLayer)
            {
                return layoutLayer.symbology.FillBrush.GetMainColor();
            }
            return ViewingSettings.BackGroundColor;
        }

        /// <summary>
        /// Clears both extent histories, notifies listeners and marks the project unsaved.
        /// </summary>
        public void ResetExtentQueue()
        {
            prevExtents.Clear();
            nextExtents.Clear();
            OnExtentQueueChanged();
            ProjectWasChanged();
        }

        private GraphicsSymbology separateGraphicsSymbology = new GraphicsSymbology();

        #region Layers

        public IEnumerable<BaseLayer> AllLayers { get { return RootLayer.NodeAndSubNodes; } }

        /// <summary>
        /// Lazy iterator evaluated again on each enumeration; it yields nothing when GraphicsGroup
        /// is null and skips nodes that are not GraphicsElementLayer.
        /// </summary>
        public IEnumerable<GraphicsElementLayer> GraphicsElementLayers
        {
            get
            {
                if (GraphicsGroup != null)
                    foreach (BaseLayer baseLayer in GraphicsGroup.NodeAndRealSubNodes)
                    {
                        GraphicsElementLayer layer = baseLayer as GraphicsElementLayer;
                        if (layer != null)
                            yield return layer;
                    }
            }
        }

        /// <summary>
        /// Lazily yields only DataLayer nodes under the layer group, and nothing when LayerGroup is
        /// null.
        /// </summary>
        public IEnumerable<DataLayer> DataLayers
        {
            get
            {
                if (LayerGroup != null)

                    foreach (BaseLayer baseLayer in LayerGroup.NodeAndRealSubNodes)
                    {
                        DataLayer dataLayer = baseLayer as DataLayer;
                        if (dataLayer != null)
                            yield return dataLayer;
                    }
            }
        }

        /// <summary>
        /// Same walk as DataLayers, filtered to RasterLayer.
        /// </summary>
        public IEnumerable<RasterLayer> RasterLayers
        {
            get
            {
                if (LayerGroup != null)
                    foreach (BaseLayer baseLayer in LayerGroup.NodeAndRealSubNodes)
                    {
                        RasterLayer rasterLayer = baseLayer as RasterLayer;
                        if (rasterLayer != null)
                            yield return rasterLayer;
                    }
            }
        }

        #endregion
    }
}
