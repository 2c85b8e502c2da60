/*
 * Presents a selection manager's contents as tree nodes. The selection stores tags, and each tag
 * is resolved to its node through the tree on every enumeration, so the result reflects the tree's
 * current state.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers
{
	public class SelectedTreeNodes : IEnumerable<TreeNodeAdv>
    {
        private readonly TreeViewAdv tree;
        private readonly ISelectionManager selection;

        public SelectedTreeNodes(TreeViewAdv tree, ISelectionManager selection)
        {
            this.tree = tree;
            this.selection = selection;
        }

        /// <summary>
        /// Reports the selection manager's tag count, not the number of nodes the enumeration
        /// resolves.
        /// </summary>
        public int Count => selection.Count;

        public TreeNodeAdv[] ToArray()
		{
			var nodes = new TreeNodeAdv[Count];
			var i = 0;

            foreach (var node in this)
            {
				nodes[i++] = node;
            }
			return nodes;
		}

		#region IEnumerable<TreeNodeAdv> Members

        /// <summary>
        /// Lazily resolves each selected tag with FindNodeByTag and skips any tag for which no node
        /// is found.
        /// </summary>
        public IEnumerator<TreeNodeAdv> GetEnumerator()
		{
			foreach (var tag in selection)
			{
				var node = tree.FindNodeByTag(tag);
				if (node != null)
					yield return node;
			}
		}

		#endregion

		#region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Returns the first selected tag that resolves to a node, or null when the selection is
		/// empty or no tag resolves.
		/// </summary>
		public TreeNodeAdv GetFirst()
		{
            foreach (var node in this)
            {
				return node;
            }
			return null;
		}
	}
}
