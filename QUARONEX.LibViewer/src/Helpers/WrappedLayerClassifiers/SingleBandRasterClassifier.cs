/*
 * Group layers show as plain containers, and raster layers with exactly one band show and can be
 * selected. Multi-band rasters and all other nodes are left out.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class SingleBandRasterClassifier : IWrappedNodeClassifier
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
            if (layer.BandCount == 1)
            {
                selectable = true;
                return UseWrappedNode.YesAndSelectable;
            }
        }
        return UseWrappedNode.No;
    }
}
