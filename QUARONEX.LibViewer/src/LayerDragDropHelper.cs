/*
 * Lets users move layers around a layer tree by drag and drop, where each tree node's Tag holds
 * its layer. The constructor hooks three tree events. ItemDrag starts a drag only when the layer
 * selection allows it. DragOver decides whether the current drop position can accept the dragged
 * nodes. DragDrop records an undo entry and then moves the layers. DragOver and DragDrop both work
 * out the target parent and slot from DropPosition: Inside appends to the target's children,
 * Before anchors on the target, and After anchors on the target's next sibling.
 */
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.UndoRedo;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer;

public class LayerDragDropHelper
{
    /// <summary>
    /// Supplies the layer selection, the undo manager, tree-update bracketing and map refresh used
    /// by the handlers.
    /// </summary>
    readonly MapViewerManager Main;
    readonly TreeViewAdv TreeViewAdv;

    public LayerDragDropHelper(MapViewerManager main, TreeViewAdv tree)
    {
        Main = main;

        TreeViewAdv = tree;
        TreeViewAdv.ItemDrag += treeViewAdv_ItemDrag;
        TreeViewAdv.DragOver += treeViewAdv_DragOver;
        TreeViewAdv.DragDrop += treeViewAdv_DragDrop;
    }



    void treeViewAdv_ItemDrag(object sender, ItemDragEventArgs e)
    {
        if (Main.LayerSelection.DetermineSelectionAllowsDragDrop())
            TreeViewAdv.DoDragDropSelectedNodes(DragDropEffects.Move | DragDropEffects.Copy);
    }

    /// <summary>
    /// Sets Effect to Move only when every check passes; a missing payload, a missing drop node, a
    /// failed check or any exception gives None.
    /// </summary>
    void treeViewAdv_DragOver(object? sender, DragEventArgs e)
    {
        try
        {
            if (e.Data is not null && e.Data.GetDataPresent("DraggedNodes"))
            {
                if (TreeViewAdv.DropPosition.Node != null)
                {
                    if (e.Data.GetData("DraggedNodes") is DraggedNodes dn && dn.Nodes != null && dn.Nodes.Length > 0)
                    {
                        var nodes = dn.Nodes;
                        TreeNodeAdv parent = TreeViewAdv.DropPosition.Node;
                        int index;
                        var resultLayer = TreeViewAdv.DropPosition.Node.Tag as BaseLayer;
                        // Example: dropping inside a layer with 3 children gives index 3, an
                        // append; when SubNodes is null the index is 0.
                        if (TreeViewAdv.DropPosition.Position == NodePosition.Inside)
                            index = resultLayer.SubNodes?.Count ?? 0;
                        else
                        {
                            parent = parent.Parent;
                            var parentLayer = resultLayer.ParentNode;
                            var layerNode = resultLayer;
                            // Example: with children A, B, C, dropping After B anchors on C, so
                            // the index is 2; dropping After C leaves no anchor, so the index is
                            // Count, 3.
                            if (TreeViewAdv.DropPosition.Position == NodePosition.After)
                                layerNode = resultLayer.NextNode;

                            if (layerNode == null)
                                index = parentLayer.SubNodes.Count;
                            else
                                index = parentLayer.SubNodes.IndexOf(layerNode);
                        }

                        // The receiving parent layer decides whether it accepts these layers at
                        // this index.
                        if (!((BaseLayer)parent.Tag).IsNodeValidDropTarget(index, nodes.Select(n => n.Tag)))
                        {
                            e.Effect = DragDropEffects.None;
                            return;
                        }

                        // Rejects the drop if a dragged layer belongs to a different manager, or
                        // if the drop parent is a dragged node or one of its descendants, which
                        // would move a node into itself.
                        foreach (var n in nodes)
                        {
                            if (((BaseLayer)n.Tag).Main != ((BaseLayer)parent.Tag).Main
                                || !CheckNodeParent(parent, n))
                            {
                                e.Effect = DragDropEffects.None;
                                return;
                            }
                        }

                        // Graphics layers may go only under a graphics group, and other layers
                        // only outside one; only the first dragged node is checked.
                        if ((parent.Tag is GraphicsGroupLayer) != (nodes[0].Tag is BaseGraphicsLayer))
                        {
                            e.Effect = DragDropEffects.None;
                            return;
                        }
                        e.Effect = DragDropEffects.Move;
                        return;
                    }
                }
            }
            e.Effect = DragDropEffects.None;
        }
        catch
        {
            e.Effect = DragDropEffects.None;
        }
    }

