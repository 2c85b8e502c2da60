/*
 * Selection modes: one node, many nodes, or many sharing a parent.
 */
using System;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public enum TreeSelectionMode
    {
        Single,
        Multi,
        MultiSameParent
    }
}
