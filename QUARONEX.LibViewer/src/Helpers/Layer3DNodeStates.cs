/*
 * Node states for 3D views: a layer gets a check state only if it can draw in 3D, its box is shown
 * per UseCheckBox, and it can be toggled only while the layer lies in the 3D extent; storage of
 * the state is inherited from LayerNodeStates.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class Layer3DNodeStates : LayerNodeStates
    {
        public Layer3DNodeStates(CheckState defaultCheckState) : base(defaultCheckState)
        {
        }

        public override bool IsCheckStateEditable(INode node)
        {
            return ((BaseLayer)node).IsIn3DExtent;
        }

        public override bool IsCheckStateVisible(INode node)
        {
            return ((BaseLayer)node).UseCheckBox;
        }

        public override bool HasCheckState(INode node)
        {
            return ((BaseLayer)node).CanDraw3D;
        }
    }
}
