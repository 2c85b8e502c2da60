/*
 * Contract that returns the tool tip text for a tree node and one of its controls.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider
{
    public interface IToolTipProvider
    {
        string GetToolTip(TreeNodeAdv node, NodeControl nodeControl);
    }
}
