/*
 * Handles keys and mouse input on a tree when no modifier applies. Keys move the current node, and
 * each move selects only the new node and makes it the selection anchor. A mouse press remembers
 * the node and the position for drag detection, and it may postpone changing the selection until
 * release. A later move beyond half the system drag size raises ItemDrag and drops the pending
 * work. The release applies any postponed selection and may start a delayed edit, which the next
 * press or a double click cancels. FocusRow, DoMouseOperation and MouseDownAtEmptySpace are
 * virtual so that derived input states can change how selection happens.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    /// <summary>
    /// Input without modifier keys: a click selects only the clicked node, the arrow keys move the
    /// selection, a drag of selected nodes raises ItemDrag and a second click on the current node's
    /// text starts editing it.
    /// </summary>
    internal class NormalInputState(TreeViewAdv tree) : InputState(tree)
    {
        /// <summary>
        /// A press on a node of a multiple selection keeps the selection, so that all of it can be
        /// dragged; only the release then selects the node alone.
        /// </summary>
        private TreeNodeAdv pendingSelect;
        /// <summary>
        /// Set together with dragStart on a left press, and cleared on release or once a drag
        /// starts.
        /// </summary>
        private TreeNodeAdv dragNode;
        private Point dragStart;
        /// <summary>
        /// Records whether the pressed node was already current and selected; it is read on release
        /// and then reset.
        /// </summary>
        private bool wasCurrentAndSelected;

        public override void KeyDown(KeyEventArgs args)
        {
            var current = Tree.CurrentNode;
            // -1 when there is no current node, so Down then lands on row 0.
            var row = current?.Row ?? -1;
            var rowCount = Tree.RowCount;
            if (rowCount == 0)
                return;

            switch (args.KeyCode)
            {
                case Keys.Up:
                    // Up with no current node goes to row 0. From row 0 it asks for row -1; if
                    // that gives null, FocusRow does nothing.
                    FocusRow(Tree.GetRowNode(row < 0 ? 0 : row - 1));
                    break;
                case Keys.Down:
                    FocusRow(Tree.GetRowNode(row + 1));
                    break;
                case Keys.PageUp:
                    // Steps by one row less than a page, but by at least 1. For example, with
                    // PageRowCount 10, row 30 goes to 21 and row 5 is clamped to 0.
                    FocusRow(Tree.GetRowNode(System.Math.Max(0, row - System.Math.Max(1, Tree.PageRowCount - 1))));
                    break;
                case Keys.PageDown:
                    FocusRow(Tree.GetRowNode(System.Math.Min(rowCount - 1, row + System.Math.Max(1, Tree.PageRowCount - 1))));
                    break;
                case Keys.Home:
                    FocusRow(Tree.GetRowNode(0));
                    break;
                case Keys.End:
                    FocusRow(Tree.GetRowNode(rowCount - 1));
                    break;
                case Keys.Left:
                    if (current == null)
                        return;
                    // Left collapses an expanded node, otherwise it moves to the parent. A node
                    // whose parent has no parent of its own stays where it is.
                    if (current.IsExpanded && !current.IsLeaf)
                        current.Collapse();
                    else if (current.Parent?.Parent != null)
                        FocusRow(current.Parent);
                    break;
                case Keys.Right:
                    if (current == null || current.IsLeaf)
                        return;
                    // Right first expands a node, and on a second press it moves to the first
                    // child.
                    if (!current.IsExpanded)
                        current.Expand();
                    else if (current.Children.Count > 0)
                        FocusRow(current.Children[0]);
                    break;
                case Keys.Add:
                    current?.Expand();
                    break;
                case Keys.Subtract:
                    current?.Collapse();
                    break;
                case Keys.F2:
                    Tree.BeginEditCurrentNode();
                    break;
                default:
                    // Other keys return without setting Handled, so they pass on.
                    return;
            }
            args.Handled = true;
        }

        /// <summary>
        /// Moves the current node to node and selects only it.
        /// </summary>
        protected virtual void FocusRow(TreeNodeAdv node)
        {
            if (node == null)
                return;
            Tree.CurrentNode = node;
            Tree.SelectOnly(node);
            // The newly focused node becomes the anchor for range selection.
            Tree.SelectionStart = node;
            Tree.ScrollTo(node);
        }

        public override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
            // A new press cancels any edit that an earlier release left pending.
            Tree.CancelDelayedEdit();
            if (args.Node == null)
            {
                MouseDownAtEmptySpace(args);
                return;
            }

            // This has to be read before CurrentNode is reassigned on the next line.
            wasCurrentAndSelected = args.Node == Tree.CurrentNode && args.Node.IsSelected;
            Tree.CurrentNode = args.Node;
            if (args.Button == MouseButtons.Left)
            {
                dragNode = args.Node;
                dragStart = args.Location;
            }

            // A left press inside a multiple selection postpones the change so the whole selection
            // can be dragged. A right press on an already selected node keeps the selection as it
            // is, and any other press selects only the node.
            if (args.Button == MouseButtons.Left && args.Node.IsSelected && Tree.Selection.Count > 1)
                pendingSelect = args.Node;
            else if (args.Button == MouseButtons.Left || !args.Node.IsSelected)
                DoMouseOperation(args);
        }

        protected virtual void DoMouseOperation(TreeNodeAdvMouseEventArgs args)
        {
            Tree.SelectOnly(args.Node);
            Tree.SelectionStart = args.Node;
        }

        /// <summary>
        /// With MultiSameParent a node joins the selection only beside nodes of its own parent.
        /// </summary>
        protected bool CanSelect(TreeNodeAdv node)
        {
            // In the other selection modes any node may join.
            if (Tree.SelectionMode != TreeSelectionMode.MultiSameParent)
                return true;
            var first = Tree.SelectedNodes.GetFirst();
            return first == null || first == node || first.Parent == node.Parent;
        }

        protected virtual void MouseDownAtEmptySpace(TreeNodeAdvMouseEventArgs args)
        {
            Tree.ClearSelection();
        }

        public override bool MouseMove(MouseEventArgs args)
        {
            if (dragNode != null && args.Button == MouseButtons.Left)
            {
                var size = SystemInformation.DragSize;
                // Each axis is tested against half the drag size; with a 4 by 4 size, a move of
                // more than 2 pixels starts the drag.
                if (System.Math.Abs(args.X - dragStart.X) > size.Width / 2 || System.Math.Abs(args.Y - dragStart.Y) > size.Height / 2)
                {
                    dragNode = null;
                    // Clearing these keeps the selection whole and stops the release from starting
                    // an edit.
                    pendingSelect = null;
                    wasCurrentAndSelected = false;
                    Tree.OnItemDrag(MouseButtons.Left);
                    return true;
                }
            }
            return false;
        }

        public override void MouseUp(TreeNodeAdvMouseEventArgs args)
        {
            dragNode = null;
            if (pendingSelect != null)
            {
                // The postponed single selection applies only when the release is over the same
                // node; otherwise it is dropped.
                if (args.Node == pendingSelect)
                    DoMouseOperation(args);
                pendingSelect = null;
            }

            // A second, slow click on the text of the node that was already current edits it.
            if (wasCurrentAndSelected && args.Button == MouseButtons.Left && args.ModifierKeys == Keys.None
                && args.Control is NodeTextBox textBox && args.Node == Tree.CurrentNode)
            {
                Tree.BeginEditDelayed(textBox, args.Node);
            }
            wasCurrentAndSelected = false;
        }

        public override void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
        {
            // The first click's release may have started a delayed edit, which a double click must
            // not open.
            Tree.CancelDelayedEdit();
            if (args.Node != null && !args.Node.IsLeaf)
                args.Node.IsExpanded = !args.Node.IsExpanded;
        }
    }
}
