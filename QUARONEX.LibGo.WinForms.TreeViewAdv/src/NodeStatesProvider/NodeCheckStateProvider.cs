/*
 * Keeps per-node check states in a dictionary that holds only states that differ from the default
 * given at construction. A node with no entry reads as that default. The visibility, presence and
 * editability queries return true for every node; they are virtual, so subclasses can narrow them
 * per node.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

public class NodeCheckStateProvider : INodeCheckStateProvider
{
	public readonly CheckState DefaultCheckState;
	private readonly Dictionary<INode, CheckState> checkStates	= new Dictionary<INode, CheckState>();

	public NodeCheckStateProvider(CheckState defaultCheckState)
	{
		DefaultCheckState	= defaultCheckState;
	}

	public virtual bool IsCheckStateVisible(INode node)
	{
		return true;
	}
	public virtual bool HasCheckState(INode node)
	{
		return true;
	}
	public virtual bool IsCheckStateEditable(INode node)
	{
		return true;
	}

	public virtual CheckState GetCheckState(INode node)
	{
		if (checkStates.TryGetValue(node, out CheckState retVal))
			return retVal;

		return DefaultCheckState;
	}

	/// <summary>
	/// Any state other than Unchecked, including Indeterminate, counts as checked.
	/// </summary>
	public bool IsChecked(INode node)
		=> GetCheckState(node) != CheckState.Unchecked;

	public virtual bool SetCheckState(INode node, CheckState value)
	{
		// Setting the default removes the entry, which keeps the dictionary sparse, and the result
		// is true only if an entry existed. Example: with default Unchecked and a node stored as
		// Checked, setting Unchecked removes it and returns true; setting it again returns false.
		if (value == DefaultCheckState)
			return checkStates.Remove(node);

		if (checkStates.TryGetValue(node, out CheckState state))
		{
			if (value != state)
			{
				checkStates[node]	= value;
				return true;
			}
			return false;
		}

		checkStates.Add(node, value);
		return true;
	}

	public bool SetChecked(INode node, bool val)
	{
		return SetCheckState(node, val ? CheckState.Checked : CheckState.Unchecked);
	}

	public virtual void ClearStates()
	{
		checkStates.Clear();
	}

	public virtual void RemoveState(INode node)
	{
		checkStates.Remove(node);
	}
}
