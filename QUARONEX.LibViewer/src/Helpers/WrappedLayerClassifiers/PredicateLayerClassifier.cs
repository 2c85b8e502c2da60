/*
 * Group and graphics group layers appear as plain containers, and other nodes are left out. Any
 * node that passes the predicate, a group included, is shown and made selectable, because that
 * check runs last.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class PredicateLayerClassifier(Predicate<INode> expression) : IWrappedNodeClassifier
{
    public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
    {
        selectable = false;
        var result = UseWrappedNode.No;
        if (node is Layer.GroupLayer or Layer.GraphicsGroupLayer)
        {
            result = UseWrappedNode.Yes;
        }

        if (expression(node))
        {
            selectable = true;
            result = UseWrappedNode.YesAndSelectable;
        }

        return result;
    }
}
