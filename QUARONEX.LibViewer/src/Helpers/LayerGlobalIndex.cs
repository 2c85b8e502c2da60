/*
 * Orders layers by their position in the layer tree and finds the closest ancestor shared by a set
 * of layers. ComputeLayerIndex turns a node into its path of NodeIndex values from the root down.
 * CompareTo sorts those paths so that a parent comes before its children and siblings follow their
 * index order.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerGlobalIndex : IComparable<LayerGlobalIndex>
    {
        public readonly int[] Indices;

        /// <summary>
        /// Folds pairwise over the layers' parents, keeping the deepest ancestor common to all of
        /// them. Returns null for an empty sequence, when any layer is top-level, or when the
        /// parents lie under different roots.
        /// </summary>
        public static BaseLayer GetCommonParent(IEnumerable<BaseLayer> layers)
        {
            BaseLayer result = null;
            bool first = true;
            foreach (BaseLayer layer in layers)
            {
                if (first)
                {
                    result = layer.ParentNode; // the first item simply needs its parent
                    first = false;
                }
                else
                {
                    result = GetCommonParent(result, layer.ParentNode);
                }
            }
            return result;
        }

        private static BaseLayer GetCommonParent(BaseLayer parent1, BaseLayer parent2)
        {
            // Both lists run from the root down, so the loop stops at the first difference and the
            // last equal entry is the deepest common ancestor; for example, chains R,G,P1 and
            // R,G,P2 give G.
            var list1 = new List<BaseLayer>();
            AddParent(parent1, list1);
            var list2 = new List<BaseLayer>();
            AddParent(parent2, list2);

            int min = Math.Min(list1.Count, list2.Count);
            BaseLayer result = null;
            for (int i = 0; i < min; i++)
            {
                if (list1[i] != list2[i])
                {
                    break;
                }
                result = list1[i];
            }
            return result;
        }

        private static void AddParent(BaseLayer parent, List<BaseLayer> parents)
        {
            if (parent != null)
            {
                AddParent(parent.ParentNode, parents);
                parents.Add(parent);
            }
        }

        public static LayerGlobalIndex ComputeLayerIndex<T>(BaseNode<T> layer, List<int> indices) where T : BaseNode<T>
        {
            // The caller's list is cleared and reused as a buffer, and the result gets its own
            // array copy. For example, a layer at index 2 under a node at 0 under a top-level node
            // at 1 yields [1,0,2].
            indices.Clear();
            
            addLayerIndices(layer, indices);
            
            return new LayerGlobalIndex(indices.ToArray());
        }

        private static void addLayerIndices<T>(BaseNode<T> layer, List<int> indices) where T : BaseNode<T>
        {
            if (layer.ParentNode != null)
            {
                addLayerIndices<T>(layer.ParentNode, indices);
            }
            
            indices.Add(layer.NodeIndex);
        }

        public LayerGlobalIndex(int[] indices)
        {
            Indices = indices;
        }

        /// <summary>
        /// Compares paths entry by entry; when one path is a prefix of the other, the shorter sorts
        /// first, so [1,0] comes before [1,0,2].
        /// </summary>
        public int CompareTo(LayerGlobalIndex other)
        {
            int min = Math.Min(Indices.Length, other.Indices.Length);
            for (int i = 0; i < min; i++)
            {
                int c = Indices[i].CompareTo(other.Indices[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return Indices.Length.CompareTo(other.Indices.Length);
        }
    }
}
