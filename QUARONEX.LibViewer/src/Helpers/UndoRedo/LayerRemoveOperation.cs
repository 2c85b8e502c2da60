/*
 * Builds undo steps for taking a layer, and optionally its subtree, out of the tree.
 */
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.Helpers.UndoRedo;

public class LayerRemoveOperation : SimpleUndoRedoOperation
{
    /// <summary>
    /// A layer with children gets a group holding one operation per layer, each parent before its
    /// children, depth first. A leaf or an empty group gets a single operation.
    /// </summary>
    public static IUndoRedoOperation CreateLayerRemoveOperation(BaseLayer layer)
    {
        if (!layer.IsLeaf && layer.SubNodes.Count > 0)
        {
            var undoGroup = new UndoRedoOperationGroup();
            AddLayerRemoveOperations(layer, undoGroup);
            return undoGroup;
        }
        else
        {
            return new LayerRemoveOperation(layer);
        }
    }

    /// <summary>
    /// A layer whose AddLayerCanBeUndone is false is skipped together with its whole subtree.
    /// </summary>
    public static void AddLayerRemoveOperations(BaseLayer layer, UndoRedoOperationGroup undoGroup)
    {
        if (layer.AddLayerCanBeUndone)
        {
            undoGroup.Add(new LayerRemoveOperation(layer));
            if (!layer.IsLeaf)
            {
                foreach (var childLayer in layer.SubNodes)
                {
                    AddLayerRemoveOperations(childLayer, undoGroup);
                }
            }
        }
    }

    private LayerRemoveOperation(BaseLayer layer) : base(layer)
    {
    }

    public override string ToString()
    {
        return RelatedObj?.ToString() + ": " + ResLibViewerStrings.Remove_Layer;
    }
}
