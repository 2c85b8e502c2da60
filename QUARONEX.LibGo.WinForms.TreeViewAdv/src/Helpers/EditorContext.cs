/*
 * Carries what an in-place editor needs: the node being edited, the editor control, the node
 * control that owns it, its bounds and the draw settings in use.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers
{
    public struct EditorContext
    {
        public TreeNodeAdv CurrentNode { get; set; }
        public Control Editor { get; set; }
        public NodeControl Owner { get; set; }
        public Rectangle Bounds { get; set; }
        public DrawContext DrawContext { get; set; }
    }
}
