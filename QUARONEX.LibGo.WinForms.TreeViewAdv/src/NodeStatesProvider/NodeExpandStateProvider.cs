/*
 * Remembers expand states in a dictionary for non-leaf nodes only. Leaves always report collapsed
 * and are never stored or removed. Nodes without an entry fall back to their ExpandByDefault.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

public class NodeExpandStateProvider : INodeExpandStateProvider
{
	private readonly Dictionary<INode, bool> expandStates = new Dictionary<INode, bool>();

	public bool IsExpanded(INode node)
	{
		if (node.IsLeaf)
			return false;

		if (expandStates.TryGetValue(node, out bool retVal))
			return retVal;
		else
			return node.ExpandByDefault;
	}


	public void SetExpanded(INode node, bool expanded)
	{
		if (!node.IsLeaf)
			expandStates[node]	= expanded;
	}

	public void ClearStates()
	{
		expandStates.Clear();
	}

	public void RemoveState(INode node)
	{
		if (!node.IsLeaf)
			expandStates.Remove(node);
	}
}
