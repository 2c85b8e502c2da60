/*
 * Selection manager that refuses wrapped-object nodes not marked selectable while still accepting
 * other node types. It returns the wrapped objects of selected, selectable nodes in selection
 * order.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

public class WrappedNodeSelectionManager : SimpleSelectionManager
{
	protected override bool CanSelectNode(INode node)
	{
		return node is not IWrappedObjectNode n || n.Selectable;
	}

	public object?[] GetSelectedObjects()
	{
		List<object?> retVal = new(Selection.Count);
		foreach (IWrappedObjectNode n in Selection.Cast<IWrappedObjectNode>())
		{
			if (n.Selectable)
				retVal.Add(n.WrappedObject);
		}

		return retVal.ToArray();
	}

	public void ClearSelection()
	{
		Selection.Clear();
	}

	public void Select(IWrappedObjectNode subNode)
	{
		((ISelectionManager) this).Select(subNode, null);
	}
}
