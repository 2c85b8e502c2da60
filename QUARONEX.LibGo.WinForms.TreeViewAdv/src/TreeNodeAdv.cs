using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// One row of a TreeViewAdv: the view of one model node (Tag). Expand and selection states are
    /// not held here but read from the tree's state providers, so they follow the model.
    /// </summary>
    public class TreeNodeAdv
    {
        internal readonly List<TreeNodeAdv> children = new List<TreeNodeAdv>();

        /// <summary>
        /// Row index and the tree's row generation it was computed in; a stale generation means
        /// the node is not shown.
        /// </summary>
        internal int row = -1;
        internal int rowGeneration = -1;

        internal TreeNodeAdv(TreeViewAdv tree, TreeNodeAdv parent, INode tag)
        {
            Tree = tree;
            Parent = parent;
            Tag = tag;
            Children = new ReadOnlyCollection<TreeNodeAdv>(children);
        }

        public TreeViewAdv Tree { get; }

        /// <summary>
        /// The model node shown by this row.
        /// </summary>
        public INode Tag { get; }

        /// <summary>
        /// Null for the tree's hidden root only.
        /// </summary>
        public TreeNodeAdv Parent { get; internal set; }

        public ReadOnlyCollection<TreeNodeAdv> Children { get; }

        /// <summary>
        /// 0 for the hidden root, 1 for the nodes shown at the top level.
        /// </summary>
        public int Level => Parent == null ? 0 : Parent.Level + 1;

        public int Index => Parent == null ? -1 : Parent.children.IndexOf(this);

        public TreeNodeAdv NextNode
        {
            get
            {
                int index = Index;
                return index >= 0 && index < Parent.children.Count - 1 ? Parent.children[index + 1] : null;
            }
        }

        public bool IsLeaf => Tag.IsLeaf;

        /// <summary>
        /// Index of the shown row, or -1 when the node is hidden under a collapsed parent.
        /// </summary>
        public int Row => Tree.GetRow(this);

        public bool IsExpanded
        {
            get => Parent == null || (!Tag.IsLeaf && Tree.ExpandStates.IsExpanded(Tag));
            set => Tree.SetExpanded(this, value);
        }

        public bool IsSelected
        {
            get => Tree.Selection.IsSelected(Tag);
            set => Tree.SetSelected(this, value);
        }

        public void Expand()
        {
            IsExpanded = true;
        }

        public void Collapse()
        {
            IsExpanded = false;
        }

        public override string ToString()
        {
            return Tag?.ToString() ?? string.Empty;
        }
    }
}
