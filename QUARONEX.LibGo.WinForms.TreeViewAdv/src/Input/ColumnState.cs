/*
 * Base for input states tied to a single tree column; it keeps that column next to the tree.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    internal abstract class ColumnState : InputState
    {
        public TreeColumn Column { get; }

        protected ColumnState(TreeViewAdv tree, TreeColumn column) : base(tree)
        {
            Column = column;
        }
    }
}
