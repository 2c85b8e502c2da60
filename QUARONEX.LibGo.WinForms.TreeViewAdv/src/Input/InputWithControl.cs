/*
 * Normal input state with a different click rule. When multi-selection is allowed, a click toggles
 * the node's selection without clearing other nodes. A click on empty space does nothing.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
    internal class InputWithControl(TreeViewAdv tree) : NormalInputState(tree)
    {
        protected override void DoMouseOperation(TreeNodeAdvMouseEventArgs args)
        {
            // Single selection mode falls back to the base behaviour. In other modes, a selectable
            // node flips its selection and becomes the new SelectionStart.
            if (Tree.SelectionMode != TreeSelectionMode.Single)
            {
                if (CanSelect(args.Node))
                {
                    args.Node.IsSelected = !args.Node.IsSelected;
                    Tree.SelectionStart = args.Node;
                }
            }
            else
                base.DoMouseOperation(args);
        }

        protected override void MouseDownAtEmptySpace(TreeNodeAdvMouseEventArgs args)
        {
        }
    }
}
