/*
 * Per-tree check and expansion store for layer nodes, which also serves as an
 * ILayerCheckStateProvider. Only BaseLayer nodes with UseCheckBox get a visible, editable box.
 * Layers using a central check state keep their value on the layer itself, so all LayerNodeStates
 * instances see the same value; every other node uses the base provider's storage.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerNodeStates : NodeStateProvider, ILayerCheckStateProvider
    {
        public LayerNodeStates() : base(CheckState.Checked)
        {
        }

        public LayerNodeStates(CheckState defaultCheckState) : base(defaultCheckState)
        {
        }

        public override bool IsCheckStateVisible(INode node)
        {
            return HasCheckState(node);
        }

        public override bool HasCheckState(INode node)
        {
            var layer = node as BaseLayer;
            return (layer != null) && (layer.UseCheckBox);
        }

        public override bool IsCheckStateEditable(INode node)
        {
            var layer = node as BaseLayer;
            return (layer != null) && (layer.UseCheckBox);
        }

        public override CheckState GetCheckState(INode node)
        {
            var layer = node as BaseLayer;
            if (layer != null && layer.UseCentralCheckState)
            {
                return layer.CentralCheckState;
            }
            return base.GetCheckState(node);
        }

        /// <summary>
        /// For central layers this returns true only when the stored value actually changed, and
        /// otherwise leaves the layer untouched.
        /// </summary>
        public override bool SetCheckState(INode node, CheckState value)
        {
            var layer = node as BaseLayer;
            if (layer != null && layer.UseCentralCheckState)
            {
                if (layer.CentralCheckState != value)
                {
                    layer.CentralCheckState = value;
                    return true;
                }
                return false;
            }
            return base.SetCheckState(node, value);
        }

        bool ILayerCheckStateProvider.IsChecked(BaseLayer layer)
        {
            return IsChecked(layer);
        }

        /// <summary>
        /// Walks from the layer up to the root and fails at the first unchecked node, so a checked
        /// layer under an unchecked group is not fully checked.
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

        bool ILayerCheckStateProvider.IsExpanded(BaseLayer layer)
        {
            return IsExpanded(layer);
        }
    }
}
