/*
 * Keeps each column's Owner pointing at the tree whose collection holds it. Owner is cleared on
 * removal, replacement or clear. Every change calls the tree's UpdateView, the same call the
 * column's own setters use to refresh the layout.
 */
using System.Collections.ObjectModel;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// The columns of one tree; adding or removing a column relays the tree out.
    /// </summary>
    public class TreeColumnCollection : Collection<TreeColumn>
    {
        private readonly TreeViewAdv owner;

        internal TreeColumnCollection(TreeViewAdv owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TreeColumn item)
        {
            // Removing the column from its previous tree's Columns first means it is never listed
            // by two trees. That removal clears Owner before it is set to this tree.
            item.Owner?.Columns.Remove(item);
            base.InsertItem(index, item);
            item.Owner = owner;
            owner.UpdateView();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
            owner.UpdateView();
        }

        protected override void SetItem(int index, TreeColumn item)
        {
            this[index].Owner = null;
            base.SetItem(index, item);
            item.Owner = owner;
            owner.UpdateView();
        }

        protected override void ClearItems()
        {
            foreach (var column in this)
                column.Owner = null;
            base.ClearItems();
            owner.UpdateView();
        }
    }
}
