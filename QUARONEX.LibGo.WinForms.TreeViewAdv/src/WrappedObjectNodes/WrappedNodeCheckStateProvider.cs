/*
 * Check-state provider whose default is Unchecked. It reports, shows and allows editing of check
 * boxes only when enabled at construction, and only on wrapped-object nodes marked selectable.
 * GetCheckedObjects visits the given nodes and all their descendants depth-first and collects the
 * wrapped objects of checked, selectable WrappedObjectNode instances in visit order.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

public class WrappedNodeCheckStateProvider(bool useCheckStates) : NodeCheckStateProvider(CheckState.Unchecked)
{
	private readonly bool useCheckStates = useCheckStates;

	public override bool IsCheckStateVisible(INode node)
	{
		return isCheckingAllowed(node);
	}
	public override bool HasCheckState(INode node)
	{
		return isCheckingAllowed(node);
	}
	public override bool IsCheckStateEditable(INode node)
	{
		return isCheckingAllowed(node);
	}

	private bool isCheckingAllowed(INode node)
	{
		if (useCheckStates && node is IWrappedObjectNode n)
			return n.Selectable;

		return false;
	}

	public object?[] GetCheckedObjects(IEnumerable<INode> nodes)
	{
		List<object?> retVal = new List<object?>();
		getCheckedObjects(nodes, retVal);
		return retVal.ToArray();
	}

	private void getCheckedObjects(IEnumerable<INode> nodes, List<object?> list)
	{
		foreach (INode n in nodes)
		{
			if (n is WrappedObjectNode won && won.Selectable && IsChecked(won))
				list.Add(won.WrappedObject);

			// Descends into every node's children whether or not that node was checked.
			getCheckedObjects(n.Children, list);
		}
	}
}
