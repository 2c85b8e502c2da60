/*
 * Wraps an array of dragged tree nodes, exposed as a readonly field holding the caller's array,
 * alongside a fixed format string naming this payload.
 */
#region Using Directives

#region Using Directives

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;

#endregion
#endregion

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// holds dragged nodes
    /// </summary>
    public class DraggedNodes
    {
        public const string Format = "DraggedNodes";
        public readonly TreeNodeAdv[] Nodes;

        public DraggedNodes(TreeNodeAdv[] Nodes) {
            this.Nodes = Nodes;
        }
    }
}
