using System.Drawing;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Layer;

public abstract partial class PixelColorNode
{
    /// <summary>
    /// Fills the icon area with the colour, over a checker pattern when it is translucent, and
    /// frames it black.
    /// </summary>
    public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode)
    {
        var rect = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
        if (Color.Alpha != 255)
        {
            graphics.FillRectangle(DrawingHelpers.TranspBrush, rect);
        }
        using (var brush = new SolidBrush(Color.ToColor()))
        {
            graphics.FillRectangle(brush, rect);
        }
        graphics.DrawRectangle(Pens.Black, rect);
    }
}
