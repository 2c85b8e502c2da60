/*
 * Answers each node's expand state from the node's own ExpandByDefault and stores nothing, because
 * SetExpanded discards every change.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

public class DummyNodeExpandStateProvider : INodeExpandStateProvider
{
	public bool IsExpanded(INode node)
	{
		return node.ExpandByDefault;
	}

	public void SetExpanded(INode node, bool expanded)
	{
	}
}
