/*
 * Pairs a tree node with a position relative to it, to describe a drop target.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers
{
    public struct DropPosition
    {
        public TreeNodeAdv Node { get; set; }

        public NodePosition Position { get; set; }
    }
}
