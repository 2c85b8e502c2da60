/*
 * Group layers show as plain containers. Raster layers show and can be selected when no predicate
 * is given or the predicate accepts them. All other nodes are left out.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class RasterLayerClassifier(Predicate<Layer.RasterLayer>? predicate = null) : IWrappedNodeClassifier
{
    public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
    {
        selectable = false;
        if (node is Layer.GroupLayer)
        {
            return UseWrappedNode.Yes;
        }

        if (node is Layer.RasterLayer layer)
        {
            if (predicate is null || predicate(layer))
            {
                selectable = true;
                return UseWrappedNode.YesAndSelectable;
            }
        }
        return UseWrappedNode.No;
    }
}
