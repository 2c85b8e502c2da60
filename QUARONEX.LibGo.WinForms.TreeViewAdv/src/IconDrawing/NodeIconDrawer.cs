/*
 * Adapts a node's NodeIcon to IIconDrawer by delegating to it. The icon is read on every call, so
 * replacing it takes effect on the next draw.
 */
using System.Drawing;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing
{
    public class NodeIconDrawer<T> : IIconDrawer where T : QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.BaseNode<T>
    {
        private readonly T node;

        public NodeIconDrawer(T node)
        {
            this.node = node;
        }

        public Size IconSize
        {
            get
            {
                var icon = node.NodeIcon;
                // With no icon the size is Size.Empty.
                return icon?.IconSize ?? Size.Empty;
            }
        }

        public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode)
        {
            // Draws nothing when the node has no icon.
            node.NodeIcon?.DrawIcon(treeNode, graphics, bounds, scaleMode);
        }
    }
}
