/*
 * Contract for drawing a node's icon into given bounds under a scale mode.
 */
using System.Drawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing
{
    public interface IIconDrawer
    {
        Size IconSize { get; }
        void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode);
    }
}