    void treeViewAdv_DragDrop(object? sender, DragEventArgs e)
    {
        // The finally block pairs this call with EndTreeUpdate on every path, including the early
        // return when Data is null.
        Main.BeginTreeUpdate();
        try
        {
            if (e.Data is null)
                return;
            if (e.Data.GetData("DraggedNodes") is DraggedNodes dn && dn.Nodes != null && dn.Nodes.Length > 0)
            {
                var nodes = dn.Nodes;

                // We need to order Nodes, by their layer position.
                var parentDepth = new List<int>();
                var nodeGlobalIndexes = new LayerGlobalIndex[nodes.Length];
                for (int i = 0; i < nodes.Length; i++)
                {
                    nodeGlobalIndexes[i] = LayerGlobalIndex.ComputeLayerIndex((BaseLayer)nodes[i].Tag, parentDepth);
                }

                // Sorts the nodes by their global layer index, so they are recorded and reinserted
                // in their current tree order rather than in selection order.
                Array.Sort(nodeGlobalIndexes, nodes);

                var drag = new LibViewer.Helpers.UndoRedo.LayerDragDropOperation(Main);

                foreach (TreeNodeAdv node in nodes)
                {
                    var l = ((BaseLayer)node.Tag);
                    // Captures each layer's original parent and index before anything moves, so
                    // undo can put it back. The undo entry is added only when at least one layer
                    // was recorded.
                    drag.Add(l, l.ParentNode, l.NodeIndex);
                }
                if (drag.LayerCount > 0)
                    Main.UndoRedoManager.AddUndo(drag);

                var resultLayer = TreeViewAdv.DropPosition.Node.Tag as BaseLayer;
                if (TreeViewAdv.DropPosition.Position == NodePosition.Inside)
                {

                    foreach (TreeNodeAdv item in nodes)
                    {
                        (item.Tag as BaseLayer).RemoveFromParent();
                        resultLayer.SubNodes.Add(item.Tag as BaseLayer);
                    }
                    TreeViewAdv.DropPosition.Node.IsExpanded = true;
                }
                else
                {
                    var parent = resultLayer.ParentNode;
                    var layerNode = resultLayer;
                    if (TreeViewAdv.DropPosition.Position == NodePosition.After)
                        layerNode = resultLayer.NextNode;
                    // Skips anchors that are being dragged themselves, because they are about to
                    // be removed. Example: with A, B, C, D, dragging B and C After A starts at B
                    // and ends on D.
                    while (layerNode != null && nodes.Any(n => ReferenceEquals(n.Tag, layerNode)))
                        layerNode = layerNode.NextNode;

                    // All dragged layers are removed before the index is looked up, so the index
                    // counts only the layers that stay.
                    foreach (TreeNodeAdv item in nodes)
                    {
                        (item.Tag as BaseLayer).RemoveFromParent();
                    }
                    int index = -1;
                    index = parent.SubNodes.IndexOf(layerNode);
                    foreach (TreeNodeAdv item in nodes)
                    {
                        BaseLayer l = (item.Tag as BaseLayer);
                        // An index of -1 means the anchor is null, so the
                        // nodes are appended. Otherwise each inserted node advances the index to
                        // keep their order.
                        if (index == -1)
                            parent.SubNodes.Add(l);
                        else
                        {
                            parent.SubNodes.Insert(index, l);
                            index++;
                        }
                    }
                }
            }
            // Refreshes every map layer group once, after all moves are done.
            Main.RefreshMaps(MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background | MapRefresh.HeightBuffer);
        }
        finally
        {
            Main.EndTreeUpdate();
        }
    }


    /// <summary>
    /// Returns false when node is parent or any ancestor of parent, walking up through Parent until
    /// it reaches null.
    /// </summary>
    bool CheckNodeParent(TreeNodeAdv parent, TreeNodeAdv node)
    {
        while (parent is not null)
        {
            if (node == parent)
                return false;
            parent = parent.Parent;
        }
        return true;
    }
}
