/*
 * Decides how a node shows in a wrapped layer tree. Group layers appear but cannot be selected,
 * polyline feature layers appear and can be selected, and all other nodes are left out. selectable
 * is true exactly when the result is YesAndSelectable.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class PolylineFeatureLayerClassifier : IWrappedNodeClassifier
{
    public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
    {
        selectable = false;
        if (node is Layer.GroupLayer)
        {
            return UseWrappedNode.Yes;
        }
        if (node is Layer.FeatureLayer layer)
        {
            if (layer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polyline)
            {
                selectable = true;
                return UseWrappedNode.YesAndSelectable;
            }
        }
        return UseWrappedNode.No;
    }
}
