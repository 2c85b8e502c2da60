/*
 * Reports one fixed expand state, chosen at construction, for every node, and ignores SetExpanded,
 * so that state never changes.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

public class ConstantNodeExpandStateProvider(bool expanded) : INodeExpandStateProvider
{
	public bool Expanded
	{
		get;
	} = expanded;

	public bool IsExpanded(INode node)
	{
		return Expanded;
	}

	public void SetExpanded(INode node, bool expanded)
	{
	}
}
