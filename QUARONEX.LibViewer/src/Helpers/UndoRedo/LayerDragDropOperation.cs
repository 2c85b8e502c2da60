/*
 * Holds a batch of layer moves in the tree as one undoable step. Each entry pairs a layer with the
 * parent and index it should go to. PerformChange first builds the opposite operation from where
 * the layers are now and registers it as an undo. It then detaches every layer, re-inserts each
 * one and refreshes the maps for the draw phases the moved layers use.
 */
using System.IO;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers.UndoRedo;

public class LayerDragDropOperation : IUndoRedoOperation
{
    readonly MapViewerManager main;
    readonly List<LayerParentInfo> list = new();

    public LayerDragDropOperation(MapViewerManager main)
    {
        this.main = main;
    }

    public int LayerCount => list.Count;

    public override string ToString()
    {
        var sw = new StringWriter();
        for (var i = 0; i < list.Count; i++)
        {
            if (i > 0)
            {
                sw.WriteLine();
            }

            sw.Write(list[i].ToString());
        }

        return sw.ToString();
    }

    public bool IsUndoCritical(out string? message)
    {
        message = null;
        return false;
    }

    public bool PerformChange()
    {
        // The inverse records each layer's current parent and index in tree order, taken from the
        // sorted global indices. When it is applied later, siblings are inserted at rising
        // positions and each lands where it was.
        var m = new LayerDragDropOperation(main);
        var layers = new BaseLayer[list.Count];
        for (var i = 0; i < layers.Length; i++)
        {
            layers[i] = list[i].Layer;
        }

        var indexedList = new List<int>();
        var layers2 = new LayerGlobalIndex[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            layers2[i] = LayerGlobalIndex.ComputeLayerIndex(layers[i], indexedList);
        }

        Array.Sort(layers2, layers);

        foreach (var l in layers)
        {
            m.Add(l, l.ParentNode!, l.NodeIndex);
        }

        main.UndoRedoManager.AddUndo(m);

        // All layers are detached before any is inserted, so the recorded indices are not thrown
        // off by a layer still sitting in its old place. Entries whose parent is null or a leaf
        // are removed and not put back.
        MapRefresh mapRefresh = MapRefresh.Nothing;
        foreach (var r in list)
        {
            r.Layer.RemoveFromParent();
            mapRefresh |= r.Layer.GetUsedDrawPhasesExRecursive();
        }

        foreach (var r in list)
        {
            if (r.Parent is not null && !r.Parent.IsLeaf)
            {
                r.Parent.SubNodes.Insert(r.Index, r.Layer);
            }
        }

        main.RefreshMaps(mapRefresh);
        return true;
    }

    /// <summary>
    /// Removes every entry for the object and steps the index back after RemoveAt so the next entry
    /// is not skipped. Returns true once no entry is left.
    /// </summary>
    public bool RemoveFor(ICanUndoRedo relatedObj)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Layer == relatedObj)
            {
                list.RemoveAt(i);
                i--;
            }
        }

        return list.Count == 0;
    }

    public void Add(BaseLayer layer, BaseLayer parent, int index)
    {
        list.Add(new(layer, parent, index));
    }

    class LayerParentInfo
    {
        public readonly BaseLayer Layer;
        public readonly BaseLayer Parent;
        public readonly int Index;

        public LayerParentInfo(BaseLayer layer, BaseLayer parent, int index)
        {
            Layer = layer;
            Parent = parent;
            Index = index;
        }

        public override string ToString()
        {
            return Layer?.ToString() + ": " + ResLibViewerStrings.Move_Layer_in_TOC;
        }
    }
}
