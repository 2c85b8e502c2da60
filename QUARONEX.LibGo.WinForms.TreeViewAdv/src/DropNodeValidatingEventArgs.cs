#region Using Directives

using System;
using System.Drawing;

#endregion

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// arguments for validating a node drop at a given point
    /// </summary>
    public class DropNodeValidatingEventArgs : EventArgs
    {
        public DropNodeValidatingEventArgs(Point point, TreeNodeAdv node)
        {
            Point = point;
            Node = node;
        }

        public Point Point
        {
            get;
        }

        /// <summary>
        /// Node has a setter, so handlers may change it after construction; Point cannot change.
        /// </summary>
        public TreeNodeAdv Node
        {
            get;
            set;
        }
    }
}
