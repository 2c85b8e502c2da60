/*
 * Invisible group root of the extension tree, which creates its own TreeModelEvents once and
 * returns that same instance from GetTreeModelEvents.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public class ExtensionHiddenRootNode : ExtensionBaseNode
    {
        public ExtensionHiddenRootNode()
            : base("HiddenRoot", true)
        {
            this.treeModel = new TreeModelEvents();
        }

        public override TreeModelEvents GetTreeModelEvents()
        {
            return this.treeModel;
        }

        private readonly TreeModelEvents treeModel;
    }
}
