/*
 * Keeps each node control's Tree pointing at the tree whose collection holds it. Inserting first
 * takes a control out of any other tree's collection. Removing, replacing or clearing sets the old
 * control's Tree to null. Every change calls the owner's UpdateView so the rows are laid out
 * again.
 */
using System.Collections.ObjectModel;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// The node controls of one tree, drawn in this order from left to right.
    /// </summary>
    public class NodeControlsCollection : Collection<NodeControl>
    {
        private readonly TreeViewAdv owner;

        internal NodeControlsCollection(TreeViewAdv owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, NodeControl item)
        {
            // Taking the control out of its previous collection goes through RemoveItem there,
            // which clears Tree before it is set to this owner below.
            item.Tree?.NodeControls.Remove(item);
            base.InsertItem(index, item);
            item.Tree = owner;
            owner.UpdateView();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Tree = null;
            base.RemoveItem(index);
            owner.UpdateView();
        }

        protected override void SetItem(int index, NodeControl item)
        {
            this[index].Tree = null;
            base.SetItem(index, item);
            item.Tree = owner;
            owner.UpdateView();
        }

        protected override void ClearItems()
        {
            foreach (var control in this)
                control.Tree = null;
            base.ClearItems();
            owner.UpdateView();
        }
    }
}
