/*
 * Holds the selection in an OrderedUniqueLinkedList that is public and is also reached through the
 * explicit ISelectionManager members. Enumeration and ToArray follow that list's order. Select
 * checks Contains before adding, so a node is never added twice, and it also refuses nodes that
 * the virtual CanSelectNode hook rejects. The sender arguments are accepted but not used.
 */
using System.Collections;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

public class SimpleSelectionManager : ISelectionManager, IEnumerable<INode>
{
	public readonly OrderedUniqueLinkedList<INode> Selection = new OrderedUniqueLinkedList<INode>();

	#region ISelectionManager Members
	int ISelectionManager.Count
	{
		get { return Selection.Count; }
	}
	bool ISelectionManager.IsSelected(INode node)
	{
		return Selection.Contains(node);
	}

	bool ISelectionManager.Select(INode node, object? sender)
	{
		if (Selection.Contains(node))
			return false;

		if (CanSelectNode(node))
		{
			Selection.Add(node);
			return true;
		}
		return false;
	}

	bool ISelectionManager.Unselect(INode node, object? sender)
	{
		return Selection.Remove(node);
	}

	void ISelectionManager.ClearSelection(object? sender)
	{
		Selection.Clear();
	}
	#endregion

	#region IEnumerable Members

	public IEnumerator<INode> GetEnumerator()
	{
		return Selection.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return Selection.GetEnumerator();
	}

	INode[] ISelectionManager.ToArray()
	{
		return Selection.ToArray();
	}
	#endregion

	/// <summary>
	/// Accepts every node here; subclasses override it to filter what Select may add.
	/// </summary>
	protected virtual bool CanSelectNode(INode node)
	{
		return true;
	}
}
