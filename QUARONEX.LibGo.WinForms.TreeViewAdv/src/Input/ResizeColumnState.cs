/*
 * Handles one drag of a column header's right edge. The new width is the width at mouse-down plus
 * the horizontal distance moved since the press. Escape restores the starting width, and both
 * Escape and mouse-up hand control back through the tree's ChangeInput.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    /// <summary>
    /// Dragging the right edge of a column header sets the column's width.
    /// </summary>
    internal class ResizeColumnState(TreeViewAdv tree, TreeColumn column, Point location) : ColumnState(tree, column)
    {
        private readonly Point start = location;
        private readonly int startWidth = column.Width;

        public override void KeyDown(KeyEventArgs args)
        {
            if (args.KeyCode == Keys.Escape)
            {
                Column.Width = startWidth;
                Tree.ChangeInput();
                args.Handled = true;
            }
        }

        public override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
        }

        public override bool MouseMove(MouseEventArgs args)
        {
            // The width is measured from the press point, not from the previous move. For example,
            // startWidth 100 pressed at X 200 and now at X 170 gives 70. The result never drops
            // below the DPI-scaled 10.
            Column.Width = System.Math.Max(Tree.ScaleByDpi(10), startWidth + args.X - start.X);
            // Returning true tells the tree's OnMouseMove that the move was consumed, so it skips
            // the edge cursor and the tooltip update.
            return true;
        }

        public override void MouseUp(TreeNodeAdvMouseEventArgs args)
        {
            Tree.ChangeInput();
            Tree.UpdateView();
        }
    }
}
