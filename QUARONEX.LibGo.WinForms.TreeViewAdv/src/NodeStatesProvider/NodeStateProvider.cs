/*
 * Adds its own expand-state dictionary to the inherited check-state storage and uses the same leaf
 * and ExpandByDefault rules as NodeExpandStateProvider. ClearStates and RemoveState override the
 * base versions, so a single call resets both the check state and the expansion state.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

public class NodeStateProvider : NodeCheckStateProvider, INodeExpandStateProvider
{
	private readonly Dictionary<INode, bool> expandStates = new Dictionary<INode, bool>();

	public NodeStateProvider(CheckState defaultCheckState) : base(defaultCheckState)
	{
	}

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

	public override void ClearStates()
	{
		base.ClearStates();
		expandStates.Clear();
	}

	public override void RemoveState(INode node)
	{
		base.RemoveState(node);
		if (!node.IsLeaf)
			expandStates.Remove(node);
	}
}
