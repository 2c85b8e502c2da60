using System;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Asks handlers a yes/no question about one node; Value holds the default on entry.
    /// </summary>
    public class NodeControlBoolValueEventArgs : EventArgs
    {
        public NodeControlBoolValueEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; }

        public bool Value { get; set; }
    }
}
