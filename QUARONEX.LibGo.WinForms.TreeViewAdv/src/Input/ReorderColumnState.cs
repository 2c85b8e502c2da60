/*
 * Drags a column header to a new position. Each move stores the pointer location and redraws so
 * the tree can mark the drop place. The release moves the column to the insert index, then hands
 * input back to the tree. Escape leaves the same way without moving anything.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    /// <summary>
    /// Dragging a column header to another place; the tree marks where the column would go, and
    /// the release moves it there.
    /// </summary>
    internal class ReorderColumnState(TreeViewAdv tree, TreeColumn column, Point location) : ColumnState(tree, column)
    {
        public Point Location { get; private set; } = location;

        public override void KeyDown(KeyEventArgs args)
        {
            if (args.KeyCode == Keys.Escape)
            {
                Tree.ChangeInput();
                Tree.UpdateView();
                args.Handled = true;
            }
        }

        /// <summary>
        /// Presses during the drag are ignored.
        /// </summary>
        public override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
        }

        public override bool MouseMove(MouseEventArgs args)
        {
            Location = args.Location;
            Tree.UpdateView();
            return true;
        }

        public override void MouseUp(TreeNodeAdvMouseEventArgs args)
        {
            var index = Tree.GetColumnInsertIndex(args.X);
            var oldIndex = Tree.Columns.IndexOf(Column);
            // An insert index equal to oldIndex or oldIndex + 1 leaves the column where it is.
            if (oldIndex >= 0 && index != oldIndex && index != oldIndex + 1)
            {
                Tree.Columns.RemoveAt(oldIndex);
                // Removal shifts later indexes down by one. For example, with columns A, B, C, D,
                // moving B (old index 1) to index 3 removes it to give A, C, D and inserts it at
                // 2, giving A, C, B, D.
                Tree.Columns.Insert(index > oldIndex ? index - 1 : index, Column);
            }
            Tree.ChangeInput();
            Tree.UpdateView();
        }
    }
}
