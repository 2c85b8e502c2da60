/*
 * Input state entered after a press on a column header. It separates a plain click, which raises
 * the column-clicked event, from a drag that switches to column reordering.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    internal class ClickColumnState(TreeViewAdv tree, TreeColumn column, Point location) : ColumnState(tree, column)
    {
        private Point _location = location;


        public override void KeyDown(KeyEventArgs args)
        {
        }

        public override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
        }

        public override bool MouseMove(MouseEventArgs args)
        {
            // Moving more than 4 units from the press point starts reordering, but only when
            // AllowColumnReorder is set; otherwise the state stays and waits for release.
            if (TreeViewAdv.Dist(_location, args.Location) > 4 && Tree.AllowColumnReorder)
            {
                Tree.Input = new ReorderColumnState(Tree, Column, args.Location);
                Tree.UpdateView();
            }
            return true;
        }

        /// <summary>
        /// A release without a drag restores the tree's input state and refreshes the view before
        /// reporting the click.
        /// </summary>
        public override void MouseUp(TreeNodeAdvMouseEventArgs args)
        {
            Tree.ChangeInput();
            Tree.UpdateView();
            Tree.OnColumnClicked(Column);
        }
    }
}
