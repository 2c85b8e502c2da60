/*
 * Only the given predicate decides. A node that passes it appears and is selectable, and every
 * other node, group layers included, is left out.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class PredicateLayerAndGroupLayerClassifier(Predicate<INode> expression) : IWrappedNodeClassifier
{
    public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
    {
        selectable = false;
        if (expression(node))
        {
            selectable = true;
            return UseWrappedNode.YesAndSelectable;
        }
        return UseWrappedNode.No;
    }
}
