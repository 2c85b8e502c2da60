/*
 * Contract for asking and setting whether a given node is expanded.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider
{
    public interface INodeExpandStateProvider
    {
        bool IsExpanded(INode node);
        void SetExpanded(INode node, bool expanded);
    }
}
