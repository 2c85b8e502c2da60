/*
 * Builds a tree of WrappedObjectNode objects that mirrors a BaseNode tree, filtered by a
 * classifier, with an icon drawer for each node and expand states taken from a provider. The root
 * wrapper stands for the hidden root and receives only the filtered children. The recursion also
 * counts how many nodes the classifier marked selectable, reported through the out parameter of
 * the second overload.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

/// <summary>
/// Creates a wrapper node tree, that reflects the node structure of hiddenRootToWrap
/// </summary>
/// <param name="hiddenRootToWrap">The node tree of which the wrapper node tree is crafted. 
/// It uses the same logic of BaseNode<T> as hiddenRootToWrap but it does not have a root node and is not visible.
/// </param>
public static class BaseNodeWrapper<T> where T : BaseNode<T>
{
    public static RootWrappedObjectNode getWrappedLayersRoot(T hiddenRootToWrap, IWrappedNodeClassifier classifier, Func<T, IIconDrawer>? createIconDrawer = null)
    {
        NodeStatesProvider.INodeExpandStateProvider? expandStateProvider = null;
        if (hiddenRootToWrap is BaseLayer layer)
        {
            // For layer trees the expand states come from the active or first map control of the
            // layer's manager; when there is none, or the root is not a BaseLayer, the other
            // overload treats every node as expanded.
            expandStateProvider = layer.Main.GetActiveOrFirstMapControl()?.LayerNodeStates;
        }

        return getWrappedLayersRoot(hiddenRootToWrap, expandStateProvider, classifier, createIconDrawer, out _);
    }
    public static RootWrappedObjectNode getWrappedLayersRoot(T hiddenRootToWrap, NodeStatesProvider.INodeExpandStateProvider? expandStateProvider, IWrappedNodeClassifier classifier, Func<T, IIconDrawer>? createIconDrawer, out int selectableCnt)
    {
        expandStateProvider ??= new NodeStatesProvider.ConstantNodeExpandStateProvider(true);
        RootWrappedObjectNode wrappedLayersRoot = new(hiddenRootToWrap);
        if (!hiddenRootToWrap.IsLeaf)
        {
            // The default icon drawer is a NodeIconDrawer for the node itself.
            createIconDrawer ??= n => new NodeIconDrawer<T>(n);
            selectableCnt = addWrappedLayers(wrappedLayersRoot, hiddenRootToWrap.SubNodes, expandStateProvider, classifier, createIconDrawer);
        }
        else
        {
            // A leaf root yields an empty wrapper root and a count of zero.
            selectableCnt = 0;
        }

        return wrappedLayersRoot;
    }
    private static int addWrappedLayers(WrappedObjectNode wrappedParent, IEnumerable<T> subNodes, NodeStatesProvider.INodeExpandStateProvider expandStateProvider, IWrappedNodeClassifier classifier, Func<T, IIconDrawer> createIconDrawer)
    {
        int myCount = 0;
        foreach (T subNode in subNodes)
        {
            var mode = classifier.DetermineUseWrappedNode(subNode, out bool selectable);
            // NoUse skips the node together with its whole subtree.
            if (mode == UseWrappedNode.NoUse)
                continue;
            WrappedObjectNode newWrapped = new(subNode, subNode.Name, !subNode.IsLeaf, selectable, () => subNode.Name)
            {
                NodeIcon = createIconDrawer(subNode)
            };
            WrappedObjectNode wrapped = newWrapped;
            // The selectable count grows before it is decided whether the node is attached below
            // its parent.
            if (selectable)
                myCount++;
            if (!subNode.IsLeaf)
            {
                myCount += addWrappedLayers(wrapped, subNode.SubNodes, expandStateProvider, classifier, createIconDrawer);
                wrapped.IsExpanded = expandStateProvider.IsExpanded(subNode);
            }
            // Forced nodes are always attached; other nodes only when they ended up with wrapped
            // sub-nodes, so a non-forced leaf is left out, as is a group whose children were all
            // skipped or dropped.
            if (mode == UseWrappedNode.Force || (!wrapped.IsLeaf && wrapped.SubNodes.Count > 0))
                wrappedParent.SubNodes.Add(wrapped);
        }
        return myCount;
    }
}
