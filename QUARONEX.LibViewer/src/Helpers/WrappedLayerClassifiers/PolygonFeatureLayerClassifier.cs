/*
 * Decides how a node shows in a wrapped layer tree. Group layers appear but cannot be selected,
 * polygon feature layers appear and can be selected, and any other node is left out. selectable is
 * true exactly when the result is YesAndSelectable.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class PolygonFeatureLayerClassifier : IWrappedNodeClassifier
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
            if (layer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polygon)
            {
                selectable = true;
                return UseWrappedNode.YesAndSelectable;
            }
        }
        return UseWrappedNode.No;
    }
}
