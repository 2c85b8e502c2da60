/*
 * Bundles what a node control needs to draw itself: the target graphics and bounds, the font, how
 * selection and focus are shown, the enabled state and which node control currently owns an
 * editor.
 */
using System.Drawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers
{
    public struct DrawContext
    {
        public Graphics Graphics { get; set; }
        public Rectangle Bounds { get; set; }
        public Font Font { get; set; }
        public DrawSelectionMode DrawSelection { get; set; }
        public bool DrawFocus { get; set; }
        public NodeControl CurrentEditorOwner { get; set; }
        public bool Enabled { get; set; }
    }
}
