namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    /// <summary>
    /// Input while Shift is held: clicks and arrow keys select the range of rows from the selection
    /// start to the node.
    /// </summary>
    internal class InputWithShift(TreeViewAdv tree) : NormalInputState(tree)
    {
        protected override void DoMouseOperation(TreeNodeAdvMouseEventArgs args)
        {
            if (Tree.SelectionMode == TreeSelectionMode.Single)
                base.DoMouseOperation(args);
            else
                Tree.SelectRange(args.Node);
        }

        protected override void FocusRow(TreeNodeAdv node)
        {
            if (node == null || Tree.SelectionMode == TreeSelectionMode.Single)
            {
                base.FocusRow(node);
                return;
            }
            Tree.CurrentNode = node;
            Tree.SelectRange(node);
            Tree.ScrollTo(node);
        }

        /// <summary>
        /// A Shift-click on empty space keeps the selection.
        /// </summary>
        protected override void MouseDownAtEmptySpace(TreeNodeAdvMouseEventArgs args)
        {
        }
    }
}
