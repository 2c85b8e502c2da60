/*
 * Draws the expand/collapse box for nodes that can expand and toggles expansion on a left click.
 * Drawing and clicking both check CanToggle, so the box only shows and reacts where toggling is
 * possible.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// The expand/collapse box the tree puts in front of every node that can expand; a click on it
    /// toggles the node. The tree holds one of these itself, it is not one of its NodeControls.
    /// </summary>
    public class NodePlusMinus : NodeControl
    {
        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            // Takes the tree's full indent width and the row height so the box centers in that
            // strip; Tree must already be set here.
            return new Size(Tree.Indent, context.Bounds.Height);
        }

        private static bool CanToggle(TreeNodeAdv node)
        {
            return !node.IsLeaf && node.Tag.CanExpand;
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            if (!CanToggle(node))
                return;

            // OR-ing with 1 makes the size odd (9 stays 9, 18 becomes 19), so the outline of
            // size-1 plus its pen pixel spans an odd width with one exact middle pixel for the
            // lines.
            var size = Scale(9) | 1;
            var bounds = context.Bounds;
            var box = new Rectangle(bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size - 1, size - 1);
            var g = context.Graphics;
            g.FillRectangle(SystemBrushes.Window, box);
            g.DrawRectangle(SystemPens.ControlDark, box);

            int middleX = box.X + box.Width / 2, middleY = box.Y + box.Height / 2, gap = Scale(2);
            var pen = context.Enabled ? SystemPens.ControlText : SystemPens.GrayText;
            g.DrawLine(pen, box.X + gap, middleY, box.Right - gap, middleY);
            // The vertical bar is added only while collapsed, giving a plus; expanded nodes show a
            // minus.
            if (!node.IsExpanded)
                g.DrawLine(pen, middleX, box.Y + gap, middleX, box.Bottom - gap);
        }

        internal override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
            if (args.Button == MouseButtons.Left && CanToggle(args.Node))
            {
                args.Handled = true;
                args.Node.IsExpanded = !args.Node.IsExpanded;
            }
        }

        internal override void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
        {
            // Every double click here is marked handled, even without a box, so it never reaches
            // the tree's own double-click handling.
            args.Handled = true;
        }
    }
}
