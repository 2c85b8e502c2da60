/*
 * Tracks which layers are selected across the viewer's map controls and tree views, keeping one
 * ordered list in step with each layer's own selected flag through SetSelectedInternal. The public
 * change paths (SetSelectedLayer, AddToSelection, ClearSelection) suspend drawing, change the
 * list, combine the refresh flags each layer returns, and then notify the owning manager and
 * refresh the maps. The ISelectionManager members are called by the tree controls and use delayed
 * drawing instead of a suspend. The bulk actions (check, toggle, remove, group, drag test, zoom)
 * read SelectedLayers and wrap tree changes in BeginTreeUpdate/EndTreeUpdate and, where layers
 * move, one undo operation. The nested menu builder scans the selection once into flags, adds the
 * matching entry groups, and its handlers act on the selection as it is when an entry is clicked.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Handles the selection of layers within TreeViewAdv.
    /// </summary>
    public sealed class LayerSelection :
        QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager,
        System.Collections.Generic.IEnumerable<QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode>
    {
        #region Members

        /// <summary>
        /// The owning manager. Every drawing suspend and resume, map refresh, tree update bracket
        /// and selection-changed notification goes through it, and it also supplies MapControls and
        /// FeatureLayers; the nested menu class reads this field directly.
        /// </summary>
        private readonly MapViewerManager main;

        #endregion Members

        #region Public methods

        /// <summary>
        /// Returns the earliest selected layer in list order, or null when nothing is selected.
        /// </summary>
        public QUARONEX.LibViewer.Layer.BaseLayer GetFirstSelected()
        {
            // The loop body returns on its first pass, so only the head of the list is read;
            // refreshTreeViews and ShowLayerContextMenu rely on this to pick the layer that the
            // trees and the single-layer menu use.
            foreach (var item in SelectedLayers)
                return item;

            // Reached only when SelectedLayers is empty.
            return null;
        }

        #endregion Public methods

        #region Properties

        /// <summary>
        /// The single store of the selection. Every add path in this class checks Contains first,
        /// so a layer is never added twice; code that changes this list directly through the public
        /// getter skips SetSelectedInternal, the refresh flags and LayerSelectionChanged.
        /// </summary>
        public QUARONEX.LibGo.Collections.OrderedUniqueLinkedList<QUARONEX.LibViewer.Layer.BaseLayer> SelectedLayers { get; } =
            new QUARONEX.LibGo.Collections.OrderedUniqueLinkedList<QUARONEX.LibViewer.Layer.BaseLayer>();

        #endregion Properties

        #region Constructors

        /// <summary>
        /// main is stored without a check and is used by nearly every method below.
        /// </summary>
        public LayerSelection(MapViewerManager main)
        {
            this.main = main;
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// The null sender means every tree view moves its current node, which ends up null because
        /// nothing stays selected.
        /// </summary>
        public void ClearSelection()
        {
            clearSelection(null);
        }

        /// <summary>
        /// A sender identifies the tree view that caused the change; that view is skipped when the
        /// other views are refreshed.
        /// </summary>
        void clearSelection(object sender)
        {
            // With nothing selected this is a no-op and raises no events.
            if (Count > 0)
            {
                // Starts empty; each deselected layer ORs in the refresh flags it reports.
                var refresh = MapRefresh.Nothing;
                // Drawing stays suspended while the layers are deselected one by one; the finally
                // block always resumes it.
                main.SuspendDrawing();
                try
                {
                    // All layers are deselected and their refresh flags combined before the list
                    // is cleared, so a single RefreshMaps call covers every layer.
                    foreach (var item in SelectedLayers)
                        refresh |= item.SetSelectedInternal(false);
                    // Cleared only after the loop, since clearing the list while it is being
                    // enumerated would break the loop.
                    SelectedLayers.Clear();
                    // Here the tree views are refreshed inside the try, before the manager is
                    // notified; AddToSelection does it last, after resuming drawing.
                    refreshTreeViews(sender);
                }
                finally
                {
                    // Runs even if a layer throws while being deselected; RefreshMaps gets the
                    // combined flags before ResumeDrawing is called.
                    main.LayerSelectionChanged();
                    main.RefreshMaps(refresh);
                    main.ResumeDrawing();
                }
            }
        }

        /// <summary>
        /// Replaces the whole selection with one layer, or empties it when given null.
        /// </summary>
        public void SetSelectedLayer(QUARONEX.LibViewer.Layer.BaseLayer selectLayer)
        {
            if (selectLayer is null)
                ClearSelection();
            else
            {
                // A one-item collection sent through the replace branch of AddToSelection. For
                // example, with A and B selected, SetSelectedLayer(B) deselects A, keeps B, counts
                // one change and raises LayerSelectionChanged; with only B selected it counts zero
                // and raises nothing.
                QUARONEX.LibViewer.Helpers.LayerCollection col = [];
                col.Add(selectLayer);
                AddToSelection(col, false, false);
            }
        }

        /// <summary>
        /// A null collection is treated as empty, so with add=false and removeIfSelected=false it
        /// clears the whole selection.
        /// </summary>
        public void AddToSelection(LayerCollection layers, bool add = false, bool removeIfSelected = false)
        {
            // Counts every layer whose selected state changes, added or removed; the finally block
            // uses it to decide whether anything is reported.
            int addedCount = 0;
            var refresh = MapRefresh.Nothing;
            // Drawing stays suspended for the whole batch and is resumed in the finally block
            // whatever happens.
            main.SuspendDrawing();
            try
            {
                // Add mode toggles when removeIfSelected is true: already selected layers are
                // dropped, unselected ones are added.
                if (add)
                {
                    // In add mode a null collection changes nothing.
                    if (layers != null)
                        foreach (var layer in layers)
                        {
                            // For example, add=true and removeIfSelected=true with A selected and
                            // layers {A, B}: A is deselected and removed, B is selected and added,
                            // addedCount ends at 2 and A is no longer in the list.
                            if (SelectedLayers.Contains(layer))
                            {
                                // With removeIfSelected false, an already selected layer is left
                                // as it is and not counted.
                                if (removeIfSelected)
                                {
                                    refresh |= layer.SetSelectedInternal(false);
                                    SelectedLayers.Remove(layer);
                                    addedCount++;
                                }
                            }
                            else
                            {
                                // The layer's flag is set before it joins the list, and its
                                // refresh flags are merged into the batch.
                                refresh |= layer.SetSelectedInternal(true);
                                SelectedLayers.Add(layer);
                                addedCount++;
                            }
                        }
                }
                else if (removeIfSelected)
                {
                    // Remove-only mode: layers in the collection that are not selected are
                    // ignored, and a null collection changes nothing.
                    if (layers != null)
                        foreach (var item in layers)
                        {
                            // Only layers currently in the list are touched, so removing a layer
                            // twice in one collection counts once.
                            if (SelectedLayers.Contains(item))
                            {
                                refresh |= item.SetSelectedInternal(false);
                                SelectedLayers.Remove(item);
                                addedCount++;
                            }
                        }
                }
                else
                {
                    // Iterates over a copy because items are removed from SelectedLayers inside
                    // the loop; enumerating the live list while removing would fail.
                    foreach (var item in SelectedLayers.ToArray())
                        if ((layers is null) || !layers.Contains(item))
                        {
                            // Every selected layer missing from the collection is dropped; a null
                            // collection drops all of them.
                            refresh |= item.SetSelectedInternal(false);
                            SelectedLayers.Remove(item);
                            addedCount++;
                        }

                    // Second pass of the replace mode: layers in the collection that are not yet
                    // selected are added. For example, with A and B selected and layers {C, B},
                    // the first pass drops A, this pass adds C, and addedCount is 2.
                    if (layers != null)
                        foreach (var item in layers)
                            if (!SelectedLayers.Contains(item))
                            {
                                refresh |= item.SetSelectedInternal(true);
                                // Two statements on one line: the layer joins the list and the
                                // change is counted.
                                SelectedLayers.Add(item); addedCount++;
                            }
                }
            }
            finally
            {
                // addedCount counts every add and every removal; only a real change raises
                // LayerSelectionChanged and forces a Selection redraw. Refreshing and resuming
                // drawing happen even if zero changed, so the Suspend/Resume pair always balances.
                if (addedCount != 0)
                {
                    // Raised once per batch, however many layers changed.
                    main.LayerSelectionChanged();
                    // A real change always forces the Selection refresh on top of whatever the
                    // layers reported.
                    refresh |= MapRefresh.Selection;
                }
                // Runs even when addedCount is 0, with whatever flags were collected, which may be
                // Nothing.
                main.RefreshMaps(refresh);
                // Balances the SuspendDrawing at the start of the method.
                main.ResumeDrawing();
                // Every tree view then moves its current node to the first selected layer, or to
                // null when the selection ended up empty.
                refreshTreeViews(null);
            }
        }

        /// <summary>
        /// Sets the check state of each selected layer in the given map control; layers without a
        /// checkbox are skipped and an empty selection opens no tree update.
        /// </summary>
        public void CheckSelected(QUARONEX.LibViewer.IMapControl mapControl, bool setChecked)
        {
            if (SelectedLayers.Count > 0)
            {
                // The tree update bracket is closed in the finally block even if SetChecked
                // throws.
                main.BeginTreeUpdate();
                try
                {
                    foreach (var item in SelectedLayers)
                        if (item.UseCheckBox)
                            mapControl.SetChecked(item, setChecked);
                }
                finally { main.EndTreeUpdate(); }
            }
        }

        /// <summary>
        /// Each layer flips from its own state in this control, so for example one checked and one
        /// unchecked layer become unchecked and checked.
        /// </summary>
        public void ToggleSelected(QUARONEX.LibViewer.IMapControl mapControl)
        {
            if (SelectedLayers.Count > 0)
            {
                main.BeginTreeUpdate();
                try
                {
                    foreach (var item in SelectedLayers)
                        if (item.UseCheckBox)
                            mapControl.SetChecked(item, !mapControl.IsChecked(item));
                }
                finally { main.EndTreeUpdate(); }
            }
        }

        /// <summary>
        /// Textures exist only in the 3D viewer; other controls are ignored, and only layers inside
        /// the 3D extent are changed.
        /// </summary>
        public void CheckSelectedTexture(QUARONEX.LibViewer.IMapControl mapControl, bool setChecked)
        {
            // Both conditions must hold: a non-empty selection and a 3D viewer control; otherwise
            // the call does nothing.
            if (SelectedLayers.Count > 0)
                if (mapControl is QUARONEX.LibViewer.View3D.Controls.ViewerControl control)
                {
                    main.BeginTreeUpdate();
                    try
                    {
                        // Layers without a checkbox or outside the 3D extent are left unchanged.
                        foreach (var item in SelectedLayers)
                            if (item.UseCheckBox && item.IsIn3DExtent)
                                control.SetCheckedTexture(item, setChecked);
                    }
                    finally { main.EndTreeUpdate(); }
                }
        }

        /// <summary>
        /// The current texture state is read from the control's session TextureNodeStates, not from
        /// the map control's own check state.
        /// </summary>
        public void ToggleSelectedTexture(QUARONEX.LibViewer.IMapControl mapControl)
        {
            if (SelectedLayers.Count > 0)
                if (mapControl is QUARONEX.LibViewer.View3D.Controls.ViewerControl control)
                {
                    main.BeginTreeUpdate();
                    try
                    {
                        foreach (var item in SelectedLayers)
                            if (item.UseCheckBox && item.IsIn3DExtent)
                                control.SetCheckedTexture(item, !control.Session.TextureNodeStates.IsChecked(item));
                    }
                    finally { main.EndTreeUpdate(); }
                }
        }

        /// <summary>
        /// With UseCentralCheckState the check state is shared, so only the first map control is
        /// toggled; otherwise every map control is toggled independently.
        /// </summary>
        public void ToggleSelectedGlobal()
        {
            // An empty selection returns without opening a tree update.
            if (SelectedLayers.Count > 0)
            {
                main.BeginTreeUpdate();
                try
                {
                    foreach (var layer in SelectedLayers)
                    {
                        // Layers without a checkbox are skipped for every control.
                        if (layer.UseCheckBox)
                            foreach (var mapControl in main.MapControls)
                            {
                                // Each control toggles from its own state, so layers that differ
                                // between views stay different after the toggle.
                                mapControl.SetChecked(layer, !mapControl.IsChecked(layer));
                                // For example, with three map controls a layer using the central
                                // state is toggled once, in the first control, while a layer
                                // without it is toggled in all three.
                                if (layer.UseCentralCheckState)
                                    break;
                            }
                    }
                }
                finally { main.EndTreeUpdate(); }
            }
        }

        /// <summary>
        /// One selected layer shows its own menu; several show the combined menu, which is null if
        /// no entry applied, and then nothing is shown.
        /// </summary>
        public void ShowLayerContextMenu(QUARONEX.LibViewer.IMapControl mapControl, System.Windows.Forms.Control control, System.Drawing.Point location)
        {
            // An empty selection shows nothing.
            if (SelectedLayers.Count > 0)
                if (SelectedLayers.Count == 1)
                    GetFirstSelected().ShowContextMenu(mapControl, control, location);
                else
                {
                    // The menu is built from the selection as it stands now.
                    var menu = new MultiSelectionContextMenu(mapControl, this);
                    if (menu.ContextMenu != null)
                    {
                        // Shown at the given location relative to the given control.
                        menu.ContextMenu.Show(control, location);
                        // The menu is built new on every call and is disposed when it closes.
                        QUARONEX.LibGo.WinForms.GuiHelpers.DisposeContextMenuWhenClosed(menu.ContextMenu);
                    }
                }
        }

        /// <summary>
        /// Drag is refused if any layer forbids it, if a restricted layer's selection spans
        /// different parents, if graphics and non-graphics layers are mixed, or if any ancestor of
        /// a selected layer is selected too.
        /// </summary>
        public bool DetermineSelectionAllowsDragDrop()
        {
            // An empty selection can never be dragged.
            if (SelectedLayers.Count == 0)
                return false;

            // Collected over all layers before the parent check, so a restricted layer anywhere in
            // the list affects all of them.
            var parentOnly = false;
            foreach (var layer in SelectedLayers)
            {
                // The first layer that forbids dragging ends the test.
                if (!layer.IsNodeDragDropAllowed)
                    return false;
                // One restricted layer is enough to force the whole selection to share a single
                // parent.
                parentOnly |= layer.IsNodeDragDropAllowedOnlyWithinParent;
            }
            // Holds the first parent seen; later parents are compared by reference, so any second
            // parent fails the test.
            QUARONEX.LibViewer.Layer.BaseLayer parent = null;
            if (parentOnly)
                foreach (var layer in SelectedLayers)
                    if (parent is null)
                        parent = layer.ParentNode;
                    else
                    if (!ReferenceEquals(parent, layer.ParentNode))
                    return false;

            // Stops as soon as the second kind appears; e.g. graphics, graphics, data returns
            // false at the third layer.
            var graphicsLayer = 0;
            // Counts of each kind seen so far; only whether a count is above zero matters.
            var nonGraphicsLayer = 0;
            foreach (var layer in SelectedLayers)
                if (layer is QUARONEX.LibViewer.Layer.BaseGraphicsLayer)
                {
                    graphicsLayer++;
                    if (nonGraphicsLayer > 0)
                        return false;
                }
                else
                {
                    nonGraphicsLayer++;
                    if (graphicsLayer > 0)
                        return false;
                }

            // A selected ancestor already drags its whole subtree along, so also selecting a
            // descendant would move it twice.
            foreach (var layer in SelectedLayers)
            {
                // Walks from the layer's parent up to the root, where ParentNode is null.
                var p = layer.ParentNode;
                while (p != null)
                {
                    // The ancestor's IsSelected flag is checked, not SelectedLayers.
                    if (p.IsSelected)
                        return false;

                    p = p.ParentNode;
                }
            }
            // Reached only when all four checks passed.
            return true;
        }

        /// <summary>
        /// Layers that forbid removal are skipped silently. A single layer goes through its own
        /// remove request; several need one Yes/No confirmation and are removed together.
        /// </summary>
        public void RemoveSelected(bool onlyGraphicsLayers)
        {
            // An empty selection does nothing.
            if (SelectedLayers.Count > 0)
            {
                // Collects the removable layers, restricted to graphics layers when
                // onlyGraphicsLayers is set.
                System.Collections.Generic.List<QUARONEX.LibViewer.Layer.BaseLayer> layersToRemove = [];
                foreach (var layer in SelectedLayers)
                    if (layer.IsNodeRemoveAllowed)
                        if (!onlyGraphicsLayers || (layer is QUARONEX.LibViewer.Layer.BaseGraphicsLayer))
                            layersToRemove.Add(layer);

                // One candidate goes to its own remove handler with null sender and arguments;
                // several are confirmed once and removed together by the manager; zero does
                // nothing. For example, with onlyGraphicsLayers set and a removable graphics layer
                // plus a data layer selected, only the graphics layer qualifies and no Yes/No box
                // appears.
                if (layersToRemove.Count == 1)
                    layersToRemove[0].OnRemoveLayerRequest(null, null);
                else if (layersToRemove.Count > 1)
                    if (QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Remove_selected_layers, ResLibViewerStrings.Remove_layers,
                            QUARONEX.LibGo.Helpers.MessageBoxExButtons.YesNo, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Question) == QUARONEX.LibGo.Helpers.MessageBoxExResult.Yes)
                        main.RemoveLayers([.. layersToRemove]);
            }
        }

        #endregion Public methods

        #region ISelectionManager

        /// <summary>
        /// Also used by clearSelection to skip work on an empty selection.
        /// </summary>
        public int Count { get { return SelectedLayers.Count; } }

        /// <summary>
        /// Returns the selection copied into an array typed as INode.
        /// </summary>
        QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode[] QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager.ToArray()
        {
            return SelectedLayers.ToArray();
        }

        /// <summary>
        /// Yields each selected layer as an INode, in list order.
        /// </summary>
        System.Collections.Generic.IEnumerator<QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode> System.Collections.Generic.IEnumerable<QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode>.GetEnumerator()
        {
            foreach (var item in SelectedLayers)
                yield return item;
        }

        /// <summary>
        /// The cast throws for any node that is not a BaseLayer; this manager only holds layers.
        /// </summary>
        bool QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager.IsSelected(QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode node)
        {
            return SelectedLayers.Contains((QUARONEX.LibViewer.Layer.BaseLayer)node);
        }

        /// <summary>
        /// With no sender every tree moves its current node to the first selected layer, or to null
        /// when nothing is selected; with a sender the other trees only redraw, leaving the
        /// originating tree's focus alone.
        /// </summary>
        void refreshTreeViews(object sender)
        {
            // A null sender comes from the public paths, a non-null one from a tree acting on its
            // own selection.
            if (sender == null)
            {
                // Read once and applied to every tree, so all trees point at the same layer, or at
                // null.
                var selLayer = GetFirstSelected();
                // Map controls without a tree view are skipped by the null-conditional call.
                foreach (var mapControl in main.MapControls)
                    mapControl.TreeViewAdv?.SetCurrentNodeByTag(selLayer);
            }
            else
            {
                // The originating tree is matched by reference and not redrawn; trees that are
                // null are skipped.
                foreach (var mapControl in main.MapControls)
                    if ((mapControl.TreeViewAdv != null) && !ReferenceEquals(mapControl.TreeViewAdv, sender))
                        mapControl.TreeViewAdv.UpdateView();
            }
        }

        /// <summary>
        /// Goes through the interface with a null sender, so every tree view moves its current node
        /// to the first selected layer.
        /// </summary>
        public bool Select(QUARONEX.LibViewer.Layer.BaseLayer layer)
        {
            return ((QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager)this).Select(layer, null);
        }

        /// <summary>
        /// Goes through the interface with a null sender, so every tree view moves its current node
        /// afterwards.
        /// </summary>
        public bool Unselect(QUARONEX.LibViewer.Layer.BaseLayer layer)
        {
            return ((QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager)this).Unselect(layer, null);
        }

        /// <summary>
        /// Called from the tree itself, so the redraw is delayed rather than suspended, and each
        /// call handles one node. Returns false, with no events, when the layer was already
        /// selected.
        /// </summary>
        bool QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager.Select(QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode node, object sender)
        {
            // The cast throws for a node that is not a BaseLayer.
            var layer = (QUARONEX.LibViewer.Layer.BaseLayer)node;
            if (!SelectedLayers.Contains(layer))
            {
                // Unlike AddToSelection, the layer joins the list before its flag is set.
                SelectedLayers.Add(layer);
                var refresh = layer.SetSelectedInternal(true);
                // DelayedDrawing is added to the layer's own refresh flags, since this path has no
                // SuspendDrawing.
                main.RefreshMaps(refresh | MapRefresh.DelayedDrawing);
                // The sender is passed on, so the calling tree is not redrawn.
                refreshTreeViews(sender);
                // Raised once per node, as each call handles a single layer.
                main.LayerSelectionChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false and raises nothing if the layer was not selected.
        /// </summary>
        bool QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager.Unselect(QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode node, object sender)
        {
            var layer = (QUARONEX.LibViewer.Layer.BaseLayer)node;
            // Remove reports whether the layer was present, which decides whether anything else
            // runs.
            var removed = SelectedLayers.Remove(layer);
            if (removed)
            {
                var refresh = layer.SetSelectedInternal(false);
                main.RefreshMaps(refresh | MapRefresh.DelayedDrawing);
                refreshTreeViews(sender);
                main.LayerSelectionChanged();
            }
            return removed;
        }

        /// <summary>
        /// The sender is kept, so the tree that cleared its selection is skipped when the others
        /// redraw.
        /// </summary>
        void QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider.ISelectionManager.ClearSelection(object sender)
        {
            clearSelection(sender);
        }

        #endregion ISelectionManager

        #region IEnumerable implementation

        /// <summary>
        /// The non-generic enumerator is the list's own enumerator, while the generic one wraps the
        /// list in an iterator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return SelectedLayers.GetEnumerator();
        }

        #endregion IEnumerable implementation

        #region Public methods

        /// <summary>
        /// The whole list is passed, even when empty, and the map control then receives focus.
        /// </summary>
        public void ZoomToSelected(QUARONEX.LibViewer.IMapControl mapControl)
        {
            main.ZoomTo(SelectedLayers, mapControl);
            mapControl.Focus();
        }

        /// <summary>
        /// Grouping needs a common parent, every layer allowing drag, and no mix of graphics and
        /// non-graphics layers; the parent is cast to the matching group type.
        /// </summary>
        public void MoveSelectedToNewGroup(QUARONEX.LibViewer.IMapControl mapControl)
        {
            // An empty selection skips the grouping but still reaches the final refresh.
            if (SelectedLayers.Count > 0)
            {
                // dragDropAllowed holds for all layers; onlyGraphicsLayers and noGraphicsLayer
                // together say whether the selection is of one kind.
                var dragDropAllowed = true;
                var onlyGraphicsLayers = true;
                var noGraphicsLayer = true;
                foreach (var item in SelectedLayers)
                {
                    // With &=, a single layer that forbids dragging blocks the grouping.
                    dragDropAllowed &= item.IsNodeDragDropAllowed;
                    if (item is QUARONEX.LibViewer.Layer.BaseGraphicsLayer)
                        noGraphicsLayer = false;
                    else
                        onlyGraphicsLayers = false;
                }
                // A null common parent stops the grouping.
                var parent = LayerGlobalIndex.GetCommonParent(SelectedLayers);
                // noGraphicsLayer | onlyGraphicsLayers is true only for a selection of one kind; a
                // mixed selection has both false.
                if ((parent != null) &&
                     dragDropAllowed &&
                    (noGraphicsLayer | onlyGraphicsLayers))
                {
                    // The whole regroup sits inside one tree update and one undo operation, so it
                    // can be undone as a single step.
                    main.BeginTreeUpdate();
                    main.UndoRedoManager.StartOperation();
                    try
                    {
                        // Copied because moving the layers changes the selection and the tree
                        // during the loop.
                        var layers = SelectedLayers.ToArray();

                        // Add new Group Layer
                        QUARONEX.LibViewer.Layer.BaseLayer newGroupLayer;
                        // The parent is cast to the group type matching the selection; a cast that
                        // fails throws and is logged by the catch below, and the finally block
                        // still closes both brackets.
                        if (onlyGraphicsLayers)
                            newGroupLayer = ((QUARONEX.LibViewer.Layer.GraphicsGroupLayer)parent).AddNewGroupLayer();
                        else
                            newGroupLayer = ((QUARONEX.LibViewer.Layer.GroupLayer)parent).AddNewGroupLayer();

                        // If no group layer was created, nothing is moved or recorded.
                        if (newGroupLayer != null)
                        {
                            // Record current position
                            System.Collections.Generic.List<int> names = [];
                            // Layers are sorted by their global tree position so they keep their
                            // relative order inside the new group and the undo entries follow that
                            // order.
                            LayerGlobalIndex[] indices = new LayerGlobalIndex[layers.Length];
                            // Each index is computed with the same names list.
                            for (var i = 0; i < layers.Length; i++)
                                indices[i] = LayerGlobalIndex.ComputeLayerIndex(layers[i], names);
                            // Sorts the layers in step with their indices; for example layers [C,
                            // A] with indices [5, 2] become [A, C].
                            System.Array.Sort(indices, layers);
                            // One drag-drop undo entry collects every moved layer.
                            var undo = new QUARONEX.LibViewer.Helpers.UndoRedo.LayerDragDropOperation(main);
                            // The old parent and index are recorded before any layer moves;
                            // recording after RemoveFromParent would store a null parent.
                            foreach (var layer in layers)
                                undo.Add(layer, layer.ParentNode, layer.NodeIndex);
                            // Added only when at least one layer was recorded.
                            if (undo.LayerCount > 0)
                                main.UndoRedoManager.AddUndo(undo);

                            // Move layers
                            foreach (var layer in layers)
                            {
                                // Each layer is detached from its old parent before being appended
                                // to the new group, in the sorted order.
                                layer.RemoveFromParent();
                                newGroupLayer.SubNodes.Add(layer);
                            }
                        }
                    }
                    catch (System.Exception ex) { QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex); }
                    finally
                    {
                        // Closes the undo operation even after a logged exception, then ends the
                        // tree update.
                        main.UndoRedoManager.StopOperation();
                        main.EndTreeUpdate();
                    }
                }
            }
            // Runs even when the conditions fail and nothing was grouped.
            main.RefreshMaps(MapRefresh.Everything);
        }

        #endregion Public methods

        #region MultiSelection ContextMenu

        /// <summary>
        /// Builds a menu only from entries that apply to every or any selected layer; ContextMenu
        /// stays null when no entry applies.
        /// </summary>
        public sealed class MultiSelectionContextMenu
        {
            /// <summary>
            /// The control the menu was opened on; handlers pass it on to the selection actions.
            /// </summary>
            private readonly IMapControl mapControl;
            /// <summary>
            /// The selection the menu reads, both while it is built and when its handlers run.
            /// </summary>
            private readonly LayerSelection layerSelection;

            /// <summary>
            /// Null until the first group is started; it stays null when no entry applies.
            /// </summary>
            public System.Windows.Forms.ContextMenuStrip ContextMenu { get; private set; }

            /// <summary>
            /// The first group creates the menu; each later group starts with a separator, so there
            /// is never a leading separator.
            /// </summary>
            void startGroup()
            {
                // Created on first use with square icons of the default symbology size.
                if (ContextMenu is null)
                    ContextMenu = new() { ImageScalingSize = new System.Drawing.Size(QUARONEX.LibGo.Drawing.Vector.Symbology.DefaultIconSize, QUARONEX.LibGo.Drawing.Vector.Symbology.DefaultIconSize) };
                else
                    ContextMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            }

            /// <summary>
            /// All of the menu is built here: one scan of the selection sets the flags, then each
            /// section adds its entries in a fixed order.
            /// </summary>
            public MultiSelectionContextMenu(QUARONEX.LibViewer.IMapControl mapControl, LayerSelection layerSelection)
            {
                this.mapControl = mapControl;
                this.layerSelection = layerSelection;

                #region Determine some Conditions

                // Flags that start true hold only if every selected layer agrees and are cleared
                // by the first layer that does not; flags that start false become true as soon as
                // any layer qualifies.
                bool SupportsPropBag = false;
                bool atLeastOnaExtent = false;
                bool onlyFeatureLayers = true;
                bool onlyGraphicsLayers = true;
                bool noGraphicsLayer = true;
                bool dragDropAllowed = true;
                bool useCheckBox = false;
                bool isRemovable = false;
                bool hasAttributeTable = false;
                bool hasSelectedFeatures = false;
                bool hasDisentangled = false;
                // Counts point layers that allow disentangling.
                int disentangleCount = 0;
                bool hasDefinitionQuery = false;
                bool usingDefinitionQuery = false;
                bool hasNotDefinitionQuery = false;
                bool isFeatureLayer = false;
                bool allowReloadData = false;
                bool rasterCatalogItems = true;
                bool groupOrGraphicLayer = true;
                bool isTreeLayer = false;
                bool hasExpanded = false;
                bool moveOutOfParentAllowed = true;
                bool isDataLayer = false;
                bool canDuplicate = true;
                // The selection is read once, as it was when the menu opened.
                foreach (var item in layerSelection.SelectedLayers)
                {
                    // For a group node, an expanded one enables Collapse and a collapsed one
                    // enables Expand; a mixed selection offers both.
                    if (!item.IsLeaf)
                    {
                        // Group nodes only; IsExpanded is asked twice, once for each flag.
                        hasExpanded |= mapControl.IsExpanded(item);
                        isTreeLayer |= !mapControl.IsExpanded(item);
                    }
                    // canDuplicate needs every layer to be a DataLayer that can be duplicated; any
                    // other layer type clears it.
                    if (item is QUARONEX.LibViewer.Layer.DataLayer dLayer)
                    {
                        isDataLayer = true;
                        // One DataLayer that cannot be duplicated removes the Duplicate entry for
                        // the whole selection.
                        canDuplicate &= dLayer.CanDuplicateLayer;
                    }
                    else
                        canDuplicate = false;
                    // Both flags are all-layer conditions used by the move and grouping entries.
                    dragDropAllowed &= item.IsNodeDragDropAllowed;
                    // One layer restricted to its parent removes the Move to Top/Bottom and Move
                    // to New Group entries.
                    moveOutOfParentAllowed &= !item.IsNodeDragDropAllowedOnlyWithinParent;
                    if (item is QUARONEX.LibViewer.Layer.BaseGraphicsLayer)
                    {
                        noGraphicsLayer = false;
                        // Point layers are examined only inside the graphics-layer branch.
                        if (item is QUARONEX.LibViewer.Layer.PointLayer point)
                        {
                            if (point.AllowDisentangle)
                            {
                                // Any one layer with disentangling on enables the Disentangle Off
                                // entry.
                                if (point.Disentangle)
                                    hasDisentangled = true;
                                // Counts only point layers that allow disentangling; the direction
                                // submenu needs at least two of them.
                                disentangleCount++;
                            }
                        }
                    }
                    else
                        onlyGraphicsLayers = false;
                    // FeatureLayer decides onlyFeatureLayers and the definition query flags; the
                    // broader BaseFeatureLayer check below decides isFeatureLayer.
                    if (item is QUARONEX.LibViewer.Layer.FeatureLayer fLayer)
                    {
                        hasSelectedFeatures |= fLayer.SelectedFeaturesCount > 0;
                        hasAttributeTable |= fLayer.HasOpenAttributeTable;
                        // Definition query entries only consider adjustable feature layers.
                        if (fLayer.IsLayerAdjustable)
                        {
                            // Each flag stays set once any adjustable feature layer meets its
                            // condition.
                            if (!hasDefinitionQuery && fLayer.HasDefinitionQuery)
                                hasDefinitionQuery = true;
                            if (!usingDefinitionQuery && fLayer.UsesDefinitionQuery)
                                usingDefinitionQuery = true;
                            // Set for a layer that has a query it is not using, which enables the
                            // Use the Definition Query entry.
                            if (!hasNotDefinitionQuery && fLayer.HasDefinitionQuery && !fLayer.UseDefinitionQuery)
                                hasNotDefinitionQuery = true;
                        }
                    }
                    else
                        onlyFeatureLayers = false;
                    if (item is QUARONEX.LibViewer.Layer.BaseFeatureLayer)
                        isFeatureLayer = true;
                    // Once one reloadable layer allows reloading, the remaining layers are not
                    // checked.
                    if (!allowReloadData)
                        if (item is QUARONEX.LibViewer.Layer.IReloadData reload)
                            if (reload.AllowReloadData)
                                allowReloadData = true;
                    // One layer that is not a raster catalog item removes the raster entries.
                    if (!(item is QUARONEX.LibViewer.Layer.SimpleRasterCatalogItemLayer))
                        rasterCatalogItems = false;
                    // UnGroup is offered only when every selected layer is a removable group
                    // layer.
                    if (!(item is QUARONEX.LibViewer.Layer.GroupLayer || item is QUARONEX.LibViewer.Layer.GraphicsGroupLayer) ||
                        !item.IsNodeRemoveAllowed)
                        groupOrGraphicLayer = false;

                    // Any one layer with a checkbox enables the check entries, although the
                    // handlers skip the layers without one.
                    useCheckBox |= item.UseCheckBox;
                    // Any one removable layer enables Remove Selected; RemoveSelected itself skips
                    // the others.
                    isRemovable |= item.IsNodeRemoveAllowed;
                    // Any one layer supporting a property bag enables Show Properties.
                    SupportsPropBag |= item.SupportsPropBag;
                    // Once one layer has a non-empty extent the check stops, so remaining layers
                    // skip GetMapExtent.
                    if (!atLeastOnaExtent)
                        atLeastOnaExtent |= !item.GetMapExtent().isEmpty;
                }
                #endregion

                #region Zoom to Selected Layers

                // The first section added creates the menu through startGroup, and every later
                // section is preceded by a separator.
                if (atLeastOnaExtent)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Zoom_to_Selected_Layers,
                        ResLibViewerImages.zoom_layer,
                        OnZoomToSelected);
                }
                #endregion

                #region Remove Selected Layers

                // Offered when at least one selected layer is removable.
                if (isRemovable)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Remove_Selected,
                        ResLibViewerImages.layer_delete,
                        OnRemoveSelected);
                }
                #endregion

                #region Move to Top / Bottom

                // Both conditions must hold for every selected layer.
                if ((dragDropAllowed) && moveOutOfParentAllowed)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.MoveToTop,
                        ResLibViewerImages.Up,
                        OnMoveToTop);
                    ContextMenu.Items.Add(ResLibViewerStrings.MoveToBottom,
                        ResLibViewerImages.Down,
                        OnMoveToBottom);
                }
                #endregion

                #region Move to New Group / gp. UnGroup

                // Same conditions as MoveSelectedToNewGroup checks, except the common parent,
                // which is only tested when the entry is clicked.
                if ((dragDropAllowed && (noGraphicsLayer | onlyGraphicsLayers)) && moveOutOfParentAllowed)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Move_to_New_Group,
                        ResLibViewerImages.MoveToGroupLayer,
                        OnMoveSelectedToNewGroup);
                }
                // Unlike the other entries this does not call startGroup, so it joins the previous
                // group; if it were the first entry ContextMenu would still be null.
                if (groupOrGraphicLayer)
                {
                    ContextMenu.Items.Add(ResLibViewerStrings.UnGroup_plural,
                        ResLibViewerImages.RemoveGenericGroupLayer,
                        OnUnGroup);
                }
                #endregion

                #region CheckBox

                // The three entries call CheckSelected or ToggleSelected with this menu's map
                // control.
                if (useCheckBox)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Check_Selected,
                        ResLibViewerImages.layer_checked,
                        OnCheckSelected);
                    ContextMenu.Items.Add(ResLibViewerStrings.UnCheck_Selected,
                        ResLibViewerImages.layer_unchecked,
                        OnUnCheckSelected);
                    ContextMenu.Items.Add(ResLibViewerStrings.Toggle_Selected,
                        ResLibViewerImages.layer_toggle,
                        OnToggleSelected);
                }
                #endregion

                #region Attribute Table etc.

                // Open Attribute Table is always in this group; Close is added only if at least
                // one layer has an open table.
                if (isFeatureLayer)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Open_Attribute_Table,
                        ResLibViewerImages.table,
                        OnShowAttributeTables);
                    if (hasAttributeTable)
                        ContextMenu.Items.Add(ResLibViewerStrings.CloseAttributeTable,
                            null,
                            OnCloseAttributeTables);
                }
                #endregion

                #region Compression

                // Two startGroup calls put a separator between the remove and stretch entries.
                if (rasterCatalogItems)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Remove_selected_rasters,
                        ResLibViewerImages.Minus,
                        OnRemoveRasterCatalogItems);
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.SetStandardDeviationStretch,
                        null,
                        OnSetStandardDeviationStretch);
                }
                #endregion

                #region Selection

                // Only when every selected layer is a FeatureLayer.
                if (onlyFeatureLayers)
                {
                    startGroup();

                    // A submenu; Select All and Clear Selection of Other Layers are always in it,
                    // Clear Selection only when some layer has selected features.
                    var mi = new System.Windows.Forms.ToolStripMenuItem(ResLibViewerStrings.Selection,
                        ResLibViewerImages.SelectFeature);
                    ContextMenu.Items.Add(mi);
                    mi.DropDownItems.Add(ResLibViewerStrings.Select_All_Features,
                        ResLibViewerImages.SelectFeature,
                        OnSelectAllFeatures);
                    if (hasSelectedFeatures)
                        mi.DropDownItems.Add(ResLibViewerStrings.ClearSelection,
                            ResLibViewerImages.UnselectFeatures,
                            OnClearSelection);
                    mi.DropDownItems.Add(ResLibViewerStrings.Clear_Selection_of_Other_Layers,
                        null,
                        OnClearSelectionOfOtherLayers);
                }
                #endregion

                #region Definition Query

                // Shown when any of the three definition query flags is set; each entry inside
                // depends on its own flag.
                if (hasDefinitionQuery | usingDefinitionQuery | hasNotDefinitionQuery)
                {
                    startGroup();
                    if (hasDefinitionQuery)
                        ContextMenu.Items.Add(ResLibViewerStrings.Remove_Definition_Query,
                            ResLibViewerImages.Filter_Remove,
                            OnRemoveDefinitionQueries);
                    if (usingDefinitionQuery)
                        ContextMenu.Items.Add(ResLibViewerStrings.Do_not_use_the_Definition_Query,
                            ResLibViewerImages.Filter_Pause,
                            OnNotUseDefinitionQuery);
                    if (hasNotDefinitionQuery)
                        ContextMenu.Items.Add(ResLibViewerStrings.Use_the_Definition_Query,
                            ResLibViewerImages.Filter,
                            OnUseDefinitionQuery);
                }
                #endregion

                #region Reload

                // Reload also requires the AddData extension to be enabled in the application
                // configuration.
                if (allowReloadData && mapControl.Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Reload_Data,
                        ResLibViewerImages.refresh,
                        OnReloadData);
                }
                #endregion

                #region Duplicate

                // Duplicate requires every layer to be duplicable and the AddData extension to be
                // enabled.
                if (canDuplicate && mapControl.Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Duplicate_Layer,
                        null,
                        OnDuplicate);
                }
                #endregion

                #region Import Symbology

                // Import Symbology needs at least one DataLayer and the AddData extension; the
                // handler only changes DataLayers.
                if (isDataLayer && mapControl.Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Import_Symbology,
                        null,
                        OnImportSymbology);
                }
                #endregion

                #region Disentangle

                // Disentangle entries are offered only on a MapControl.
                if (mapControl is MapControl)
                {
                    // For example, a single point layer with disentangling on gives only the Off
                    // entry, while two point layers that allow it also get the direction submenu.
                    if (hasDisentangled || (disentangleCount > 1))
                    {
                        startGroup();
                        if (disentangleCount > 1)
                        {
                            // The direction submenu; each entry passes every selected point layer
                            // and this map control to DisentangleLayers.
                            var menu = new System.Windows.Forms.ToolStripMenuItem(ResLibViewerStrings.Disentangle);
                            ContextMenu.Items.Add(menu);
                            menu.DropDownItems.Add(ResLibViewerStrings.Right, null, OnDisentangleRight);
                            menu.DropDownItems.Add(ResLibViewerStrings.Left, null, OnDisentangleLeft);
                            menu.DropDownItems.Add(ResLibViewerStrings.Top, null, OnDisentangleTop);
                            menu.DropDownItems.Add(ResLibViewerStrings.Bottom, null, OnDisentangleBottom);
                            menu.DropDownItems.Add(ResLibViewerStrings.Circular, null, OnDisentangleCircle);
                        }
                        if (hasDisentangled)
                            ContextMenu.Items.Add(ResLibViewerStrings.Disentangle + " " + ResLibViewerStrings.Off, null, OnDisentangleOff);
                    }
                }
                #endregion

                #region Send to User

                // Sending requires an open 3D viewer with a client session and every selected
                // layer to be sendable.
                if (mapControl.Main.Is3dViewerOpen && (mapControl.Main.View3dExtension.Session.Client != null))
                    if (layerSelection.SelectedLayers.All(l => l.IsSendable))
                    {
                        // Every selected layer must be sendable, checked on the live selection
                        // list.
                        startGroup();
                        // The session is looked up again when the entry is clicked.
                        ContextMenu.Items.Add(
                            QUARONEX.LibViewer.View3D.ResView3DStrings.Send_to_other_users,
                            ResLibViewerImages.send,
                            (s, args) => mapControl.Main.View3dExtension.Session.SendSelectedLayers());
                    }
                #endregion

                #region Expand

                // isTreeLayer is set by a collapsed group node, hasExpanded by an expanded one.
                if (isTreeLayer | hasExpanded)
                {
                    startGroup();
                    if (isTreeLayer)
                        ContextMenu.Items.Add(ResLibViewerStrings.Expand,
                            ResLibViewerImages.ExpandAll,
                            (s, args) => ExpandOrCollapse(true));
                    if (hasExpanded)
                        ContextMenu.Items.Add(ResLibViewerStrings.Collapse,
                            ResLibViewerImages.CollapseAll,
                            (s, args) => ExpandOrCollapse(false));
                }
                #endregion

                #region Layer Settings

                // Show Properties delegates to the manager, which works on the selection itself.
                if (SupportsPropBag)
                {
                    startGroup();
                    ContextMenu.Items.Add(ResLibViewerStrings.Show_Properties,
                        ResLibViewerImages.layer_settings,
                        OnShowPropertiesForSelected);
                }
                #endregion
            }

            /// <summary>
            /// Moves each selected layer to the bottom inside one tree update and one undo
            /// operation; an exception is logged and not rethrown.
            /// </summary>
            void OnMoveToBottom(object sender, System.EventArgs e)
            {
                mapControl.Main.BeginTreeUpdate();
                mapControl.Main.UndoRedoManager.StartOperation();
                try
                {
                    // The selection is copied before moving, since MoveInToc changes the tree
                    // while the loop runs.
                    foreach (var item in layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.BaseLayer>().ToArray())
                        item.MoveInToc(false);
                }
                catch (System.Exception ex) { QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex); }
                finally
                {
                    mapControl.Main.UndoRedoManager.StopOperation();
                    mapControl.Main.EndTreeUpdate();
                }
            }

            /// <summary>
            /// Same bracket as OnMoveToBottom, moving each layer with MoveInToc(true).
            /// </summary>
            void OnMoveToTop(object sender, System.EventArgs e)
            {
                mapControl.Main.BeginTreeUpdate();
                mapControl.Main.UndoRedoManager.StartOperation();
                try
                {
                    // OfType only drops nulls here, as the list holds BaseLayer; ToArray copies it
                    // before the tree changes.
                    foreach (var item in layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.BaseLayer>().ToArray())
                        item.MoveInToc(true);
                }
                catch (System.Exception ex) { QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex); }
                finally
                {
                    mapControl.Main.UndoRedoManager.StopOperation();
                    mapControl.Main.EndTreeUpdate();
                }
            }

            /// <summary>
            /// All ungroup calls share one tree update and one undo operation, and errors are
            /// logged.
            /// </summary>
            void OnUnGroup(object sender, System.EventArgs e)
            {
                mapControl.Main.BeginTreeUpdate();
                mapControl.Main.UndoRedoManager.StartOperation();
                try
                {
                    // Only removable layers are ungrouped, matching the condition that showed the
                    // menu entry.
                    foreach (var item in layerSelection.SelectedLayers.Where(l => l.IsNodeRemoveAllowed).ToArray())
                        item.OnUnGroup(null, null);
                }
                catch (System.Exception ex) { QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex); }
                finally
                {
                    mapControl.Main.UndoRedoManager.StopOperation();
                    mapControl.Main.EndTreeUpdate();
                }
            }

            /// <summary>
            /// Non-feature layers in the selection are ignored.
            /// </summary>
            void OnShowAttributeTables(object sender, System.EventArgs e)
            {
                foreach (var item in
                    layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.BaseFeatureLayer>())
                    item.ShowAttributeTable();
            }

            /// <summary>
            /// Hides the attribute table of each feature layer in the selection.
            /// </summary>
            void OnCloseAttributeTables(object sender, System.EventArgs e)
            {
                foreach (var item in layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.BaseFeatureLayer>())
                    item.HideAttributeTable();
            }

            /// <summary>
            /// Drawing is suspended while the feature selections are cleared and always resumed.
            /// </summary>
            void OnClearSelectionOfOtherLayers(object sender, System.EventArgs e)
            {
                mapControl.Main.SuspendDrawing();
                try
                {
                    // Clears the feature selection of every feature layer that is not itself a
                    // selected layer.
                    layerSelection.main.FeatureLayers.Where(l => !layerSelection.SelectedLayers.Contains(l))
                    .ForEach(l => l.ClearFeatureSelection());
                }
                finally { mapControl.Main.ResumeDrawing(); }
            }

            /// <summary>
            /// Only FeatureLayer instances have their feature selection cleared; drawing is resumed
            /// even if one fails.
            /// </summary>
            void OnClearSelection(object sender, System.EventArgs e)
            {
                mapControl.Main.SuspendDrawing();
                try { layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.FeatureLayer>().ForEach(l => l.ClearFeatureSelection()); }
                finally { mapControl.Main.ResumeDrawing(); }
            }

            /// <summary>
            /// Selects all features in each selected FeatureLayer under one drawing suspend.
            /// </summary>
            void OnSelectAllFeatures(object sender, System.EventArgs e)
            {
                mapControl.Main.SuspendDrawing();
                try { layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.FeatureLayer>().ForEach(l => l.SelectAll()); }
                finally { mapControl.Main.ResumeDrawing(); }
            }

            /// <summary>
            /// Uses the manager's BeginUpdate/EndUpdate bracket instead of a drawing suspend.
            /// </summary>
            void OnUseDefinitionQuery(object sender, System.EventArgs e)
            {
                mapControl.Main.BeginUpdate();
                try
                {
                    layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.FeatureLayer>()
                                .Where(l => l.HasDefinitionQuery && l.IsLayerAdjustable)
                                .ForEach(l => l.UseDefinitionQuery = true);
                }
                finally { mapControl.Main.EndUpdate(); }
            }

            /// <summary>
            /// Turns the query off only on adjustable layers that have one; other layers are
            /// untouched.
            /// </summary>
            void OnNotUseDefinitionQuery(object sender, System.EventArgs e)
            {
                mapControl.Main.BeginUpdate();
                try
                {
                    layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.FeatureLayer>()
                                .Where(l => l.HasDefinitionQuery && l.IsLayerAdjustable)
                                .ForEach(l => l.UseDefinitionQuery = false);
                }
                finally { mapControl.Main.EndUpdate(); }
            }

            /// <summary>
            /// The duplicates and the selection change happen inside one undo operation; there is
            /// no catch, so an exception propagates after StopOperation.
            /// </summary>
            void OnDuplicate(object sender, System.EventArgs e)
            {
                mapControl.Main.UndoRedoManager.StartOperation();
                try
                {
                    // The ToArray materialises the filtered list before DuplicateLayer runs, so
                    // layers created during duplication are not picked up by the same query; the
                    // Select is still lazy and only runs when AddToSelection enumerates it.
                    IEnumerable<QUARONEX.LibViewer.Layer.DataLayer> newLayers = layerSelection.SelectedLayers.OfType<QUARONEX.LibViewer.Layer.DataLayer>()
                                                .Where(l => l.CanDuplicateLayer).ToArray().Select(l => l.DuplicateLayer());
                    // Passing add=false and removeIfSelected=false replaces the selection, so
                    // after duplicating only the new copies are selected.
                    mapControl.Main.LayerSelection.AddToSelection(new LayerCollection(newLayers), false, false);
                }
                finally { mapControl.Main.UndoRedoManager.StopOperation(); }
            }

            /// <summary>
            /// Lets the user pick a .sym file; a null path, as from a cancelled dialog, does
            /// nothing.
            /// </summary>
            void OnImportSymbology(object sender, System.EventArgs e)
            {
                var path = QUARONEX.LibGo.WinForms.GuiHelpers.BrowseFile(ResLibViewerStrings.Symbology_file + " (*.sym)|*.sym",
                    1,
                   mapControl.Main.OtherSettings.DefaultDataDirectory,
                  "LayerSymbologies", null);
                if (path != null)
                {
                    mapControl.Main.SuspendDrawing();
                    try
                    {
                        // One undo group gathers the property changes of every DataLayer and is
                        // registered only if it recorded something.
                        QUARONEX.LibGo.UndoRedo.UndoRedoOperationGroup op = new();
                        // Enumerates the selection through its own INode enumerator and keeps only
                        // DataLayers.
                        foreach (var item in layerSelection.OfType<QUARONEX.LibViewer.Layer.DataLayer>())
                            item.LoadProperties(path, op, false);

                        if (op.Count > 0)
                            mapControl.Main.UndoRedoManager.AddUndo(op);
                    }
                    catch (System.Exception ex) { QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex); }
                    finally { mapControl.Main.ResumeDrawing(); }
                }
            }

            /// <summary>
            /// Reloads every selected layer that allows it before any warning is shown.
            /// </summary>
            void OnReloadData(object sender, System.EventArgs e)
            {
                // Reloads what it can, then names in one warning the layers that refused to
                // reload.
                layerSelection.OfType<QUARONEX.LibViewer.Layer.IReloadData>().Where(l => l.AllowReloadData).ToList()
                                    .ForEach(l => l.ReloadData());

                // Checked on the selection after the reloads have run.
                if (layerSelection.OfType<QUARONEX.LibViewer.Layer.IReloadData>().Any(l => !l.AllowReloadData))
                {
                    // Names are joined with commas, for example two refused layers named A and B
                    // give "A, B".
                    var notLoadedLayers = string.Join(", ", layerSelection.OfType<QUARONEX.LibViewer.Layer.BaseLayer>().Where(l =>
                            l is QUARONEX.LibViewer.Layer.IReloadData reload && !reload.AllowReloadData).Select(l => l.Name));
                    QUARONEX.LibGo.Helpers.MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__could_not_be_reloaded_, notLoadedLayers),
                        ResLibViewerStrings.Reload_Data,
                        QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK,
                        QUARONEX.LibGo.Helpers.MessageBoxExIcon.Warning);
                }
            }

            /// <summary>
            /// Removes the selected raster catalog items, grouped by catalog, and refreshes once.
            /// </summary>
            void OnRemoveRasterCatalogItems(object sender, System.EventArgs e)
            {
                // Anything but an explicit No continues with the removal.
                if (QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Remove_selected_rasters + "?",
                    ResLibViewerStrings.Remove_selected_rasters,
                     QUARONEX.LibGo.Helpers.MessageBoxExButtons.YesNo, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Question) == QUARONEX.LibGo.Helpers.MessageBoxExResult.No)
                    return;

                // Items are grouped by their catalog so each catalog removes its items in one call
                // and contributes its draw phases once to the refresh.
                Dictionary<QUARONEX.LibViewer.Layer.SimpleRasterCatalogLayer, List<SimpleRasterCatalogItem>> dict = [];
                foreach (var node in layerSelection)
                    if (node is QUARONEX.LibViewer.Layer.SimpleRasterCatalogItemLayer catalogNode)
                    {
                        // The owning catalog is cast to SimpleRasterCatalogLayer; an item whose
                        // catalog is another type throws here.
                        if (!dict.TryGetValue((QUARONEX.LibViewer.Layer.SimpleRasterCatalogLayer)catalogNode.RasterCatalogItem.CatalogLayer, out List<SimpleRasterCatalogItem> lst))
                        {
                            lst = [];
                            dict.Add((QUARONEX.LibViewer.Layer.SimpleRasterCatalogLayer)catalogNode.RasterCatalogItem.CatalogLayer, lst);
                        }
                        lst.Add((SimpleRasterCatalogItem)catalogNode.RasterCatalogItem);
                    }

                // Starts empty and collects the draw phases of every catalog touched.
                var refreshId = MapRefresh.Nothing;
                foreach (var item in dict)
                {
                    // Each catalog receives all of its selected items in one array.
                    item.Key.RemoveItems(item.Value.ToArray());
                    refreshId |= item.Key.UsedDrawPhasesEx;
                }
                // A single refresh covers every catalog that lost items.
                mapControl.Main.RefreshMaps(refreshId);
            }

            /// <summary>
            /// All selected raster catalog items are handed to the static helper in one call.
            /// </summary>
            void OnSetStandardDeviationStretch(object sender, System.EventArgs e)
            {
                QUARONEX.LibViewer.Layer.SimpleRasterCatalogItemLayer.SetStandardDeviationStretch(layerSelection.OfType<QUARONEX.LibViewer.Layer.SimpleRasterCatalogItemLayer>());
            }

            /// <summary>
            /// Works inside the manager's BeginUpdate/EndUpdate bracket.
            /// </summary>
            void OnRemoveDefinitionQueries(object sender, System.EventArgs e)
            {
                mapControl.Main.BeginUpdate();
                try
                {
                    // A null query clears the definition query on each adjustable layer that has
                    // one.
                    foreach (var layer in layerSelection.OfType<QUARONEX.LibViewer.Layer.FeatureLayer>()
                        .Where(l => l.HasDefinitionQuery && l.IsLayerAdjustable))
                        layer.SetDefinitionQuery(null, true, true, true);
                }
                finally { mapControl.Main.EndUpdate(); }
            }

            /// <summary>
            /// Zooms this menu's map control to the selection and focuses it.
            /// </summary>
            void OnZoomToSelected(object sender, System.EventArgs e)
            {
                layerSelection.ZoomToSelected(mapControl);
            }

            /// <summary>
            /// Checks every selected layer that has a checkbox in this menu's control.
            /// </summary>
            void OnCheckSelected(object sender, System.EventArgs e)
            {
                layerSelection.CheckSelected(mapControl, true);
            }

            /// <summary>
            /// MoveSelectedToNewGroup checks its conditions again, including the common parent, and
            /// ends with a full map refresh.
            /// </summary>
            void OnMoveSelectedToNewGroup(object sender, System.EventArgs e)
            {
                layerSelection.MoveSelectedToNewGroup(mapControl);
            }

            /// <summary>
            /// Unchecks every selected layer that has a checkbox in this menu's control.
            /// </summary>
            void OnUnCheckSelected(object sender, System.EventArgs e)
            {
                layerSelection.CheckSelected(mapControl, false);
            }

            /// <summary>
            /// Toggles only in this menu's control, not in every control as ToggleSelectedGlobal
            /// does.
            /// </summary>
            void OnToggleSelected(object sender, System.EventArgs e)
            {
                layerSelection.ToggleSelected(mapControl);
            }

            /// <summary>
            /// false means every layer type may be removed, still only those that allow removal.
            /// </summary>
            void OnRemoveSelected(object sender, System.EventArgs e)
            {
                layerSelection.RemoveSelected(false);
            }

            /// <summary>
            /// The manager shows the properties for the current selection.
            /// </summary>
            void OnShowPropertiesForSelected(object sender, System.EventArgs e)
            {
                mapControl.Main.ShowLayerPropertiesForSelected();
            }

            /// <summary>
            /// Turns disentangling off through the property change helper, so each change joins the
            /// single undo operation.
            /// </summary>
            void OnDisentangleOff(object sender, System.EventArgs e)
            {
                mapControl.Main.UndoRedoManager.StartOperation();
                try
                {
                    foreach (var item in layerSelection)
                    {
                        // Only adjustable point layers that have disentangling on are changed, all
                        // within one undo operation.
                        if (item is QUARONEX.LibViewer.Layer.PointLayer point && point.Disentangle && point.IsLayerAdjustable)
                        {
                            // Changed by property name, so the change is recorded for undo.
                            point.ChangePropertyWithUndo(nameof(QUARONEX.LibViewer.Layer.PointLayer.Disentangle), false);
                            point.UpdatePropertyVisibility();
                        }
                    }
                }
                finally { mapControl.Main.UndoRedoManager.StopOperation(); }
                // Refreshed once after the undo operation is closed, even if no layer changed.
                mapControl.Main.RefreshMaps(MapRefresh.Selection | MapRefresh.Foreground);
            }

            /// <summary>
            /// Every selected point layer is passed, not only those that allow disentangling; the
            /// helper also gets this map control.
            /// </summary>
            void OnDisentangleRight(object sender, System.EventArgs e)
            {
                QUARONEX.LibViewer.Layer.PointLayer.DisentangleLayers(layerSelection.OfType<QUARONEX.LibViewer.Layer.PointLayer>(), QUARONEX.LibViewer.Layer.PointLayer.DisentangleType.Right, mapControl);
            }

            void OnDisentangleLeft(object sender, System.EventArgs e)
            {
                QUARONEX.LibViewer.Layer.PointLayer.DisentangleLayers(layerSelection.OfType<QUARONEX.LibViewer.Layer.PointLayer>(), QUARONEX.LibViewer.Layer.PointLayer.DisentangleType.Left, mapControl);
            }

            void OnDisentangleTop(object sender, System.EventArgs e)
            {
                QUARONEX.LibViewer.Layer.PointLayer.DisentangleLayers(layerSelection.OfType<QUARONEX.LibViewer.Layer.PointLayer>(), QUARONEX.LibViewer.Layer.PointLayer.DisentangleType.Top, mapControl);
            }

            void OnDisentangleBottom(object sender, System.EventArgs e)
            {
                QUARONEX.LibViewer.Layer.PointLayer.DisentangleLayers(layerSelection.OfType<QUARONEX.LibViewer.Layer.PointLayer>(), QUARONEX.LibViewer.Layer.PointLayer.DisentangleType.Bottom, mapControl);
            }

            void OnDisentangleCircle(object sender, System.EventArgs e)
            {
                QUARONEX.LibViewer.Layer.PointLayer.DisentangleLayers(layerSelection.OfType<QUARONEX.LibViewer.Layer.PointLayer>(), QUARONEX.LibViewer.Layer.PointLayer.DisentangleType.Circle, mapControl);
            }

            /// <summary>
            /// Every selected layer, leaf or group, is passed to SetExpanded with the same value.
            /// </summary>
            void ExpandOrCollapse(bool expand)
            {
                foreach (var node in layerSelection.SelectedLayers)
                    mapControl.SetExpanded(node, expand);
            }
        }

        #endregion MultiSelection ContextMenu
    }
}
