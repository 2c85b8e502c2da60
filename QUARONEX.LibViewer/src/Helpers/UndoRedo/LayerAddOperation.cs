/*
 * Records where a layer sat in the tree when it was added, as an undo step. It keeps the parent,
 * the index within that parent and, for checkbox layers, their display state. ToString gives the
 * label shown for the step.
 */
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D;

namespace QUARONEX.LibViewer.Helpers.UndoRedo;

public class LayerAddOperation : SimpleUndoRedoOperation
{
    public readonly BaseLayer Parent;
    public readonly int Index;
    public readonly List<LayerNodeState> LayerNodeStates;
    public readonly System.Windows.Forms.CheckState TextureCheckState;

    public LayerAddOperation(BaseLayer layer, BaseLayer parent, int index) : base(layer)
    {
        Parent = parent;
        Index = index;

        // Check state and expansion are captured only for checkbox layers, and only from map
        // controls that are initialized; otherwise LayerNodeStates stays null. TextureCheckState
        // is read only when a 3D extension exists, and otherwise it keeps the enum default,
        // Unchecked.
        if (layer.UseCheckBox)
        {
            LayerNodeStates = new(layer.Main.MapControls.Count);
            foreach (var mapControl in layer.Main.MapControls)
            {
                if (mapControl.IsInitialized)
                {
                    var checkState = mapControl.LayerNodeStates.GetCheckState(layer);
                    var expanded = mapControl.IsExpanded(layer);
                    LayerNodeStates.Add(new LayerNodeState(mapControl, checkState, expanded));
                }
            }

            var main = layer.Main;
            var provider = main.View3dExtension;
            if (provider is not null)
            {
                TextureCheckState = provider.LayerTextureStates.GetCheckState(layer);
            }
        }
    }

    public override string ToString()
    {
        return RelatedObj?.ToString() + ": " + ResLibViewerStrings.Re_Add_Layer;
    }

    public class LayerNodeState(IMapControl mapControl, System.Windows.Forms.CheckState checkState, bool expanded)
    {
        public readonly IMapControl MapControl = mapControl;
        public readonly System.Windows.Forms.CheckState CheckState = checkState;
        public readonly bool Expanded = expanded;
    }
}
