/*
 * Stores expand state on each WrappedObjectNode itself, so new nodes start expanded. Other node
 * types always report collapsed and ignore changes.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

public class WrappedObjectNodeExpandStateProvider : INodeExpandStateProvider
{
	public bool IsExpanded(INode node)
	{
		return node is WrappedObjectNode won && won.IsExpanded;
	}

	public void SetExpanded(INode node, bool expanded)
	{
		if (node is WrappedObjectNode won)
			won.IsExpanded	= expanded;
	}
}
