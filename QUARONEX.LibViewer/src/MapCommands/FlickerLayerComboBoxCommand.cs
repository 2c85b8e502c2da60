/*
 * Lets the user pick any number of layers for layer effects from a drop-down tree and keeps that
 * selection in the command itself. Each assignment to the selection asks the manager to update its
 * map commands. The nested classifier decides which tree nodes can be chosen.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class FlickerLayerComboBoxCommand : BaseSelectLayerCommand
    {
        /// <summary>
        /// Null means no layers; the setter turns an empty array into null before storing it.
        /// </summary>
        private BaseLayer[] selectedLayers;

        public FlickerLayerComboBoxCommand(MapViewerManager _main, bool arrangeable, SelectLayerToolStripDropDownButton _dropDownButton, bool alsoWorksIn3D)
            : base(_main, ResLibViewerStrings.Select_Effects_Layer, arrangeable, _dropDownButton, alsoWorksIn3D, "LayerEffects")
        {
            Category = ResLibViewerStrings.Layer_Effects;
        }

        public override IWrappedNodeClassifier LayerClassifier
        {
            get
            {
                return new FlickerLayerClassifier();
            }
        }

        public override SelectFromTreeMode SelectFromTreeMode
        {
            get
            {
                return SelectFromTreeMode.Multi;
            }
        }

        public override BaseLayer[] SelectedLayers
        {
            get
            {
                return selectedLayers;
            }
            set
            {
                if (value != null && value.Length == 0)
                {
                    value = null;
                }
                selectedLayers = value;
                // Runs after every assignment, including null.
                main.UpdateMapCommands();
            }
        }

        private class FlickerLayerClassifier : IWrappedNodeClassifier
        {
            public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
            {
                selectable = false;
                if (node is DummyLayerNode)
                {
                    // Keine WrappedNodes wenn die Layers noch nicht vollständig instantiiert wurden
                    return UseWrappedNode.NEVER;
                }
                // Every node that is not a DummyLayerNode is selectable and is wrapped only when
                // required.
                selectable = true;
                return UseWrappedNode.ONLY_IF_REQUIRED;
            }
        }
    }
}
