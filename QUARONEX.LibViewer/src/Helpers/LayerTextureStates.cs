/*
 * Check states for layer textures, held apart from the tree's layer states. Boxes follow
 * UseCheckBox and can be toggled only within the 3D extent. No central check state is consulted,
 * so values come from the base NodeCheckStateProvider. Expansion is not tracked, and IsExpanded
 * always reports false.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerTextureStates : NodeCheckStateProvider, ILayerCheckStateProvider
    {
        public LayerTextureStates(CheckState defaultCheckState) : base(defaultCheckState)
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
            return ((BaseLayer)node).UseCheckBox;
        }

        bool ILayerCheckStateProvider.IsChecked(BaseLayer layer)
        {
            return IsChecked(layer);
        }

        /// <summary>
        /// Same ancestor walk as in LayerNodeStates: every node from the layer up to the root must
        /// be checked.
        /// </summary>
        public bool IsFullyChecked(BaseLayer layer)
        {
            BaseLayer current = layer;
            while (current != null)
            {
                if (!IsChecked(current))
                {
                    return false;
                }
                current = current.ParentNode;
            }
            return true;
        }

        public bool IsExpanded(BaseLayer layer)
        {
            return false;
        }
    }
}
