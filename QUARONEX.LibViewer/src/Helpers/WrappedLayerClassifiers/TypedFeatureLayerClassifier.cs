/*
 * Group layers show as plain containers, and feature layers show and can be selected when their
 * shape type is in the given list. Other nodes are left out.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class TypedFeatureLayerClassifier : IWrappedNodeClassifier
{
    /// <summary>
    /// The list is kept by reference, so later changes to the caller's list change the result. An
    /// empty list makes no feature layer selectable.
    /// </summary>
    private List<GeometryType> types;

    public TypedFeatureLayerClassifier(List<GeometryType> types)
    {
        this.types = types;
    }

    public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
    {
        selectable = false;
        if (node is Layer.GroupLayer)
        {
            return UseWrappedNode.Yes;
        }
        if (node is Layer.FeatureLayer layer)
        {
            if (types.Contains(layer.ShapeType))
            {
                selectable = true;
                return UseWrappedNode.YesAndSelectable;
            }
        }
        return UseWrappedNode.No;
    }
}
